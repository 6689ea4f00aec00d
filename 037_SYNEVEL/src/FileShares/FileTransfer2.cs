/*
 * Runs a single file transfer, either sending one file to many classroom receivers or receiving
 * one file from a sender, over multicast UDP or, for receiving, a TCP connection made on a
 * background thread after StartNetworking. Incoming pieces go through EnqueuePacket or EnqueueData
 * into pieceQueue under syncRoot, and a data buffer thread swaps that list out every 50 ms and
 * hands each piece to WriteData. On the send side, UpdateReceiverStatus keeps a list of
 * ReceiverInfo entries. The phase checks use it to move from collecting clients, to collecting
 * missing pieces, to sending, and they end in Completed or Aborted. Every status change goes
 * through SetStatus, which raises the update event and always reports to the owner. Pause,
 * Continue and Abort from the UI run on thread-pool threads. ReleaseResources stops the workers,
 * closes clients and streams, deletes an aborted download and raises the ended event once.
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
using System.Runtime.CompilerServices;
using System.Threading;

namespace FileShares
{
    internal partial class FileTransfer2 : IFileTransfer
    {
        // Fields
        private FileTransferUpdated transferUpdated;
        /// <summary>
        /// Backing delegates for the two events. transferUpdated, declared just above, fires on
        /// status changes and rate updates. transferEnded fires only from ReleaseResources, and the
        /// ended flag keeps it to a single raise.
        /// </summary>
        private FileTransferEnded transferEnded;
        private Thread connectThread;
        /// <summary>
        /// Loop condition for ConnectThreadProc's retry loop. ReleaseResources clears it to stop
        /// further attempts, and the thread clears it itself in its finally block.
        /// </summary>
        private volatile bool connecting;
        private Thread dataBufferThread;
        /// <summary>
        /// The data buffer thread loops while this is true. It is written through the
        /// DataBufferThread property and read on the worker thread, hence volatile.
        /// </summary>
        private volatile bool dataBufferRunning;
        private Thread sendingThread;

        /// <summary>
        /// Written through the SendingThread property, whose setter starts SendingThreadProc when
        /// the value turns true.
        /// </summary>
        private volatile bool sendingRunning;
        private Thread receivingThread;
        /// <summary>
        /// Written through the ReceivingThread property. AbortTransfer and ReleaseResources clear
        /// it directly, without the property.
        /// </summary>
        private volatile bool receivingRunning;
        /// <summary>
        /// Receive side only: UpdateReceiverStatus sets it false when the sender reports Paused and
        /// true when it reports Sending.
        /// </summary>
        private bool remoteSending;
        /// <summary>
        /// List of PieceBuffer guarded by syncRoot. Producers append to it, and the data buffer
        /// thread replaces it with a fresh list rather than clearing it. ReleaseResources sets it
        /// to null, after which enqueues are dropped and CheckMissingPieces returns without acting.
        /// </summary>
        private ArrayList pieceQueue;
        private byte[] dataBuffer;
        private int dataBufferLength;
        private int dataBufferPosition;
        private object classroom;
        private object destination;
        private object sender;
        private object tag;
        /// <summary>
        /// Send side: ReceiverInfo entries, one per client, looked up with IndexOf on a new
        /// ReceiverInfo(client). Matching therefore depends on ReceiverInfo equality, not on
        /// reference identity.
        /// </summary>
        private ArrayList receivers;
        /// <summary>
        /// When not null, ConnectThreadProc sends this string as ASCII bytes over the TCP socket
        /// right after connecting.
        /// </summary>
        private string handshakeString;
        /// <summary>
        /// Expected file hash. ContinueTransfer compares it with the hash of the local file or
        /// stream to decide whether the receive is already complete.
        /// </summary>
        private string hash;
        private string ip;
        private int port;
        private FileStream readStream;
        /// <summary>
        /// Total file size in bytes. On receive it comes from the creator's file size; on send it
        /// comes from the opened file.
        /// </summary>
        private volatile int length;
        private volatile int position;
        private volatile int pieceCount;
        /// <summary>
        /// Both ids start at -1. Equals uses myId for send transfers, and remoteId together with
        /// Sender for receive transfers.
        /// </summary>
        private volatile int myId;
        private volatile int remoteId;
        private bool useMulticast;
        /// <summary>
        /// Kept in the range 0..200 by the Parity setter.
        /// </summary>
        private int parity;
        private int maxRate;
        private int packetSize;
        /// <summary>
        /// Byte count at the last rate sample; ProcessedBytes measures bytesPerSec against it.
        /// </summary>
        private int lastProcessedBytes;
        private int processedBytes;
        private double bytesPerSec;
        /// <summary>
        /// DateTime(0L) means no rate sample has been taken yet.
        /// </summary>
        private DateTime lastRateUpdate;
        /// <summary>
        /// Time of the last activity, set by ResetTimeoutTimer. CheckCollectPhase,
        /// CheckMissingPhase and the data buffer thread compare the time elapsed since then with
        /// Timeout.
        /// </summary>
        private DateTime lastActivity;
        /// <summary>
        /// Set each time a receiver joins during CollectClients. CheckCollectPhase makes no
        /// decision until 2000 ms have passed since this time.
        /// </summary>
        private DateTime lastReceiverAdded;
        /// <summary>
        /// Set by CheckMissingPieces while pieces are still queued. The data buffer thread retries
        /// the check once the queue is empty.
        /// </summary>
        private bool missingCheckQueued;
        private bool useTimeout;
        /// <summary>
        /// Inactivity limit in milliseconds, 30000 by default.
        /// </summary>
        private int timeout;

        private int timeoutWait;
        /// <summary>
        /// Stopped in ReleaseResources with Change(-1, -1), which disables further callbacks.
        /// </summary>
        private Timer timeoutTimer;
        /// <summary>
        /// Chooses whether ContinueTransfer reports Waiting or Sending on the send side.
        /// </summary>
        private bool sending;
        /// <summary>
        /// Makes sure OnTransferEnded is raised only once, however many of the completion paths
        /// reach ReleaseResources.
        /// </summary>
        private bool ended;
        /// <summary>
        /// Either the multicast UdpClient's underlying socket or the TCP socket from
        /// ConnectThreadProc. SetUseMulticast refuses to change the mode once this is set.
        /// </summary>
        private Socket socket;
        private IPEndPoint endPoint;
        private UdpClient udpClient;
        private string filename;
        private string fullFilename;
        /// <summary>
        /// Stream the received file is written to. ContinueTransfer opens it through SetSaveTo, and
        /// ReleaseResources closes it.
        /// </summary>
        private FileStream saveTo;
        private FileTransferError error;
        /// <summary>
        /// Both are volatile because worker threads, thread-pool callbacks and the owner read and
        /// write them.
        /// </summary>
        private volatile FileTransferStatus status;
        private volatile FileTransferPhase phase;
        private readonly FileTransferType type;
        /// <summary>
        /// Lock object for pieceQueue and the missing-piece count check.
        /// </summary>
        private object syncRoot;
        private TransferTracker tracker;
        /// <summary>
        /// Host that receives every status change and the StartTransfer, FinishTransfer,
        /// CompleteTransfer, PauseTransfer and SetMaxRate requests.
        /// </summary>
        private IFileTransferHost owner;
        const int MulticastTimeToLive = 4;
        const int SocketBufferSize = 1048576; // Socket buffer size = 1 MB

        /// <summary>
        /// The three handler delegates wrap the callbacks that Pause, Continue and Abort queue to
        /// the thread pool through DelegateArgs.InvokeSafely.
        /// </summary>
        private delegate void PauseHandler();

        private delegate void ContinueHandler();

        private delegate void AbortHandler();

        // Methods
        private void ContinueCallback()
        {
            // Runs on a thread-pool thread queued by Continue. The null client means the whole
            // transfer, and true also sends the continue notice.
            ContinueTransfer(null, true);
        }

        private void AbortCallback()
        {
            // Thread-pool side of Abort: aborts the whole transfer and asks for the abort notice
            // to be sent.
            AbortTransfer(null, true);
        }

        /// <summary>
        /// Sets defaults only; no thread, socket or file is created here. The factory methods fill
        /// in peers, filename and ids, and StartNetworking opens the network side.
        /// </summary>
        public FileTransfer2(IFileTransferHost a_Owner, FileTransferType a_Type)
        {
            transferUpdated = null;
            transferEnded = null;
            syncRoot = new object();
            owner = a_Owner;
            type = a_Type;
            error = FileTransferError.OK;
            status = FileTransferStatus.Waiting;
            phase = FileTransferPhase.None;
            packetSize = 1430;
            myId = -1;
            remoteId = -1;
            classroom = null;
            destination = null;
            sender = null;
            timeoutWait = 0;
            timeout = 30000;
            useTimeout = true;
            sending = false;
            bytesPerSec = 0;
            // DateTime(0L) serves as the "not yet" marker for all three times. ProcessedBytes,
            // CheckCollectPhase and DataBufferThreadProc test for exactly this value.
            lastRateUpdate = new DateTime(0L);
            lastActivity = new DateTime(0L);
            lastReceiverAdded = new DateTime(0L);
            readStream = null;
            saveTo = null;
            filename = null;
            // Default rate limit. The MaxRate setter forwards a new value to the owner only for
            // receive transfers.
            maxRate = 20480;
            position = 0;
            length = 0;
            dataBufferPosition = 0;
            sendingRunning = false;
            receivingRunning = false;
            dataBufferRunning = false;
            connecting = false;
            receivers = new ArrayList();
            socket = null;
            ip = null;
            processedBytes = 0;
            lastProcessedBytes = 0;
            hash = null;
            remoteSending = false;
            ended = false;
            tag = null;
            timeoutTimer = null;
            useMulticast = true;
            port = 6131;
            pieceQueue = new ArrayList();
            endPoint = null;
            tracker = null;
            pieceCount = 0;
            handshakeString = null;
            parity = 5;
            connectThread = null;
            udpClient = null;
        }

        /// <summary>
        /// If the transfer has neither completed nor aborted, AbortTransfer first marks it Aborted
        /// and notifies the owner. ReleaseResources runs after that.
        /// </summary>
        public virtual void Dispose()
        {
            FileTransferStatus status = Status;
            if (status != FileTransferStatus.Aborted && status != FileTransferStatus.Completed)
            {
                AbortTransfer(null, true);
            }
            ReleaseResources();
        }

        /// <summary>
        /// Teardown in a fixed order. First the timer and the worker flags, then a short wait, then
        /// the clients and streams, then the aborted-file delete, the queue and the ended event. It
        /// is reached from Dispose and from every send-side completion path.
        /// </summary>
        public void ReleaseResources()
        {
            Exception exception1 = default;
            Timer timer1 = timeoutTimer;
            if (timer1 != null)
            {
                // Change(-1, -1) disables the timer. The local copy guards against the field being
                // cleared by OnTimeoutElapsed in between.
                timer1.Change(-1, -1);
                timeoutTimer = null;
            }
            if (sendingRunning)
            {
                sendingRunning = false;
                if (sendingThread != null)
                {
                    sendingThread = null;
                }
            }
            if (dataBufferRunning)
            {
                dataBufferRunning = false;
                if (dataBufferThread != null)
                {
                    // A fresh list drops any pieces still waiting to be written.
                    pieceQueue = new ArrayList();
                    dataBufferThread = null;
                }
            }
            if (receivingRunning)
            {
                receivingRunning = false;
            }
            // Waits 100 ms, twice the data buffer thread's 50 ms loop sleep, so the workers can
            // see their cleared flags before the client and streams are closed under them.
            Thread.Sleep(100);
            connecting = false;
            UdpClient client1 = udpClient;
            if (client1 != null)
            {
                client1.Close();
                ((IDisposable)udpClient).Dispose();
                udpClient = null;
            }
            if (socket != null)
            {
                // In multicast mode this socket is udpClient.Client, which was closed just above,
                // so only the TCP socket of a non-multicast receive is closed here.
                if (type == FileTransferType.Receive && !useMulticast)
                {
                    socket.Close();
                }
                socket = null;
            }
            FileStream stream1 = readStream;
            if (stream1 != null)
            {
                stream1.Close();
                readStream.Dispose();
                readStream = null;
            }
            FileStream stream2 = saveTo;
            if (stream2 != null)
            {
                stream2.Close();
                saveTo.Dispose();
                saveTo = null;
            }
            // An aborted receive removes the partly written file, the one saveTo wrote; a transfer
            // that never opened one deletes nothing. This runs after saveTo is closed, because the
            // stream was opened without FileShare.Delete and the delete would fail while it was
            // still open.
            if (type == FileTransferType.Receive)
            {
                FileTransferStatus status = this.status;
                if (status == FileTransferStatus.Aborted)
                {
                    string filename = stream2 != null ? stream2.Name : null;
                    if (filename != null)
                    {
                        try
                        {
                            File.Delete(filename);
                        }
                        catch (Exception exception)
                        {
                            // A failed delete is only logged; teardown continues.
                            exception1 = exception;
                            object tag = Tag;
                            if (tag != null)
                            {
                                LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} Error! Could not delete: file: {SerializationHelper.GetDisplayName(Filename)}. Reason: {exception1.Message}");
                            }
                            else
                            {
                                LoggerClient.Log.LogInformation("File", "FILE: " + $"Error! Could not delete: file: {SerializationHelper.GetDisplayName(Filename)}. Reason: {exception1.Message}");
                            }
                        }
                    }
                }
            }
            Monitor.Enter(syncRoot);
            try
            {
                // Setting the queue to null under the lock makes EnqueuePacket and EnqueueData
                // drop later pieces, and makes CheckMissingPieces return early.
                pieceQueue = null;
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
            // Only the first call raises the ended event. Later calls from other completion paths
            // skip it.
            if (!ended)
            {
                ended = true;
                OnTransferEnded(new TransferEndedEventArgs(this));
            }
        }

        /// <summary>
        /// Transfers are equal when the other object's runtime type is exactly FileTransfer2. Send
        /// transfers then match on myId alone. Receive transfers match when remoteId is the same
        /// and Sender.Equals holds.
        /// </summary>
        public override bool Equals(object a_Compare)
        {
            if (a_Compare != null && a_Compare.GetType().Equals(typeof(FileTransfer2)))
            {
                FileTransfer2 info1 = a_Compare as FileTransfer2;
                if (info1.Type == FileTransferType.Send)
                {
                    return info1.myId == myId;
                }
                if (info1.remoteId == remoteId && info1.Sender.Equals(Sender))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Queues the packet's whole Data array as one piece, starting at index 0, with the
        /// packet's Position. The array is stored without copying.
        /// </summary>
        public void EnqueuePacket(DataPacket a_Packet)
        {
            Monitor.Enter(syncRoot);
            try
            {
                if (pieceQueue != null)
                {
                    byte[] buffer1 = a_Packet.Data;
                    pieceQueue.Add(new PieceBuffer(buffer1, 0, buffer1.Length, a_Packet.Position));
                }
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Copies the requested slice into a new array, so the caller can reuse a_Data after this
        /// returns. For example, a_Index 10 and a_Length 100 queue bytes 10..109 as a 100-byte
        /// piece at a_Position.
        /// </summary>
        public void EnqueueData(byte[] a_Data, int a_Index, int a_Length, int a_Position)
        {
            Monitor.Enter(syncRoot);
            try
            {
                if (pieceQueue != null)
                {
                    byte[] buffer1 = new byte[a_Length];
                    Array.Copy(a_Data, a_Index, buffer1, 0, a_Length);
                    pieceQueue.Add(new PieceBuffer(buffer1, 0, a_Length, a_Position));
                }
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        public void SetClassroom(object a_Classroom)
        {
            classroom = a_Classroom;
        }

        public virtual object Classroom
        {
            get
            {
                return classroom;
            }
        }

        public void SetDestination(object a_Dest)
        {
            destination = a_Dest;
        }

        public virtual object Destination
        {
            get
            {
                return destination;
            }
        }

        public void SetSender(object a_Sender)
        {
            sender = a_Sender;
        }

        public virtual object Sender
        {
            get
            {
                return sender;
            }
        }

        public void SetTag(object a_Tag)
        {
            tag = a_Tag;
        }

        public virtual object Tag
        {
            get
            {
                return tag;
            }
        }

        public virtual FileTransferType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// The event and the log entry happen only when the status actually changes. The owner's
        /// SetTransferStatus is called every time, even for a repeat of the same status, and
        /// handlers run on the calling thread.
        /// </summary>
        public void SetStatus(FileTransferStatus a_Status)
        {
            if (status != a_Status)
            {
                status = a_Status;
                OnTransferUpdated(new TransferUpdatedEventArgs(this));
                object tag = Tag;
                if (tag != null)
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} Status changed: file: {SerializationHelper.GetDisplayName(Filename)}, status: {Status}");
                }
                else
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"Status changed: file: {SerializationHelper.GetDisplayName(Filename)}, status: {Status}");
                }
            }
            owner.SetTransferStatus(this, status);
        }

        public virtual FileTransferStatus Status
        {
            get
            {
                return status;
            }
        }

        /// <summary>
        /// Send-side state that CheckCollectPhase and CheckMissingPhase advance: CollectClients
        /// lets receivers join, CollectMissing follows, then Send.
        /// </summary>
        public FileTransferPhase Phase
        {
            get
            {
                return phase;
            }
            set
            {
                phase = value;
            }
        }

        public void SetError(FileTransferError a_Err)
        {
            error = a_Err;
        }

        public virtual FileTransferError Error
        {
            get
            {
                return error;
            }
        }

        public virtual string Filename
        {
            get
            {
                return filename;
            }
        }

        public virtual string FullFilename
        {
            get
            {
                return fullFilename;
            }
        }

        public int Position
        {
            get
            {
                return position;
            }
            private set
            {
                position = value;
            }
        }

        public virtual int Length
        {
            get
            {
                return length;
            }
            private set
            {
                length = value;
            }
        }

        public virtual int PacketSize
        {
            get
            {
                return packetSize;
            }
        }

        public virtual FileStream SaveTo
        {
            get
            {
                return saveTo;
            }
            set
            {
                SetSaveTo(value);
            }
        }

        /// <summary>
        /// Stores the limit. For receive transfers it also tells the owner, so the remote side can
        /// be informed of the new rate.
        /// </summary>
        public virtual int MaxRate
        {
            set
            {
                maxRate = value;
                if (Type == FileTransferType.Receive)
                {
                    owner.SetMaxRate(this, value);
                }
            }
            get
            {
                return maxRate;
            }
        }

        public int MyId
        {
            get
            {
                return myId;
            }
        }

        public int RemoteId
        {
            get
            {
                return remoteId;
            }
        }

        public virtual double BytesPerSec
        {
            get
            {
                return bytesPerSec;
            }
            private set
            {
                bytesPerSec = value;
            }
        }

        public virtual int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                SetTimeout(value);
            }
        }

        public virtual bool UseTimeout
        {
            get
            {
                return useTimeout;
            }
            set
            {
                useTimeout = value;
            }
        }

        /// <summary>
        /// Must be called before StartNetworking. Once a socket exists the mode is fixed and a
        /// change throws.
        /// </summary>
        public void SetUseMulticast(bool a_Use)
        {
            if (socket != null)
            {
                throw new Exception("Can't change multicast option when already transferring!");
            }
            useMulticast = a_Use;
        }

        public virtual bool UseMulticast
        {
            get
            {
                return useMulticast;
            }
        }

        public Socket SocketInterface
        {
            get
            {
                return socket;
            }
            set
            {
                socket = value;
            }
        }

        /// <summary>
        /// The IP may be set only once, and StartNetworking throws if it was never set.
        /// </summary>
        public void SetIp(string a_IP)
        {
            if (ip != null)
            {
                throw new NotSupportedException("Cannot change IP!");
            }
            ip = a_IP;
        }

        public virtual string IP
        {
            get
            {
                return ip;
            }
        }

        public void SetPort(int a_Port)
        {
            port = a_Port;
        }

        public virtual int Port
        {
            get
            {
                return port;
            }
        }

        public string Hash
        {
            get
            {
                return hash;
            }
            set
            {
                hash = value;
            }
        }

        public string HandshakeString
        {
            get
            {
                return handshakeString;
            }
            set
            {
                handshakeString = value;
            }
        }

        public TransferTracker Tracker
        {
            get
            {
                return tracker;
            }
            set
            {
                tracker = value;
            }
        }

        /// <summary>
        /// Values outside 0..200 are ignored without error. For example, 250 leaves parity at its
        /// previous value.
        /// </summary>
        public virtual int Parity
        {
            get
            {
                return parity;
            }
            set
            {
                if (value >= 0 && value <= 200)
                {
                    parity = value;
                }
            }
        }

        /// <summary>
        /// Recomputes bytesPerSec at most every 200 ms, or immediately when the count reaches
        /// Length. Example: 100000 bytes at the last sample, 500 ms ago, new value 150000 gives
        /// (150000 - 100000) / 0.5 = 100000 bytes/s. A value below the last sample only resets the
        /// baseline and raises no event.
        /// </summary>
        public virtual int ProcessedBytes
        {
            get
            {
                return processedBytes;
            }
            private set
            {
                processedBytes = value;
                if (value < lastProcessedBytes)
                {
                    lastProcessedBytes = value;
                    return;
                }
                DateTime now1 = DateTime.Now;
                // The first call only starts the clock: elapsed time is 0, so no rate is computed
                // unless the count already equals Length.
                if (lastRateUpdate == new DateTime(0L))
                {
                    lastRateUpdate = now1;
                }
                TimeSpan num1 = now1 - lastRateUpdate;
                // Casting to int truncates the fractional milliseconds before the 200 ms test and
                // the division.
                double info1 = (int)num1.TotalMilliseconds;
                if (!(info1 <= 200.0 && processedBytes != Length))
                {
                    lastRateUpdate = now1;
                    bytesPerSec = (processedBytes - lastProcessedBytes) / (info1 / 1000.0);
                    lastProcessedBytes = value;
                    OnTransferUpdated(new TransferUpdatedEventArgs(this));
                }
            }
        }

        public virtual ArrayList Receivers
        {
            get
            {
                return receivers;
            }
        }

        /// <summary>
        /// Despite the name, this does not touch timeoutTimer. It only moves lastActivity to now,
        /// which restarts every inactivity check measured against Timeout.
        /// </summary>
        public void ResetTimeoutTimer()
        {
            object tag = Tag;
            if (tag != null)
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} Timeout timer reset: file: {SerializationHelper.GetDisplayName(Filename)}");
            }
            else
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"Timeout timer reset: file: {SerializationHelper.GetDisplayName(Filename)}");
            }
            DateTime now1 = DateTime.Now;
            lastActivity = now1;
        }

        /// <summary>
        /// Opens the network side for the configured mode. Send with multicast joins the group on
        /// an ephemeral port. Send without multicast only logs that it listens for a connection.
        /// Receive with multicast binds a shared port and starts both workers. Receive without
        /// multicast starts ConnectThreadProc in the background.
        /// </summary>
        public void StartNetworking()
        {
            UdpClient client1;
            string x;
            Thread thread1;
            UdpClient client2;
            if (ip == null)
            {
                throw new Exception("No IP set!");
            }
            // The end point is built for IP at port 6131.
            endPoint = SocketFactory.CreateEndPoint(IP, 6131);
            x = $"ip: {IP}";
            if (Type == FileTransferType.Send)
            {
                if (UseMulticast)
                {
                    string ip = IP;
                    // UdpClient(0) binds to an ephemeral local port, which is enough for sending
                    // to the group.
                    client1 = new UdpClient(0);
                    client1.DontFragment = false;
                    client1.MulticastLoopback = true;
                    client1.Client.ReceiveBufferSize = SocketBufferSize;
                    client1.JoinMulticastGroup(IPAddress.Parse(ip), MulticastTimeToLive);
                    udpClient = client1;
                    socket = client1.Client;
                }
                else
                {
                    x = "listen for connection";
                }
            }
            if (Type == FileTransferType.Receive)
            {
                if (UseMulticast)
                {
                    // The data buffer thread starts before the socket exists, so pieces the
                    // receiving thread queues are drained from the start.
                    DataBufferThread = true;
                    client2 = CreateUdpClient(IP, 6131, true, true);
                    udpClient = client2;
                    socket = client2.Client;
                    ReceivingThread = true;
                    SetStatus(FileTransferStatus.Receiving);
                }
                else
                {
                    // The connect thread is a background thread, so it does not keep the process
                    // alive while retrying.
                    connecting = true;
                    thread1 = new Thread(new ThreadStart(ConnectThreadProc));
                    connectThread = thread1;
                    thread1.IsBackground = true;
                    connectThread.Start();
                }
            }
            object tag = Tag;
            if (tag != null)
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} Networking started: file: {SerializationHelper.GetDisplayName(Filename)}, {x}, multicast: {UseMulticast}");
            }
            else
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"Networking started: file: {SerializationHelper.GetDisplayName(Filename)}, {x}, multicast: {UseMulticast}");
            }
        }

        /// <summary>
        /// Throws ArgumentNullException without a parameter name if any of owner, classroom,
        /// destination or filename is null. The explicit Waiting status matches the constructor's
        /// default, but SetStatus still passes it to the owner.
        /// </summary>
        public static FileTransfer2 CreateSendTransfer(IFileTransferHost a_Owner, object a_Classroom, object a_Destination, string a_Filename, int a_MyId)
        {
            if (a_Owner != null && a_Classroom != null && a_Destination != null && a_Filename != null)
            {
                FileTransfer2 info1 = new FileTransfer2(a_Owner, FileTransferType.Send);
                info1.classroom = a_Classroom;
                info1.destination = a_Destination;
                info1.SetFilename(a_Filename);
                info1.SetMyId(a_MyId);
                info1.UseTimeout = true;
                info1.SetTimeout(30000);
                info1.SetStatus(FileTransferStatus.Waiting);
                info1.phase = FileTransferPhase.None;
                LoggerClient.Log.LogInformation("File", "FILE: " + $"Sending initialized: file: {SerializationHelper.GetDisplayName(info1.Filename)}");
                return info1;
            }
            throw new ArgumentNullException();
        }

        /// <summary>
        /// Unlike the send factory, this does not check the destination for null. Both length and
        /// the TransferTracker are sized from a_FileSize.
        /// </summary>
        public static FileTransfer2 CreateReceiveTransfer(IFileTransferHost a_Owner, object a_Classroom, object a_Destination, object a_Sender, string a_Filename, int a_FileSize, int a_RemoteId)
        {
            if (a_Owner != null && a_Classroom != null && a_Sender != null && a_Filename != null)
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + "InitReceiving with file " + a_Filename);
                FileTransfer2 info1 = new FileTransfer2(a_Owner, FileTransferType.Receive);
                info1.classroom = a_Classroom;
                info1.destination = a_Destination;
                info1.sender = a_Sender;
                info1.SetFilename(a_Filename);
                info1.SetRemoteId(a_RemoteId);
                info1.length = a_FileSize;
                info1.tracker = new TransferTracker(a_FileSize);
                LoggerClient.Log.LogInformation("File", "FILE: " + $"Receiving initialized: file: {SerializationHelper.GetDisplayName(info1.Filename)}");
                return info1;
            }
            throw new ArgumentNullException();
        }

        /// <summary>
        /// Send side only. It opens the file for shared reading, so other readers are still
        /// allowed, and takes Length from the stream narrowed to int.
        /// </summary>
        public void OpenFileForReading()
        {
            FileStream stream1;
            Exception exception1 = null;
            try
            {
                if (type != FileTransferType.Send)
                {
                    throw new NotSupportedException("Opening file when receiving is not allowed!");
                }
                stream1 = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                readStream = stream1;
                int num1 = (int)stream1.Length;
                length = num1;
            }
            catch (Exception exception)
            {
                exception1 = exception;
                throw exception1;
            }
        }

        /// <summary>
        /// Loops so that removing the last active receiver turns into a whole-transfer abort.
        /// Example: three receivers, two already Aborted, a call for the third marks it Aborted,
        /// the active count becomes 0, the error becomes NoReceivers, and the next pass aborts
        /// everything without sending again.
        /// </summary>
        public void AbortTransfer(object a_Client, bool a_SendAbort)
        {
            // Returns at once if the transfer is already Aborted or Completed, so repeated calls
            // are harmless.
            while (Status != FileTransferStatus.Aborted)
            {
                if (Status == FileTransferStatus.Completed)
                {
                    return;
                }
                object tag = Tag;
                if (tag != null)
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} Aborting transfer: file: {SerializationHelper.GetDisplayName(Filename)}, status {Status}, error {Error}");
                }
                else
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"Aborting transfer: file: {SerializationHelper.GetDisplayName(Filename)}, status {Status}, error {Error}");
                }
                // With a client given on a send transfer, only that receiver is dropped, and the
                // transfer continues while others remain.
                if ((a_Client != null) && (Type != FileTransferType.Receive))
                {
                    if (a_SendAbort)
                    {
                        SendAbort(a_Client);
                    }
                    ReceiverInfo.SetStatusForClient(receivers, a_Client, FileTransferStatus.Aborted);
                    if (ReceiverInfo.FilterExcludingStatus(receivers, FileTransferStatus.Aborted).Count != 0)
                    {
                        return;
                    }
                    error = FileTransferError.NoReceivers;
                    a_SendAbort = false;
                    a_Client = null;
                    continue;
                }
                if (receivingRunning)
                {
                    receivingRunning = false;
                }
                // Stops the data buffer thread and discards queued pieces before the status
                // becomes Aborted. After that, the owner is asked through StartTransfer to go on
                // with its transfers.
                DataBufferThread = false;
                SetStatus(FileTransferStatus.Aborted);
                owner.StartTransfer(this);
                return;
            }
        }

        public void AbortTransfer(bool a_SendAbort)
        {
            AbortTransfer(null, a_SendAbort);
        }

        /// <summary>
        /// Returns immediately. The abort itself runs later on a thread-pool thread through
        /// AbortCallback.
        /// </summary>
        public virtual void Abort()
        {
            object tag = Tag;
            if (tag != null)
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} UI abort: file: {SerializationHelper.GetDisplayName(Filename)}");
            }
            else
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"UI abort: file: {SerializationHelper.GetDisplayName(Filename)}");
            }
            DelegateArgs info1 = new DelegateArgs(new AbortHandler(AbortCallback), null);
            ThreadPool.QueueUserWorkItem(DelegateArgs.InvokeSafely, info1);
        }

        /// <summary>
        /// Hands PauseCallback to the thread pool the same way Abort and Continue do.
        /// </summary>
        public virtual void Pause()
        {
            object tag = Tag;
            if (tag != null)
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} UI pause: file: {SerializationHelper.GetDisplayName(Filename)}");
            }
            else
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"UI pause: file: {SerializationHelper.GetDisplayName(Filename)}");
            }
            DelegateArgs info1 = new DelegateArgs(new PauseHandler(PauseCallback), null);
            ThreadPool.QueueUserWorkItem(DelegateArgs.InvokeSafely, info1);
        }

        /// <summary>
        /// On send, it marks the client Receiving, reports Waiting or Sending and makes sure the
        /// sending thread runs. On receive, it first checks whether the local data already matches
        /// hash. If it does, the status becomes Completed and no continue notice is sent. Otherwise
        /// it opens or truncates the target file before asking the sender to continue.
        /// </summary>
        public void ContinueTransfer(object a_Client, bool a_SendContinue)
        {
            bool hashFailed;
            string localHashString;
            string hashFromServerString;
            string text1;
            string text2;
            if (type == FileTransferType.Send)
            {
                if (a_Client != null)
                {
                    ReceiverInfo.SetStatusForClient(receivers, a_Client, FileTransferStatus.Receiving);
                }
                if (!sending)
                {
                    SetStatus(FileTransferStatus.Waiting);
                }
                else
                {
                    SetStatus(FileTransferStatus.Sending);
                }
                if (!sendingRunning)
                {
                    SendingThread = true;
                }
            }
            if (type == FileTransferType.Receive)
            {
                if (SaveTo == null)
                {
                    // A directory separator in Filename is the test for a usable path. A name
                    // without one aborts with StreamNotSet.
                    if (Filename.IndexOf(Path.DirectorySeparatorChar) != -1)
                    {
                        LoggerClient.Log.LogInformation("File", "FILE: " + "Filename for stream (1): " + Filename);
                        LoggerClient.Log.LogInformation("File", "FILE: " + "Checking Hash...");
                        SetStatus(FileTransferStatus.Checking_Hash);
                        try
                        {
                            localHashString = SerializationHelper.ComputeFileHashFromPath(Filename);
                            // A null hash makes the Equals call below throw. The catch then logs
                            // it, and the code goes on to create the file as if the hashes
                            // differed.
                            if (localHashString == null)
                            {
                                LoggerClient.Log.LogInformation("File", "FILE: " + "GetSHA1Hash(Filename) returns NULL!");
                            }
                            hashFromServerString = hash;
                            if (localHashString.Equals(hashFromServerString))
                            {
                                LoggerClient.Log.LogInformation("File", "FILE: " + "Hash matches. Status = Completed.");
                                SetStatus(FileTransferStatus.Completed);
                                return;
                            }
                        }
                        catch (Exception exception)
                        {
                            LoggerClient.Log.LogInformation("File", "FILE: " + "Exception (1): " + exception.Message + " " + exception.StackTrace);
                        }
                        try
                        {
                            LoggerClient.Log.LogInformation("File", "FILE: " + "Creating filestream for saving the file...");
                            if (Filename != null)
                            {
                                // FileMode.Create truncates an existing file, so a mismatched copy
                                // is overwritten from the start.
                                SetSaveTo(new FileStream(Filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite));
                            }
                            else
                            {
                                SetSaveTo(new FileStream(FullFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite));
                            }
                        }
                        catch (Exception exception)
                        {
                            error = FileTransferError.StreamOpenFailed;
                            LoggerClient.Log.LogInformation("File", "FILE: " + "Exception (2):" + exception.Message + " " + exception.StackTrace);
                            AbortTransfer(null, true);
                            return;
                        }
                    }
                    else
                    {
                        LoggerClient.Log.LogInformation("File", "FILE: " + "FATAL ERROR!!! Stream not set. Aborting!");
                        LoggerClient.Log.LogInformation("File", "FILE: " + "Filename for stream (2): " + Filename);
                        error = FileTransferError.StreamNotSet;
                        AbortTransfer(null, true);
                        return;
                    }
                }
                else
                {
                    // A hash mismatch or a hash error forces the stream to be rewritten.
                    hashFailed = false;
                    SetStatus(FileTransferStatus.Checking_Hash);
                    try
                    {
                        text2 = SerializationHelper.ComputeFileHash(SaveTo);
                        hashFromServerString = hash;
                        if (text2.Equals(hashFromServerString))
                        {
                            SetStatus(FileTransferStatus.Completed);
                            return;
                        }
                        hashFailed = true;
                    }
                    catch (Exception exception)
                    {
                        LoggerClient.Log.LogInformation("File", "FILE: " + "Exception (3):" + exception.Message + " " + exception.StackTrace);
                        hashFailed = true;
                    }
                    // Only a non-empty stream is reopened with FileMode.Create to truncate it. An
                    // empty stream is kept as is.
                    if (hashFailed && SaveTo.Length != 0L)
                    {
                        try
                        {
                            text1 = SaveTo.Name;
                            SaveTo.Close();
                            SaveTo.Dispose();
                            SetSaveTo(new FileStream(text1, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite));
                        }
                        catch (Exception exception)
                        {
                            error = FileTransferError.StreamOpenFailed;
                            LoggerClient.Log.LogInformation("File", "FILE: " + "Exception (4):" + exception.Message + " " + exception.StackTrace);
                            AbortTransfer(null, true);
                            return;
                        }
                    }
                }
            }
            // Reached only when no Completed or abort path returned earlier.
            if (a_SendContinue)
            {
                SendContinue();
            }
        }

        public void ContinueTransfer(bool a_SendContinue)
        {
            ContinueTransfer(null, a_SendContinue);
        }

        /// <summary>
        /// Queues ContinueCallback to the thread pool, so the hash check and file opening do not
        /// block the caller.
        /// </summary>
        public virtual void Continue()
        {
            object tag = Tag;
            if (tag != null)
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} UI continue: file: {SerializationHelper.GetDisplayName(Filename)}");
            }
            else
            {
                LoggerClient.Log.LogInformation("File", "FILE: " + $"UI continue: file: {SerializationHelper.GetDisplayName(Filename)}");
            }
            DelegateArgs info1 = new DelegateArgs(new ContinueHandler(ContinueCallback), null);
            ThreadPool.QueueUserWorkItem(DelegateArgs.InvokeSafely, info1);
        }

        /// <summary>
        /// Finishes only once every queued piece is written. While pieces remain, it sets
        /// missingCheckQueued and the data buffer thread calls back after draining. With an empty
        /// queue it calls owner.FinishTransfer. With a null queue, after release, it does nothing.
        /// </summary>
        public void CheckMissingPieces()
        {
            int num1 = 0;
            Monitor.Enter(syncRoot);
            try
            {
                ArrayList array1 = pieceQueue;
                if (array1 == null)
                {
                    return;
                }
                num1 = array1.Count;
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
            if (num1 != 0)
            {
                object tag = Tag;
                if (tag != null)
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} Queued missing piece check: file: {SerializationHelper.GetDisplayName(Filename)}");
                }
                else
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"Queued missing piece check: file: {SerializationHelper.GetDisplayName(Filename)}");
                }
                missingCheckQueued = true;
            }
            else
            {
                owner.FinishTransfer(this);
            }
        }

        /// <summary>
        /// Send side: records a receiver's reported status and error. A client not yet in the list
        /// is added only during CollectClients; otherwise its report goes into a throwaway entry.
        /// Receive side: reacts to the sender's status instead.
        /// </summary>
        public void UpdateReceiverStatus(object a_Sender, FileTransferStatus a_Status, FileTransferError a_Error)
        {
            if (Type == FileTransferType.Send)
            {
                ReceiverInfo info1 = new ReceiverInfo(a_Sender);
                int num1 = receivers.IndexOf(info1);
                if (num1 == -1)
                {
                    if (phase == FileTransferPhase.CollectClients)
                    {
                        receivers.Add(info1);
                        lastReceiverAdded = DateTime.Now;
                    }
                }
                else
                {
                    info1 = receivers[num1] as ReceiverInfo;
                }
                info1.SetStatus(a_Status);
                info1.SetError(a_Error);
            }
            if (Type == FileTransferType.Receive)
            {
                switch (a_Status)
                {
                    case FileTransferStatus.Paused:
                        remoteSending = false;
                        break;

                    case FileTransferStatus.Aborted:
                        // A sender abort triggers the queued UI-style abort, which runs
                        // AbortTransfer(null, true) on the thread pool.
                        Abort();
                        break;

                    case FileTransferStatus.Sending:
                        remoteSending = true;
                        break;
                }
            }
        }

        /// <summary>
        /// The peer is the destination for a send and the sender for a receive.
        /// </summary>
        public static object GetPeer(FileTransfer2 a_Transfer)
        {
            if (a_Transfer.Type == FileTransferType.Send)
            {
                return a_Transfer.Destination;
            }
            return a_Transfer.Sender;
        }

        /// <summary>
        /// Receive clients set ReuseAddress and bind to any address on aPort, so several listeners
        /// on one machine can share the port. Send clients take an ephemeral port. Joining the
        /// group happens only in multicast mode, with time-to-live 4.
        /// </summary>
        private UdpClient CreateUdpClient(string aIp, int aPort, bool aReceive, bool aMulticast)
        {
            UdpClient client1;
            if (aReceive)
            {
                client1 = new UdpClient();
                client1.ExclusiveAddressUse = false;
                client1.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                client1.Client.Bind(new IPEndPoint(IPAddress.Any, aPort));
            }
            else
            {
                client1 = new UdpClient(0);
            }
            client1.DontFragment = false;
            if (aMulticast)
            {
                client1.MulticastLoopback = true;
            }
            client1.Client.ReceiveBufferSize = SocketBufferSize;
            if (aMulticast)
            {
                client1.JoinMulticastGroup(IPAddress.Parse(aIp), MulticastTimeToLive);
            }
            return client1;
        }

        /// <summary>
        /// Timer callback. When sending, a transfer that has not ended is aborted as
        /// TransferCorrupted. When receiving, the owner is asked to complete the transfer.
        /// </summary>
        private void OnTimeoutElapsed(object k)
        {
            if (Type == FileTransferType.Send)
            {
                if (!ended)
                {
                    error = FileTransferError.TransferCorrupted;
                    AbortTransfer(null, true);
                    timeoutTimer = null;
                }
                else
                {
                    timeoutTimer = null;
                }
            }
            else
            {
                owner.CompleteTransfer(this);
            }
        }

        /// <summary>
        /// Asks the owner to pause this transfer.
        /// </summary>
        private void RequestPause()
        {
            owner.PauseTransfer(this);
        }

        /// <summary>
        /// Decides when to leave CollectClients. It waits 2000 ms after the last receiver joined.
        /// It completes when every active receiver is Completed, and moves to CollectMissing once
        /// none is Waiting or Checking_Hash. Example: Timeout 30000 and 31 s idle, with A Waiting
        /// and B Receiving: A is aborted, B remains, and the phase becomes CollectMissing.
        /// </summary>
        private void CheckCollectPhase()
        {
            ArrayList list1 = ReceiverInfo.FilterExcludingStatus(receivers, FileTransferStatus.Aborted);
            DateTime time1 = DateTime.Now;
            if (lastReceiverAdded != new DateTime(0L))
            {
                TimeSpan num1 = time1 - lastReceiverAdded;
                int num2 = (int)num1.TotalMilliseconds;
                if (num2 < 2000)
                {
                    return;
                }
            }
            // With no active receivers, the method skips straight to the inactivity test.
            if (list1.Count != 0)
            {
                if (ReceiverInfo.FilterByStatus(list1, FileTransferStatus.Completed).Count == list1.Count)
                {
                    SetStatus(FileTransferStatus.Completed);
                    ReleaseResources();
                    return;
                }
                if (ReceiverInfo.FilterByStatus(list1, FileTransferStatus.Waiting).Count == 0)
                {
                    ArrayList list2 = ReceiverInfo.FilterByStatus(list1, FileTransferStatus.Checking_Hash);
                    if (list2.Count != 0)
                    {
                        return;
                    }
                    phase = FileTransferPhase.CollectMissing;
                    return;
                }
            }
            TimeSpan num5 = time1 - lastActivity;
            if ((int)num5.TotalMilliseconds > Timeout)
            {
                ArrayList list3 = ReceiverInfo.FilterByStatus(list1, FileTransferStatus.Waiting);
                int num6 = list3.Count;
                int num7 = 0;
                if (0 < num6)
                {
                    do
                    {
                        AbortTransfer((list3[num7] as ReceiverInfo).Client, true);
                        num7++;
                    }
                    while (num7 < num6);
                }
                list1 = ReceiverInfo.FilterExcludingStatus(receivers, FileTransferStatus.Aborted);
                if (list1.Count == 0)
                {
                    error = FileTransferError.NoReceivers;
                    Abort();
                }
                else
                {
                    // AbortTransfer may already have aborted the whole transfer, so the phase
                    // moves on only if it did not.
                    if (Status != FileTransferStatus.Aborted)
                    {
                        phase = FileTransferPhase.CollectMissing;
                    }
                    timeoutWait = Timeout;
                }
            }
        }

        /// <summary>
        /// Drives CollectMissing. It aborts when no active receiver is left and completes when all
        /// are Completed. Otherwise it waits until every Receiving receiver is Selected. After
        /// Timeout of inactivity the unselected ones are aborted instead, and the phase becomes
        /// Send with the tracker sorted.
        /// </summary>
        private void CheckMissingPhase()
        {
            bool flag1 = false;
            ArrayList list1 = ReceiverInfo.FilterExcludingStatus(receivers, FileTransferStatus.Aborted);
            if (list1.Count == 0)
            {
                error = FileTransferError.AllReceiversAborted;
                Abort();
            }
            else
            {
                list1 = ReceiverInfo.FilterExcludingStatus(list1, FileTransferStatus.Completed);
                if (list1.Count == 0)
                {
                    SetStatus(FileTransferStatus.Completed);
                    ReleaseResources();
                    return;
                }
                TimeSpan num1 = DateTime.Now - lastActivity;
                if ((int)num1.TotalMilliseconds > Timeout)
                {
                    flag1 = true;
                }
                // The filter runs over the full receivers list; it picks only Receiving entries,
                // so aborted ones are excluded anyway.
                list1 = ReceiverInfo.FilterByStatus(receivers, FileTransferStatus.Receiving);
                int num2 = 0;
                if (0 < list1.Count)
                {
                    do
                    {
                        if (!(list1[num2] as ReceiverInfo).Selected)
                        {
                            if (!flag1)
                            {
                                return;
                            }
                            AbortTransfer((list1[num2] as ReceiverInfo).Client, true);
                        }
                        num2++;
                    }
                    while (num2 < list1.Count);
                }
                phase = FileTransferPhase.Send;
                tracker.Sort();
            }
        }

        /// <summary>
        /// num1 != 0 keeps an empty active list from counting as all completed. That case falls
        /// through to the AllReceiversAborted abort instead.
        /// </summary>
        private void CheckCompletion()
        {
            ArrayList list1 = ReceiverInfo.FilterExcludingStatus(receivers, FileTransferStatus.Aborted);
            int num1 = ReceiverInfo.FilterByStatus(list1, FileTransferStatus.Completed).Count;
            if (num1 != 0 && num1 == list1.Count)
            {
                SetStatus(FileTransferStatus.Completed);
                ReleaseResources();
                return;
            }
            if (list1.Count == 0)
            {
                error = FileTransferError.AllReceiversAborted;
                Abort();
            }
        }

        /// <summary>
        /// Setting true starts a new below-normal-priority SendingThreadProc thread. Setting false
        /// only clears the flag and drops the reference; nothing here joins or interrupts the
        /// thread.
        /// </summary>
        private bool SendingThread
        {
            get
            {
                return sendingRunning;
            }
            set
            {
                if (sendingRunning != value)
                {
                    sendingRunning = value;
                    if (value)
                    {
                        Thread thread1 = new Thread(new ThreadStart(SendingThreadProc));
                        sendingThread = thread1;
                        thread1.Priority = ThreadPriority.BelowNormal;
                        sendingThread.Name = "Sending thread";
                        sendingThread.Start();
                        return;
                    }
                    if (sendingThread != null)
                    {
                        sendingThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// Setting true starts ReceivingThreadProc on a thread that is not marked as background.
        /// Setting false only clears the flag.
        /// </summary>
        private bool ReceivingThread
        {
            get
            {
                return receivingRunning;
            }
            set
            {
                if (receivingRunning != value)
                {
                    receivingRunning = value;
                    if (value)
                    {
                        Thread thread1 = new Thread(new ThreadStart(ReceivingThreadProc));
                        receivingThread = thread1;
                        thread1.Name = "Receiving thread";
                        receivingThread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Only the change to true reports a status (Sending). Setting false leaves the status
        /// alone.
        /// </summary>
        private bool Sending
        {
            get
            {
                return sending;
            }
            set
            {
                if (sending != value)
                {
                    sending = value;
                    if (value)
                    {
                        SetStatus(FileTransferStatus.Sending);
                    }
                }
            }
        }

        /// <summary>
        /// Setting true starts the data buffer thread at below-normal priority. Setting false also
        /// swaps in an empty queue, so pending pieces are discarded.
        /// </summary>
        private bool DataBufferThread
        {
            get
            {
                return dataBufferRunning;
            }
            set
            {
                if (dataBufferRunning != value)
                {
                    dataBufferRunning = value;
                    if (value)
                    {
                        Thread thread1 = new Thread(new ThreadStart(DataBufferThreadProc));
                        dataBufferThread = thread1;
                        thread1.Priority = ThreadPriority.BelowNormal;
                        dataBufferThread.Name = "Data buffer thread";
                        dataBufferThread.Start();
                    }
                    else if (dataBufferThread != null)
                    {
                        pieceQueue = new ArrayList();
                        dataBufferThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// Tries up to 10 TCP connects, 200 ms apart, and stops early if connecting is cleared. If
        /// the last attempt still failed, it logs and aborts. On success it starts the buffer and
        /// receiving threads, reports Receiving, then sends the handshake.
        /// </summary>
        private void ConnectThreadProc()
        {
            Exception exception1;
            int num1;
            string text1;
            Exception exception3 = null;
            exception1 = null;
            try
            {
                num1 = 0;
                while (num1 < 10 && connecting)
                {
                    try
                    {
                        Socket socket1 = SocketFactory.CreateTcpClient(IP, Port);
                        socket = socket1;
                        exception1 = null;
                        break;
                    }
                    catch (Exception exception)
                    {
                        exception3 = exception;
                        exception1 = exception3;
                        socket = null;
                        Thread.Sleep(200);
                    }
                    num1++;
                }
                // exception1 is reset to null on a successful connect, so a non-null value here
                // means every attempt failed.
                if (exception1 != null)
                {
                    object tag = Tag;
                    if (tag != null)
                    {
                        LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} Transfer receive on file {SerializationHelper.GetDisplayName(Filename)}, TCP connect failed, message: {exception1.Message}");
                    }
                    else
                    {
                        LoggerClient.Log.LogInformation("File", "FILE: " + $"Transfer receive on file {SerializationHelper.GetDisplayName(Filename)}, TCP connect failed, message: {exception1.Message}");
                    }
                    AbortTransfer(true);
                    return;
                }
                // Both workers start only after the socket exists, and the handshake goes out
                // after the status is already Receiving.
                DataBufferThread = true;
                ReceivingThread = true;
                SetStatus(FileTransferStatus.Receiving);
                text1 = handshakeString;
                if (text1 != null)
                {
                    string text2 = text1;
                    Socket socket2 = socket;
                    byte[] buffer1 = System.Text.Encoding.ASCII.GetBytes(text2);
                    socket2.Send(buffer1);
                }
            }
            catch (Exception exception2)
            {
                object tag = Tag;
                if (tag != null)
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"{tag} Transfer receive on file {SerializationHelper.GetDisplayName(Filename)}, TCP connect or handshake failed, message: {exception2.Message}");
                }
                else
                {
                    LoggerClient.Log.LogInformation("File", "FILE: " + $"Transfer receive on file {SerializationHelper.GetDisplayName(Filename)}, TCP connect or handshake failed, message: {exception2.Message}");
                }
                AbortTransfer(true);
            }
            finally
            {
                connecting = false;
            }
        }

        /// <summary>
        /// Every 50 ms it swaps out the whole queue under the lock and writes the pieces outside
        /// it, so producers are never blocked by disk writes. It also runs the deferred
        /// missing-piece check. Any exception ends the thread after being logged.
        /// </summary>
        private void DataBufferThreadProc()
        {
            PieceBuffer info1;
            int num1;
            ArrayList list1 = null;
            info1 = null;
            try
            {
                while (dataBufferRunning)
                {
                    int num2;
                    bool flag2;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        num2 = pieceQueue.Count;
                        flag2 = false;
                        if (num2 != 0)
                        {
                            list1 = pieceQueue;
                            pieceQueue = new ArrayList();
                            flag2 = true;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                    // Once the queue is empty, the deferred check runs again. If pieces arrived in
                    // the meantime, CheckMissingPieces simply queues itself again.
                    if (num2 == 0 && missingCheckQueued)
                    {
                        missingCheckQueued = false;
                        CheckMissingPieces();
                    }
                    if (missingCheckQueued)
                    {
                        if (lastActivity != new DateTime(0L))
                        {
                            TimeSpan num3 = DateTime.Now - lastActivity;
                            double obj1 = (int)num3.TotalMilliseconds;
                            // While the check stays deferred, inactivity beyond two thirds of
                            // Timeout (19980 ms for 30000) resets lastActivity and asks the owner
                            // to complete the transfer. The reset stops this from firing again on
                            // every loop.
                            if (obj1 > (Timeout * 0.666))
                            {
                                lastActivity = DateTime.Now;
                                owner.CompleteTransfer(this);
                            }
                        }
                    }
                    // Pieces are written in the order they were queued, each at its own stored
                    // position.
                    if (flag2)
                    {
                        num1 = 0;
                        while (num1 < list1.Count)
                        {
                            info1 = list1[num1] as PieceBuffer;
                            WriteData(info1.Data, info1.Index, info1.Length2, info1.Position2);
                            num1++;
                        }
                    }
                    Thread.Sleep(50);
                }
            }
            catch (Exception exception1)
            {
                string exception = exception1.ToString();
                LoggerClient.Log.LogInformation("File", "FILE: " + exception);
            }
        }

        /// <summary>
        /// The Synchronized attribute makes add and remove lock on the instance, so concurrent
        /// subscriptions do not lose a handler.
        /// </summary>
        public virtual event FileTransferUpdated eventTransferUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                transferUpdated = (FileTransferUpdated)Delegate.Combine(transferUpdated, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                transferUpdated = (FileTransferUpdated)Delegate.Remove(transferUpdated, value);
            }
        }

        /// <summary>
        /// Copies the delegate to a local before invoking it, so a handler removed on another
        /// thread cannot null the field between the check and the call. Handlers run synchronously
        /// on the calling thread.
        /// </summary>
        protected virtual void OnTransferUpdated(TransferUpdatedEventArgs e)
        {
            FileTransferUpdated handler = transferUpdated;
            if (handler != null)
            {
                handler(e);
            }
        }

        public virtual event FileTransferEnded eventTransferEnded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                transferEnded = (FileTransferEnded)Delegate.Combine(transferEnded, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                transferEnded = (FileTransferEnded)Delegate.Remove(transferEnded, value);
            }
        }

        /// <summary>
        /// Raised only from ReleaseResources, behind the ended flag.
        /// </summary>
        protected virtual void OnTransferEnded(TransferEndedEventArgs e)
        {
            FileTransferEnded handler = transferEnded;
            if (handler != null)
            {
                handler(e);
            }
        }

        /// <summary>
        /// Only suppresses finalization; it releases nothing. ReleaseResources or Dispose does the
        /// actual teardown.
        /// </summary>
        public void Destroy()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// One queued piece: a slice of Data, from Index for Length2 bytes, together with the
        /// Position2 that WriteData receives as its last argument.
        /// </summary>
        private class PieceBuffer
        {
            // Fields
            public byte[] Data;
            public int Index;
            public int Length2;
            public int Position2;

            // Methods
            public PieceBuffer(byte[] a_Data, int a_Index, int a_Length, int a_Position)
            {
                Data = a_Data;
                Index = a_Index;
                Length2 = a_Length;
                Position2 = a_Position;
            }
        }
    }
}
