/*
 * Runs queued event invocations on one shared background thread whose life is reference-counted
 * across users. The first Init creates the queue, the wake-up signal and the thread. Raise appends
 * under the list lock and signals, and the thread takes the whole queue and invokes each entry in
 * order. When Release brings the count to zero, the thread is told to stop and woken so it exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Roundabout {
    public static class ThreadedEventRaiser {
        private static volatile int s_users = 0;
        private static Thread s_thread;
        private static List<ThreadedEvent> s_list;
        private static AutoResetEvent s_wakeUpEvent;
        private static volatile bool s_running = false;
        public static void Init() {
            // Only the call that takes the count from 0 to 1 starts the thread. Later calls only
            // add to the count.
            if(++s_users == 1) {
                s_running = true;
                s_wakeUpEvent = new AutoResetEvent(false);
                s_list = new List<ThreadedEvent>();
                s_thread = new Thread(thread);
                s_thread.IsBackground = true;
                s_thread.Name = "ThreadedEventRaiser";
                s_thread.Start();
            }
        }
        public static void Release() {
            int useCount = --s_users;
            if(useCount == 0) {
                s_running = false;
                s_wakeUpEvent.Set();
            } else if(useCount < 0) {
                s_users = 0;
            }
        }
        public static void Raise(ThreadedEvent e) {
            lock(s_list)
                s_list.Add(e);
            s_wakeUpEvent.Set();
        }
        static private void thread() {
            while(s_running) {
                // The 10 ms timeout lets the loop see s_running turn false. Several Set calls
                // before a wait wake it only once, which is why the whole list is drained each
                // time.
                bool eventReceived = s_wakeUpEvent.WaitOne(10);
                if(eventReceived) {
                    ThreadedEvent[] events;
                    lock(s_list) {
                        // Handlers run outside the lock, so a handler can call Raise without
                        // blocking.
                        events = s_list.ToArray();
                        s_list.Clear();
                    }
                    // Invoke events
                    foreach(ThreadedEvent e in events) {
                        try {
                            e.Invoke();
                        } catch(Exception ex) {
                            Logger.LoggerClient.Log.LogWarning("Roundabout", "Threaded event invoke exception: " + ex.ToString());
                        }
                    }
                }
            }
        }
    }
}
