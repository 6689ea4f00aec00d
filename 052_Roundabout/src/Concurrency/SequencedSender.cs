/*
 * Sends packets kept in one shared, numbered history instead of copies per client. Enqueue stamps
 * each packet with the next sequence number and its destinations. SendPendingTo asks the history
 * for a client's packets given the last sequence that client got, writes them in order, and
 * records each sent number in the client's LastSentSequence. Removing a client does nothing here,
 * because each client's progress is tracked by that number.
 */
using System.Collections.Generic;
using Roundabout;
using Protocol;
using Listening;

namespace Concurrency
{
    class SequencedSender : MultiThreadSender
    {
        int msgnum_InternalSenderSeqNumber = 0;
        PacketHistory mMessageQueue = new PacketHistory();

        public SequencedSender(int aSenderThreads, string aLogName) : base(aSenderThreads, aLogName)
        {
        }
        protected override void ClearPending()
        {
            lock (mMessageQueue)
            {
                mMessageQueue.Clear();
            }
        }
        protected override void Enqueue(byte[] aData, Client[] aDestinations)
        {
            OutgoingPacket lNewItem;
            lock (mMessageQueue)
            {
                // Pre-increment under the queue lock, so the first packet gets 1, the next 2, and
                // numbers are unique and rising; ClearPending empties the history but does not
                // reset the counter.
                lNewItem = new OutgoingPacket(++msgnum_InternalSenderSeqNumber, aData, aDestinations);
                mMessageQueue.Add(lNewItem);
            }
        }

        protected override void RemoveClientData(Client aClient)
        {
            // Do nothing. Let SendPendingTo() handle this
        }

        protected override void SendPendingTo(Client dest)
        {
            List<OutgoingPacket> dataList;

            //While client's dest.LastSentSequence is behind the queue
            //  Get the latest item
            //  Send the actual packet over socket
            bool lCont = false;
            // Loops until the history returns no packets for this client or its Connection is
            // null, so packets added while a batch is being written are picked up on the next
            // pass.
            while (!lCont)
            {
                lock (dest.SocketSyncObj)
                {
                    if (dest.Connection == null)
                    {
                        lCont = true;
                        continue;
                    }
                    //Get latest item
                    lock (mMessageQueue)
                    {
                        if (!mMessageQueue.TryGetPackets(dest.LastSentSequence, dest, out dataList))
                        {
                            lCont = true;
                            continue;
                        }
                    }
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        OutgoingPacket diItem = dataList[i];
                        dest.Connection.Client.Send(diItem.packet);

                        // Save most recent sequencenumber to this client
                        dest.LastSentSequence = diItem.SequenceNumber;
                    }
                }// end lock(dest)
            }// end while
        }
        public int CurrentSequenceNum
        {
            get
            {
                return msgnum_InternalSenderSeqNumber;
            }
        }
    }
}
