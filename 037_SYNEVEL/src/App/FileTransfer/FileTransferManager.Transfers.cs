using System;
using System.IO;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EvbeVel;
using SYNEVEL.FileUtility;
using Buffering;
using SYNEVEL.FileUtility.Commands;
using FileShares;

namespace App.FileTransfer {

    /// <summary>
    /// Starting transfers, shares and the TCP listener that receivers connect to.
    /// </summary>
    internal partial class FileTransferManager {
        public FileTransferManager(IFileUtilOwner a_Owner) {
            m_Owner = a_Owner;
            m_Transfers = new ArrayList();
            m_Shares = new ShareRegistry();
            m_Shares.eventFolderShare += new FileUtilFolderShare(OnFolderShare);
            m_FolderWatcher = new FolderWatcher(this);
            m_LockObject = new object();
            m_ListenPort = -1;
        }

        public void PassData(object a_Classroom, object a_Dest, object a_Sender, object a_Data) {
            byte[] data = a_Data as byte[];
            if (data != null) {
                HandlePacket(a_Classroom, a_Dest, a_Sender, data, data.Length);
            }
        }

        /// <summary>
        /// Sends a_File to a_Dest: multicast when a_IP is a multicast group, otherwise the receivers
        /// connect over TCP to a_IP, the address of this machine.
        /// </summary>
        public void SendFile(object a_Classroom, object a_Dest, string a_RemotePath, string a_File, string a_IP, object a_Tag) {
            BeginSendTransfer(a_Classroom, a_Dest, a_RemotePath, a_File, a_IP, a_Tag);
        }

        /// <summary>
        /// Asks a_Dest to send a_File from its share a_RemotePath.
        /// </summary>
        public void GetFile(object a_Classroom, object a_Dest, string a_RemotePath, string a_File, string a_IP, object a_Tag) {
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(2, (int)PacketCommand.New));
            packet.Add(new RawPacket.Property(5, (int)FileTransferType.Receive));
            packet.Add(new RawPacket.Property(9, a_RemotePath));
            packet.Add(new RawPacket.Property(4, a_File));
            packet.Add(new RawPacket.Property(14, a_IP));
            AddTag(packet, a_Tag);
            SendPacket(a_Classroom, a_Dest, packet);
        }

        public void Share(object a_Classroom, object a_Dest, string a_Path, string a_Name, int a_AccessRights) {
            Logger.LoggerClient.Log.LogInformation("File", "FILE: " + string.Format("Share: to {0}, name: {1}, path: {2}", a_Dest, a_Name, a_Path));
            m_Shares.AddShare(new ShareItem(a_Path, a_Name, a_AccessRights, new ShareCompareObject(a_Classroom, a_Dest)));
        }

        /// <summary>
        /// Starts the send transfers that are still waiting for their receivers.
        /// </summary>
        public void ProcessTransfers() {
            ArrayList transfers = m_Transfers;
            if (transfers != null) {
                lock (transfers) {
                    foreach (FileTransfer2 transfer in transfers) {
                        if (transfer.Type == FileTransferType.Send && transfer.Phase == FileTransferPhase.None) {
                            transfer.Phase = FileTransferPhase.CollectClients;
                            transfer.ContinueTransfer(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Receive side: the file is complete when its hash matches the sender's.
        /// </summary>
        public virtual void CheckHash(FileTransfer2 a_Transfer) {
            a_Transfer.SaveTo.Flush();
            if (SerializationHelper.ComputeFileHash(a_Transfer.SaveTo).Equals(a_Transfer.Hash)) {
                a_Transfer.SetStatus(FileTransferStatus.Completed);
            } else {
                a_Transfer.SetError(FileTransferError.TransferCorrupted);
                a_Transfer.AbortTransfer(true);
            }
        }

        public void SendError(object a_Classroom, object a_Dest, string a_FileName, FileTransferType a_Type, object a_Tag, FileTransferError a_Error) {
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(2, (int)PacketCommand.Error));
            packet.Add(new RawPacket.Property(5, (int)a_Type));
            packet.Add(new RawPacket.Property(4, a_FileName));
            packet.Add(new RawPacket.Property(16, (int)a_Error));
            AddTag(packet, a_Tag);
            SendPacket(a_Classroom, a_Dest, packet);
        }

        private void BeginSendTransfer(object a_Classroom, object a_Dest, string a_RemotePath, string a_File, string a_IP, object a_Tag) {
            FileTransfer2 transfer = FileTransfer2.CreateSendTransfer(this, a_Classroom, a_Dest, a_File, NextTransferId());
            transfer.SetTag(a_Tag);
            try {
                transfer.OpenFileForReading();
            } catch (Exception ex) {
                Logger.LoggerClient.Log.LogInformation("File", "FILE: " + string.Format("Could not open {0}: {1}", a_File, ex.Message));
                transfer.SetError(FileTransferError.FileNotFound);
                transfer.SetStatus(FileTransferStatus.Aborted);
                return;
            }
            transfer.Hash = SerializationHelper.ComputeFileHashFromPath(a_File);
            transfer.SetIp(a_IP);
            transfer.SetUseMulticast(IPAddress.Parse(a_IP).GetAddressBytes()[0] >= 224 && IPAddress.Parse(a_IP).GetAddressBytes()[0] <= 239);
            if (!transfer.UseMulticast) {
                int port = -1;
                StartListener(ref port);
                transfer.SetPort(port);
                transfer.HandshakeString = transfer.MyId.ToString("D10");
            }
            transfer.StartNetworking();
            RegisterTransfer(transfer);
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(2, (int)PacketCommand.New));
            packet.Add(new RawPacket.Property(0, transfer.MyId));
            packet.Add(new RawPacket.Property(5, (int)FileTransferType.Send));
            packet.Add(new RawPacket.Property(4, SerializationHelper.GetFileName(a_File)));
            packet.Add(new RawPacket.Property(6, transfer.Length));
            packet.Add(new RawPacket.Property(15, transfer.Hash));
            if (a_RemotePath != null) {
                packet.Add(new RawPacket.Property(9, a_RemotePath));
            }
            packet.Add(new RawPacket.Property(14, a_IP));
            AddTag(packet, a_Tag);
            SendPacket(a_Classroom, a_Dest, packet);
        }

        /// <summary>
        /// Tells a receiver that accepted a transfer how to get the data.
        /// </summary>
        private void SendTransferMethod(FileTransfer2 a_Transfer, object a_Dest) {
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(2, (int)PacketCommand.TransferMethod));
            packet.Add(new RawPacket.Property(0, a_Transfer.MyId));
            packet.Add(new RawPacket.Property(5, (int)a_Transfer.Type));
            packet.Add(new RawPacket.Property(14, a_Transfer.IP));
            if (a_Transfer.HandshakeString != null) {
                packet.Add(new RawPacket.Property(20, a_Transfer.HandshakeString));
            }
            packet.Add(new RawPacket.Property(22, a_Transfer.Port));
            packet.Add(new RawPacket.Property(19, (object)a_Transfer.UseMulticast));
            SendPacket(a_Transfer.Classroom, a_Dest, packet);
        }

        /// <summary>
        /// Answers a file list request with the files of the shared folder named a_Path.
        /// </summary>
        private void SendFileList(object a_Classroom, object a_Dest, object a_Receiver, string a_Path) {
            ShareItem share = FindShare(a_Classroom, a_Dest, a_Path);
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(2, (int)PacketCommand.ShareFileList));
            packet.Add(new RawPacket.Property(5, (int)FileTransferType.Send));
            packet.Add(new RawPacket.Property(9, a_Path));
            packet.Add(new RawPacket.Property(18, (object)(share != null)));
            if (share != null) {
                FileInfo[] files;
                try {
                    files = FileList.Get(share.Path);
                } catch (DirectoryNotFoundException) {
                    files = new FileInfo[0];
                }
                AddData(packet, 3, files);
            }
            SendPacket(a_Classroom, a_Receiver, packet);
        }

        private static void AddTag(RawPacket a_Packet, object a_Tag) {
            RawPacket.Property raw = a_Tag as RawPacket.Property;
            if (raw != null) {
                byte[] data = raw.Data;
                a_Packet.Add(new RawPacket.Property(17, data, 0, data.Length));
            } else if (a_Tag != null) {
                AddData(a_Packet, 17, a_Tag);
            }
        }

        private static unsafe void AddData(RawPacket a_Packet, int a_Type, object a_Data) {
            int length;
            byte[] data = SerializationHelper.SerializeToBytes(a_Data, &length);
            a_Packet.Add(new RawPacket.Property(a_Type, data, 0, length));
        }

        private void ListenerThreadProc() {
            while (m_Listening) {
                try {
                    Socket client = m_Listener.AcceptSocket();
                    client.ReceiveTimeout = 5000;
                    byte[] handshake = new byte[10];
                    int read = 0;
                    int count = 1;
                    while (read < handshake.Length && count != 0) {
                        count = client.Receive(handshake, read, handshake.Length - read, SocketFlags.None);
                        read += count;
                    }
                    string text = Encoding.ASCII.GetString(handshake, 0, read);
                    FileTransfer2 found = null;
                    lock (m_Transfers) {
                        foreach (FileTransfer2 transfer in m_Transfers) {
                            if (transfer.Type == FileTransferType.Send && text.Equals(transfer.HandshakeString)) {
                                found = transfer;
                            }
                        }
                    }
                    if (found != null && found.SocketInterface == null) {
                        found.SocketInterface = client;
                    } else {
                        client.Close();
                    }
                } catch (Exception ex) {
                    if (m_Listening) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Listener: " + ex.Message);
                    }
                }
            }
        }

        private void Cleanup() {
            Shutdown();
        }
    }
}
