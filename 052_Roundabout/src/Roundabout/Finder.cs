/*
 * Finds servers on the local networks by UDP broadcast and keeps a list of the ones that answered.
 * Setting Run to true binds one UDP socket for each local IPv4 address and starts an asynchronous
 * receive on each. It also starts a timer that broadcasts a lookup packet from every socket.
 * Replies are reassembled per sender, and valid server-property packets add or replace entries in
 * m_lookupList, which GetServerList copies out. Setting Run to false stops the timer, closes the
 * sockets and drops partial receive buffers. The lookup list is kept until the next start.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Protocol;

namespace Roundabout {
    public class Finder {
        /// <summary>
        /// Name is the advertised server name, and IP is the sender's address paired with the port
        /// the server advertised, not the reply's source port.
        /// </summary>
        [Serializable]
        public struct LookupItem {
            public String Name;
            public IPEndPoint IP;
        }
        /// <summary>
        /// Connection-type value written into outgoing lookup packets. TypeServerProperties is the
        /// only incoming value that handleFinderPacket acts on.
        /// </summary>
        private const Int32 TypeClientFinder = 3;
        private const Int32 TypeServerProperties = 9;
        private Settings m_settings;
        private Boolean m_running;
        private System.Threading.Timer m_lookupSender;
        /// <summary>
        /// Keyed by the local endpoint each socket is bound to. It stays null until the first
        /// InitSockets, and both broadcastLookup and the receive callbacks lock it.
        /// </summary>
        private Dictionary<IPEndPoint, UdpClient> m_finderClients;
        /// <summary>
        /// One reassembly buffer per remote endpoint, because a datagram may hold part of a packet
        /// or several packets.
        /// </summary>
        private Dictionary<IPEndPoint, PacketProtocol.PacketBuffer> m_stream;
        private List<LookupItem> m_lookupList;
        /// <summary>
        /// Sockets are not opened here. They are opened only when Run becomes true, while
        /// GetServerList works at once because the list is created here.
        /// </summary>
        public Finder() {
            Logger.LoggerClient.Log.LogInformation("Roundabout_Finder", "Server finder starting");
            m_running = false;
            m_lookupList = new List<LookupItem>();
            m_lookupSender = null;

            this.LoadSettings();

            m_stream = new Dictionary<IPEndPoint, PacketProtocol.PacketBuffer>();
        }
        public Boolean Run {
            set {
                // Setting the current value again does nothing, so repeated starts do not open
                // duplicate sockets or timers.
                if(m_running == value)
                    return;
                Logger.LoggerClient.Log.LogInformation("Roundabout_Finder", "Server finder running = " + value.ToString());
                m_running = value;
                if(m_running) {
                    // Clearing on start means servers found in an earlier session appear again
                    // only after they reply again.
                    if(m_lookupList != null)
                        m_lookupList.Clear();
                    InitSockets();
                    // Start receiving
                    Logger.LoggerClient.Log.LogInformation("Roundabout_Finder", "Begin receiving");
                    // The sockets must exist before the timer starts, so that replies to the first
                    // lookup, sent after 150 ms, can be received.
                    lock(m_finderClients) {
                        foreach(UdpClient ud in m_finderClients.Values) {
                            ud.BeginReceive(new AsyncCallback(finderClientDataReceive), ud);
                        }
                    }

                    Logger.LoggerClient.Log.LogInformation("Roundabout_Finder", "Create lookup sender timer with interval of " + Settings.ServerQueryInterval + " milliseconds");
                    if(m_lookupSender != null)
                        m_lookupSender.Dispose();
                    // First broadcast after 150 ms, then one every Settings.ServerQueryInterval
                    // milliseconds.
                    m_lookupSender = new System.Threading.Timer(new TimerCallback(broadcastLookup), null, 150, Settings.ServerQueryInterval);
                }
                if(!m_running) {
                    // Stop sending
                    try {
                        // The timer is stopped before the sockets close, so no new broadcasts
                        // begin on sockets that are being closed. Any send that fails is caught
                        // inside broadcastLookup.
                        if(m_lookupSender != null) {
                            Logger.LoggerClient.Log.LogInformation("Roundabout_Finder", "Dispose lookup sender timer");
                            m_lookupSender.Dispose();
                        }
                    } catch(Exception) {
                        Logger.LoggerClient.Log.LogError("Roundabout_Finder", "Could not dispose lookup sender timer!");
                    }
                    m_lookupSender = null;
                    // Stop receiving
                    try {
                        CloseSockets();
                    } catch(Exception) {
                        Logger.LoggerClient.Log.LogError("Roundabout_Finder", "Could not close sockets!");
                    }
                    if(m_stream != null) {
                        lock(m_stream) {
                            m_stream.Clear();
                        }
                    }
                    if(m_finderClients != null)
                        m_finderClients.Clear();
                }
            }
            get {
                return m_running;
            }
        }
        /// <summary>
        /// Each registry value overrides the default in Settings only when it is present. A missing
        /// port reads as the -1 default and is ignored. If the subkey cannot be opened or created,
        /// all defaults stay as they are.
        /// </summary>
        private void LoadSettings() {
            m_settings = new Settings();

            RegistryKey softwareKey = Registry.CurrentUser;
            RegistryKey roundaboutKey = null;
            try {
                roundaboutKey = softwareKey.CreateSubKey("Software\\Pridelio\\Shared components\\Study Server");
            } catch(Exception) {
            }

            Int32 settingDword;
            if(roundaboutKey != null) {
                settingDword = (Int32)roundaboutKey.GetValue("BroadcastPort", (Int32)(-1));
                if(settingDword != -1)
                    m_settings.BroadcastPort = settingDword;
                settingDword = (Int32)roundaboutKey.GetValue("BroadcastReplyPort", (Int32)(-1));
                if(settingDword != -1)
                    m_settings.BroadcastReplyPort = settingDword;
                m_settings.BroadcastAddress = (String)roundaboutKey.GetValue("BroadcastAddress", m_settings.BroadcastAddress);
                roundaboutKey.Close();

                Logger.LoggerClient.Log.LogInformation("Roundabout_Finder", "Loaded settings: BroadcastPort = " + m_settings.BroadcastPort + ", BroadcastReplyPort = " + m_settings.BroadcastReplyPort);
            }

            softwareKey.Close();
        }
        /// <summary>
        /// The broadcast port is read on every timer tick, so a change takes effect on the next
        /// lookup. BroadcastReplyPort is read only in InitSockets, so a change to it applies only
        /// after the next start.
        /// </summary>
        public Int32 BroadcastPort {
            set {
                m_settings.BroadcastPort = value;
            }
            get {
                return m_settings.BroadcastPort;
            }
        }
        public Int32 BroadcastReplyPort {
            set {
                m_settings.BroadcastReplyPort = value;
            }
            get {
                return m_settings.BroadcastReplyPort;
            }
        }
        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate it while replies keep
        /// changing the list.
        /// </summary>
        public LookupItem[] GetServerList() {
            LookupItem[] tmp;
            lock(m_lookupList) {
                tmp = m_lookupList.ToArray();
            }
            return tmp;
        }
        private void broadcastLookup(Object timerState) {
            // A fresh packet is built on each tick. It carries only the connection type and is
            // framed by PacketBuilder so the receiver can reassemble it.
            RawPacket p = new RawPacket();
            p.Add(new RawPacket.Property(PacketType.ConnectionType, TypeClientFinder));

            PacketProtocol.PacketBuilder mw = new PacketProtocol.PacketBuilder(0);
            mw.Append(p.Data);

            byte[] buf = mw.Finish();
            try {

                // Sending from every bound socket makes the lookup go out on each local interface.
                // A send that throws ends this tick, so the remaining sockets wait for the next
                // one.
                lock(m_finderClients) {
                    foreach(UdpClient ud in m_finderClients.Values) {
                        ud.Send(buf, buf.Length, new IPEndPoint(IPAddress.Parse(m_settings.BroadcastAddress), m_settings.BroadcastPort));
                    }
                }
            } catch(Exception) {
                Logger.LoggerClient.Log.LogError("Roundabout_Finder", "Lookup sending failed!");
            }
        }
        /// <summary>
        /// Called from InitSockets while that method already holds the same lock. Monitor locks are
        /// re-entrant, so this does not deadlock.
        /// </summary>
        private UdpClient GetClientByAddress(IPAddress ip) {
            lock(m_finderClients) {
                foreach(KeyValuePair<IPEndPoint, UdpClient> pair in m_finderClients) {
                    if(pair.Key.Address.Equals(ip))
                        return pair.Value;
                }
            }
            return null;
        }
        private void InitSockets() {
            if(m_finderClients == null) {
                m_finderClients = new Dictionary<IPEndPoint, UdpClient>();
            }
            lock(m_finderClients) {
                // An empty host name resolves the local machine's own addresses. Only IPv4
                // addresses are used, and an address that already has a socket is skipped.
                IPHostEntry iphostAddresses = Dns.GetHostEntry("");
                foreach(IPAddress address in iphostAddresses.AddressList) {
                    if(address.AddressFamily == AddressFamily.InterNetwork) {
                        if(GetClientByAddress(address) != null)
                            continue;
                        UdpClient tmpClient = new UdpClient();
                        tmpClient.ExclusiveAddressUse = false;
                        tmpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                        // DontRoute keeps the broadcast on the directly attached network, and
                        // EnableBroadcast is needed before sending to a broadcast address.
                        tmpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, true);
                        tmpClient.EnableBroadcast = true;

                        // Bind socket
                        Boolean socketBound = false;
                        Int32 socketBoundPort = m_settings.BroadcastReplyPort;
                        IPEndPoint boundSocketEndPoint = null;
                        // Tries successive ports. If the reply port P is taken, P+1 is tried, and
                        // so on up to P+499. Servers reply to whichever port the bind finally got.
                        for(Int32 n = 0; n < 500 && socketBound == false; n++) {
                            try {
                                boundSocketEndPoint = new IPEndPoint(address, socketBoundPort);
                                tmpClient.Client.Bind(boundSocketEndPoint);
                                Logger.LoggerClient.Log.LogInformation("Roundabout_Finder", "Start UDP client: " + boundSocketEndPoint.ToString());
                                socketBound = true;
                            } catch(System.Net.Sockets.SocketException) {
                                socketBoundPort++;
                            }
                        }
                        // An interface where all 500 ports fail gets no socket and is left out.
                        // The other interfaces still work.
                        if(!socketBound) {
                            Logger.LoggerClient.Log.LogError("Roundabout_Finder", "Could not open port for server finder! Local interface: " + address.ToString());
                            lock(this) {
                                tmpClient.Client.Close();
                                tmpClient.Close();
                            }
                            continue;
                        }

                        m_finderClients.Add(boundSocketEndPoint, tmpClient);
                    }
                }
            }
        }
        private void CloseSockets() {
            if(m_finderClients == null)
                return;
            lock(m_finderClients) {
                foreach(UdpClient ud in m_finderClients.Values) {
                    ud.Client.Close();
                    ud.Close();
                }
                m_finderClients.Clear();
            }
        }
        private void finderClientDataReceive(IAsyncResult ar) {
            // EndReceive overwrites this endpoint with the sender's address and port. That
            // endpoint then picks the reassembly buffer.
            IPEndPoint ip = new IPEndPoint(0, 0);
            UdpClient client = (UdpClient)ar.AsyncState;
            try {
                RawPacket p;
                Byte[] part = client.EndReceive(ar, ref ip);
                List<PacketProtocol.ReceivedPacket> recvedPackages;
                // The lock matters because several sockets complete receives on thread-pool
                // threads at the same time and share this dictionary.
                lock(m_stream) {
                    if(!m_stream.ContainsKey(ip)) {
                        m_stream[ip] = new PacketProtocol.PacketBuffer();
                    }
                    m_stream[ip].Append(part, part.Length);

                    recvedPackages = m_stream[ip].ExtractPackets();
                }

                // ExtractPackets may return null when no complete packet is buffered yet. The
                // bytes stay buffered until later datagrams complete them.
                if(recvedPackages != null) {
                    foreach(PacketProtocol.ReceivedPacket mp in recvedPackages) {
                        p = new RawPacket(mp.Payload);
                        handleFinderPacket(p, ip);
                    }
                }
                // Each callback starts the next receive, so receiving goes on only while Run is
                // true.
                if(m_running)
                    client.BeginReceive(new AsyncCallback(finderClientDataReceive), client);
            } catch(Exception) {
                Logger.LoggerClient.Log.LogError("Roundabout_Finder", "Receiving failed on one interface!");
                // After a failure the next receive is still attempted. Once the sockets are closed
                // this second attempt throws as well, and the error is ignored.
                try {
                    if(m_running)
                        client.BeginReceive(new AsyncCallback(finderClientDataReceive), client);
                } catch(Exception) {
                }
            }

        }
        private void handleFinderPacket(RawPacket aPacket, IPEndPoint aFrom) {
            RawPacket.Property tmp = aPacket.GetType(PacketType.ConnectionType);
            if(tmp == null)
                return;
            // Packets of any other type, or without a connection type, are ignored. A
            // server-properties packet without both port and name is dropped.
            switch(tmp.ValueInt) {
                case TypeServerProperties://Server properties
                    tmp = aPacket.GetType(PacketType.ServerPort);
                    if(tmp == null)
                        return;
                    Int32 port = tmp.ValueInt;

                    tmp = aPacket.GetType(PacketType.ServerName);
                    if(tmp == null)
                        return;
                    String name = tmp.ValueString;
                    LookupItem item = new LookupItem();
                    item.Name = name;
                    item.IP = new IPEndPoint(aFrom.Address, port);
                    Boolean found = false;
                    lock(m_lookupList) {
                        // An entry for the same address and port is removed and the new one is
                        // appended. The latest name wins and refreshed servers move to the end.
                        // Only new servers are logged.
                        for(Int32 n = 0; n < m_lookupList.Count; n++) {
                            if(m_lookupList[n].IP.Equals(item.IP)) {
                                found = true;
                                m_lookupList.RemoveAt(n);
                                break;
                            }
                        }
                        if(!found)
                            Logger.LoggerClient.Log.LogInformation("Roundabout_Finder", "Got lookup reply from " + item.IP + ", server name = " + item.Name);
                        m_lookupList.Add(item);
                    }
                    break;
            }

        }
    }
}
