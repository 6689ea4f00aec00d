/*
 * Supplies fixed brand settings (names, registry paths, app-data and license file names,
 * background colors) through static read-only properties, and forwards image and color lookups to
 * a BitmapsStudy.BrandBitmapCollection. The two registry paths hold a "#POSTFIX#" placeholder that
 * is replaced on every read with a static postfix set through PostFix, so that postfix must be set
 * before those paths are read. Image lookups need an instance built with an AppType. GetObject
 * then passes the requested enum value, converted by its integer value, to the collection that
 * instance created.
 */
using System;
using System.Drawing;

namespace Brand
{
    public enum BrandType : int
    {
        Pridelio = 0,
        NORSARIO = 1,
    };

    /// <summary>
    /// GetObject converts these members to BitmapsStudy.BrandPropertyType by number, so the numeric
    /// values matter. Inserting or reordering a member shifts every implicit value after it and
    /// changes which item is requested.
    /// </summary>
    public enum BrandPropertyType : int
    {
        CompanyLogo = 0,
        HeaderShort = 1,
        HeaderLong = 2,
        /// <summary>
        /// With no initializer, AppClose takes 3, and each following member counts up by one to
        /// BGPlayerAndChat = 14. The values 15 to 17 have no member.
        /// </summary>
        AppClose,
        AppClosedown,
        AppCloseHighlight,
        AppCloseDisabled,
        AppMinimize,
        AppMinimizeDown,
        AppMinimizeHighlight,
        AppMinimizeDisabled,
        BGNone,
        BGChatOnly,
        BGPlayerOnly,
        BGPlayerAndChat,
        /// <summary>
        /// The explicit values 18, 20 and 22 leave 19, 21 and 23 to 26 with no member.
        /// </summary>
        IntercomColor = 18,
        ModelStudentColor = 20,
        TeacherControlColor = 22,
        /// <summary>
        /// Counting restarts here at 27, so the sequence ends with PlayerTab2Back = 66.
        /// </summary>
        PlayerButtonU = 27,
        PlayerButtonUH,
        PlayerButtonUD,
        PlayerButtonD,
        PlayerButtonDH,
        PlayerButtonDD,
        PlayerButtonG,
        CallButtonU,
        CallButtonUH,
        CallButtonUD,
        CallButtonD,
        CallButtonDH,
        CallButtonDD,
        CallButtonG,
        MessageButtonU,
        MessageButtonUH,
        MessageButtonUD,
        MessageButtonG,
        PlayerBG,
        PlayerAndChatBG,
        PlayerDisplayDefaultBG,
        PlayerDisplayGraphBG,
        BGChat,
        BGChatPlayer,
        FollowLeftDisabled,
        FollowLeftNormal,
        FollowLeftHilit,
        FollowLeftActive,
        FollowCenterDisabled,
        FollowCenterNormal,
        FollowCenterHilit,
        FollowCenterActive,
        FollowRightDisabled,
        FollowRightNormal,
        FollowRightHilit,
        FollowRightActive,
        PlayerTab1Front,
        PlayerTab1Back,
        PlayerTab2Front,
        PlayerTab2Back,
        /// <summary>
        /// Jumps to 288, so Ivona is 289.
        /// </summary>
        BGSpeed = 288,
        Ivona = 289,
    };

    public class Brand
    {
        /// <summary>
        /// A constant, so BrandId reports Pridelio in every build of this class.
        /// </summary>
        private const BrandType _brandId = BrandType.Pridelio;
        private const string _brandName = "Pridelio";
        private const string _familyName = "Study";
        private const string _appName = "Student";
        /// <summary>
        /// Joins to "StudyStudent.Document".
        /// </summary>
        private const string _fileAssociateName = _familyName + _appName + ".Document";
        private const string _applicationName = "Study" + " " + _appName;
        private const string _defaultCulture = "en";
        /// <summary>
        /// Being a const, the string keeps the literal "#POSTFIX#". The RegistryMainPath and
        /// RegistryFullPath getters replace it.
        /// </summary>
        private const string _registryMainPath = @"Software\Pridelio\Study\" + _appName + "#POSTFIX#";
        private const string _registrySubPath = @"Settings";
        /// <summary>
        /// Gives Software\Pridelio\Study\Student#POSTFIX#\Settings, with the placeholder still
        /// present before replacement.
        /// </summary>
        private const string _registryFullPath = _registryMainPath + @"\" + _registrySubPath;
        private const string _applicationDataPath = @"\PRIDELIO\Study\" + _appName;
        private const string _applicationDataFileNameStart = "Student";
        private const string _applicationDataFileNameEnd = ".Settings";
        private const string _licenseFileName = "study.lic";
        private const string _licenseInstanceName = @"PRIDELIO\Study\" + _appName;
        private const string _fileDialogApplicationName = "CommonSD File Dialog";

        /// <summary>
        /// Static and shared by all readers of the registry paths. With the default empty value,
        /// the placeholder simply disappears, giving Software\Pridelio\Study\Student.
        /// </summary>
        private static string _registryPostFix = "";

        public enum AppType
        {
            Default,
            Primary
        };

        /// <summary>
        /// Created once in the constructor and used by every GetObject call on this instance.
        /// </summary>
        private BitmapsStudy.BrandBitmapCollection _bbc;

        /// <summary>
        /// Maps this class's AppType to the BitmapsStudy one. Only Primary is mapped to Primary.
        /// Default, and any other integer cast to AppType, falls to DEFAULT.
        /// </summary>
        public Brand(AppType type)
        {
            // Every path of the switch below overwrites this initial value.
            BitmapsStudy.Study.AppType APPTYPE = BitmapsStudy.Study.AppType.DEFAULT;

            switch (type)
            {
                case AppType.Primary:
                    APPTYPE = BitmapsStudy.Study.AppType.Primary;
                    break;

                default:
                    APPTYPE = BitmapsStudy.Study.AppType.DEFAULT;
                    break;
            }

            _bbc = new BitmapsStudy.BrandBitmapCollection(APPTYPE);
        }


        public static BrandType BrandId { get { return _brandId; } }
        public static string BrandName { get { return _brandName; } }
        public static string FamilyName { get { return _familyName; } }
        public static string ApplicationName { get { return _applicationName; } }
        public static string FileAssociateName { get { return _fileAssociateName; } }
        public static string DefaultCulture { get { return _defaultCulture; } }
        /// <summary>
        /// Replaced on every read, so a later PostFix change affects later reads. For example,
        /// PostFix "2" yields Software\Pridelio\Study\Student2\Settings.
        /// </summary>
        public static string RegistryFullPath { get { return _registryFullPath.Replace("#POSTFIX#", _registryPostFix); } }
        public static string RegistryMainPath { get { return _registryMainPath.Replace("#POSTFIX#", _registryPostFix); } }
        public static string RegistrySubPath { get { return _registrySubPath; } }
        public static string ApplicationDataPath { get { return _applicationDataPath; } }
        public static string ApplicationDataFileNameStart { get { return _applicationDataFileNameStart; } }
        public static string ApplicationDataFileNameEnd { get { return _applicationDataFileNameEnd; } }
        public static string LicenseFileName { get { return _licenseFileName; } }
        public static string LicenseInstanceName { get { return _licenseInstanceName; } }
        public static Color ColorMenuTextBackground { get { return _colorMenuTextBG; } }
        public static Color ColorActiveTextBackground { get { return _colorMenuTextBG; } }
        public static Color ColorInActiveTextBackground { get { return _colorInActiveTextBG; } }
        public static string FileDialogApplicationName { get { return _fileDialogApplicationName; } }

        /// <summary>
        /// Write-only. It changes nothing until RegistryMainPath or RegistryFullPath is next read.
        /// </summary>
        public static string PostFix { set { _registryPostFix = value; } }


        /// <summary>
        /// Returns whatever the collection gives for a named member. An integer cast to
        /// BrandPropertyType that names no member skips the collection and returns null. For
        /// example, (BrandPropertyType)15 or 19 returns null.
        /// </summary>
        public object GetObject(BrandPropertyType index)
        {
            object obj = null;

            switch (index)
            {
                // Every member of BrandPropertyType is listed, so a member added to the enum
                // returns null until it is also added here.
                case BrandPropertyType.CompanyLogo:
                case BrandPropertyType.HeaderShort:
                case BrandPropertyType.HeaderLong:
                case BrandPropertyType.AppClose:
                case BrandPropertyType.IntercomColor:
                case BrandPropertyType.ModelStudentColor:
                case BrandPropertyType.TeacherControlColor:
                case BrandPropertyType.PlayerButtonU:
                case BrandPropertyType.PlayerButtonUH:
                case BrandPropertyType.PlayerButtonUD:
                case BrandPropertyType.PlayerButtonD:
                case BrandPropertyType.PlayerButtonDH:
                case BrandPropertyType.PlayerButtonDD:
                case BrandPropertyType.PlayerButtonG:
                case BrandPropertyType.CallButtonU:
                case BrandPropertyType.CallButtonUH:
                case BrandPropertyType.CallButtonUD:
                case BrandPropertyType.CallButtonD:
                case BrandPropertyType.CallButtonDH:
                case BrandPropertyType.CallButtonDD:
                case BrandPropertyType.CallButtonG:
                case BrandPropertyType.MessageButtonU:
                case BrandPropertyType.MessageButtonUH:
                case BrandPropertyType.MessageButtonUD:
                case BrandPropertyType.MessageButtonG:
                case BrandPropertyType.PlayerBG:
                case BrandPropertyType.PlayerAndChatBG:
                case BrandPropertyType.PlayerDisplayDefaultBG:
                case BrandPropertyType.PlayerDisplayGraphBG:
                case BrandPropertyType.BGChat:
                case BrandPropertyType.BGChatPlayer:
                case BrandPropertyType.FollowLeftDisabled:
                case BrandPropertyType.FollowLeftNormal:
                case BrandPropertyType.FollowLeftHilit:
                case BrandPropertyType.FollowLeftActive:
                case BrandPropertyType.FollowCenterDisabled:
                case BrandPropertyType.FollowCenterNormal:
                case BrandPropertyType.FollowCenterHilit:
                case BrandPropertyType.FollowCenterActive:
                case BrandPropertyType.FollowRightDisabled:
                case BrandPropertyType.FollowRightNormal:
                case BrandPropertyType.FollowRightHilit:
                case BrandPropertyType.FollowRightActive:
                case BrandPropertyType.PlayerTab1Front:
                case BrandPropertyType.PlayerTab1Back:
                case BrandPropertyType.PlayerTab2Front:
                case BrandPropertyType.PlayerTab2Back:
                case BrandPropertyType.AppMinimize:
                case BrandPropertyType.AppCloseDisabled:
                case BrandPropertyType.BGNone:
                case BrandPropertyType.BGChatOnly:
                case BrandPropertyType.BGPlayerOnly:
                case BrandPropertyType.BGPlayerAndChat:
                case BrandPropertyType.AppMinimizeDown:
                case BrandPropertyType.AppCloseHighlight:
                case BrandPropertyType.AppMinimizeHighlight:
                case BrandPropertyType.AppClosedown:
                case BrandPropertyType.AppMinimizeDisabled:
                case BrandPropertyType.BGSpeed:
                case BrandPropertyType.Ivona:
                    // The cast keeps the integer value, so IntercomColor asks the collection for
                    // item 18 and Ivona for item 289.
                    obj = _bbc.GetObject((BitmapsStudy.BrandPropertyType)index);
                    break;
            }

            return obj;
        }

        /// <summary>
        /// The three-argument FromArgb sets alpha to 255, so both colors are fully opaque.
        /// ColorMenuTextBackground and ColorActiveTextBackground both return this field.
        /// </summary>
        private static Color _colorMenuTextBG = Color.FromArgb(229, 240, 250);
        /// <summary>
        /// Returned by ColorInActiveTextBackground.
        /// </summary>
        private static Color _colorInActiveTextBG = Color.FromArgb(179, 210, 239);
    }
}
