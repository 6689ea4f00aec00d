/*
 * The worker threads of a file transfer and the setters the factories use.
 * Data goes over multicast UDP as datagrams [transfer id][position][bytes], and over TCP as
 * frames [position][length][bytes] on the connection the receiver opened with the handshake.
 * The send side walks the phases: CollectClients, then CollectMissing (every receiver reports its
 * missing pieces), then Send (the pieces anyone misses), and back to CollectMissing until all
 * receivers are Completed.
 */
using App.FileTransfer;
using Buffering;
using SYNEVEL.FileUtility;
using Logger;
using Networking;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FileShares
{
    internal partial class FileTransfer2
    {
        public void SetFilename(string a_Filename)
        {
            filename = a_Filename;
            fullFilename = a_Filename;
        }

        public void SetMyId(int a_Id)
        {
            myId = a_Id;
        }

        public void SetRemoteId(int a_Id)
        {
            remoteId = a_Id;
        }

        public void SetTimeout(int a_Timeout)
        {
            timeout = a_Timeout;
        }

        public void SetSaveTo(FileStream a_Stream)
        {
            saveTo = a_Stream;
        }

        private void SendAbort(object a_Client)
        {
            owner.RemoveClient(this, a_Client);
        }

        private void SendContinue()
        {
            owner.ContinueTransfer(this);
        }

        private void PauseCallback()
        {
            Pause(true);
        }

        /// <summary>
        /// Stops sending or marks the receive paused; a_SendPause also tells the peer.
        /// </summary>
        public void Pause(bool a_SendPause)
        {
            SetStatus(FileTransferStatus.Paused);
            if (a_SendPause)
            {
                RequestPause();
            }
        }

        /// <summary>
        /// Receive side: writes one piece into SaveTo and records it; once nothing is missing the
        /// owner checks the hash.
        /// </summary>
        private void WriteData(byte[] a_Data, int a_Index, int a_Length, int a_Position)
        {
            FileStream stream = saveTo;
            if (stream == null || a_Position < 0 || status == FileTransferStatus.Completed)
            {
                return;
            }
            stream.Position = a_Position;
            stream.Write(a_Data, a_Index, a_Length);
            tracker.Add(a_Position, a_Length);
            Position = a_Position + a_Length;
            ProcessedBytes = Math.Min(Length, processedBytes + a_Length);
            if (tracker.GetMissing().Count == 0)
            {
                owner.CheckHash(this);
            }
        }

        private void SendingThreadProc()
        {
            FileTransferPhase last = FileTransferPhase.None;
            byte[] buffer = new byte[packetSize + 8];
            Socket tcp = null;
            try
            {
                ResetTimeoutTimer();
                while (sendingRunning)
                {
                    FileTransferPhase current = phase;
                    if (status == FileTransferStatus.Paused)
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    if (current == FileTransferPhase.CollectMissing && last != FileTransferPhase.CollectMissing)
                    {
                        // A new round: every receiver answers with the pieces it misses.
                        tracker = new TransferTracker(Length);
                        ReceiverInfo.SetSelectedAll(receivers, false);
                        ResetTimeoutTimer();
                        owner.FailTransfer(this);
                    }
                    last = current;
                    switch (current)
                    {
                        case FileTransferPhase.CollectClients:
                            CheckCollectPhase();
                            break;
                        case FileTransferPhase.CollectMissing:
                            CheckMissingPhase();
                            break;
                        case FileTransferPhase.Send:
                            if (!UseMulticast && socket == null)
                            {
                                // The receiver has not connected yet.
                                CheckCompletion();
                                break;
                            }
                            tcp = UseMulticast ? null : socket;
                            Sending = true;
                            // The tracker holds the requested pieces; send everything between its gaps.
                            int pos = 0;
                            foreach (Missing gap in tracker.GetMissing())
                            {
                                SendRange(buffer, tcp, pos, gap.Pos);
                                pos = gap.Pos + gap.Len;
                            }
                            SendRange(buffer, tcp, pos, Length);
                            phase = FileTransferPhase.CollectMissing;
                            continue;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception exception)
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"Sending thread failed: file: {SerializationHelper.GetDisplayName(Filename)}, {exception.Message}");
                error = FileTransferError.SocketOpenFailed;
                AbortTransfer(null, true);
            }
            finally
            {
                if (tcp != null)
                {
                    tcp.Close();
                }
            }
        }

        /// <summary>
        /// Sends the bytes [a_From, a_To) of the file in pieces of PacketSize, kept below MaxRate
        /// kilobytes per second.
        /// </summary>
        private void SendRange(byte[] a_Buffer, Socket a_Tcp, int a_From, int a_To)
        {
            DateTime start = DateTime.Now;
            int sent = 0;
            for (int pos = a_From; pos < a_To && sendingRunning; pos += packetSize)
            {
                while (status == FileTransferStatus.Paused && sendingRunning)
                {
                    Thread.Sleep(100);
                }
                int count = Math.Min(packetSize, a_To - pos);
                readStream.Position = pos;
                int read = 0;
                while (read < count)
                {
                    read += readStream.Read(a_Buffer, 8 + read, count - read);
                }
                if (a_Tcp == null)
                {
                    BitConverter.GetBytes(myId).CopyTo(a_Buffer, 0);
                    BitConverter.GetBytes(pos).CopyTo(a_Buffer, 4);
                    udpClient.Send(a_Buffer, count + 8, endPoint);
                }
                else
                {
                    BitConverter.GetBytes(pos).CopyTo(a_Buffer, 0);
                    BitConverter.GetBytes(count).CopyTo(a_Buffer, 4);
                    a_Tcp.Send(a_Buffer, 0, count + 8, SocketFlags.None);
                }
                Position = pos + count;
                ProcessedBytes = pos + count;
                sent += count;
                if (maxRate > 0)
                {
                    int due = (int)(sent / (maxRate * 1.024)) - (int)(DateTime.Now - start).TotalMilliseconds;
                    if (due > 0)
                    {
                        Thread.Sleep(due);
                    }
                }
            }
        }

        private void ReceivingThreadProc()
        {
            Socket tcp = UseMulticast ? null : socket;
            try
            {
                if (tcp == null)
                {
                    UdpClient client = udpClient;
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    client.Client.ReceiveTimeout = 500;
                    while (receivingRunning)
                    {
                        byte[] datagram;
                        try
                        {
                            datagram = client.Receive(ref from);
                        }
                        catch (SocketException)
                        {
                            continue;
                        }
                        if (datagram.Length > 8 && BitConverter.ToInt32(datagram, 0) == remoteId)
                        {
                            EnqueueData(datagram, 8, datagram.Length - 8, BitConverter.ToInt32(datagram, 4));
                        }
                    }
                    return;
                }
                byte[] header = new byte[8];
                while (receivingRunning)
                {
                    if (!tcp.Poll(500000, SelectMode.SelectRead))
                    {
                        continue;
                    }
                    if (!ReadFully(tcp, header))
                    {
                        break;
                    }
                    DataPacket packet = new DataPacket();
                    packet.Position = BitConverter.ToInt32(header, 0);
                    packet.Length = BitConverter.ToInt32(header, 4);
                    packet.Data = new byte[packet.Length];
                    if (!ReadFully(tcp, packet.Data))
                    {
                        break;
                    }
                    EnqueuePacket(packet);
                }
            }
            catch (Exception exception)
            {
                if (receivingRunning)
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"Receiving thread failed: file: {SerializationHelper.GetDisplayName(Filename)}, {exception.Message}");
                }
            }
            finally
            {
                if (tcp != null)
                {
                    tcp.Close();
                }
            }
        }

        private static bool ReadFully(Socket a_Socket, byte[] a_Buffer)
        {
            int read = 0;
            while (read < a_Buffer.Length)
            {
                int count = a_Socket.Receive(a_Buffer, read, a_Buffer.Length - read, SocketFlags.None);
                if (count == 0)
                {
                    return false;
                }
                read += count;
            }
            return true;
        }
    }
}
