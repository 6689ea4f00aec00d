/*
 * Commands that start the license processes, covering every LicenseProcessType, plus ShutDown;
 * most take the SWIDs to act on and a language ID.
 */
namespace Pridelio.Shared
{
    public interface IActivationToolSharedAction
    {
        void PerformGenericValidation();
        void ShutDown();
        void StartUpdateLicensesProcess();
        void StartActivationProcess(string[] swids, string languageId);
        void StartBindingProcess(string[] swids, string languageId);
        void StartCancellationProcess(string[] swids, string languageId);
        /// <summary>
        /// Uninstallation has three overloads, taking nothing, only a language ID, or SWIDs with a
        /// language ID.
        /// </summary>
        void StartUninstallationProcess();
        void StartUninstallationProcess(string languageId); 
        void StartUninstallationProcess(string[] swids, string languageId);
        void StartReactivationProcess(string[] swids, string languageId);
    }
}
