/*
 * Defines numeric error codes on two levels. The top-level constants name a category from 0 to 6.
 * Each nested class holds the detail codes for one category, and each group keeps to its own
 * hundred: Common 0–2, Token 100s, Installation 200s, ResignedLicense 300s, User 400s,
 * ActivationTool 500s. ValidationResult starts with the Common category and its NoError code, so
 * success reads as category 0 with detail 0.
 */
namespace Pridelio.Shared
{
    public class ErrorCodes
    {
        /// <summary>
        /// NoError is 0, the same as CommonCode, so a fresh ValidationResult reads as 0/0 until a
        /// failure is recorded.
        /// </summary>
        public class Common
        {
            public const int NoError = 0;
            public const int UnspecifiedError = 1;
            public const int InvalidCredentials = 2;
        }
        /// <summary>
        /// Because each group uses a separate hundred, every detail code shown is distinct across
        /// groups, even where member names repeat, as with Token.IsEmpty (102) and
        /// ResignedLicense.IsEmpty (301).
        /// </summary>
        public class Token
        {
            public const int IsNotValid = 100;
            public const int DoesNotExist = 101;
            public const int IsEmpty = 102;
            public const int ActivationsLimit = 103;
            public const int NotValidForThisProduct = 104;
            public const int IsUsedForAnotherUser = 105;
            public const int AlreadyBound = 106;
            public const int IsBlocked = 107;
        }
        public class Installation
        {
            public const int Exist = 200;
            public const int NotExist = 201;
            public const int MoreThanOneExist = 202;
            public const int IsSignedWithAnotherMachineKey = 203;
            public const int SigningFailed = 204;
            public const int AlreadyCancelled = 205;
        }
        public class ResignedLicense
        {
            public const int NotValidXML = 300;
            public const int IsEmpty = 301;
        }
        public class User
        {
            public const int NameIsEmpty = 400;
            public const int PasswordIsEmpty = 401;
            public const int AuthenticationFailed = 402;
            public const int AccountIsDeleted = 403;
            public const int NameIsInvalid = 404;
        }
        public class ActivationTool
        {
            public const int CannotConnectToWS = 500;
            public const int CannotReadLicense = 501;
            public const int CannotDeleteLicense = 502;
            public const int GeneratedLicenseVerificationFailed = 503;
            public const int CannotDeleteInstallationFile = 504;
            public const int InstallationFileMissingId = 505;
            public const int CannotReadCMID = 506;
            public const int CannotCreateLicenseFolder = 507;
            public const int CannotUpdateInstallationsFile = 508;
            public const int RequestFileGenerated = 509;
            public const int OfflineModeFlowCancel = 510;
            public const int InvalidResponseFromWS = 511;
            public const int CMIDVerificationFailed = 512;
            public const int CannotParseInstallationId = 513;
            public const int LicenseHasInvalidXml = 514;
            public const int XmlSignatureVerificationFailed = 515;
            public const int CannotCreateInstallationsFileFolder = 516;
            public const int CannotSaveLicense = 517;
            public const int NoAccessToLicensesFolder = 518;
            public const int NoAccessToInstallationsFileFolder = 519;
        }
        /// <summary>
        /// These values go in ValidationResult.ErrorCode, while the nested classes supply
        /// ErrorSubCode and are matched by name; for example, a blocked token is ErrorCode 1
        /// (TokenCode) with ErrorSubCode 107 (Token.IsBlocked).
        /// </summary>
        public const int CommonCode = 0;
        public const int TokenCode = 1;
        public const int InstallationCode = 2;
        public const int ResignedLicenseCode = 3;
        public const int UserCode = 4;
        public const int ActivationToolCode = 5;
        public const int OfflineCode = 6;
    }
}
