// Stand-in for the client of the licence web service (DataExchangeService) that the activation tool
// calls; the service itself can't be had. It answers only at this machine's address (the setting
// DataExchangeServiceUrl points there), where it refuses every licence request as the service
// refuses an unknown token, user or installation. Any other address can't be reached.
using System;
using System.Net;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Web.Service
{
    public class DataExchangeService
    {
        public DataExchangeService(string url)
        {
            Url = url;
        }

        public string Url { get; set; }

        public IWebProxy Proxy { get; set; }

        public LicensesResult CheckConnection(string wsUserName, string wsPassword)
        {
            Connect();
            return new LicensesResult { ResultValue = true, Licenses = new LicenseResult[0] };
        }

        public LicensesResult GetAll(string wsUserName, string wsPassword, string clientMachineId, string[] swids)
        {
            return Refuse(ErrorCodes.InstallationCode, ErrorCodes.Installation.NotExist, "No installation exists for this machine.");
        }

        public LicensesResult Activate(string wsUserName, string wsPassword, string tokenKey, string clientMachineId)
        {
            return RefuseToken(tokenKey);
        }

        public LicensesResult Reactivate(string wsUserName, string wsPassword, string tokenKey, string clientMachineId)
        {
            return RefuseToken(tokenKey);
        }

        public LicensesResult GetInstallationId(string wsUserName, string wsPassword, string tokenKey, string clientMachineId)
        {
            return RefuseToken(tokenKey);
        }

        public LicensesResult Cancel(string wsUserName, string wsPassword, string tokenKey, string clientMachineId)
        {
            return RefuseToken(tokenKey);
        }

        public LicensesResult Bind(string wsUserName, string wsPassword, string userEmail, string userPassword, int installationId, string[] swids)
        {
            return Refuse(ErrorCodes.UserCode, ErrorCodes.User.AuthenticationFailed, "User authentication failed.");
        }

        public LicensesResult CancelAll(string wsUserName, string wsPassword, string clientMachineId, string[] swids)
        {
            return Refuse(ErrorCodes.InstallationCode, ErrorCodes.Installation.NotExist, "No installation exists for this machine.");
        }

        private LicensesResult RefuseToken(string tokenKey)
        {
            return Refuse(ErrorCodes.TokenCode, ErrorCodes.Token.DoesNotExist, "Token does not exist.");
        }

        private LicensesResult Refuse(int errorCode, int errorSubCode, string message)
        {
            Connect();
            return new LicensesResult { ResultValue = false, ErrorCode = errorCode, ErrorSubCode = errorSubCode, ErrorMessage = message };
        }

        private void Connect()
        {
            Uri uri;
            if (!Uri.TryCreate(Url, UriKind.Absolute, out uri) || !uri.IsLoopback)
            {
                throw new WebException("Unable to connect to the remote server " + Url, WebExceptionStatus.ConnectFailure);
            }
        }
    }

    public class LicensesResult
    {
        public bool ResultValue { get; set; }
        public int ErrorCode { get; set; }
        public int ErrorSubCode { get; set; }
        public string ErrorMessage { get; set; }
        public LicenseResult[] Licenses { get; set; }
    }

    public class LicenseResult
    {
        public string License { get; set; }
        public int InstallationID { get; set; }
    }
}
