using System;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Exceptions
{
    /// <summary>
    /// Error code groups of the activation tool (see ErrorCodes).
    /// </summary>
    public enum EServerResponseType
    {
        ValidationResult = ErrorCodes.ActivationToolCode
    }

    /// <summary>
    /// Sub codes of the activation tool's own errors (see ErrorCodes.ActivationTool).
    /// </summary>
    public enum EProcessesValidationResult
    {
        Misc = ErrorCodes.Common.UnspecifiedError,
        CantReadLicense = ErrorCodes.ActivationTool.CannotReadLicense,
        CantDeleteLicense = ErrorCodes.ActivationTool.CannotDeleteLicense,
        CantDeleteInstallationFile = ErrorCodes.ActivationTool.CannotDeleteInstallationFile,
        CantCreateLicenseFolder = ErrorCodes.ActivationTool.CannotCreateLicenseFolder,
        CantSaveInstallationFile = ErrorCodes.ActivationTool.CannotUpdateInstallationsFile,
        UserCancel = ErrorCodes.ActivationTool.OfflineModeFlowCancel,
        InvalidLicenseCmId = ErrorCodes.ActivationTool.CMIDVerificationFailed,
        CantParseInstallationId = ErrorCodes.ActivationTool.CannotParseInstallationId,
        InvalidLicenseXml = ErrorCodes.ActivationTool.LicenseHasInvalidXml,
        InvalidLicenseSignature = ErrorCodes.ActivationTool.XmlSignatureVerificationFailed,
        CantCreateFolderOrAccessDenied = ErrorCodes.ActivationTool.CannotCreateInstallationsFileFolder,
        CantSaveLicense = ErrorCodes.ActivationTool.CannotSaveLicense,
        LicenseFolderAccessDenied = ErrorCodes.ActivationTool.NoAccessToLicensesFolder,
        InstallationFolderAccessDenied = ErrorCodes.ActivationTool.NoAccessToInstallationsFileFolder
    }

    /// <summary>
    /// An error with the code and sub code that the tool reports to the host in a ValidationResult.
    /// </summary>
    [Serializable]
    public class ErrorCodeException : Exception
    {
        private readonly int errorCode;
        private readonly int errorSubCode;

        public ErrorCodeException(int errorCode, int errorSubCode)
            : this(errorCode, errorSubCode, null, null)
        {
        }

        public ErrorCodeException(int errorCode, int errorSubCode, string message)
            : this(errorCode, errorSubCode, message, null)
        {
        }

        public ErrorCodeException(int errorCode, int errorSubCode, string message, Exception innerException)
            : base(message ?? string.Format("Error {0}/{1}.", errorCode, errorSubCode), innerException)
        {
            this.errorCode = errorCode;
            this.errorSubCode = errorSubCode;
        }

        public ErrorCodeException(EServerResponseType errorCode, EProcessesValidationResult errorSubCode)
            : this((int)errorCode, (int)errorSubCode)
        {
        }

        public ErrorCodeException(EServerResponseType errorCode, EProcessesValidationResult errorSubCode, string message, Exception innerException)
            : this((int)errorCode, (int)errorSubCode, message, innerException)
        {
        }

        public int ErrorCode
        {
            get { return errorCode; }
        }

        public int ErrorSubCode
        {
            get { return errorSubCode; }
        }
    }
}
