/*
 * Property keys, default numbers and enums for the TEM activity. Keys under Activities/TEM hold
 * user details as paths, while the shorter keys name per-test settings. Most settings have a
 * constant whose name shares the key's stem, such as PN_RetellRecordTime and RETELL_RecordTime.
 */
using System;

namespace GUICommon
{
    [Serializable]
    public class TEMActivity
    {
        public const string PN_Activity = "Activities/TEM";
        public const string PN_ActivityUserName = "Activities/TEM/UserName";
        public const string PN_ActivityUserGender = "Activities/TEM/Gender";
        public const string PN_ActivityUserID = "Activities/TEM/UserID";
        public const string PN_ActivityAttendance = "Activities/TEM/Attendance";
        public const string PN_ActivityInstitute = "Activities/TEM/Institute";
        public const string PN_DigitCount = "DigitCount";
        public const string PN_TestState = "TestState";
        public const string PN_RetellRecordTime = "RetellRecordTime";
        public const string PN_ImpromptuRecordTime = "ImpromptuRecordTime";
        public const string PN_ImpromptuReadTime = "ImpromptuReadTime";
        public const string PN_DialogReadTime = "DialogReadTime";
        public const string PN_DialogRecordTime = "DialogRecordTime";
        public const string PN_UserRole = "UserRole";
        public const string PN_CommentPrepareTime = "CommentPrepareTime";
        public const string PN_CommentRecordTime = "CommentRecordTime";
        public const string PN_ActivityType = "ActivityType";

        /// <summary>
        /// Default values held as plain integers with no unit stated; IMPROMPTU_ReadTime and
        /// COMMENT_PrepareTime are 240, and every other time value is 180.
        /// </summary>
        public const int ID_DigitCount = 14;
        public const int RETELL_RecordTime = 180;
        public const int IMPROMPTU_ReadTime = 240;
        public const int IMPROMPTU_RecordTime = 180;
        public const int DIALOG_ReadTime = 180;
        public const int DIALOG_RecordTime = 180;
        public const int COMMENT_RecordTime = 180;
        public const int COMMENT_PrepareTime = 240;

        /// <summary>
        /// Numbered from 0, unlike Enums.ActivityTypes where TEM4 is 14 and TEM8 is 15, so any
        /// mapping between the two must go by name, not by value.
        /// </summary>
        public enum ActivityType
        {
            TEM4 = 0,
            TEM8 = 1,
        }

        /// <summary>
        /// Values run without gaps from 0 to 20, so any integer in that range casts to a named
        /// state and anything outside it does not.
        /// </summary>
        public enum TestState
        {
            Idle = 0,
            AskingID = 1,
            AskingIDDone = 2,
            CloseView = 3,
            EnteringInstituteInfo = 4,
            RetellPlay = 5,
            RetellRecord = 6,
            RetellRecordingDone = 7,
            ImpromptuRead = 8,
            ImpromptuRecord = 9,
            ImpromptuRecordingDone = 10,
            DialogRead = 11,
            DialogRecord = 12,
            DialogRecordingDone = 13,
            InterpretENCH = 14,
            Interpret_Listen = 15,
            Interpret_Record = 16,
            InterpretCHEN = 17,
            TEM8Comment = 18,
            TEM8CommentPrepare = 19,
            TEM8CommentRecord = 20,
        }
    }
}
