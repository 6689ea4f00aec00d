/*
 * Keeps one TCP client connection to a server and keeps it alive. Connect starts an asynchronous
 * connect, and ConnectCallback moves the client into a handshake. Incoming packets go through
 * Me_DataReceived to either the handshake or the online handler. Keep-alive messages, a receive
 * timeout, send failures and socket loss all lead to Disconnect or to a delayed Reconnect,
 * depending on whether mShouldBeConnected still asks for a connection. Payloads are tagged with an
 * optional extension name, which routes received data to a matching ExtensionInterface or to the
 * public DataReceived event. State is shared across timer, socket and sender threads and is
 * guarded by three lock objects.
 */
namespace Roundabout
{
    // Roundabout: server-client connectivity component

    #region using
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net.Sockets;
    using System.Net.NetworkInformation;
    using System.Threading;
    using Buffering;
    using Concurrency;
    using Protocol;
    using global::Logger;
    #endregion

    /// <summary>
    /// Client implementation for connectivity component.
    /// </summary>
    public class ConnectivityClient : IDisposable
    {
        #region Event-definitions
        /// <summary>
        /// Event handler for receiving data from server
        /// </summary>
        /// <param name="aFrom">From which client this data originates</param>
        /// <param name="aData">Data</param>
        public event ClientEvents.DataReceivedCallback DataReceived;

        /// <summary>
        /// Event handler for event 'connected to server'
        /// </summary>
        public virtual event ClientEvents.ConnectedCallback Connected;

        /// <summary>
        /// Event handler for connection lost (after socket has been disconnected)
        /// </summary>
        public virtual event ClientEvents.DisconnectedCallback Disconnected;

        /// <summary>
        /// Event handler for socket connection problem (socket has not been disconnected)
        /// </summary>
        public virtual event ClientEvents.DisconnectedCallback ConnectionProblem;

        /// <summary>
        /// Event handler for client changes
        /// </summary>
        public virtual event ClientEvents.ClientChangedCallback ClientLeft;
        #endregion

        #region Public-methods
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectivityClient()
        {
            // Init the raiser
            ThreadedEventRaiser.Init();

            // The ThreadedEventRaiser.Init call above is paired with a single Release in Dispose,
            // which the mDisposed flag guards.
            Construct();
        }

        void Construct()
        {
            // Connect returns at once while mDisposed is true, so this must be cleared before the
            // object can be used.
            mDisposed = false;
            LoggerClient.Log.LogInformation("Roundabout_Client", "\r\n\r\n  ********************\r\n  Study Client loading\r\n");
            LoadSettings();
            // No reconnect is pending until Reconnect creates this timer.
            mReconnectTimer = null;
            mDisconnectStopWatch = new Stopwatch();

            if (mClient != null)
            {
                mClient.DataReceived -= Me_DataReceived;
                mClient.Disconnected -= Me_Disconnected;
                mClient.Timeout -= Me_Timeout;
                mClient.Dispose();
                mClient = null;
            }
            // An Id or UniqueId of -1 marks values not yet known. UniqueId is computed in Connect,
            // and Id is set from the server's Welcome or WelcomeBack packet.
            mClient = new Client();
            mClient.UniqueId = -1;
            mClient.Id = -1;
            mClient.InitializeBuffers();

            // This is false until Connect(string) is called, so failures before that never
            // schedule a reconnect.
            mShouldBeConnected = false;

            mExtensions = new List<ExtensionInterface>();

            mClient.Status = ClientConnectionStatus.Offline;

            // Keep alive & timeout timer (client doesn't know when it has connected to a server -> use keepalive messages and timeout notifications)
            int keepAliveIntervalMs = (int)(mSettings.Timeout * 0.3333333333333333);
            // The timer runs from construction for the object's whole life. KeepAliveCallback only
            // sends while a socket is connected. The period is one third of the timeout, so a
            // Timeout of 9000 ms gives a keep-alive every 3000 ms, three chances before the
            // timeout fires.
            mKeepAliveTimer = new System.Threading.Timer(KeepAliveCallback, null, keepAliveIntervalMs, keepAliveIntervalMs);

            // Sender thread
            mSender = new SequencedSender(1, "Client-Data");
            // Failures of user data and of internal messages share one handler, so either kind can
            // start a reconnect.
            mSender.SendFailed += mSender_SendFailed;

            // Sender thread for internal
            mInternalSender = new PerClientSender("Client-Internal");
            mInternalSender.SendFailed += mSender_SendFailed;

            // These three handlers are the only way socket-level events reach this class. Dispose
            // removes them before disposing mClient.
            mClient.DataReceived += Me_DataReceived;
            mClient.Disconnected += Me_Disconnected;
            mClient.Timeout += Me_Timeout;

            mDebugForceReconnect = false;
            mReconnectTimeoutTimer = null;

            LoggerClient.Log.LogInformation("Roundabout_Client", "* Client settings:\r\n  Unique id: " + mClient.UniqueId);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        public void Dispose()
        {
            // Each timer is disposed and set to null, so the later steps cannot trigger a new send
            // or a reconnect.
            if (mKeepAliveTimer != null)
            {
                mKeepAliveTimer.Dispose();
            }
            mKeepAliveTimer = null;

            if (mReconnectTimeoutTimer != null)
            {
                mReconnectTimeoutTimer.Dispose();
            }
            mReconnectTimeoutTimer = null;

            if (mReconnectTimer != null)
            {
                mReconnectTimer.Dispose();
            }
            mReconnectTimer = null;

            if (mExtensions != null)
            {
                // The list is copied first because RemoveExtensionInterface changes mExtensions.
                // Each extension gets its Disconnected event while it is detached.
                ExtensionInterface[] extensions = mExtensions.ToArray();
                foreach (ExtensionInterface extension in extensions)
                {
                    RemoveExtensionInterface(extension);
                }
            }

            LoggerClient.Log.LogInformation("Roundabout_Client", "Disposing ConnectivityClient " + this.GetHashCode());

            // Release runs only on the first Dispose, so a later call from the finalizer does not
            // release the raiser twice.
            if (!mDisposed) {
                ThreadedEventRaiser.Release();
            }

            // Setting mDisposed before Disconnect makes any Connect call from now on return
            // without opening a socket.
            mDisposed = true;
            Disconnect();
            if (mClient != null)
            {
                mSender.SendFailed -= mSender_SendFailed;
                mInternalSender.SendFailed -= mSender_SendFailed;

                mClient.DataReceived -= Me_DataReceived;
                mClient.Disconnected -= Me_Disconnected;
                mClient.Timeout -= Me_Timeout;
                mClient.Dispose();
            }
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ConnectivityClient()
        {
            // The finalizer runs the same Dispose path, including Disconnect and its logging.
            Dispose();
        }

        private static int CreateId(string aUser, string aComputer, string aCustom)
        {
            // Null parts concatenate as empty strings. The id depends only on the joined string,
            // so different splits of the same characters give the same id.
            return (aUser + aComputer + aCustom).GetHashCode();
        }

        private void LoadSettings()
        {
            // A fresh Settings object supplies Port and Timeout. Timeout is used in milliseconds
            // for the timers.
            mSettings = new Settings();
        }

        /// <summary>
        /// Port-number on client the connection is established.
        /// </summary>
        public int Port
        {
            get { return mSettings.Port; }
            // A new port is used only by the next call to Connect.
            set { mSettings.Port = value; }
        }

        #region Connection-timeout helpers
        private void KeepAliveCallback(object state)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "KeepAliveCallback(), IsConnected=" + IsConnected);
            // A keep-alive is sent only while the socket reports connected. While offline the
            // timer still fires but does nothing.
            if (IsConnected)
            {
                InformServer(PacketProtocol.ClientMessageType.KeepAlive);
            }
        }

        void Me_Timeout(Client aClient)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "Me_Timeout(" + aClient.ToString() + ")");
            LoggerClient.Log.LogInformation("Roundabout_Client", "Connection timed out.");
            // The connection is dropped without a Bye. Disconnect(false) clears
            // mShouldBeConnected, so a timeout ends the session with no automatic reconnect.
            Disconnect(false);
        }

        void ResetConnectionTimeoutTimer()
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "ResetConnectionTimeoutTimer()");
            // Each call restarts the client's timeout countdown from the full Timeout. Every
            // received packet calls this, so any server traffic counts as proof of life.
            mClient.StartTimeoutTimer(mSettings.Timeout);
        }

        void StopConnectionTimeoutTimer()
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "StopConnectionTimeoutTimer()");
            mClient.StopTimeoutTimer();
        }
        #endregion


        #region Connection-helpers
        /// <summary>
        /// TESTING: FORCE RECONNECT
        /// </summary>
        public void Debug_ForceReconnect()
        {
            LoggerClient.Log.LogInformation("Roundabout_Client", "Forced reconnect");
            // The timeout is stopped first so it cannot race the forced close with its own
            // Disconnect.
            StopConnectionTimeoutTimer();
            if (mClient.Connection != null)
            {
                // This flag is read and cleared by the next Reconnect, which then waits 10 seconds
                // instead of 3.
                mDebugForceReconnect = true;
                try
                {
                    mClient.CloseConnection();
                }
                catch (Exception e)
                {
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Debug_ForceReconnect: Exception when destroying old socket: " + e.Message + " " + e.StackTrace);
                }
            }
        }

        void Me_Disconnected(Client aClient)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "Me_Disconnected(" + aClient.ToString() + ")");
            LoggerClient.Log.LogInformation("Roundabout_Client", "Disconnected!");
            // The status change is locked with the same object Disconnect uses for its shared
            // state, so the two never see half-updated values.
            lock (mDisconnectSyncObj)
            {
                mClient.Status = ClientConnectionStatus.Offline;
            }

            // The stopwatch is restarted at each loss, and the next IAm packet reports its elapsed
            // ticks. These are Stopwatch ticks, so their length depends on Stopwatch.Frequency.
            mDisconnectStopWatch.Reset();
            mDisconnectStopWatch.Start();
            // ConnectionProblem is raised before the socket is torn down. It is raised for every
            // loss, whether or not a reconnect follows.
            RaiseConnectionProblem();
            StopConnectionTimeoutTimer();
            // Without a wanted connection, the client fully disconnects. Otherwise Reconnect keeps
            // mShouldBeConnected and the old Id, so the next IAm carries the previous
            // server-assigned Id.
            if (!mShouldBeConnected)
            {
                // No auto-reconnect
                Disconnect(false);
            }
            else
            {
                // try reconnecting
                Reconnect();
            }
        }

        void mSender_SendFailed(Client aClient, Exception e)
        {
			LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "mSender_SendFailed(" + aClient.ToString() + ", " + e.ToString() + ") Status=" + mClient.Status + " mShouldBeConnected=" + mShouldBeConnected);
            // Failures are ignored when already offline or after Disconnect, so queued sends that
            // fail during shutdown do not start a reconnect.
            if (mClient.Status == ClientConnectionStatus.Offline || !mShouldBeConnected)
            {
                return;
            }
            LoggerClient.Log.LogInformation("Roundabout_Client", "Data send failed!");
            Reconnect();
        }

        /// <summary>
        /// Connect to server.
        /// Can be called immediately after initialising the object.
        /// </summary>
        /// <param name="aIP">IP to connect, i.e. 127.0.0.1 for testing</param>
        public void Connect(string aIP)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "Connect(" + aIP + ")");
            // After Dispose the call is ignored and mShouldBeConnected stays as it was.
            if (mDisposed)
            {
                return;
            }
            // Setting this before connecting lets every later failure choose Reconnect over a
            // final Disconnect.
            mShouldBeConnected = true;

            mServerIP = aIP;

            // The address is stored so that timer-driven retries can call the private Connect with
            // no arguments.
            Connect();
        }

        private void Connect()
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "Connect()");

            if (mDisposed)
            {
                return;
            }

            bool retryConnect = false;
            bool alreadyConnecting = false;

            // This test-and-set is atomic, so a retry timer and a send failure cannot both start a
            // connect attempt. The flag is cleared again in ConnectCallback, in Disconnect, or
            // when BeginConnect throws.
            SetConnectingTrueIfFalse(out alreadyConnecting);

            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. alreadyConnecting=" + alreadyConnecting);
            if (alreadyConnecting)
            {
                return;
            }

            StopConnectionTimeoutTimer();
            LoggerClient.Log.LogInformation("Roundabout_Client", "Connecting to " + mServerIP + ":" + mSettings.Port + "...");

            // MAC
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            // The MAC is taken from the first interface that GetAllNetworkInterfaces lists. If
            // there are none, the previous value stays.
            if (interfaces.Length > 0)
            {
                mClient.MAC = interfaces[0].GetPhysicalAddress().ToString();
            }

            // Username
            mClient.UserName = Environment.UserName;

            // Computer
            mClient.ComputerName = Environment.MachineName;

            // Create id
            mClient.UniqueId = CreateId(mClient.UserName, mClient.ComputerName, mClient.CustomInfo);
            // UniqueId is recomputed on every attempt, so a CustomInfo set between attempts
            // changes the id sent in IAm.
            LoggerClient.Log.LogInformation("Roundabout_Client", "My info:\r\n" +
                "  Id: " + mClient.UniqueId + "\r\n" +
                "  MAC: " + mClient.MAC + "\r\n" +
                "  UserName: " + mClient.UserName + "\r\n" +
                "  ComputerName: " + mClient.ComputerName + "\r\n" +
                "  CustomInfo: " + mClient.CustomInfo);

            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Start senders");

            // The senders are restarted here because Disconnect stops them and clears their
            // queues.
            mSender.Running = true;
            ((MultiThreadSender)mInternalSender).Running = true;

            // A previous socket is shut down and closed before it is replaced. Exceptions are only
            // logged, so a broken old socket does not block the new attempt.
            if (mClient.Connection != null)
            {
                LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Connection != null");
                try
                {
                    if (mClient.Connection.Client != null)
                    {
                        LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Disconnect & Close socket");
                        mClient.Connection.Client.Disconnect(false);
                        mClient.Connection.Client.Close();
                    }
                }
                catch (Exception e)
                {
                    LoggerClient.Log.LogError("Roundabout_Client", "Connect: Exception when destroying old socket: " + e.Message + " " + e.StackTrace);
                }
            }
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. New connection");
            // A new TcpClient is made for every attempt.
            mClient.Connection = new TcpClient();
            // NoDelay false leaves Nagle's algorithm on for this socket.
            mClient.Connection.NoDelay = false;
            mClient.Connection.Client.Blocking = true;
            // A linger time of zero with linger enabled makes Close drop unsent data and reset the
            // connection at once instead of waiting.
            mClient.Connection.Client.LingerState = new LingerOption(true, 0);
            try
            {
                LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. BeginConnect(" + mServerIP + ", " + mSettings.Port + ")");
                // The TcpClient itself is passed as state, so ConnectCallback ends the connect on
                // the same object it started.
                mClient.Connection.BeginConnect(mServerIP, mSettings.Port, new AsyncCallback(ConnectCallback), mClient.Connection);
            }
            catch (SocketException e)
            {
                LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. BeginConnect exception");
                LoggerClient.Log.LogError("Roundabout_Client", "Client Socket Connection Failed: " + e.ToString());
                try
                {
                    // Only a synchronous SocketException arrives here. Failures that happen later
                    // show up in ConnectCallback.
                    mClient.CloseConnection();
                }
                catch (Exception)
                {
                }
                // Connecting is cleared before the retry is scheduled, so the retry's own Connect
                // passes the test-and-set.
                Connecting = false;
                retryConnect = true;
            }

            if (retryConnect)
            {
                // The retry is scheduled outside the try block, after all cleanup.
                Reconnect();
            }
        }

        private void ReconnecTimeoutHandler(object state)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "ReconnectTimeoutHandler() TimeoutEnabled=" + mClient.TimeoutEnabled);
            // This lock is the same one ConnectCallback holds, so the deadline check cannot
            // interleave with a connection being set up.
            lock (mConnectedSyncObj)
            {
                // The deadline only ends the retry loop if no socket connected and the client's
                // timeout is enabled. Disconnect then clears mShouldBeConnected, so pending
                // retries abort.
                if (!IsConnected && mClient.TimeoutEnabled)
                {
                    // Time for timeout
                    Disconnect();
                }
                // The reference is cleared so the next Reconnect after a later loss starts a new
                // deadline.
                mReconnectTimeoutTimer = null;
            }
        }

        private void Reconnect()
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "Reconnect()");
            if (mShouldBeConnected)
            {
                // The retry delay is fixed: 3 seconds normally, and 10 seconds once after
                // Debug_ForceReconnect.
                int reconnectDelaySecs = 3;
                if (mDebugForceReconnect)
                {
                    reconnectDelaySecs = 10;
                    mDebugForceReconnect = false;
                }

                LoggerClient.Log.LogInformation("Roundabout_Client", "Starting reconnect in " + reconnectDelaySecs + " seconds...");

                // Any pending retry is discarded, so only the newest retry timer can fire.
                if (mReconnectTimer != null)
                {
                    mReconnectTimer.Dispose();
                }

                // The deadline timer is only created when none exists, so repeated retries share
                // one deadline from the first failure. With a Timeout of 30000 ms and 3-second
                // retries, about ten attempts fit before ReconnecTimeoutHandler gives up.
                if (mReconnectTimeoutTimer == null)
                {
                    mReconnectTimeoutTimer = new System.Threading.Timer(ReconnecTimeoutHandler, null, mSettings.Timeout, Timeout.Infinite);
                }

                // Start new timer for reconnect
                mReconnectTimer = new System.Threading.Timer(ReconectTimerHandler, null, (reconnectDelaySecs*1000), Timeout.Infinite);
            }
            else
            {
                Disconnect();
            }
        }

        private void ReconectTimerHandler(object state)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "ReconectTimerHandler() mShouldBeConnected=" + mShouldBeConnected);
            // The wish to connect is checked again because Disconnect may have run during the
            // delay.
            if (mShouldBeConnected)
            {
                LoggerClient.Log.LogInformation("Roundabout_Client", "Reconnecting...");
                Connect();
            }
            else
            {
                LoggerClient.Log.LogInformation("Roundabout_Client", "Reconnect aborted!");
                Disconnect();
            }
        }
        #endregion


        #region Disconnect-methods
        // Alias
        public void Disconnect()
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "Disconnect()");
            // The public alias always tries to send Bye first.
            Disconnect(true);
        }


        /// <summary>
        /// If aSendBye, disconnects a client from the server.
        /// </summary>
        public void Disconnect(bool aSendBye)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "Disconnect(aSendBye=" + aSendBye + ")");
            // The receive timeout is stopped first so it cannot call Disconnect again while this
            // one runs.
            StopConnectionTimeoutTimer();
            if (aSendBye && mShouldBeConnected && IsConnected)
            {
                try
                {
                    InformServer(PacketProtocol.ClientMessageType.Bye);
                    // Allow some time for server to receive data
                    InternalSendDelay(200);
                }
                catch (Exception)
                {
                }
            }

            bool raiseDisconnected;
            // Synchronize shared member access
            lock (mDisconnectSyncObj)
            {
                // This is computed before the flags are cleared, so Disconnected is raised only
                // when something was active or wanted. A second Disconnect in a row finds all
                // three false and raises nothing.
                raiseDisconnected = mShouldBeConnected || IsConnected || Connecting;
                LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. raiseDisconnected=" + raiseDisconnected);
                Connecting = false;
                mShouldBeConnected = false;
                mClient.Status = ClientConnectionStatus.Offline;
                // Id returns to -1, so a later Connect sends IAm without the old Id.
                mClient.Id = -1;
            }

            mSender.Running = false;
            // Clearing the sequenced queue drops unsent user data. A fresh Connect then starts
            // without anything left to resend.
            mSender.ClearQueue();

            ((MultiThreadSender)mInternalSender).Running = false;
            mInternalSender.ClearQueue();

            // The socket is closed after the senders stop, so they do not write to a closing
            // connection. Close errors are swallowed.
            if (mClient.Connection != null)
            {
                try
                {
                    LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Close connection");
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Close connection");
                    mClient.CloseConnection();
                }
                catch (System.Exception)
                {
                }
            }

            if (raiseDisconnected)
            {
                RaiseDisconnected();
            }
        }
        #endregion


        #region Connection-properties
        /// <summary>
        /// Custom info about this client. Can only be set while it is null or empty.
        /// </summary>
        public string UserCustomInfo
        {
            get { return mClient.CustomInfo; }
            set
            {
                // The value can be set only while it is empty. The first non-empty value stays for
                // the object's life, and later assignments are silently ignored.
                if (mClient.CustomInfo == null || mClient.CustomInfo.Equals(""))
                {
                    mClient.CustomInfo = value;
                }
            }
        }

        /// <summary>
        /// Check if the client connection is connected to a server.
        /// </summary>
        public bool IsConnected
        {
            // All three references are checked in order to avoid a null access. Socket.Connected
            // reflects the state at the last socket operation, not a live probe.
            get { return (mClient.Connection != null && mClient.Connection.Client != null && mClient.Connection.Client.Connected); }
        }

        /// <summary>
        /// Return my client object.
        /// </summary>
        /// <returns>Me</returns>
        public IClient Me
        {
            get
            {
                return mClient;
            }
        }
        #endregion

        #region Data-helpers
        /// <summary>
        /// Send data to a single client.
        /// </summary>
        /// <param name="aTo">Receiver id of the client</param>
        /// <param name="aData">Data to send</param>
        /// <param name="aLength">How many bytes of the aData to send</param>
        public void SendData(int aTo, byte[] aData, int aLength)
        {
            // A single receiver is wrapped in a one-element list and sent on the same path as a
            // multi-receiver send.
            List<int> aToList = new List<int>();
            aToList.Add(aTo);

            SendData(aToList, aData, aLength, null);
        }

        #region Private-socket-methods

        /// <summary>
        /// Send data to multiple clients in a one R-packet. The aTo list contain the
        /// receiver clients.
        /// </summary>
        /// <param name="aTo">List of receiver id of the clients</param>
        /// <param name="aData">Data to send</param>
        /// <param name="aLength">How many bytes of the aData to send</param>
        public void SendData(List<int> aTo, byte[] aData, int aLength)
        {
            SendData(aTo, aData, aLength, null);
        }

        /// <summary>
        /// Extensions send through this overload via their sendHandler delegate. A null
        /// aExtensionName leaves the extension property out, which marks plain application data.
        /// </summary>
        private void SendData(List<int> aTo, byte[] aData, int aLength, string aExtensionName)
        {
            RawPacket aUnpacked = new RawPacket();
            // Property 0 holds the message type here, as in InformServer. The meaning of the value
            // 2 is set by the protocol.
            aUnpacked.Add(new RawPacket.Property(0, 2));
            // Receivers are serialised by Common.IdListToString into one string property.
            aUnpacked.Add(new RawPacket.Property(5, Common.IdListToString(aTo)));
            // Only the first aLength bytes of aData, starting at offset 0, are packed.
            aUnpacked.Add(new RawPacket.Property(3, aData, 0, aLength));
            if (aExtensionName != null)
            {
                aUnpacked.Add(new RawPacket.Property(7, aExtensionName));
            }

            // User data goes through the sequenced sender, not the internal one. Its sequence
            // numbers are what WelcomeBack uses to resend data the server missed.
            mSender.Send(mClient, aUnpacked.Data);
        }
        #endregion
        #endregion

        #region Socket-methods
        private void ConnectCallback(IAsyncResult ar)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "ConnectCallback()");
            try
            {
                // The lock keeps ReconnecTimeoutHandler from deciding on a timeout while this
                // callback is setting up the connection.
                lock (mConnectedSyncObj)
                {
                    // Connecting is cleared before EndConnect, which may throw, so a failed
                    // attempt never leaves the flag set.
                    Connecting = false;
                    TcpClient aSocket = (TcpClient)ar.AsyncState;
                    aSocket.EndConnect(ar);
                    if (!aSocket.Connected)
                    {
                        throw new Exception("No connection was made!");
                    }
                    // A connect that finishes after Disconnect is closed at once, not adopted.
                    if (!mShouldBeConnected)
                    {
                        LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. mShouldBeConnected=False -> Disconnect");
                        aSocket.Close();
                        Disconnect();
                        return;
                    }

                    // A successful connect cancels the retry deadline, so it no longer applies to
                    // this connection.
                    if (mReconnectTimeoutTimer != null)
                    {
                        LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Dispose mReconnecTimeoutTimer");
                        mReconnectTimeoutTimer.Dispose();
                        mReconnectTimeoutTimer = null;
                    }

                    // Start timeout notifications
                    ResetConnectionTimeoutTimer();

                    // Connection established
                    LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Connected!");
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Connected to server (" + mServerIP + "). Waiting for 'who are you' message.");
                    // The status becomes Handshake, so Me_DataReceived sends the first packets to
                    // ProcessServerHandshake until Welcome or WelcomeBack arrives.
                    mClient.Connection = aSocket;
                    mClient.Status = ClientConnectionStatus.Handshake;

                    LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Start receive!");
                    mClient.Receive = true;
                }
            }
            catch (Exception e)
            {
                LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. Exception mShouldBeConnected=" + mShouldBeConnected);
                LoggerClient.Log.LogError("Roundabout_Client", "Error on connect callback. Exception message: " + e.Message);
                // Receiving is turned off before choosing between a full disconnect and another
                // delayed attempt.
                mClient.Receive = false;
                if (!mShouldBeConnected)
                {
                    this.Disconnect();
                    return;
                }
                else
                {
                    Reconnect();
                }
            }
        }
        #endregion

        #region Data-helpers
        private void Me_DataReceived(byte[] aData, Client aClient, ref bool aHandled)
        {
            // Every packet, handled or not, restarts the receive timeout.
            ResetConnectionTimeoutTimer();
            // Only the Online status selects the action handler. Offline and Handshake both use
            // the handshake handler.
            if (mClient.Status == ClientConnectionStatus.Online)
            {
                aHandled = ProcessServerAction(aData);
            }
            else
            {
                aHandled = ProcessServerHandshake(aData);
            }

            if (!aHandled)
            {
                LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " DataReceived (packet not handled): Status=" + mClient.Status + " aHandled=" + aHandled);
            }
        }

        /// <summary>
        /// Handle server handshake: respond a 'who are you' message with 
        /// relevant client info and wait for 'welcome' message.
        /// </summary>
        /// <returns>true=packet handled</returns>
        private bool ProcessServerHandshake(byte[] aData)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "ProcessServerHandshake()");
            // Property 1 carries the server-assigned id, and property 8 carries the last sequence
            // the server received. Int32.MinValue marks that property 8 was missing.
            RawPacket aUnpacked = new RawPacket(aData);
            int aId = -1;
            int lastReceived = 0;
            bool handled = false;

            RawPacket.Property p = aUnpacked.GetType(1);
            if (p != null)
            {
                aId = p.ValueInt;
            }
            p = aUnpacked.GetType(8);
            if (p != null)
            {
                lastReceived = p.ValueInt;
            } else
            {
                lastReceived = Int32.MinValue;
            }

            p = aUnpacked.GetType(0);
            // A packet without a type property is reported as unhandled.
            if (p == null) {
                LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. No packet type, return");
                return handled;
            }
            PacketProtocol.ServerMessageType act = (PacketProtocol.ServerMessageType)p.ValueInt;

            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. id=" + aId + " lastrecv=" + lastReceived + " act=" + act.ToString());


            switch (act)
            {
                case PacketProtocol.ServerMessageType.WhoAreYou:
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Handshake: Server sent 'who are you'. Responding with own info.");
                    // The reply is IAm, built in InformServer from this client's identity, Id,
                    // LastReceivedSequence and the time since the last disconnect.
                    InformServer(PacketProtocol.ClientMessageType.IAm);
                    handled = true;
                    break;

                case PacketProtocol.ServerMessageType.Welcome:
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Handshake: Server sent 'welcome'.");
                    mClient.Id = aId;
                    mClient.Status = ClientConnectionStatus.Online;
                    // On a fresh session nothing needs resending. LastSentSequence is aligned with
                    // the sender's current number.
                    mClient.LastSentSequence = mSender.CurrentSequenceNum;
                    RaiseConnected(false);
                    handled = true;
                    break;

                case PacketProtocol.ServerMessageType.WelcomeBack:
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Handshake: Server sent 'welcome back'.");

                    // Without the server's last received sequence, unsent data cannot be lined up
                    // with the server, so the session is dropped and restarted.
                    if (lastReceived == Int32.MinValue)
                    {
                        // Server didn't (or couldn't) tell last received sequence
                        LoggerClient.Log.LogInformation("Roundabout_Client", "Handshake: Server didn't tell last received sequence. I will disconnect now.");
                        Disconnect(true);
                        // Disconnect cleared the flag, and setting it again makes Reconnect
                        // schedule a retry instead of disconnecting.
                        mShouldBeConnected = true;
                        Reconnect();
                        handled = true;
                        break;
                    }
                    // Setting LastSentSequence to the server's last received value makes
                    // QueueAndSignal resend what follows it.
                    mClient.LastSentSequence = lastReceived;
                    mClient.Status = ClientConnectionStatus.Online;
                    mClient.Id = aId;
                    LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. LastSentSequence=" + lastReceived);


                    // Resend failed data
                    mSender.QueueAndSignal(mClient);
                    // The true argument tells listeners this was a resumed session.
                    RaiseConnected(true);
                    handled = true;
                    break;

                case PacketProtocol.ServerMessageType.Denied:
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Handshake: Server sent 'denied'. Disconnecting...");
                    // After Denied, Disconnect clears mShouldBeConnected, so no retry follows.
                    Disconnect();
                    handled = true;
                    break;

                case PacketProtocol.ServerMessageType.Bye:
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Handshake: Server sent 'bye'. Disconnecting...");
                    Disconnect(false);
                    handled = true;
                    break;
                    
                // These types are accepted as handled during the handshake without any action.
                case PacketProtocol.ServerMessageType.Alive:
                case PacketProtocol.ServerMessageType.ClientConnected:
                case PacketProtocol.ServerMessageType.ClientLeft:
                    handled = true;
                    break;
            }

            return handled;
        }

        private bool ProcessServerAction(byte[] aData)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "ProcessServerAction()");
            RawPacket aUnpacked = new RawPacket(aData);
            Client aFromClient = null;

            RawPacket.Property p;
            bool aHandled = false;

            p = aUnpacked.GetType(0);
            if (p == null)
            {
                // A packet without a type property is reported as unhandled, so Me_DataReceived
                // logs it.
                return aHandled;
            }
            PacketProtocol.ServerMessageType act = (PacketProtocol.ServerMessageType)p.ValueInt;
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. act=" + act.ToString());

            switch (act)
            {
                case PacketProtocol.ServerMessageType.Bye:
                    LoggerClient.Log.LogInformation("Roundabout_Client", "Server sent 'bye'. Disconnecting...");
                    Disconnect();
                    aHandled = true;
                    break;

                case PacketProtocol.ServerMessageType.Data:
                    // Property 4 is the sender, parsed with Client.FromString. When it is missing,
                    // the data is delivered with a null sender.
                    p = aUnpacked.GetType(4);
                    if (p != null)
                    {
                        aFromClient = Client.FromString(p.ValueString);
                    }

                    string sExtension = null;
                    p = aUnpacked.GetType(7);
                    if (p != null)
                    {
                        sExtension = p.ValueString;
                    }

                    // Property 3 is the payload. A Data packet without it is unhandled and raises
                    // nothing.
                    p = aUnpacked.GetType(3);
                    if (p == null)
                    {
                        return aHandled;
                    }

                    RaiseDataReceived(aFromClient, p.Data, sExtension);
                    aHandled = true;
                    break;

                // A null client is passed on when property 4 is missing.
                case PacketProtocol.ServerMessageType.ClientLeft:
                    p = aUnpacked.GetType(4);
                    if (p != null)
                    {
                        aFromClient = Client.FromString(p.ValueString);
                    }

                    RaiseClientLeft(aFromClient);
                    aHandled = true;
                    break;

                case PacketProtocol.ServerMessageType.Alive:
                    aHandled = true;
                    break;

                // Handshake messages that arrive while Online are left unhandled and only logged
                // by Me_DataReceived.
                case PacketProtocol.ServerMessageType.WhoAreYou:
                case PacketProtocol.ServerMessageType.Welcome:
                case PacketProtocol.ServerMessageType.WelcomeBack:
                case PacketProtocol.ServerMessageType.Denied:
                    // Not handled here
                    break;
            }

            return aHandled;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Used in disconnect
        /// </summary>
        /// <param name="aWaitMs"></param>
        private void InternalSendDelay(int aWaitMs)
        {
            // The wait is skipped when the internal sender is missing or stopped. WaitUntilAllSent
            // waits at most aWaitMs.
            if (mInternalSender == null || !mInternalSender.Running)
            {
                return;
            }
            mInternalSender.WaitUntilAllSent(aWaitMs);
        }

        /// <summary>
        /// Inform server: send a message
        /// </summary>
        /// <param name="aAction">Type of message</param>
        private void InformServer(PacketProtocol.ClientMessageType aAction)
        {
			LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "InformServer(" + aAction.ToString() + ") mMe=" + mClient);
            if (mClient == null)
            {
                return;
            }
   
            RawPacket aPacket = new RawPacket();
            // Property 0 is the message type. Only IAm adds more properties, so KeepAlive and Bye
            // packets carry just the type.
            aPacket.Add(new RawPacket.Property(0, (int)aAction));
            switch (aAction)
            {
                case PacketProtocol.ClientMessageType.IAm:
                    aPacket.Add(new RawPacket.Property(4, mClient.ToString()));
                    aPacket.Add(new RawPacket.Property(1, mClient.Id));
                    aPacket.Add(new RawPacket.Property(8, mClient.LastReceivedSequence));
                    // The elapsed value is cast to object, so the long ticks are passed through
                    // the object overload of Property.
                    aPacket.Add(new RawPacket.Property(10, (object)mDisconnectStopWatch.ElapsedTicks));
                    LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", " .. LastReceivedSequence=" + mClient.LastReceivedSequence);
                    break;
            }
            // Control messages use the per-client internal sender, not the sequenced data sender,
            // so they are not part of the resend sequence.
            mInternalSender.Send(mClient, aPacket.Data);
        }
        #endregion

        /// <summary>
        /// Thread safe check if we are currently connecting
        /// </summary>
        private bool Connecting
        {
            get
            {
                bool connecting;
                // Reads and writes of mConnecting go through the same lock as
                // SetConnectingTrueIfFalse.
                lock (mConnectingSyncObj)
                {
                    connecting = mConnecting;
                }
                return connecting;
            }
            set
            {
                lock (mConnectingSyncObj)
                {
                    mConnecting = value;
                }
            }
        }

        /// <summary>
        /// Check and set "connecting" to true in one call.
        /// </summary>
        /// <param name="aInitialValue">The value before the operation</param>
        private void SetConnectingTrueIfFalse(out bool aInitialValue)
        {
            lock (mConnectingSyncObj)
            {
                LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "SetConnectingTrueIfFalse() initialValue=" + mConnecting);
                // The caller gets the old value. If it was false, the caller now owns the connect
                // attempt.
                aInitialValue = mConnecting;
                if (!mConnecting)
                {
                    mConnecting = true;
                }
            }
        }

        #region Extension-interface
        /// <summary>
        /// Create new extension to this connectivity client.
        /// Extension can be used to transmit and receive specific data to/from server.
        /// </summary>
        /// <param name="aName"></param>
        /// <returns>Extension-interface created.</returns>
        public ExtensionInterface GetExtensionInterface(string aName)
        {
            ExtensionInterface ext;
            // A new interface is created on every call, even for a name already registered.
            // RaiseDataReceived delivers to the first matching name in list order.
            lock (mExtensions)
            {
                ext = new ExtensionInterface(aName);
                ext.sendHandler = new ExtensionInterface.SendDataHandler(SendData);
                ext.releaseHandler = new ExtensionInterface.ReleaseHandler(RemoveExtensionInterface);
                mExtensions.Add(ext);
            }
            return ext;
        }

        /// <summary>
        /// Remove extension-interface from the list of registered extensions.
        /// </summary>
        /// <param name="aExtension"></param>
        public void RemoveExtensionInterface(ExtensionInterface aExtension)
        {
            lock (mExtensions)
            {
                // The handlers are cleared before Disconnected is raised, so the extension can no
                // longer send or release itself afterwards.
                aExtension.sendHandler = null;
                aExtension.releaseHandler = null;
                aExtension.RaiseDisconnected();
                mExtensions.Remove(aExtension);
            }
        }

        void RaiseDataReceived(IClient aFrom, byte[] aData, string aExtensionName)
        {
            try
            {
                ExtensionInterface[] extensions;
                lock (mExtensions)
                {
                    // A snapshot is taken under the lock, so extensions can be added or removed
                    // while data is delivered.
                    extensions = mExtensions.ToArray();
                }
                foreach (ExtensionInterface extension in extensions)
                {
                    // The string == operator treats two nulls as equal. An extension whose Name is
                    // null therefore receives data sent without an extension name, and
                    // DataReceived does not.
                    if (extension.Name == aExtensionName)
                    {
                        extension.RaiseDataReceived(aFrom, aData);
                        return;
                    }
                }

                // Data whose extension name matches no registered interface falls through to the
                // public event.
                if (DataReceived != null)
                {
                    DataReceived(aFrom, aData);
                }
            }
            catch (Exception e)
            {
                // Exceptions from handlers are logged, with the payload length or -1 for null, and
                // are not thrown back to the receive path.
                int len;
                if (aData != null)
                {
                    len = aData.Length;
                }
                else
                {
                    len = -1;
                }
                LoggerClient.Log.LogInformation("Roundabout_Client", "Exception at RaiseDataReceived " + e.ToString() + "\r\n - aFrom: " + aFrom + " aData len: " + len.ToString() + " aExtensionName: " + aExtensionName);
            }
        }

        void RaiseConnected(bool aReconnected)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "RaiseConnected(aReconnected=" + aReconnected + ")");
            if (Connected != null)
            {
                // The public event is handed to ThreadedEventRaiser, while extensions below are
                // notified directly on the calling thread.
                ThreadedEvent te = new ThreadedEvent(Connected, new object[] { aReconnected });
                ThreadedEventRaiser.Raise(te);
            }
            foreach (ExtensionInterface extension in mExtensions)
            {
                extension.RaiseConnected(aReconnected);
            }
        }

        void RaiseConnectionProblem()
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "RaiseConnectionProblem()");
            if (ConnectionProblem != null)
            {
                ThreadedEvent te = new ThreadedEvent(ConnectionProblem, new object[] { });
                ThreadedEventRaiser.Raise(te);
            }
            // Extensions are notified after the public event has been queued.
            foreach (ExtensionInterface extension in mExtensions)
            {
                extension.RaiseConnectionProblem();
            }
        }

        void RaiseDisconnected()
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "RaiseDisconnected()");
            if (Disconnected != null)
            {
                ThreadedEvent te = new ThreadedEvent(Disconnected, new object[] { });
                ThreadedEventRaiser.Raise(te);
            }
            foreach (ExtensionInterface extension in mExtensions)
            {
                extension.RaiseDisconnected();
            }
        }

        void RaiseClientLeft(IClient aClient)
        {
            LoggerClient.Log.LogInformation("Roundabout_Extensive_Log_Client", "RaiseClientLeft(" + aClient + ")");
            if (ClientLeft != null)
            {
                ThreadedEvent te = new ThreadedEvent(ClientLeft, new object[] { aClient });
                ThreadedEventRaiser.Raise(te);
            }
            foreach (ExtensionInterface extension in mExtensions)
            {
                extension.RaiseClientLeft(aClient);
            }
        }
        #endregion
        #endregion



        #region Members
        /// <summary>
        /// These hold Port and Timeout, and are replaced only in LoadSettings.
        /// </summary>
        private Settings mSettings;
        private String mServerIP;
        /// <summary>
        /// This is the single connection object for the life of this instance. Its Status, Id and
        /// sequence fields are the shared connection state.
        /// </summary>
        private Client mClient;
        private SequencedSender mSender;
        private PerClientSender mInternalSender;
        /// <summary>
        /// This is restarted on each socket loss, and its elapsed ticks are reported to the server
        /// in IAm.
        /// </summary>
        private Stopwatch mDisconnectStopWatch;

        /// <summary>
        /// The three lock objects guard the connect-in-progress flag, the callback against the
        /// retry deadline, and disconnect state.
        /// </summary>
        private object mConnectingSyncObj = new object();
        private object mConnectedSyncObj = new object();
        private object mDisconnectSyncObj = new object();

        private bool mDisposed;
        private bool mConnecting;
        /// <summary>
        /// This is true between Connect(string) and Disconnect, and decides between a retry and a
        /// full stop after every failure.
        /// </summary>
        private bool mShouldBeConnected;
        private System.Threading.Timer mReconnectTimer;
        private System.Threading.Timer mKeepAliveTimer;

        /// <summary>
        /// This is the deadline for a run of reconnect attempts. It is null when no deadline is
        /// running.
        /// </summary>
        private System.Threading.Timer mReconnectTimeoutTimer;

        private bool mDebugForceReconnect;

        /// <summary>
        /// This list is also the lock object for its own changes and snapshots.
        /// </summary>
        private List<ExtensionInterface> mExtensions;
        #endregion
    }
}
