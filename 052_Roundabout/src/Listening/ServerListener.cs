/*
 * Runs two listeners for the server. A TCP listener hands each accepted connection to
 * ClientConnected. A UDP socket on the broadcast port collects datagrams per sender and raises
 * each complete packet through LookupDataReceived. Each listener is switched by its ListenFor
 * property: turning it on starts listening at once. Any start failure, or a failed re-arm of the
 * asynchronous accept or receive, schedules a one-shot retry 5 seconds later, and retries repeat
 * until one succeeds or listening is turned off.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Logger;
using Protocol;

namespace Listening
{
    internal class ServerListener
    {
        private const string LogSource = "Roundabout_Server";

        public delegate void ClientConnectedCallback(TcpClient aClient);
        public delegate void LookupReceivedCallback(IPEndPoint aFrom, byte[] aData);

        public event ClientConnectedCallback ClientConnected;
        public event LookupReceivedCallback LookupDataReceived;

        /// <summary>
        /// One-shot retry timers; each is null when no retry is pending and is only changed under
        /// its matching lock object.
        /// </summary>
        private Timer clientRetryTimer;
        private Timer lookupRetryTimer;
        /// <summary>
        /// One PacketBuffer per remote end point, so partial packets from different senders stay
        /// apart. The table is recreated on every start, and entries are never removed while it
        /// lives.
        /// </summary>
        private Dictionary<IPEndPoint, PacketProtocol.PacketBuffer> lookupBuffers;
        private bool listenForClients;
        private bool listenForLookups;
        private TcpListener tcpListener;
        private UdpClient udpClient;
        private int clientPort;
        private int broadcastPort;

        private object syncRetryListenForClients = "syncRetryListenForClients";
        private object syncRetryListenForLookups = "syncRetryListenForLookups";

        public ServerListener(int aPort, int aBroadcastPort)
        {
            listenForClients = false;
            listenForLookups = false;
            lookupRetryTimer = null;
            clientRetryTimer = null;
            clientPort = aPort;
            broadcastPort = aBroadcastPort;
        }

        /// <summary>
        /// Read only when listening starts, so a new value takes effect at the next start.
        /// </summary>
        public int ClientListenPort
        {
            get { return clientPort; }
            set { clientPort = value; }
        }

        public int BroadcastListenPort
        {
            get { return broadcastPort; }
            set { broadcastPort = value; }
        }

        /// <summary>
        /// Creates a 5000 ms one-shot timer only if none is pending, so repeated failures never
        /// stack timers.
        /// </summary>
        private void ScheduleClientListenRetry()
        {
            LoggerClient.Log.LogInformation(LogSource, "Retrying start listen for clients in 5 seconds...");
            lock (syncRetryListenForClients)
            {
                if (clientRetryTimer == null)
                {
                    clientRetryTimer = new Timer(new TimerCallback(OnClientRetryTimer), null, 5000, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Called when listening is turned off, so a pending retry does not reopen the listener.
        /// </summary>
        private void CancelClientListenRetry()
        {
            lock (syncRetryListenForClients)
            {
                if (clientRetryTimer != null)
                {
                    clientRetryTimer.Dispose();
                    clientRetryTimer = null;
                    LoggerClient.Log.LogInformation(LogSource, "Aborted start listen for clients");
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread. It disposes and clears its own timer first, so the failure
        /// branch can schedule a fresh one. The lock is taken again inside
        /// ScheduleClientListenRetry on the same thread.
        /// </summary>
        private void OnClientRetryTimer(object state)
        {
            lock (syncRetryListenForClients)
            {
                if (clientRetryTimer != null)
                {
                    clientRetryTimer.Dispose();
                }
                clientRetryTimer = null;
                if (!StartListeningForClients())
                {
                    ScheduleClientListenRetry();
                }
            }
        }

        /// <summary>
        /// Returns true without doing anything when listening is off, which ends a retry chain that
        /// fires after listening was turned off. Otherwise it binds all interfaces on clientPort
        /// and arms a single asynchronous accept, which OnClientAccepted re-arms after each
        /// connection.
        /// </summary>
        private bool StartListeningForClients()
        {
            if (!ListenForClients)
            {
                return true;
            }
            LoggerClient.Log.LogInformation(LogSource, "Listening for clients");
            try
            {
                tcpListener = new TcpListener(IPAddress.Any, clientPort);
                tcpListener.Start();
                tcpListener.BeginAcceptTcpClient(new AsyncCallback(OnClientAccepted), tcpListener);
                return true;
            }
            catch (Exception ex)
            {
                tcpListener = null;
                LoggerClient.Log.LogError(LogSource, "ListenForClients start exception " + ex.ToString());
            }
            return false;
        }

        public bool ListenForClients
        {
            get { return listenForClients; }
            set
            {
                LoggerClient.Log.LogInformation(LogSource, "Set ListenForClients to " + value.ToString());
                if (listenForClients != value)
                {
                    // Assigned before starting, because StartListeningForClients checks
                    // ListenForClients and would otherwise return early.
                    listenForClients = value;
                    if (value)
                    {
                        if (!StartListeningForClients())
                        {
                            ScheduleClientListenRetry();
                        }
                    }
                    else
                    {
                        // Cancels the retry before stopping the listener, so the timer cannot
                        // start a new one afterwards.
                        CancelClientListenRetry();
                        if (tcpListener != null)
                        {
                            try
                            {
                                LoggerClient.Log.LogInformation(LogSource, "Stop listening for clients");
                                tcpListener.Stop();
                            }
                            catch (Exception ex)
                            {
                                LoggerClient.Log.LogError(LogSource, "ListenForClients stop exception " + ex.ToString());
                            }
                            tcpListener = null;
                        }
                    }
                }
            }
        }

        private void ScheduleLookupListenRetry()
        {
            LoggerClient.Log.LogInformation(LogSource, "Retrying start listen for lookups in 5 seconds...");
            lock (syncRetryListenForLookups)
            {
                if (lookupRetryTimer == null)
                {
                    lookupRetryTimer = new Timer(new TimerCallback(OnLookupRetryTimer), null, 5000, Timeout.Infinite);
                }
            }
        }

        private void CancelLookupListenRetry()
        {
            lock (syncRetryListenForLookups)
            {
                if (lookupRetryTimer != null)
                {
                    lookupRetryTimer.Dispose();
                    lookupRetryTimer = null;
                    LoggerClient.Log.LogInformation(LogSource, "Aborted start listen for lookups");
                }
            }
        }

        private void OnLookupRetryTimer(object state)
        {
            lock (syncRetryListenForLookups)
            {
                if (lookupRetryTimer != null)
                {
                    lookupRetryTimer.Dispose();
                }
                lookupRetryTimer = null;
                if (!StartListeningForLookups())
                {
                    ScheduleLookupListenRetry();
                }
            }
        }

        private bool StartListeningForLookups()
        {
            if (!ListenForLookups)
            {
                return true;
            }
            LoggerClient.Log.LogInformation(LogSource, "Listen for lookups");
            try
            {
                // Each start gets a fresh buffer table, so fragments from before a restart are
                // dropped.
                lookupBuffers = new Dictionary<IPEndPoint, PacketProtocol.PacketBuffer>();
                udpClient = new UdpClient();
                // Non-exclusive use plus ReuseAddress let other sockets bind the same broadcast
                // port.
                udpClient.ExclusiveAddressUse = false;
                udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));
                udpClient.EnableBroadcast = true;
                udpClient.BeginReceive(new AsyncCallback(OnLookupReceived), udpClient);
                return true;
            }
            catch (Exception ex)
            {
                udpClient = null;
                LoggerClient.Log.LogError(LogSource, "ListenForLookups start exception " + ex.ToString());
            }
            return false;
        }

        public bool ListenForLookups
        {
            get { return listenForLookups; }
            set
            {
                if (listenForLookups != value)
                {
                    // Assigned before starting for the same reason as in ListenForClients.
                    listenForLookups = value;
                    if (value)
                    {
                        if (!StartListeningForLookups())
                        {
                            ScheduleLookupListenRetry();
                        }
                    }
                    else
                    {
                        CancelLookupListenRetry();
                        if (udpClient != null)
                        {
                            try
                            {
                                LoggerClient.Log.LogInformation(LogSource, "Stop listening for lookups");
                                // Closing the socket ends the pending receive; OnLookupReceived
                                // then sees listening is off and does not re-arm.
                                udpClient.Client.Close();
                                udpClient.Close();
                            }
                            catch (Exception)
                            {
                            }
                            udpClient = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accept callback. It returns without re-arming once listening is off. An accepted socket
        /// is set to blocking with Nagle left on, and its linger is enabled with a zero timeout so
        /// closing resets the connection rather than lingering. It is then handed to
        /// ClientConnected, and if that step fails the socket is closed but accepting continues.
        /// </summary>
        private void OnClientAccepted(IAsyncResult ar)
        {
            TcpClient client = null;
            try
            {
                TcpListener listener = (TcpListener)ar.AsyncState;
                if (!ListenForClients)
                {
                    return;
                }
                client = listener.EndAcceptTcpClient(ar);
                client.NoDelay = false;
                client.Client.Blocking = true;
                client.Client.LingerState = new LingerOption(true, 0);
                if (ClientConnected != null)
                {
                    ClientConnected(client);
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError(LogSource, "Client connection accept failed " + ex.ToString());
                if (client != null)
                {
                    client.Close();
                }
            }
            try
            {
                // Re-arms on the current tcpListener. If this throws while listening is still
                // wanted, the old listener is stopped and a full restart is scheduled.
                tcpListener.BeginAcceptTcpClient(new AsyncCallback(OnClientAccepted), tcpListener);
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError(LogSource, "Client accept failed. Exception message: " + ex.ToString());
                if (ListenForClients)
                {
                    TcpListener oldListener = tcpListener;
                    if (oldListener != null)
                    {
                        try
                        {
                            oldListener.Stop();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    ScheduleClientListenRetry();
                }
            }
        }

        /// <summary>
        /// Receive callback. The datagram is appended to its sender's buffer, every complete packet
        /// is raised in order, and the next receive is armed. Any error while listening is on
        /// closes this socket and schedules a restart, which builds a new socket and buffer table.
        /// </summary>
        private void OnLookupReceived(IAsyncResult ar)
        {
            // Placeholder end point that EndReceive replaces with the sender's address.
            IPEndPoint from = new IPEndPoint(0L, 0);
            UdpClient udp = (UdpClient)ar.AsyncState;
            try
            {
                if (!ListenForLookups)
                {
                    return;
                }
                byte[] data = udp.EndReceive(ar, ref from);
                if (!lookupBuffers.ContainsKey(from))
                {
                    lookupBuffers[from] = new PacketProtocol.PacketBuffer();
                }
                lookupBuffers[from].Append(data, data.Length);
                LoggerClient.Log.LogInformation(LogSource, "Lookup from " + from);
                List<PacketProtocol.ReceivedPacket> packets = lookupBuffers[from].ExtractPackets();
                if (packets != null)
                {
                    foreach (PacketProtocol.ReceivedPacket packet in packets)
                    {
                        if (LookupDataReceived != null)
                        {
                            LookupDataReceived(from, packet.Payload);
                        }
                    }
                }
                udpClient.BeginReceive(new AsyncCallback(OnLookupReceived), udpClient);
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError(LogSource, "Error on lookup receive. Exception message: " + ex.Message);
                if (ListenForLookups)
                {
                    try
                    {
                        udp.Close();
                    }
                    catch (Exception)
                    {
                    }
                    ScheduleLookupListenRetry();
                }
            }
        }
    }
}
