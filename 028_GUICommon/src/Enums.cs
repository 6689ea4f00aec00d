/*
 * Shared constants and enum codes for the GUI: an application name in plain and executable form, a
 * starting value, and enums for recording modes, activity kinds, custom message kinds, licensed
 * modules, products, session and UI lock states, and follow status. Every type is nested in one
 * class, so callers write Enums.ActivityTypes and so on.
 */
using System;

namespace GUICommon
{
    [Serializable]
    public class Enums
    {
        public const int GROUP_ID_STARTVAL = 100;
        public const string StudentUpdateApplicationName = "StudentUPDATE";
        public const string StudentUpdateApplicationNameExe = "StudentUPDATE.EXE";

        public enum ActivityRecordMode
        {
            None = 0,
            Record = 1,
            FreeRecord = 2,
        }

        /// <summary>
        /// Numbering starts at 1, so default(ActivityTypes), which is 0, matches no named member.
        /// TEM4 and TEM8 are 14 and 15 here, unlike 0 and 1 in TEMActivity.ActivityType.
        /// </summary>
        public enum ActivityTypes
        {
            SelfAccess = 1,
            WebBrowsing = 2,
            Tutoring = 3,
            ListeningComp = 4,
            Discussion = 5,
            ModelImitation = 6,
            ReadingPractice = 7,
            LaunchPad2 = 8,
            APTest = 9,
            Exam = 10,
            ScienceLab = 11,
            RoundTable = 12,
            CustomActivity = 13,
            TEM4 = 14,
            TEM8 = 15,
            Vocab = 16,
            Exercise = 17,
        }

        public enum GUICustomMessageType
        {
            RequestToChangeClassroom = 1,
            StudentLicenseException = 2,
            SoundSettingInfo = 3,
            TempfileRemove = 4,
            LogFileCollect = 5,
            RequestTestID = 6,
            TEMActivityRequest = 7,
        }

        /// <summary>
        /// Each member is a distinct power of two, so modules combine with bitwise OR; for example
        /// BasicSystem | Exam is 1 + 32 = 33.
        /// </summary>
        [Flags]
        public enum ModuleTypes
        {
            BasicSystem = 1,
            BasicLanguage = 2,
            AdvancedLanguage = 4,
            VideoStreaming = 8,
            BlackboardLMS = 16,
            Exam = 32,
            Voting = 64,
            Obsolete_Study1280 = 128,
            APExam = 256,
            ScienceLab = 512,
            Mp3 = 1024,
            TTS = 2048,
            Whiteboard = 4096,
        }

        /// <summary>
        /// Uses the same flag scheme as ModuleTypes but a different bit layout, with Whiteboard at
        /// 16 here and 4096 there, so values cannot be cast from one enum to the other.
        /// </summary>
        [Flags]
        public enum ModuleTypesNORSARIO
        {
            BasicSystem = 1,
            Grouping = 2,
            Player = 4,
            Video = 8,
            Whiteboard = 16,
            Exam = 32,
            VideoLive = 64,
            Blackboard = 128,
            Voting = 256,
        }

        /// <summary>
        /// Values are set explicitly and are not in declaration order, so compare by member, not by
        /// position.
        /// </summary>
        public enum ProductID
        {
            Study500 = 90,
            Study1100 = 63,
            Study1200 = 92,
            Study700 = 91,
            Study1280 = 93,
            StudyLiteStudent = 95,
            StudyPrimary = 96,
            NORSARIO = 59,
            NORSARIOStudent = 60,
        }

        public enum SessionStates
        {
            Idle = 0,
            Started = 1,
            Paused = 2,
            Ended = 3,
        }

        public enum UILockMode
        {
            None = 0,
            FreeModeLock = 1,
        }

        public enum UserFollowStatus
        {
            Idle = 0,
            Confused = 1,
            Lost = 2,
        }
    }
}
