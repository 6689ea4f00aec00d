/*
 * Carries one EventDisplayBasic notification: which control raised it (Control), what happened
 * (Event), and a long value (Parameter). Parameter holds NoParameter (-1) when the event has no
 * value. All three properties can be set, so a handler can change the instance it receives.
 */
namespace BasicDisplayControl
{
    public class MyEventArgs : System.EventArgs
    {
        #region Constants and Fields

        private EventTypeDisplayBasic type;

        private DBControlType controlmodifier;

        private long param;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The constructor takes the control first, then the event type, then the value, and stores
        /// each in its field as given.
        /// </summary>
        public MyEventArgs(DBControlType localControl, EventTypeDisplayBasic type, long parameter)
        {
            this.type = type;
            this.controlmodifier = localControl;
            this.param = parameter;
        }

        #endregion

        #region Properties

        public EventTypeDisplayBasic Event
        {
            get
            {
                return this.type;
            }

            set
            {
                this.type = value;
            }
        }

        public DBControlType Control
        {
            get
            {
                return this.controlmodifier;
            }

            set
            {
                this.controlmodifier = value;
            }
        }

        /// <summary>
        /// Holds the scaled position or time value, worked out by CtrlDisplayBasic before the event
        /// is raised.
        /// </summary>
        public long Parameter
        {
            get
            {
                return this.param;
            }

            set
            {
                this.param = value;
            }
        }

        #endregion
    }
}
