/*
 * Exchanges file-transfer control messages with peers as RawPacket property lists, keeps the list
 * of active FileTransfer2 objects and maps share names onto local folders. Incoming packets enter
 * HandlePacket. It reads the command (field 2), the two transfer ids and the type, finds the
 * transfer with FindTransfer, and then acts on the command. Those actions include creating and
 * registering receive transfers, answering share and file list requests, feeding data and missing
 * ranges to a transfer, and applying status, rate or connection settings. Outgoing packets are
 * built by the Send* methods and the IFileTransferHost callbacks, and all go out through
 * m_Owner.SendData. m_Transfers is shared across threads and locked on itself; finished transfers
 * leave it through StartTransfer, and Shutdown sets it to null, after which lookups find nothing.
 */
using System;
using System.IO;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using EvbeVel;
using SYNEVEL.FileUtility;
using Buffering;
using SYNEVEL.FileUtility.Commands;
using FileShares;
using Networking;

namespace App.FileTransfer {

    /// <summary>
    /// Handles file transfer and folder share packets and keeps track of the active transfers.
    /// </summary>
    internal partial class FileTransferManager : IFileTransferHost, IListenHandler {
        /// <summary>
        /// First port StartListener tries (it scans this one and the next nine, 6131 to 6140). It
        /// is also the port a TransferMethod packet falls back to when it carries no field 22.
        /// </summary>
        private const int DefaultPort = 6131;

        private FileUtilFolderShare m_FolderShare;
        private FileUtilFileListReceived m_FileListReceived;
        private FileUtilShareListReceived m_ShareListReceived;
        private FileUtilStartTransfer m_StartTransfer;
        private FileUtilFolderUpdated m_FolderUpdated;
        private IFileUtilOwner m_Owner;
        /// <summary>
        /// Active FileTransfer2 objects; every reader locks the list itself. Shutdown sets it to
        /// null, after which FindTransfer, StartTransfer and AbortTransfersForIp do nothing.
        /// </summary>
        private ArrayList m_Transfers;
        private FolderWatcher m_FolderWatcher;
        /// <summary>
        /// Counter advanced by NextTransferId.
        /// </summary>
        private int m_TransferId;
        private ShareRegistry m_Shares;
        private byte[] m_Buffer;
        private int m_BufferLength;
        private int m_BufferOffset;
        private int m_PacketId;
        /// <summary>
        /// Exposed through LockObject; nothing shown here locks on it.
        /// </summary>
        private object m_LockObject;
        private Thread m_ListenerThread;
        /// <summary>
        /// Becomes true on the first StartListener call and stays true until StopListener, even
        /// when no port could be opened.
        /// </summary>
        private bool m_Listening;
        private TcpListener m_Listener;
        /// <summary>
        /// Port the listener bound, or -1 after a failed bind attempt.
        /// </summary>
        private int m_ListenPort;

        /// <summary>
        /// Tears down in a fixed order under the lock on SerializationHelper.SharedState: the TCP
        /// listener first, then every transfer, then the folder watcher and the shares.
        /// </summary>
        public void Shutdown() {
            lock (SerializationHelper.SharedState) {
                Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "File utility goind down...");
                StopListener();
                ArrayList transfers = m_Transfers;
                if (transfers != null) {
                    lock (transfers) {
                        // Walks from the end, so if an abort removes its entry from the list, the
                        // indexes still to be visited stay valid.
                        for (int i = m_Transfers.Count - 1; i >= 0; i--) {
                            (m_Transfers[i] as FileTransfer2).AbortTransfer(true);
                        }
                        // With the list null, later lookups and removals skip their work;
                        // RegisterTransfer needs the list and must not run after this.
                        m_Transfers = null;
                    }
                }
                // Each resource is read into a local, released, and then its field is cleared, so
                // a second Shutdown skips it.
                FolderWatcher watcher = m_FolderWatcher;
                if (watcher != null) {
                    watcher.Dispose2();
                    m_FolderWatcher = null;
                }
                ShareRegistry shares = m_Shares;
                if (shares != null) {
                    shares.RemoveAllShares();
                    m_Shares = null;
                }
            }
        }

        /// <summary>
        /// Entry point for every incoming file-utility packet; classroom, destination, sender and
        /// data must all be non-null. Shared fields are read first, then the switch acts on the
        /// command. Any exception inside is logged together with the command and aborts whatever
        /// transfer was found or created so far, so a malformed packet does not reach the caller as
        /// an exception. a_DataLen is not read.
        /// </summary>
        public virtual void HandlePacket(object a_Classroom, object a_Dest, object a_Sender, byte[] a_Data, int a_DataLen) {
            if (a_Classroom == null || a_Dest == null || a_Sender == null || a_Data == null) {
                throw new ArgumentNullException();
            }
            PacketCommand command = default(PacketCommand);
            FileTransferType type = default(FileTransferType);
            FileTransferError error = default(FileTransferError);
            FileTransferStatus status = default(FileTransferStatus);
            FileTransfer2 transfer = null;
            RawPacket packet;
            RawPacket.Property prop;
            RawPacket.Property rawTag;
            ShareItem share;
            ShareItem[] shares;
            ReceiverInfo receiver;
            FileInfo[] files = null;
            object tag = null;
            string fileName = null;
            string path = null;
            string ip = null;
            string hash = null;
            string handshake = null;
            int remoteId, myId, fileSize, count, first, index, pos, len, accessRights, port, rate;
            bool recursive;
            // Starts as true, so a TransferMethod packet without field 19 keeps multicast on.
            bool useMulticast = true;
            try {
                packet = new RawPacket(a_Data);
                // Field 2 holds the command; without it, command stays default(PacketCommand).
                prop = packet.GetType(2);
                if (prop != null) {
                    command = (PacketCommand)Convert.ToInt32(prop.Value);
                }
                // Field 0 is the peer's own id, which on this side is the transfer's RemoteId.
                // SendCommandTo writes MyId at 0 and RemoteId at 1, so the roles swap on arrival.
                // -1 marks the field as absent.
                prop = packet.GetType(0);
                if (prop != null) {
                    remoteId = Convert.ToInt32(prop.Value);
                } else {
                    remoteId = -1;
                }
                // Field 1 is the id the peer holds for our side, which is our MyId; -1 when
                // absent.
                prop = packet.GetType(1);
                if (prop != null) {
                    myId = Convert.ToInt32(prop.Value);
                } else {
                    myId = -1;
                }
                prop = packet.GetType(5);
                if (prop != null) {
                    type = (FileTransferType)Convert.ToInt32(prop.Value);
                }
                prop = packet.GetType(4);
                if (prop != null) {
                    fileName = prop.ValueString;
                }
                // Looked up once before the switch, so every command and the catch block share the
                // same transfer. It is null for requests that refer to no existing transfer.
                transfer = FindTransfer(myId, remoteId, a_Sender);
                switch (command) {
                case PacketCommand.New:
                    // A New packet that reuses an id still in the list first aborts the old
                    // transfer, so the id lookup cannot return two matches.
                    if (transfer != null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Old file transfer exists with the same id, removing it");
                        transfer.AbortTransfer(false);
                        transfer = null;
                    }
                    prop = packet.GetType(14);
                    if (prop != null) {
                        ip = prop.ValueString;
                    }
                    rawTag = null;
                    // Field 17 is an optional tag. If it cannot be deserialized, the raw property
                    // is kept, and only the Receive branch forwards it.
                    prop = packet.GetType(17);
                    if (prop != null) {
                        try {
                            tag = SerializationHelper.DeserializeFromBytes(prop.Data);
                        } catch (Exception) {
                            rawTag = prop;
                        }
                    }
                    // Send type: the peer pushes a file to us, so a receive transfer is created
                    // here.
                    if (type == FileTransferType.Send) {
                        // Field 6 is the file size; a missing field means 0.
                        prop = packet.GetType(6);
                        if (prop != null) {
                            fileSize = Convert.ToInt32(prop.Value);
                        } else {
                            fileSize = 0;
                        }
                        prop = packet.GetType(15);
                        if (prop != null) {
                            hash = prop.ValueString;
                        }
                        // Field 9 names a target share. An empty name means no share is used. A
                        // non-empty name must resolve to one of our shares for this classroom and
                        // destination, and the file name must stay inside that share's folder.
                        prop = packet.GetType(9);
                        if (prop != null) {
                            path = prop.ValueString;
                            if (!path.Equals("")) {
                                share = FindShare(a_Classroom, a_Dest, path);
                                if (share == null) {
                                    // A rejected request still gets a receive transfer object,
                                    // only to carry the tag and the PathNotShared error into
                                    // Abort; it is never registered.
                                    transfer = FileTransfer2.CreateReceiveTransfer(this, a_Classroom, a_Dest, a_Sender, fileName, fileSize, remoteId);
                                    transfer.SetTag(tag);
                                    transfer.SetError(FileTransferError.PathNotShared);
                                    transfer.Abort();
                                    break;
                                }
                                path = share.Path;
                                // Example: share path C:\share\ with file name ..\a.txt resolves
                                // to C:\a.txt, which lies outside the folder, so the request is
                                // rejected.
                                if (!IsInsideFolder(path, fileName)) {
                                    transfer = FileTransfer2.CreateReceiveTransfer(this, a_Classroom, a_Dest, a_Sender, fileName, fileSize, remoteId);
                                    transfer.SetTag(tag);
                                    transfer.SetError(FileTransferError.PathNotShared);
                                    transfer.Abort();
                                    break;
                                }
                            }
                        } else {
                            path = "";
                        }
                        // Without a share, the name is first passed through
                        // SerializationHelper.GetFileName, and only that result is joined to the
                        // empty path.
                        if (path.Equals("")) {
                            fileName = SerializationHelper.GetFileName(fileName);
                        }
                        // The local target is the share path followed by the file name, for
                        // example C:\share\ plus docs\a.txt.
                        transfer = FileTransfer2.CreateReceiveTransfer(this, a_Classroom, a_Dest, a_Sender, path + fileName, fileSize, remoteId);
                        transfer.Hash = hash;
                        transfer.SetTag(tag);
                        // Registered before the status change and the StartTransfer event, so
                        // event handlers and later packets with this id can find it.
                        RegisterTransfer(transfer);
                        transfer.SetStatus(FileTransferStatus.Waiting);
                        RaiseStartTransfer(new StartTransferEventArgs(transfer));
                    } else if (type == FileTransferType.Receive) {
                        prop = packet.GetType(9);
                        if (prop != null) {
                            path = prop.ValueString;
                        }
                        // A missing field 9 leaves path null, so FindShare throws and the outer
                        // catch logs the exception.
                        share = FindShare(a_Classroom, a_Dest, path);
                        // Refusals go back to the peer as Error packets through SendError; no
                        // transfer object is created for them.
                        if (share == null || !IsInsideFolder(share.Path, fileName)) {
                            SendError(a_Classroom, a_Sender, fileName, FileTransferType.Receive, tag, FileTransferError.PathNotShared);
                            break;
                        }
                        if (!File.Exists(share.Path + fileName)) {
                            SendError(a_Classroom, a_Sender, fileName, FileTransferType.Receive, tag, FileTransferError.FileNotFound);
                            break;
                        }
                        // rawTag is forwarded when the tag could not be deserialized, so the peer
                        // still gets its tag back.
                        BeginSendTransfer(a_Classroom, a_Sender, null, share.Path + fileName, ip, tag != null ? tag : rawTag);
                    }
                    break;
                case PacketCommand.Abort:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got abort but could not find corresponding transfer");
                    } else {
                        transfer.AbortTransfer(false);
                    }
                    break;
                case PacketCommand.Pause:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got pause but could not find corresponding transfer");
                    } else if (transfer.Type == FileTransferType.Send) {
                        transfer.Pause(true);
                    } else {
                        transfer.Pause(false);
                    }
                    break;
                case PacketCommand.Continue:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got continue but could not find corresponding transfer");
                    } else {
                        // After resuming, a sending side announces again how the data will flow,
                        // through SendTransferMethod.
                        transfer.ContinueTransfer(a_Sender, false);
                        if (transfer.Type == FileTransferType.Send) {
                            SendTransferMethod(transfer, a_Sender);
                        }
                    }
                    break;
                case PacketCommand.Data:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got data but could not find corresponding transfer");
                    } else {
                        // Field 12 is the byte position of the block, or -1 when absent.
                        prop = packet.GetType(12);
                        if (prop != null) {
                            pos = Convert.ToInt32(prop.Value);
                        } else {
                            pos = -1;
                        }
                        // Field 3 carries the data, and its location inside the packet buffer
                        // (array, index, length) is handed to EnqueueData. If field 3 is missing,
                        // prop is null and the outer catch aborts the transfer.
                        prop = packet.GetType(3);
                        transfer.EnqueueData(prop.OriginalData, prop.DataIndex, prop.DataLength, pos);
                    }
                    break;
                case PacketCommand.Error:
                    // The peer reports a failure, so a new transfer object of the matching
                    // direction is built here. It is not registered and serves only to carry the
                    // tag, the error and the Aborted status.
                    if (type == FileTransferType.Send) {
                        transfer = FileTransfer2.CreateSendTransfer(this, a_Classroom, a_Dest, fileName, 0);
                    } else if (type == FileTransferType.Receive) {
                        transfer = FileTransfer2.CreateReceiveTransfer(this, a_Classroom, a_Dest, a_Sender, path + fileName, 0, remoteId);
                    }
                    prop = packet.GetType(16);
                    // Tag, error and status are applied only when field 16 exists; a field 16
                    // whose value is null maps to TransferCorrupted.
                    if (prop != null) {
                        if (prop.Value != null) {
                            error = (FileTransferError)Convert.ToInt32(prop.Value);
                        } else {
                            error = FileTransferError.TransferCorrupted;
                        }
                        prop = packet.GetType(17);
                        if (prop != null) {
                            tag = SerializationHelper.DeserializeFromBytes(prop.Data);
                        }
                        transfer.SetTag(tag);
                        transfer.SetError(error);
                        transfer.SetStatus(FileTransferStatus.Aborted);
                    }
                    break;
                case PacketCommand.ShareList:
                    // Send type is a reply that lists the peer's shares, which are raised as
                    // ShareListReceived.
                    if (type == FileTransferType.Send) {
                        prop = packet.GetType(8);
                        if (prop != null) {
                            count = Convert.ToInt32(prop.Value);
                        } else {
                            count = 0;
                        }
                        shares = new ShareItem[count];
                        // Entries follow the count property as positional (name, rights) pairs, in
                        // the order SendShareList writes them. Example: a count of 2 at index 2
                        // gives first = 3, so the loop reads indexes 3 and 4, then 5 and 6, and
                        // stops at 7.
                        first = packet.IndexOf(8) + 1;
                        index = 0;
                        for (int i = first; i < count * 2 + first; i += 2) {
                            prop = packet.GetAt(i);
                            if (prop != null) {
                                path = prop.ValueString;
                            }
                            prop = packet.GetAt(i + 1);
                            if (prop != null) {
                                accessRights = Convert.ToInt32(prop.Value);
                            } else {
                                accessRights = 0;
                            }
                            shares[index] = new ShareItem(null, path, accessRights);
                            index++;
                        }
                        RaiseShareListReceived(new ShareListReceivedEventArgs(a_Classroom, a_Dest, a_Sender, shares));
                    }
                    // Receive type is a request, answered with our own share list.
                    if (type == FileTransferType.Receive) {
                        SendShareList(a_Classroom, a_Dest, a_Sender);
                    }
                    break;
                case PacketCommand.ShareFileList:
                    // Send type is a reply: field 3 holds a serialized FileInfo array, and files
                    // is null if the value is not that type.
                    if (type == FileTransferType.Send) {
                        prop = packet.GetType(9);
                        if (prop != null) {
                            path = prop.ValueString;
                        }
                        prop = packet.GetType(18);
                        if (prop != null) {
                            recursive = Convert.ToBoolean(prop.Value);
                        } else {
                            recursive = false;
                        }
                        prop = packet.GetType(3);
                        if (prop != null) {
                            files = SerializationHelper.DeserializeFromBytes(prop.Data) as FileInfo[];
                        }
                        RaiseFileListReceived(new FileListReceivedEventArgs(a_Classroom, a_Sender, path, files, recursive));
                    } else if (type == FileTransferType.Receive) {
                        prop = packet.GetType(9);
                        if (prop != null) {
                            path = prop.ValueString;
                        }
                        ListenFolderFor(a_Classroom, a_Dest, a_Sender, path);
                        SendFileList(a_Classroom, a_Dest, a_Sender, path);
                    }
                    break;
                case PacketCommand.Missing:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got missing packets request/send but could not find corresponding transfer");
                    } else if (type == FileTransferType.Receive) {
                        // ArrayList.IndexOf compares with Equals against a new ReceiverInfo built
                        // from the sender.
                        index = transfer.Receivers.IndexOf(new ReceiverInfo(a_Sender));
                        if (index == -1) {
                            Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Unexisting client sending missing packet request!");
                        } else {
                            receiver = transfer.Receivers[index] as ReceiverInfo;
                            // Each receiver contributes once per collect phase: Selected records
                            // that its list has arrived, and requests that arrive outside
                            // CollectMissing are only logged.
                            if (receiver.Selected) {
                                Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Client has already sent missing packets request!");
                            } else if (transfer.Phase != FileTransferPhase.CollectMissing) {
                                Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Client requesting missing packets, but send is not in collect phase!");
                            } else {
                                count = 0;
                                prop = packet.GetType(8);
                                if (prop != null) {
                                    count = Convert.ToInt32(prop.Value);
                                }
                                // Same layout FinishTransfer writes: the count in field 8, then
                                // (position, length) pairs read by index. Example: a count of 1 at
                                // index 4 gives first = 5, so the loop reads one range from
                                // indexes 5 and 6.
                                first = packet.IndexOf(8) + 1;
                                pos = 0;
                                len = 0;
                                for (int i = first; i < count * 2 + first; i += 2) {
                                    prop = packet.GetAt(i);
                                    if (prop != null) {
                                        pos = Convert.ToInt32(prop.Value);
                                    }
                                    prop = packet.GetAt(i + 1);
                                    if (prop != null) {
                                        len = Convert.ToInt32(prop.Value);
                                    }
                                    transfer.Tracker.Add(pos, len);
                                }
                                receiver.Selected = true;
                            }
                        }
                    } else {
                        // Any other type makes the local transfer recheck its missing pieces.
                        transfer.CheckMissingPieces();
                    }
                    break;
                // Sending_Done is accepted and ignored.
                case PacketCommand.Sending_Done:
                    break;
                case PacketCommand.Status:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got data but could not find corresponding transfer");
                    } else {
                        // Missing fields leave the default error and status, which
                        // UpdateReceiverStatus then records for this sender.
                        prop = packet.GetType(16);
                        if (prop != null) {
                            error = (FileTransferError)Convert.ToInt32(prop.Value);
                        }
                        prop = packet.GetType(7);
                        if (prop != null) {
                            status = (FileTransferStatus)Convert.ToInt32(prop.Value);
                        }
                        transfer.UpdateReceiverStatus(a_Sender, status, error);
                    }
                    break;
                // CompleteTransfer sends only field 0, so this lookup matches on RemoteId together
                // with the sender.
                case PacketCommand.KeepAlive:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got keepalive but could not find corresponding transfer");
                    } else {
                        transfer.ResetTimeoutTimer();
                    }
                    break;
                // A peer asks to be told about changes in one of our folders. A share name
                // resolves to that share's path; any other value is normalized and watched as
                // given.
                case PacketCommand.ListenFolder:
                    prop = packet.GetType(9);
                    if (prop != null) {
                        path = prop.ValueString;
                    }
                    share = m_Shares.FindShareByName(m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest)), path);
                    if (share != null) {
                        path = share.Path;
                    } else {
                        path = ShareRegistry.NormalizePath(path);
                    }
                    m_FolderWatcher.AddEntryClient(a_Classroom, a_Dest, path, a_Sender);
                    break;
                // Resolves the path the same way as ListenFolder, so the entry that was added is
                // the one removed.
                case PacketCommand.RemoveListenFolder:
                    prop = packet.GetType(9);
                    if (prop != null) {
                        path = prop.ValueString;
                    }
                    share = m_Shares.FindShareByName(m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest)), path);
                    if (share != null) {
                        path = share.Path;
                    } else {
                        path = ShareRegistry.NormalizePath(path);
                    }
                    m_FolderWatcher.RemoveEntryClient(a_Classroom, a_Dest, path, a_Sender);
                    break;
                // Notification from a peer, raised locally as FolderUpdated; a missing field 18
                // means false.
                case PacketCommand.FolderUpdated:
                    prop = packet.GetType(9);
                    if (prop != null) {
                        path = prop.ValueString;
                    }
                    prop = packet.GetType(18);
                    if (prop != null) {
                        recursive = Convert.ToBoolean(prop.Value);
                    } else {
                        recursive = false;
                    }
                    RaiseFolderUpdated(new FolderUpdatedEventArgs(a_Classroom, a_Sender, path, recursive));
                    break;
                case PacketCommand.TransferMethod:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got transfer method but could not find corresponding transfer");
                    } else if (transfer.IP == null) {
                        prop = packet.GetType(14);
                        if (prop != null) {
                            ip = prop.ValueString;
                        }
                        prop = packet.GetType(20);
                        if (prop != null) {
                            handshake = prop.ValueString;
                        }
                        prop = packet.GetType(22);
                        if (prop != null) {
                            port = prop.ValueInt;
                        } else {
                            port = DefaultPort;
                        }
                        prop = packet.GetType(19);
                        if (prop != null) {
                            useMulticast = Convert.ToBoolean(prop.Value);
                        }
                        // IP, port, multicast flag and handshake are all stored before
                        // StartNetworking runs.
                        transfer.SetIp(ip);
                        transfer.SetPort(port);
                        transfer.SetUseMulticast(useMulticast);
                        transfer.HandshakeString = handshake;
                        transfer.StartNetworking();
                    }
                    break;
                case PacketCommand.MaxTransferRate:
                    if (transfer == null) {
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Error! Got data but could not find corresponding transfer");
                    } else {
                        // The rate changes only when field 21 is present.
                        prop = packet.GetType(21);
                        if (prop != null) {
                            rate = Convert.ToInt32(prop.Value);
                            transfer.MaxRate = rate;
                        }
                    }
                    break;
                }
            } catch (Exception ex) {
                // If the failure happened before field 2 was read, the message shows the default
                // command.
                Logger.LoggerClient.Log.LogInformation("File", "FILE: " + string.Format("Exception while handling {0}. Message: {1}", command, ex));
                if (transfer != null) {
                    transfer.Abort();
                }
            }
        }

        /// <summary>
        /// Aborts every transfer whose IP string equals a_IP. It walks backwards, as Shutdown does.
        /// </summary>
        public void AbortTransfersForIp(string a_IP) {
            ArrayList transfers = m_Transfers;
            if (transfers != null) {
                lock (transfers) {
                    for (int i = m_Transfers.Count - 1; i >= 0; i--) {
                        FileTransfer2 transfer = m_Transfers[i] as FileTransfer2;
                        if (transfer.IP.Equals(a_IP)) {
                            transfer.AbortTransfer(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a probe ShareItem carrying the name and the classroom and destination compare
        /// object, and lets the registry remove the share that matches it.
        /// </summary>
        public void RemoveShare(object a_Classroom, object a_Dest, string a_Name) {
            Logger.LoggerClient.Log.LogInformation("File", "FILE: " + string.Format("Remove share: to {0}, name: {1}", a_Dest.ToString(), a_Name));
            ShareItem share = new ShareItem("", a_Name, 0);
            share.AddCompareObject(new ShareCompareObject(a_Classroom, a_Dest));
            m_Shares.RemoveShare(share);
        }

        /// <summary>
        /// Replies with the shares visible to a_Dest in a_Classroom: the command, type Send, the
        /// count, then the name and rights of each share. The receiver reads the pairs by position
        /// after the count, so this order is the format.
        /// </summary>
        public void SendShareList(object a_Classroom, object a_Dest, object a_SendTo) {
            ShareItem[] shares = m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest));
            RawPacket packet = new RawPacket();
            RawPacket.Property prop;
            prop = new RawPacket.Property(2, (int)PacketCommand.ShareList);
            packet.Add(prop);
            prop = new RawPacket.Property(5, (int)FileTransferType.Send);
            packet.Add(prop);
            prop = new RawPacket.Property(8, shares.Length);
            packet.Add(prop);
            for (int i = 0; i < shares.Length; i++) {
                prop = new RawPacket.Property(9, shares[i].Name);
                packet.Add(prop);
                prop = new RawPacket.Property(13, shares[i].AccessRights);
                packet.Add(prop);
            }
            m_Owner.SendData(a_Classroom, a_SendTo, packet.Data, SerializationHelper.PacketClass);
        }

        /// <summary>
        /// Looks up a share by name among those matching the classroom and destination. Returns
        /// null when none matches and throws when any argument is null.
        /// </summary>
        public ShareItem FindShare(object a_Classroom, object a_Dest, string a_Path) {
            if (a_Classroom != null && a_Dest != null && a_Path != null) {
                return m_Shares.FindShareByName(m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest)), a_Path);
            }
            throw new ArgumentNullException();
        }

        /// <summary>
        /// Asks a_Dest for its share list; the peer answers through its ShareList Receive branch.
        /// </summary>
        public void SendShareListRequest(object a_Classroom, object a_Dest) {
            if (a_Classroom != null && a_Dest != null) {
                RawPacket packet = new RawPacket();
                RawPacket.Property prop;
                prop = new RawPacket.Property(2, (int)PacketCommand.ShareList);
                packet.Add(prop);
                prop = new RawPacket.Property(5, (int)FileTransferType.Receive);
                packet.Add(prop);
                m_Owner.SendData(a_Classroom, a_Dest, packet.Data, SerializationHelper.PacketClass);
            } else {
                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// Asks a_Dest for the files in a_Path; the peer adds us as a watcher of that folder and
        /// replies with a ShareFileList packet of type Send. a_Path is not checked for null.
        /// </summary>
        public void SendFileListRequest(object a_Classroom, object a_Dest, string a_Path) {
            if (a_Classroom != null && a_Dest != null) {
                RawPacket packet = new RawPacket();
                RawPacket.Property prop;
                prop = new RawPacket.Property(2, (int)PacketCommand.ShareFileList);
                packet.Add(prop);
                prop = new RawPacket.Property(5, (int)FileTransferType.Receive);
                packet.Add(prop);
                prop = new RawPacket.Property(9, a_Path);
                packet.Add(prop);
                m_Owner.SendData(a_Classroom, a_Dest, packet.Data, SerializationHelper.PacketClass);
            } else {
                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// Watches a local folder for the classroom and destination. A known share name maps to its
        /// path, and anything else is normalized first, the same resolution HandlePacket uses.
        /// </summary>
        public void StartListeningFolder(object a_Classroom, object a_Dest, string a_Path) {
            string path;
            ShareItem share = m_Shares.FindShareByName(m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest)), a_Path);
            if (share != null) {
                path = share.Path;
            } else {
                path = ShareRegistry.NormalizePath(a_Path);
            }
            m_FolderWatcher.AddEntry(a_Classroom, a_Dest, path);
        }

        /// <summary>
        /// Uses the same resolution as StartListeningFolder, so the same key is removed.
        /// </summary>
        public void StopListeningFolder(object a_Classroom, object a_Dest, string a_Path) {
            string path;
            ShareItem share = m_Shares.FindShareByName(m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest)), a_Path);
            if (share != null) {
                path = share.Path;
            } else {
                path = ShareRegistry.NormalizePath(a_Path);
            }
            m_FolderWatcher.RemoveEntry(a_Classroom, a_Dest, path);
        }

        /// <summary>
        /// Like StartListeningFolder, but records a_Listener as the client to notify about changes.
        /// </summary>
        public void ListenFolderFor(object a_Classroom, object a_Dest, object a_Listener, string a_RemotePath) {
            string path;
            ShareItem share = m_Shares.FindShareByName(m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest)), a_RemotePath);
            if (share != null) {
                path = share.Path;
            } else {
                path = ShareRegistry.NormalizePath(a_RemotePath);
            }
            m_FolderWatcher.AddEntryClient(a_Classroom, a_Dest, path, a_Listener);
        }

        /// <summary>
        /// Removes the watcher entry that ListenFolderFor added, using the same path resolution.
        /// </summary>
        public void StopListeningFolderFor(object a_Classroom, object a_Dest, object a_Listener, string a_RemotePath) {
            string path;
            ShareItem share = m_Shares.FindShareByName(m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest)), a_RemotePath);
            if (share != null) {
                path = share.Path;
            } else {
                path = ShareRegistry.NormalizePath(a_RemotePath);
            }
            m_FolderWatcher.RemoveEntryClient(a_Classroom, a_Dest, path, a_Listener);
        }

        /// <summary>
        /// For a receiving transfer whose tracker still lists gaps, asks the sender for all of them
        /// in one Missing packet; nothing is sent when no gaps remain. Each gap is written as a
        /// position (field 12) then a length (field 6). The sender reads them by index, so the
        /// order of the Add calls matters. Example: gaps at 0/4096 and 8192/1024 produce a count of
        /// 2 and four pair properties.
        /// </summary>
        public virtual void FinishTransfer(FileTransfer2 a_Transfer) {
            if (a_Transfer == null) {
                throw new ArgumentNullException();
            }
            ArrayList missing = a_Transfer.Tracker.GetMissing();
            if (missing.Count != 0) {
                Logger.LoggerClient.Log.LogInformation("File", "FILE: " + string.Format("Request missing pieces: file: {0}, pieces: {1}", SerializationHelper.GetFileName(a_Transfer.Filename), missing.Count));
                RawPacket packet = new RawPacket();
                RawPacket.Property prop;
                Missing piece;
                prop = new RawPacket.Property(2, (int)PacketCommand.Missing);
                packet.Add(prop);
                prop = new RawPacket.Property(5, (int)FileTransferType.Receive);
                packet.Add(prop);
                // Our MyId goes at 0 and our RemoteId at 1, so the sender's FindTransfer matches
                // the packet against its own MyId.
                prop = new RawPacket.Property(0, a_Transfer.MyId);
                packet.Add(prop);
                prop = new RawPacket.Property(1, a_Transfer.RemoteId);
                packet.Add(prop);
                prop = new RawPacket.Property(8, missing.Count);
                packet.Add(prop);
                for (int i = 0; i < missing.Count; i++) {
                    piece = missing[i] as Missing;
                    prop = new RawPacket.Property(12, piece.Pos);
                    packet.Add(prop);
                    prop = new RawPacket.Property(6, piece.Len);
                    packet.Add(prop);
                }
                object sender = a_Transfer.Sender;
                object classroom = a_Transfer.Classroom;
                m_Owner.SendData(classroom, sender, packet.Data, SerializationHelper.PacketClass);
            }
        }

        /// <summary>
        /// Sends Abort for this transfer to the given destination, which need not be the transfer's
        /// peer.
        /// </summary>
        public virtual void RemoveClient(FileTransfer2 a_Transfer, object a_Dest) {
            SendCommandTo(a_Transfer, a_Dest, PacketCommand.Abort);
        }

        /// <summary>
        /// Notifies the transfer's peer, as returned by FileTransfer2.GetPeer, with an Abort;
        /// PauseTransfer and ContinueTransfer below work the same way.
        /// </summary>
        public virtual void EndTransfer(FileTransfer2 a_Transfer) {
            SendCommandTo(a_Transfer, FileTransfer2.GetPeer(a_Transfer), PacketCommand.Abort);
        }

        public virtual void PauseTransfer(FileTransfer2 a_Transfer) {
            SendCommandTo(a_Transfer, FileTransfer2.GetPeer(a_Transfer), PacketCommand.Pause);
        }

        public virtual void ContinueTransfer(FileTransfer2 a_Transfer) {
            SendCommandTo(a_Transfer, FileTransfer2.GetPeer(a_Transfer), PacketCommand.Continue);
        }

        /// <summary>
        /// Every call throws, so data blocks cannot be sent as RawPacket through this host.
        /// </summary>
        public virtual void WriteBlock(FileTransfer2 a_Transfer, byte[] a_Data, int a_Length, int a_Position) {
            throw new Exception("Sending data with RawPacket is not supported!");
        }

        /// <summary>
        /// Aborts the transfer unless it is already aborted, then passes it to StartTransfer, which
        /// releases its resources and drops it from the active list.
        /// </summary>
        public virtual void RetryTransfer(FileTransfer2 a_Transfer) {
            if (a_Transfer == null) {
                throw new ArgumentNullException();
            }
            if (a_Transfer.Status != FileTransferStatus.Aborted) {
                a_Transfer.Abort();
            }
            StartTransfer(a_Transfer);
        }

        /// <summary>
        /// Only hands the transfer to StartTransfer, with the same release-and-remove effect.
        /// </summary>
        public virtual void RequestMissing(FileTransfer2 a_Transfer) {
            if (a_Transfer == null) {
                throw new ArgumentNullException();
            }
            StartTransfer(a_Transfer);
        }

        /// <summary>
        /// Builds the four-field header that every per-transfer command shares (command, MyId,
        /// RemoteId, type) and sends it to a_Dest in the transfer's classroom.
        /// </summary>
        public void SendCommandTo(FileTransfer2 a_Transfer, object a_Dest, PacketCommand a_Cmd) {
            if (a_Transfer == null) {
                throw new ArgumentNullException();
            }
            RawPacket.Property prop;
            RawPacket packet = new RawPacket();
            prop = new RawPacket.Property(2, (int)a_Cmd);
            packet.Add(prop);
            prop = new RawPacket.Property(0, a_Transfer.MyId);
            packet.Add(prop);
            prop = new RawPacket.Property(1, a_Transfer.RemoteId);
            packet.Add(prop);
            prop = new RawPacket.Property(5, (int)a_Transfer.Type);
            packet.Add(prop);
            object classroom = a_Transfer.Classroom;
            m_Owner.SendData(classroom, a_Dest, packet.Data, SerializationHelper.PacketClass);
        }

        public void SendCommand(FileTransfer2 a_Transfer, PacketCommand a_Cmd) {
            SendCommandTo(a_Transfer, FileTransfer2.GetPeer(a_Transfer), a_Cmd);
        }

        /// <summary>
        /// Reports a_Status (field 7) to the peer, adding the error in field 16 only when it is not
        /// the default value. For Aborted or Completed the packet goes out first, and then
        /// StartTransfer releases the transfer's resources and removes it from the list.
        /// </summary>
        public virtual void SetTransferStatus(FileTransfer2 a_Transfer, FileTransferStatus a_Status) {
            if (a_Transfer == null) {
                throw new ArgumentNullException();
            }
            RawPacket.Property prop;
            RawPacket packet = new RawPacket();
            prop = new RawPacket.Property(2, (int)PacketCommand.Status);
            packet.Add(prop);
            prop = new RawPacket.Property(0, a_Transfer.MyId);
            packet.Add(prop);
            prop = new RawPacket.Property(1, a_Transfer.RemoteId);
            packet.Add(prop);
            prop = new RawPacket.Property(5, (int)a_Transfer.Type);
            packet.Add(prop);
            prop = new RawPacket.Property(7, (int)a_Status);
            packet.Add(prop);
            if (a_Transfer.Error != default(FileTransferError)) {
                prop = new RawPacket.Property(16, (int)a_Transfer.Error);
                packet.Add(prop);
            }
            object dest = FileTransfer2.GetPeer(a_Transfer);
            object classroom = a_Transfer.Classroom;
            m_Owner.SendData(classroom, dest, packet.Data, SerializationHelper.PacketClass);
            if (a_Status == FileTransferStatus.Aborted || a_Status == FileTransferStatus.Completed) {
                StartTransfer(a_Transfer);
            }
        }

        /// <summary>
        /// Sends a KeepAlive carrying only our MyId; the peer finds the transfer by RemoteId and
        /// sender and resets its timeout timer.
        /// </summary>
        public virtual void CompleteTransfer(FileTransfer2 a_Transfer) {
            if (a_Transfer == null) {
                throw new ArgumentNullException();
            }
            RawPacket.Property prop;
            RawPacket packet = new RawPacket();
            prop = new RawPacket.Property(2, (int)PacketCommand.KeepAlive);
            packet.Add(prop);
            prop = new RawPacket.Property(0, a_Transfer.MyId);
            packet.Add(prop);
            object dest = FileTransfer2.GetPeer(a_Transfer);
            object classroom = a_Transfer.Classroom;
            m_Owner.SendData(classroom, dest, packet.Data, SerializationHelper.PacketClass);
        }

        /// <summary>
        /// Tells a_Receiver that a folder changed. The path is normalized and matched against
        /// shares by path. On a match the share name is sent, so the receiver sees the name it
        /// asked for; otherwise the normalized path is sent. Field 18 carries whether a share
        /// matched.
        /// </summary>
        public virtual void RequestListen(object a_Classroom, object a_Dest, object a_Receiver, string a_Path) {
            bool isShared;
            string name;
            string path = ShareRegistry.NormalizePath(a_Path);
            ShareItem share = m_Shares.FindShareByPath(m_Shares.FindMatchingShares(new ShareCompareObject(a_Classroom, a_Dest)), path);
            if (share != null) {
                name = share.Name;
                isShared = true;
            } else {
                name = path;
                isShared = false;
            }
            RawPacket packet = new RawPacket();
            RawPacket.Property prop;
            prop = new RawPacket.Property(2, (int)PacketCommand.FolderUpdated);
            packet.Add(prop);
            prop = new RawPacket.Property(9, name);
            packet.Add(prop);
            prop = new RawPacket.Property(18, (object)isShared);
            packet.Add(prop);
            m_Owner.SendData(a_Classroom, a_Receiver, packet.Data, SerializationHelper.PacketClass);
        }

        /// <summary>
        /// Sends a Missing command to the peer with the transfer's own type; the peer's Missing
        /// handling branches on that type.
        /// </summary>
        public virtual void FailTransfer(FileTransfer2 a_Transfer) {
            SendCommandTo(a_Transfer, FileTransfer2.GetPeer(a_Transfer), PacketCommand.Missing);
        }

        /// <summary>
        /// Sends the rate in field 21; the peer applies it only if it finds the transfer.
        /// </summary>
        public virtual void SetMaxRate(FileTransfer2 a_Transfer, int a_Rate) {
            if (a_Transfer == null) {
                throw new ArgumentNullException();
            }
            RawPacket.Property prop;
            RawPacket packet = new RawPacket();
            prop = new RawPacket.Property(2, (int)PacketCommand.MaxTransferRate);
            packet.Add(prop);
            prop = new RawPacket.Property(0, a_Transfer.MyId);
            packet.Add(prop);
            prop = new RawPacket.Property(1, a_Transfer.RemoteId);
            packet.Add(prop);
            prop = new RawPacket.Property(5, (int)a_Transfer.Type);
            packet.Add(prop);
            prop = new RawPacket.Property(21, a_Rate);
            packet.Add(prop);
            object dest = FileTransfer2.GetPeer(a_Transfer);
            object classroom = a_Transfer.Classroom;
            m_Owner.SendData(classroom, dest, packet.Data, SerializationHelper.PacketClass);
        }

        public virtual object LockObject {
            get {
                return m_LockObject;
            }
        }

        /// <summary>
        /// Adds the transfer under the list's lock, then calls ProcessTransfers outside that lock.
        /// </summary>
        public void RegisterTransfer(FileTransfer2 a_Transfer) {
            lock (m_Transfers) {
                m_Transfers.Add(a_Transfer);
            }
            ProcessTransfers();
        }

        /// <summary>
        /// Releases the transfer's resources and removes it from the active list if it is still
        /// there. Once Shutdown has cleared the list, only the release happens.
        /// </summary>
        public virtual void StartTransfer(FileTransfer2 a_Transfer) {
            if (a_Transfer == null) {
                throw new ArgumentNullException();
            }
            a_Transfer.ReleaseResources();
            Logger.LoggerClient.Log.LogInformation("File", "FILE: Transfer closed");
            ArrayList transfers = m_Transfers;
            if (transfers != null) {
                lock (transfers) {
                    if (m_Transfers.Contains(a_Transfer)) {
                        m_Transfers.Remove(a_Transfer);
                        Logger.LoggerClient.Log.LogInformation("File", "FILE: Transfer removed");
                    }
                }
            }
        }

        /// <summary>
        /// Both ids at -1 returns null without scanning. When the packet carries our MyId, that id
        /// alone decides the match; otherwise RemoteId must match and so must the sender. Example:
        /// a KeepAlive from peer P with field 0 = 7 gives myId -1 and remoteId 7, which matches the
        /// transfer whose RemoteId is 7 and whose Sender equals P.
        /// </summary>
        private FileTransfer2 FindTransfer(int a_MyId, int a_RemoteId, object a_Sender) {
            if (a_MyId == -1 && a_RemoteId == -1) {
                return null;
            }
            ArrayList transfers = m_Transfers;
            if (transfers != null) {
                lock (transfers) {
                    for (int i = 0; i < m_Transfers.Count; i++) {
                        FileTransfer2 transfer = m_Transfers[i] as FileTransfer2;
                        if (a_MyId != -1) {
                            if (transfer.MyId == a_MyId) {
                                return transfer;
                            }
                        } else if (a_RemoteId != -1 && transfer.RemoteId == a_RemoteId && transfer.Sender.Equals(a_Sender)) {
                            return transfer;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath and checks, ignoring case, that the file's
        /// full path starts with the folder plus a trailing separator. The separator stops
        /// C:\shareX\a from passing for folder C:\share. Any exception, such as one caused by
        /// invalid path characters, returns false.
        /// </summary>
        private static bool IsInsideFolder(string a_Folder, string a_FileName) {
            try {
                string folder = System.IO.Path.GetFullPath(a_Folder);
                if (!folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
                    folder += System.IO.Path.DirectorySeparatorChar;
                }
                string full = System.IO.Path.GetFullPath(a_Folder + a_FileName);
                return full.StartsWith(folder, StringComparison.OrdinalIgnoreCase);
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Sends a built packet through the owner with the same packet class every send in this
        /// class uses.
        /// </summary>
        private void SendPacket(object a_Classroom, object a_Dest, RawPacket a_Packet) {
            m_Owner.SendData(a_Classroom, a_Dest, a_Packet.Data, SerializationHelper.PacketClass);
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a concurrent remove cannot null
        /// it between the check and the call.
        /// </summary>
        private void OnFolderShare(FolderShareEventArgs a_Args) {
            FileUtilFolderShare handler = m_FolderShare;
            if (handler != null) {
                handler.Invoke(a_Args);
            }
        }

        /// <summary>
        /// Returns the current value and then increments it, giving 0, 1, 2 and so on.
        /// </summary>
        private int NextTransferId() {
            int id = m_TransferId;
            m_TransferId = id + 1;
            return id;
        }

        /// <summary>
        /// Same post-increment scheme as NextTransferId, for packet ids.
        /// </summary>
        private int NextPacketId {
            get {
                int id = m_PacketId;
                m_PacketId = id + 1;
                return id;
            }
        }

        /// <summary>
        /// Reports the listening flag, not the state of the thread.
        /// </summary>
        private bool ListenerThread {
            get {
                return m_Listening;
            }
        }

        /// <summary>
        /// Opens one TCP listener on any address, trying ports 6131 through 6140 and keeping the
        /// first that starts; a SocketException moves on to the next port. The accepting thread
        /// starts only if a port opened. When already listening, it just returns the bound port. If
        /// every port fails, a_OpenedPort keeps its incoming value and m_Listening stays true.
        /// </summary>
        private void StartListener(ref int a_OpenedPort) {
            if (!m_Listening) {
                m_Listening = true;
                bool opened = false;
                for (int port = DefaultPort; port - DefaultPort < 10 && !opened; port++) {
                    try {
                        TcpListener listener = new TcpListener(IPAddress.Any, port);
                        m_Listener = listener;
                        listener.Start();
                        m_ListenPort = port;
                        a_OpenedPort = port;
                        opened = true;
                    } catch (SocketException) {
                        m_Listener = null;
                        m_ListenPort = -1;
                    }
                }
                if (m_Listener != null) {
                    Thread thread = new Thread(new ThreadStart(ListenerThreadProc));
                    m_ListenerThread = thread;
                    thread.Name = "Listener thread";
                    m_ListenerThread.Start();
                }
            } else {
                a_OpenedPort = m_ListenPort;
            }
        }

        /// <summary>
        /// Clears the flag, stops the TcpListener and drops the thread reference without waiting
        /// for the thread to end.
        /// </summary>
        private void StopListener() {
            if (m_Listening) {
                m_Listening = false;
                TcpListener listener = m_Listener;
                if (listener != null) {
                    listener.Stop();
                    m_Listener = null;
                }
                if (m_ListenerThread != null) {
                    m_ListenerThread = null;
                }
            }
        }

        /// <summary>
        /// MethodImplOptions.Synchronized locks the instance, so concurrent adds and removes cannot
        /// lose each other's handler; the other events below use the same pattern.
        /// </summary>
        public event FileUtilFolderShare eventFolderShare {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                m_FolderShare = (FileUtilFolderShare)Delegate.Combine(m_FolderShare, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                m_FolderShare = (FileUtilFolderShare)Delegate.Remove(m_FolderShare, value);
            }
        }

        /// <summary>
        /// Copies the handler to a local before the null check, as every Raise method here does.
        /// </summary>
        protected void RaiseFolderShared(FolderShareEventArgs a_Args) {
            FileUtilFolderShare handler = m_FolderShare;
            if (handler != null) {
                handler.Invoke(a_Args);
            }
        }

        public event FileUtilFileListReceived eventFileListReceived {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                m_FileListReceived = (FileUtilFileListReceived)Delegate.Combine(m_FileListReceived, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                m_FileListReceived = (FileUtilFileListReceived)Delegate.Remove(m_FileListReceived, value);
            }
        }

        /// <summary>
        /// Raised by HandlePacket when a peer's file list arrives.
        /// </summary>
        protected void RaiseFileListReceived(FileListReceivedEventArgs a_Args) {
            FileUtilFileListReceived handler = m_FileListReceived;
            if (handler != null) {
                handler.Invoke(a_Args);
            }
        }

        public event FileUtilShareListReceived eventShareListReceived {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                m_ShareListReceived = (FileUtilShareListReceived)Delegate.Combine(m_ShareListReceived, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                m_ShareListReceived = (FileUtilShareListReceived)Delegate.Remove(m_ShareListReceived, value);
            }
        }

        /// <summary>
        /// Raised by HandlePacket with the shares parsed from a ShareList reply.
        /// </summary>
        protected void RaiseShareListReceived(ShareListReceivedEventArgs a_Args) {
            FileUtilShareListReceived handler = m_ShareListReceived;
            if (handler != null) {
                handler.Invoke(a_Args);
            }
        }

        public event FileUtilStartTransfer eventStartTransfer {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                m_StartTransfer = (FileUtilStartTransfer)Delegate.Combine(m_StartTransfer, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                m_StartTransfer = (FileUtilStartTransfer)Delegate.Remove(m_StartTransfer, value);
            }
        }

        /// <summary>
        /// Raised after a pushed file's receive transfer is registered and set to Waiting.
        /// </summary>
        protected void RaiseStartTransfer(StartTransferEventArgs a_Args) {
            FileUtilStartTransfer handler = m_StartTransfer;
            if (handler != null) {
                handler.Invoke(a_Args);
            }
        }

        public event FileUtilFolderUpdated eventFolderUpdated {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                m_FolderUpdated = (FileUtilFolderUpdated)Delegate.Combine(m_FolderUpdated, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                m_FolderUpdated = (FileUtilFolderUpdated)Delegate.Remove(m_FolderUpdated, value);
            }
        }

        /// <summary>
        /// Raised when a peer reports that a folder it watches has changed.
        /// </summary>
        protected void RaiseFolderUpdated(FolderUpdatedEventArgs a_Args) {
            FileUtilFolderUpdated handler = m_FolderUpdated;
            if (handler != null) {
                handler.Invoke(a_Args);
            }
        }

        /// <summary>
        /// Suppresses finalization, then runs Cleanup.
        /// </summary>
        public void Dispose() {
            GC.SuppressFinalize(this);
            Cleanup();
        }

        /// <summary>
        /// Callback shapes for starting a transfer, reporting a listener IP, naming a share and
        /// setting access rights.
        /// </summary>
        public delegate void StartTransferHandler(object a_Classroom, object a_Dest, string a_RemotePath, string a_File, string a_IP, object a_Tag);
        public delegate void ListenerIpHandler(string a_IP);
        public delegate void ShareNameHandler(object a_Classroom, object a_Dest, string a_Name);
        public delegate void StartTransferCallback(object a_Classroom, object a_Dest, string a_RemotePath, string a_File, string a_IP, object a_Tag);
        public delegate void AccessRightsHandler(object a_Classroom, object a_Dest, string a_Path, string a_Name, int a_AccessRights);
    }
}
