/*
 * Wraps one background thread that runs a supplied body, together with the signalling and idle
 * tracking that body uses. The body waits on an auto-reset event set by Signal, calls ResetIdle
 * when it gets work and CheckIdle when it goes back to waiting. CheckIdle stamps when idling began
 * and, once an idle timeout set by SetIdleTimeout is exceeded, clears Running so the body's loop
 * ends. Exited is raised from the thread when the body returns or throws. Start creates a new
 * thread each time, so an instance can be launched again.
 */
using System;
using System.Threading;

namespace Protocol
{
    /// <summary>
    /// This thead implementation is only ment to hold ONE thread. It can be
    /// re-launched though.
    /// </summary>
    class WorkerThread
    {
        #region Constructors and Destructors

        public WorkerThread(ThreadBody senderproc)
        {
            msr = senderproc;
            // Auto-reset: one Set releases a single WaitOne and then clears, and a Set with no
            // waiter stays set until the next wait.
            waitForData = new AutoResetEvent(false);
            lastDataWasSent = DateTime.MaxValue;
            // MinValue means busy or not yet idle, so a new worker is not available until its
            // first idle check.
            lastReadBackTime = DateTime.MinValue;

            mbRunning = false;
        }
        #endregion

        #region -- Attributes --
        public event ExitedHandler Exited;
        public void Start()
        {
            this.MarkActive();
            mbRunning = true;
            mthrSenderThread = new Thread(Run);
            mthrSenderThread.IsBackground = true;
            mthrSenderThread.Name = "SenderThread";
            mthrSenderThread.Start();
        }
        public void Stop()
        {
            if (mthrSenderThread != null)
            {
                // The abort reaches Run as a ThreadAbortException, which is caught there only for
                // workers with an idle limit; Exited is raised either way.
                mthrSenderThread.Abort();
            }
            mthrSenderThread = null;
            mbRunning = false;
        }
        /// <summary>
        /// called whenever there has been some activity. 
        /// </summary>
        public void MarkActive()
        {
            lastDataWasSent = DateTime.Now;
        }
        public void CheckIdle()
        {
            // The first check after ResetIdle records when idling began, and later checks measure
            // from it. Example: with a 60000 ms timeout, idling from T and checks about every 50
            // ms, the first check after T+60 s clears mbRunning and skips OnIdle.
            if (lastReadBackTime.Equals(DateTime.MinValue))
            {
                lastReadBackTime = DateTime.Now;
            }
            if (bLimitIdleTime && DateTime.Now - lastReadBackTime > iIdleTime)
            {
                mbRunning = false;
                return;
            }
            if (OnIdle != null)
            {
                // Raised on every idle check that does not end the thread; the sender uses it to
                // stamp lastSend.
                OnIdle(this, null);
            }
        }
        public void ResetIdle()
        {
            lastReadBackTime = DateTime.MinValue;
        }
        /// <summary>
        /// Sets idle time limit for thread. 
        /// </summary>
        /// <param name="ms">Idle time (milliseconds)</param>
        public void SetIdleTimeout(int ms)
        {
            bLimitIdleTime = true;
            iIdleTime = new TimeSpan(0, 0, 0, 0, ms);
        }
        public bool IsAvailable
        {
            get
            {
                // True from an idle check until the next ResetIdle, that is, while the body waits
                // rather than works.
                return lastReadBackTime != DateTime.MinValue;
            }
        }
        /// <summary>
        /// Currently only signals waitForData
        /// </summary>
        public void Signal()
        {
            waitForData.Set();
        }
        /// <summary>
        /// Wait for data
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        public bool WaitForSignal(int ms)
        {
            // True when signalled within ms milliseconds, false on timeout; a successful wait
            // clears the event.
            return waitForData.WaitOne(ms);
        }
        public bool Running
        {
            get
            {
                return mbRunning;
            }
        }
        #endregion

        #region Other Methods

        // <summary>
        // Thread's main method. Upon exit, it must take care of cleanup
        // </summary>
        private void Run()
        {
            try
            {
                try
                {
                    msr(this);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    if (!bLimitIdleTime)
                    {
                        // Rethrow, if we really are not expecting it
                        throw;
                    }
                }
            }
            finally
            {
                // Raise events
                if (Exited != null)
                {
                    // Raised in finally on the worker's own thread, so listeners hear of every
                    // exit, including one caused by an exception from the body.
                    Exited(this, null);
                }
            }
        }

        public delegate void ExitedHandler(object sender, EventArgs args);
        public delegate void IdleHandler(object sender, EventArgs args);
        public delegate void ThreadBody(WorkerThread me);
        #endregion
        private ThreadBody msr;
        bool bLimitIdleTime = false;
        private Thread mthrSenderThread;
        private bool mbRunning;
        TimeSpan iIdleTime;
        DateTime lastReadBackTime;
        private AutoResetEvent waitForData;
        DateTime lastDataWasSent;
        public event IdleHandler OnIdle;
    }
}
