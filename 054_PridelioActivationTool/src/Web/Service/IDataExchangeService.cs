/*
 * Declares license operations for a web service client; every call takes the service user name and
 * password first and returns a LicensesResult.
 */
namespace Pridelio.ActivationTool.Web.Service{
    internal interface IDataExchangeService
    {
        LicensesResult CheckConnection(string wsUserName, string wsPassword);

        LicensesResult GetAll(string wsUserName, string wsPassword, string clientMachineId,
            string[] swids);

        LicensesResult Activate(string wsUserName, string wsPassword,
            string tokenKey, string clientMachineId);

        LicensesResult Reactivate(string wsUserName, string wsPassword,
            string tokenKey, string clientMachineId);

        /// <summary>
        /// Bind alone takes end-user credentials and an installation id; the other calls, apart
        /// from CheckConnection, take a client machine id.
        /// </summary>
        LicensesResult Bind(string wsUserName, string wsPassword,
            string userEmail, string userPassword, int installationId, string[] swids);

        LicensesResult Cancel(string wsUserName, string wsPassword, 
            string tokenKey, string clientMachineId);

        LicensesResult CancelAll(string wsUserName, string wsPassword,
            string clientMachineId, string[] swids);
    }
}
