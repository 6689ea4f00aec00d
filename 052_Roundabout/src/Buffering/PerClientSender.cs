/*
 * Buffers outgoing data as framed packets in a list per client, and sends and empties that
 * client's list when a sender thread picks the client. Enqueue frames the data once and appends
 * the same frame to each destination's list under the dictionary lock. SendPendingTo removes the
 * list, then writes each frame to the socket while holding the client's socket lock. A client that
 * has an entry in the dictionary still has data not yet taken for sending, and the two wait
 * methods poll for exactly that.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Roundabout;
using Protocol;

namespace Buffering
{
    /// <summary>
    /// Keeps framed packets per client and sends them all when the client's turn comes
    /// </summary>
    class PerClientSender : MultiThreadSender
    {
        /// <summary>
        /// Pending frames per client, in enqueue order; a client has an entry only while it has
        /// frames not yet taken. Enqueue, SendPendingTo and the removal paths lock on this
        /// dictionary, because callers and sender threads share it.
        /// </summary>
        Dictionary<Client, List<byte[]>> mClientData;

        /// <summary>
        /// Single-thread form: the base constructor sets AllowSpawnThreads to true first, so it is
        /// turned off here to keep the pool at one thread.
        /// </summary>
        public PerClientSender(string aLogName) : base(1, aLogName)
        {
            AllowSpawnThreads = false;
            mClientData = new Dictionary<Client, List<byte[]>>();
        }
        public PerClientSender(int aSenderThreads, string aLogName) : base(aSenderThreads, aLogName)
        {
            AllowSpawnThreads = true;
            mClientData = new Dictionary<Client, List<byte[]>>();
        }

        /// <summary>
        /// Accepts any status except Offline, so a client still in Handshake also gets data queued
        /// and sent, whereas the base rule requires Online.
        /// </summary>
        protected override bool CanSend2(Client c)
        {
            return !(c.Status == ClientConnectionStatus.Offline);
        }

        protected override void RemoveClientData(Client c)
        {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "InternalSender.RemoveDataOfClient(" + c + ")");
            lock (mClientData)
            {
                if (mClientData.ContainsKey(c))
                {
                    mClientData.Remove(c);
                }
            }
        }

        protected override void ClearPending()
        {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "InternalSender.ClearAllData()");
            lock (mClientData)
            {
                mClientData.Clear();
            }
        }

        protected override void Enqueue(byte[] aData, Client[] aDestinations)
        {
            PacketProtocol.PacketBuilder lBuilder = new PacketProtocol.PacketBuilder(0);
            lBuilder.Append(aData);
            // The frame is built once and the same array goes into every destination's list, so a
            // send to 3 clients stores one frame referenced 3 times.
            byte[] lFrame = lBuilder.Finish();
            lock (mClientData)
            {
                foreach (Client lDest in aDestinations)
                {
                    if (!mClientData.ContainsKey(lDest))
                    {
                        mClientData.Add(lDest, new List<byte[]>());
                    }
                    mClientData[lDest].Add(lFrame);
                }
            }
        }

        protected override void SendPendingTo(Client dest)
        {
            List<byte[]> dataList;
            bool lCont = false;
            // Repeats until the client has no entry: frames enqueued while a batch is being
            // written create a new entry, and the next pass sends them. A null Connection ends the
            // loop and leaves any frames in the dictionary.
            while (!lCont)
            {
                lock (dest.SocketSyncObj)
                {
                    if (dest.Connection == null)
                    {
                        Logger.LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "InternalSender.SendDataOfClient(" + dest + ") dest.Connection == null");
                        lCont = true;
                        continue;
                    }
                    lock (mClientData)
                    {
                        if (!mClientData.ContainsKey(dest))
                        {
                            lCont = true;
                            continue;
                        }
                        dataList = mClientData[dest];
                        // The entry is removed before writing so that Enqueue starts a fresh list
                        // for new data and HasPendingData reports false as soon as the batch is
                        // taken.
                        mClientData.Remove(dest);
                    }
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        byte[] lPacket = dataList[i];
                        // A failing Send throws out of this method; the base SendData catches it
                        // and raises SendFailed, and the frames of this batch are not put back.
                        dest.Connection.Client.Send(lPacket);
                    }
                }// end lock(dest)
            }// end while
        }

        /// <summary>
        /// Waits until all data of the client has been taken for sending, or the time runs out
        /// </summary>
        public void WaitUntilSent(Client c, int aWaitMs)
        {
            DateTime lStart = DateTime.Now;
            // Polls every 10 ms and returns once the client's entry is gone (taken, not
            // necessarily written) or aWaitMs has passed; an aWaitMs of 0 or less returns at once.
            while (HasPendingData(c) && (DateTime.Now - lStart).TotalMilliseconds < aWaitMs)
            {
                Thread.Sleep(10);
            }
        }

        private bool HasPendingData(Client c)
        {
            lock (mClientData)
            {
                return mClientData.ContainsKey(c);
            }
        }

        /// <summary>
        /// Waits until all data has been taken for sending, or the time runs out
        /// </summary>
        public void WaitUntilAllSent(int aWaitMs)
        {
            DateTime lStart = DateTime.Now;
            // Same polling as WaitUntilSent, but waits until the dictionary holds no entry for any
            // client.
            while (mClientData.Count != 0 && (DateTime.Now - lStart).TotalMilliseconds < aWaitMs)
            {
                Thread.Sleep(10);
            }
        }
    }
}
