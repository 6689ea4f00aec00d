/*
 * Spreads socket sends over a pool of worker threads and leaves storage of the data to subclasses.
 * SendToAll hands the data to the subclass through Enqueue, puts each sendable destination into a
 * shared client queue once, and wakes or starts workers. Each worker in SenderProc takes clients
 * from the queue, marks them as being handled so no two threads write to one client at once, and
 * calls the subclass's SendPendingTo. Setting Running to true starts the pool, which is capped at
 * 50 threads; when AllowSpawnThreads is set it can grow with extra threads that exit after 60 idle
 * seconds. Send errors are reported through SendFailed.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Roundabout;
using Concurrency;

namespace Protocol
{
    /// <summary>
    /// Version thar performs socket.send method in a separate thread(s)
    /// Idea: send(data, dest) -> 
    ///     try to find existing thread and get it to perform the task
    ///         case no thread found, create new one and have it perform the task
    /// </summary>
    abstract class MultiThreadSender
    {
        #region * Implementational

        /// <summary>
        /// How many senderthreads to hold in pool
        /// </summary>
        int sSenderThreads = 0;

        bool msbAllowSpawnThreads = true;

        /// <summary>
        /// Name for logging purposes
        /// </summary>
        string msLogName;

        /// <summary>
        /// Senders
        /// </summary>
        List<WorkerThread> cSenders;
        /// <summary>
        /// Clients whose data waits for a worker; TryEnqueue checks before adding, so a client is
        /// put in only when not already queued.
        /// </summary>
        ThreadSafeQueue<Client> cSendQueue;
        /// <summary>
        /// Clients a worker is sending to right now; TryEnqueue and SenderProc use it to keep each
        /// client on one thread.
        /// </summary>
        List<Client> cCurrentlyHandling;
        #endregion
        public void ClearQueue()
        {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.ClearQueue()");
            // Drops both the subclass's stored data and the queued clients; a send already running
            // in a worker is not stopped.
            this.ClearPending();
            lock (cSendQueue)
            {
                cSendQueue.Clear();
            }
        }
        protected abstract void ClearPending();

        protected abstract void Enqueue(byte[] aData, Client[] aDestinations);

        public MultiThreadSender(int aSenderThreads, string aLogName)
        {
            sSenderThreads = aSenderThreads;
            msLogName = aLogName;

            lastSend = DateTime.Now;

            cSenders = new List<WorkerThread>();
            cSendQueue = new ThreadSafeQueue<Client>();
            cCurrentlyHandling = new List<Client>();
            // Nothing is started here; setting Running to true later starts the pool, and subclass
            // constructors may change AllowSpawnThreads after this.
            Running = false;
            AllowSpawnThreads = true;
        }

        #region SendFailed - Event
        /// <summary>
        /// This event is raised when a client cannot be sent to
        /// </summary>
        public event DataSendFailedCallback SendFailed;
        #endregion

        #region -- Attributes --
        /// <summary>
        /// Per-instance lock object: the static counter, bumped once per instance by this
        /// initializer, makes each name distinct.
        /// </summary>
        string muLock = "MultiThreadSender" + glSenderCounter++ + ".mRunning";

        public bool Running
        {
            get
            {
                lock (muLock)
                {
                    return mbRunning;
                }
            }
            set
            {
                Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.Running current=" + mbRunning + " new=" + value);
                // Only a change of value acts; switching to true starts the pool, while switching
                // to false only clears the flag, which the SenderProc loops check in order to
                // stop.
                if (value != mbRunning)
                {
                    lock (muLock)
                    {
                        mbRunning = value;
                        if (mbRunning)
                        {
                            StartThreads();
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Tops the pool up to sSenderThreads: with 4 configured and 1 alive it starts 3, stopping
        /// early at 50. These threads get no idle timeout, so they run until Running goes false.
        /// </summary>
        private void StartThreads()
        {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.StartThreads()");
            int lCurrentThreads;
            lock (cSenders)
            {
                lCurrentThreads = cSenders.Count;
                Logger.LoggerClient.Log.LogInformation("Roundabout_Sender_" + msLogName, "Sender: Starting " + (sSenderThreads - lCurrentThreads) + " sender threads.");
                for (; lCurrentThreads < sSenderThreads; lCurrentThreads++)
                {
                    if (cSenders.Count >= 50)
                    {
                        Logger.LoggerClient.Log.LogWarning("Roundabout_Sender_" + msLogName, "Sender: 50 thread limit reahced!");
                        break;
                    }
                    WorkerThread lNewSender = new WorkerThread(new WorkerThread.ThreadBody(SenderProc));

                    lNewSender.Exited += new WorkerThread.ExitedHandler(SenderThreadExited);
                    lNewSender.OnIdle += new WorkerThread.IdleHandler(mThread_onIdle);

                    // Signalling before Start leaves the event set, so the new thread's first wait
                    // returns at once and it looks at the queue without needing another signal.
                    lNewSender.Signal();
                    lNewSender.Start();

                    cSenders.Add(lNewSender);
                }
            }
        }

        /// <summary>
        /// Adds one extra thread that exits after idleSecondsToExit seconds without work;
        /// SignalNThreads passes 60, giving a 60000 ms timeout.
        /// </summary>
        void StartThread(int idleSecondsToExit)
        {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.StartThread(idleSecondsToExit=" + idleSecondsToExit + ")");
            lock (cSenders)
            {
                Logger.LoggerClient.Log.LogInformation("Roundabout_Sender_" + msLogName, "Sender: Starting new sender thread. Total " + (cSenders.Count + 1) + " running after this");
                if (cSenders.Count >= 50)
                {
                    Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Thread limit exceeded");
                    Logger.LoggerClient.Log.LogWarning("Roundabout_Sender_" + msLogName, "Sender: 50 thread limit reahced!");
                    return;
                }

                WorkerThread lNewSender = new WorkerThread(new WorkerThread.ThreadBody(SenderProc));

                lNewSender.Exited += new WorkerThread.ExitedHandler(SenderThreadExited);
                lNewSender.OnIdle += new WorkerThread.IdleHandler(mThread_onIdle);

                lNewSender.Signal();
                lNewSender.SetIdleTimeout(idleSecondsToExit * 1000);
                lNewSender.Start();

                cSenders.Add(lNewSender);
            }
        }

        public void Send(Client aDestination, byte[] aData)
        {
            List<Client> llClients = new List<Client>();
            llClients.Add(aDestination);
            SendToAll(llClients, aData);
        }
        public void SendToAll(List<Client> aDestinations, byte[] aData)
        {
            // Nothing is stored or queued for a null or empty destination list or for null data.
            if (aDestinations == null || aDestinations.Count == 0 || aData == null)
            {
                return;
            }

            // Data is stored before clients are queued, so a worker that picks up a client can
            // find its data.
            Enqueue(aData, aDestinations.ToArray());

            // Only newly queued clients count; a client already waiting or being handled adds 0,
            // since its stored data is read when it is served.
            int countOfAdded = this.AddClientsToQueue(aDestinations);

            SignalNThreads(countOfAdded);
        }

        int AddClientsToQueue(List<Client> aDestinations)
        {
            int countOfAdded = 0;

            foreach (Client ldest in aDestinations)
            {
                if (TryEnqueue(ldest))
                {
                    countOfAdded++;
                }
            }

            return countOfAdded;
        }

        /// <summary>
        /// Returns true only when the client is newly added. It returns false for a client CanSend2
        /// rejects, one already being handled and one already waiting; data already passed to
        /// Enqueue is not removed here.
        /// </summary>
        public bool TryEnqueue(Client c)
        {
            if (!CanSend2(c))
            {
                // Don't support link-down case here
                // Discard data
                return false;
            }

            // Both checks and the enqueue run under one lock, so two callers cannot both queue the
            // same client.
            lock (cCurrentlyHandling)
            {
                if (cCurrentlyHandling.Contains(c))
                {
                    // We're already busy with sending data to this client. No need to enqueue.
                    return false;
                }
                else if (cSendQueue.Contains(c))
                {
                    return false;
                }
                else
                {
                    cSendQueue.Enqueue(c);
                    return true;
                }
            }
        }

        /// <summary>
        /// Signals pool threads in list order until threadsNeeded available ones have been counted.
        /// A thread is available when it has passed an idle check since its last work. Busy threads
        /// also get the signal, which stays set until their next wait.
        /// </summary>
        private void SignalNThreads(int threadsNeeded)
        {
            bool lAllThreadsAreBusy;
            lock (cSenders)
            {
                lAllThreadsAreBusy = cSenders.Count == 0;
                // For dynamic threading model (i.e. spawn new threads), check if there are any idle threads
                // and signal them
                for (int i = 0; (threadsNeeded > 0) && (i < cSenders.Count); i++)
                {
                    cSenders[i].Signal(); // All idle thread will start sending
                    if (cSenders[i].IsAvailable)
                    {
                        threadsNeeded--;
                    }
                }
                // Example: 3 clients newly queued, 2 threads, one of them available: 1 is counted
                // and 2 remain, so more threads are wanted.
                lAllThreadsAreBusy = lAllThreadsAreBusy || (threadsNeeded > 0);
                // Check If any threads are available.
                if (lAllThreadsAreBusy)
                {
                    Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " SignalNThreads: allThreadsBusy=" + lAllThreadsAreBusy + " mThreads.Count=" + cSenders.Count);
                    if (cSenders.Count == 0)
                    {
                        // No thread is alive, so the pool is refilled to its configured size;
                        // StartThreads takes the cSenders lock again, which Monitor locks allow on
                        // the same thread.
                        StartThreads();
                    }
                    else if (AllowSpawnThreads)
                    {
                        // lastSend is stamped whenever a thread passes its idle check, so threads
                        // are spawned only when no thread has been idle within the last 100 ms.
                        // Then one 60-second thread is started per missing thread, subject to the
                        // 50 cap.
                        if ((DateTime.Now - lastSend).TotalMilliseconds > 100)
                        {
                            for (int i = 0; i < threadsNeeded; i++)
                            {
                                // It takes 60 seconds for a thread to exit
                                StartThread(60);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the exiting worker's thread after its body ends; removing the worker keeps
        /// cSenders counting live threads, so later signals and refills see the real pool size.
        /// </summary>
        void SenderThreadExited(object sender, EventArgs args)
        {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.SenderThreadExited()");
            lock (cSenders)
            {
                cSenders.Remove((WorkerThread)sender);
            }
        }

        DateTime lastSend = DateTime.Now;
        void mThread_onIdle(object sender, EventArgs args)
        {
            lastSend = DateTime.Now;
        }

        /// <summary>
        /// Reginst client "link-up"
        /// </summary>
        /// <param name="aDestination"></param>
        public void QueueAndSignal(Client aDestination)
        {
            // Signals only when the client was newly queued; a client already waiting or being
            // handled needs no extra wake-up.
            if (this.TryEnqueue(aDestination))
            {
                SignalNThreads(1);
            }
        }

        /// <summary>
        /// Removes the client from the waiting queue but does not interrupt a send already running
        /// for it. With aRemoveData, the subclass also drops its stored data, inside the same queue
        /// lock.
        /// </summary>
        public void CancelSend(Client aClient, bool aRemoveData)
        {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.CancelSend(" + aClient + ", aRemoveData=" + aRemoveData + ")");
            Logger.LoggerClient.Log.LogInformation("Roundabout_Sender_" + msLogName, "Sender: Cancel sending for client " + aClient.ToString());
            lock (cSendQueue)
            {
                Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. mSendQueue.Contains(aClient)=" + cSendQueue.Contains(aClient));
                if (cSendQueue.Contains(aClient))
                {
                    cSendQueue.Remove(aClient);
                }
                if (aRemoveData)
                {
                    RemoveClientData(aClient);
                }
            }
        }
        protected abstract void RemoveClientData(Client aClient);
        /// <summary>
        /// Provides a possibility to perform last-minute checks before any data is sent
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanSend2(Client c)
        {
            // Default rule: only Online clients are queued or served. SenderProc checks it again
            // at dequeue time, since the status may change while the client waits.
            return c.Status == ClientConnectionStatus.Online;
        }

        void SenderProc(WorkerThread me)
        {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.SenderProc()");
            Client lDest = null;
            try
            {
                // Runs until the sender is switched off or this worker's own flag drops after its
                // idle timeout.
                while (Running && me.Running)
                {
                    // Wait for packets
                    bool lFetchNext = me.WaitForSignal(50);
                    // WaitForSignal returns true when signalled within 50 ms, and the inner loop
                    // then drains the queue client by client; a timeout goes straight to the idle
                    // check.
                    while (lFetchNext)
                    {
                        // Marks this worker busy, so SignalNThreads does not count it as
                        // available, and the idle timer starts over.
                        me.ResetIdle();
                        lock (cSendQueue)
                        {
                            if (cSendQueue.Count == 0)
                            {
                                //Another thread has obtained the last packet in queue.
                                lFetchNext = false;
                                break;
                            }
                            try
                            {
                                // Runs under the queue lock after the Count check; the catch
                                // covers a queue that was emptied anyway.
                                lDest = cSendQueue.Dequeue(); // return the client and removes it from queue; queue has no items -> throws an exception
                            }
                            catch (InvalidOperationException)
                            {
                                // Yes, this may happen if thread stop was done at critical timepoint.
                                Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiTreadSender.SenderProc() mSendQueue.Pop() threw exception!");
                                lFetchNext = false;
                                break;
                            }
                            // A client that left the Online rule while waiting is dropped from the
                            // queue without sending, and the data stored for it is not removed
                            // here.
                            if (!CanSend2(lDest))
                            {
                                Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.SenderProc() CanSend(dest)=false");

                                //Destination is gone 
                                lDest = null;
                                continue;
                            }
                            lock (cCurrentlyHandling)
                            {
                                if (cCurrentlyHandling.Contains(lDest))
                                {
                                    Logger.LoggerClient.Log.LogInformation("Roundabout_Sender_" + msLogName, "Sender: client already in CurrentlyHandling list " + lDest.ToString());
                                    Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.SenderProc() mCurrentlyHandling.Contains(dest)=true -> bad");
                                    // Should never happen!!
                                    lDest = null;
                                    continue;
                                }
                                // Registered before sending so that TryEnqueue does not queue this
                                // client again while this worker serves it.
                                cCurrentlyHandling.Add(lDest);
                            }
                        } // end of lock(mSendQueue)
                        // Do the real sending
                        SendData(lDest);
                        // Remove oneself from list :of handled clients
                        if (lDest != null)
                        {
                            lock (cCurrentlyHandling)
                            {
                                cCurrentlyHandling.Remove(lDest);
                            }
                        }
                        lDest = null;
                    }
                    // Runs after every wake-up or 50 ms timeout; it may end this worker's loop
                    // once the idle limit is passed, and otherwise raises OnIdle, which updates
                    // lastSend.
                    me.CheckIdle();
                } // end of while()
            }// end of try
            catch (Exception e)
            {
                Logger.LoggerClient.Log.LogInformation("Roundabout_Sender_" + msLogName, "Sender exception: " + e.ToString());
            }
            finally
            {
                // If an exception left the loop while a client was registered, it is unregistered
                // here so that client can be queued again.
                if (lDest != null)
                {
                    lock (cCurrentlyHandling)
                    {
                        cCurrentlyHandling.Remove(lDest);
                    }
                }
            }
        }
        /// <summary>
        /// Catches exceptions from the subclass's send so the worker keeps running; the client is
        /// reported through SendFailed, and nothing is retried here.
        /// </summary>
        void SendData(Client dest)
        {
            try
            {
                SendPendingTo(dest);
            }
            catch (Exception e)
            {
                Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "MultiThreadSender.SendData(" + dest + ") Exception!");
                Logger.LoggerClient.Log.LogWarning("Roundabout_Sender_" + msLogName, "Sender: sending failed for client (" + dest.ToString() + ")");

                if (SendFailed != null)
                {
                    SendFailed(dest, e);
                }
            }
        }
        protected abstract void SendPendingTo(Client dest);
        /// <summary>
        /// Read by SignalNThreads; when false, the pool only grows from zero back to its configured
        /// size.
        /// </summary>
        public bool AllowSpawnThreads
        {
            set
            {
                msbAllowSpawnThreads = value;
            }
            get
            {
                return msbAllowSpawnThreads;
            }
        }
        static int glSenderCounter = 0;
        bool mbRunning = false;
    }

}
