/*
 * Receives calls from another process, as a MarshalByRefObject, and passes them to the open form
 * named "ActivationToolForm". Each Start method first sets the SWIDs and language where it takes
 * them, then opens the input form for one LicenseProcessType. Those setters must run before
 * ShowInputForm. GetForm looks the form up again on every call. Of the methods shown, only
 * ShutDown checks for a missing form.
 */
using System;
using System.Windows.Forms;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Communication
{
    class ActivationToolSharedAction : MarshalByRefObject, IActivationToolSharedAction
    {
        public void PerformGenericValidation()
        {
            GetForm().PerformGenericValidation();
        }

        public void StartUpdateLicensesProcess()
        {
            GetForm().StartUpdateLicensesProcess();
        }

        public void ShutDown()
        {
            ActivationToolForm form = GetForm();
            // The application exits only when no form is open or the form is not in a remote
            // context. In a remote context this call does nothing.
            if (form == null || !form.IsRemoteContext)
            {
                if (form != null)
                {
                    // The client channel is unregistered before Application.Exit, while the form
                    // still exists.
                    form.UnregisterClientChannel();
                }
                Application.Exit();
            }
        }

        public void StartActivationProcess(string[] swids, string languageId)
        {
            GetForm().SetSwids(swids);
            GetForm().SetLanguage(languageId);
            GetForm().ShowInputForm(LicenseProcessType.Activation);
        }

        public void StartBindingProcess(string[] swids, string languageId)
        {
            GetForm().SetSwids(swids);
            GetForm().SetLanguage(languageId);
            GetForm().ShowInputForm(LicenseProcessType.Binding);
        }

        public void StartCancellationProcess(string[] swids, string languageId)
        {
            GetForm().SetSwids(swids);
            GetForm().SetLanguage(languageId);
            GetForm().ShowInputForm(LicenseProcessType.Cancellation);
        }

        public void StartReactivationProcess(string[] swids, string languageId)
        {
            GetForm().SetSwids(swids);
            GetForm().SetLanguage(languageId);
            GetForm().ShowInputForm(LicenseProcessType.ReActivation);
        }


        /// <summary>
        /// Sets no SWIDs or language, so whatever values were last set on the form are used.
        /// </summary>
        public void StartUninstallationProcess()
        {
            GetForm().ShowInputForm(LicenseProcessType.Uninstallation);
        }

        public void StartUninstallationProcess(string languageId)
        {
            GetForm().SetLanguage(languageId);
            StartUninstallationProcess();
        }

        public void StartUninstallationProcess(string[] swids, string languageId)
        {
            GetForm().SetSwids(swids);
            GetForm().SetLanguage(languageId);
            StartUninstallationProcess();
        }

        /// <summary>
        /// Application.OpenForms matches on the form's Name. The cast fails if a form with that
        /// name has another type.
        /// </summary>
        internal virtual ActivationToolForm GetForm()
        {
            return (ActivationToolForm)Application.OpenForms["ActivationToolForm"];
        }

    }

}
