using System;

namespace Roundabout
{
    public class ThreadedEvent
    {
        public System.MulticastDelegate Delegate;      // The delegate for the event
        public object[] Arguments;          // The arguments to pass to the delegate

        public ThreadedEvent(System.MulticastDelegate delegat, params object[] args)
        {
            Delegate = delegat;
            Arguments = args;
        }

        public void Invoke()
        {
            if (Delegate != null)
            {
                Delegate.DynamicInvoke(Arguments);
            }
        }
    }
}
