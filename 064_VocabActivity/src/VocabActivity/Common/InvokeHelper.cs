/*
 * Runs delegates one at a time, in FIFO order, on a dedicated foreground STA thread. Invoke queues
 * work from other threads and signals the event. The worker waits up to 20 ms: on a timeout it
 * pumps Windows messages with DoEvents, and otherwise it dequeues one item and runs it. The event
 * object mre is both the wake-up signal and the lock that guards the queue and both flags. Close
 * stops the loop and drops pending work.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

namespace VocabActivity.Common
{
    public class InvokeHelper
    {
        private System.Threading.Thread thread;
        private bool threadstarted;
        private bool finish;
        private List<WorkItem> queue;
        private ManualResetEvent mre;
        public InvokeHelper()
        {
            // Invoke accepts work only while finish and threadstarted are both true; Close sets
            // both false.
            finish = true;
            mre = new ManualResetEvent(false);
            queue = new List<WorkItem>();
            threadstarted = true;
            thread = new System.Threading.Thread(ThreadMethod);
            // As a foreground thread it keeps the process alive until Close ends the loop.
            thread.IsBackground = false;
            // The apartment state must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
        public void Close()
        {
            lock (mre)
            {
                finish = false;
                queue.Clear();
                threadstarted = false;
                mre.Set();
            }
        }
        public void WaitAll()
        {
            while (true)
            {
                lock (mre)
                {
                    if (queue.Count == 0)
                        return;
                }
                // WaitAll returns as soon as the queue is empty; the last item is removed before
                // it runs, so it may still be executing.
                Thread.Sleep(10);
            }
        }
        public bool Invoke(Delegate d, params object[] args)
        {
            if (!thread.IsAlive)
                throw new InvalidOperationException("Worker thread is not alive!");
            // A call from the worker thread itself is refused with false rather than queued.
            if (Thread.CurrentThread.Equals(thread))
                return false;
            lock (mre)
            {
                if (!threadstarted || !finish)
                    return false;
                queue.Add(new WorkItem(d, args));
                mre.Set();
            }
            return true;
        }
        private void ThreadMethod()
        {
            while (threadstarted)
            {
                if (!mre.WaitOne(20))
                    Application.DoEvents();
                else
                {
                    WorkItem p = null;
                    lock (mre)
                    {
                        if (queue.Count == 0)
                        {
                            // The event is reset only when the queue is found empty, so one Set
                            // can drain several items over successive loops.
                            mre.Reset();
                            continue;
                        }
                        p = queue[0];
                        queue.RemoveAt(0);
                    }
                    try
                    {
                        if (p != null)
                            p.Callback.DynamicInvoke(p.Arguments);
                    }
                    catch (Exception)
                    { }
                }
            }
        }
        class WorkItem
        {
            public Delegate Callback;
            public object[] Arguments;
            public WorkItem(Delegate d, params object[] args)
            {
                this.Callback = d;
                this.Arguments = args;
            }
        }
    }
}
