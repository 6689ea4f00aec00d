/*
 * String keys for properties, some as slash-separated paths and some as plain names, plus the
 * separator for splitting the content key list stored under one key.
 */
using System;

namespace GUICommon
{
    [Serializable]
    public class PropertyNames
    {
        public const string UILockMode = "UserInterface/LockMode";
        public const string ActivityRecordMode = "activity_record_mode";
        public const string ActionRecordVoip = "action_record_voip";
        public const string PN_CLASSROOMNAME = "ClassroomName";

        public class DRMStates
        {
            public const string ContentKeyList = "Pictures/Data";
            public const string ContentKeyListSeparator = "|";
        }
    }
}
