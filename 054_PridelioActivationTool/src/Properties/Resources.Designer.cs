namespace Pridelio.ActivationTool.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings and images of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Pridelio.ActivationTool.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string FormTitle
        {
            get { return ResourceManager.GetString("FormTitle", resourceCulture); }
        }

        internal static string ActivateBtnTitle
        {
            get { return ResourceManager.GetString("ActivateBtnTitle", resourceCulture); }
        }

        internal static string ReactivateBtnTitle
        {
            get { return ResourceManager.GetString("ReactivateBtnTitle", resourceCulture); }
        }

        internal static string BindBtnTitle
        {
            get { return ResourceManager.GetString("BindBtnTitle", resourceCulture); }
        }

        internal static string CancelBtnTitle
        {
            get { return ResourceManager.GetString("CancelBtnTitle", resourceCulture); }
        }

        internal static string ActivationHeaderText
        {
            get { return ResourceManager.GetString("ActivationHeaderText", resourceCulture); }
        }

        internal static string ReactivationHeaderText
        {
            get { return ResourceManager.GetString("ReactivationHeaderText", resourceCulture); }
        }

        internal static string CancellationHeaderText
        {
            get { return ResourceManager.GetString("CancellationHeaderText", resourceCulture); }
        }

        internal static string BindingHeaderText
        {
            get { return ResourceManager.GetString("BindingHeaderText", resourceCulture); }
        }

        internal static string ActivationOfflineModeMessageText
        {
            get { return ResourceManager.GetString("ActivationOfflineModeMessageText", resourceCulture); }
        }

        internal static string ReactivationOfflineModeMessageText
        {
            get { return ResourceManager.GetString("ReactivationOfflineModeMessageText", resourceCulture); }
        }

        internal static string CancellationOfflineModeMessageText
        {
            get { return ResourceManager.GetString("CancellationOfflineModeMessageText", resourceCulture); }
        }

        internal static string UninstallationOfflineModeMessageText
        {
            get { return ResourceManager.GetString("UninstallationOfflineModeMessageText", resourceCulture); }
        }

        internal static string BindingNoConnectionMessageText
        {
            get { return ResourceManager.GetString("BindingNoConnectionMessageText", resourceCulture); }
        }

        internal static string AskLicenseMessageText
        {
            get { return ResourceManager.GetString("AskLicenseMessageText", resourceCulture); }
        }

        internal static string LicenseValidationMessageText
        {
            get { return ResourceManager.GetString("LicenseValidationMessageText", resourceCulture); }
        }

        internal static string InputTokenMessageText
        {
            get { return ResourceManager.GetString("InputTokenMessageText", resourceCulture); }
        }

        internal static string InputInstallationIdMessageText
        {
            get { return ResourceManager.GetString("InputInstallationIdMessageText", resourceCulture); }
        }

        internal static string InstallationIdValidationMessageText
        {
            get { return ResourceManager.GetString("InstallationIdValidationMessageText", resourceCulture); }
        }

        internal static string TokenValidationMessageText
        {
            get { return ResourceManager.GetString("TokenValidationMessageText", resourceCulture); }
        }

        internal static string SaveRequestMessageText
        {
            get { return ResourceManager.GetString("SaveRequestMessageText", resourceCulture); }
        }

        internal static string RequestNotSavedMessageText
        {
            get { return ResourceManager.GetString("RequestNotSavedMessageText", resourceCulture); }
        }

        internal static string ErrorSaveRequest
        {
            get { return ResourceManager.GetString("ErrorSaveRequest", resourceCulture); }
        }

        internal static string ErrorSaveLicense
        {
            get { return ResourceManager.GetString("ErrorSaveLicense", resourceCulture); }
        }

        internal static string RetryBtnTitle
        {
            get { return ResourceManager.GetString("RetryBtnTitle", resourceCulture); }
        }

        internal static string OfflineBtnTitle
        {
            get { return ResourceManager.GetString("OfflineBtnTitle", resourceCulture); }
        }

        internal static string YesBtnTitle
        {
            get { return ResourceManager.GetString("YesBtnTitle", resourceCulture); }
        }

        internal static string NoBtnTitle
        {
            get { return ResourceManager.GetString("NoBtnTitle", resourceCulture); }
        }

        internal static string OkBtnTitle
        {
            get { return ResourceManager.GetString("OkBtnTitle", resourceCulture); }
        }

        internal static string SaveBtnTitle
        {
            get { return ResourceManager.GetString("SaveBtnTitle", resourceCulture); }
        }

        internal static string CancelFlowBtnTitle
        {
            get { return ResourceManager.GetString("CancelFlowBtnTitle", resourceCulture); }
        }

        internal static Bitmap BackgroundSmall
        {
            get { return (Bitmap)ResourceManager.GetObject("BackgroundSmall", resourceCulture); }
        }

        internal static Bitmap BackgroundLarge
        {
            get { return (Bitmap)ResourceManager.GetObject("BackgroundLarge", resourceCulture); }
        }

        internal static Bitmap button_background
        {
            get { return (Bitmap)ResourceManager.GetObject("button_background", resourceCulture); }
        }

        internal static Bitmap button_background_small
        {
            get { return (Bitmap)ResourceManager.GetObject("button_background_small", resourceCulture); }
        }
    }
}
