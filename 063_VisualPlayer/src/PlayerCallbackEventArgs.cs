/*
 * Event data carrying one callback event value, set by the constructor and replaceable afterwards
 * through the writable Event property.
 */
using System;

namespace VisualPlayer
{
    public class PlayerCallbackEventArgs : System.EventArgs
    {
        private NCommon.TEventCallback type;

        public PlayerCallbackEventArgs(NCommon.TEventCallback typeParameter)
        {
            type = typeParameter;
        }

        public NCommon.TEventCallback Event
        {
            get { return type; }
            set { type = value; }
        }
    }
}
