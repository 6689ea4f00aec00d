/*
 * Tracks server-side client connections from first contact, through a handshake, to online status,
 * and routes their packets. AddUnknownClient puts a new connection in the unknown list, subscribes
 * to its disconnect, data and timeout events, and asks it to identify itself. An IAm message
 * handled by HandleHandshakeMessage moves the client into the main list, and it may take over
 * sequence state from a matching online client. After that, data messages are forwarded through
 * the sequenced data sender to the listed recipients, and they are raised through DataReceived
 * when id 0 is listed. Control replies go through a separate per-client sender. The disposing flag
 * turns the event handlers into no-ops once Shutdown starts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Buffering;
using Logger;
using Protocol;
using Roundabout;
using Common = Roundabout.Common;

namespace Concurrency
{
    internal class ClientHub : IDisposable
    {
        private const string LogSource = "Roundabout_Server";

        public event ClientEvents.ExtensionDataReceivedCallback DataReceived;

        /// <summary>
        /// Passed to StartTimeoutTimer when a client is added, on every received message and after
        /// a successful handshake.
        /// </summary>
        private int clientTimeout;
        /// <summary>
        /// Numbers handed out by AddUnknownClient under the unknownClients lock; it starts at 1.
        /// </summary>
        private int nextId;
        /// <summary>
        /// Clients that completed the handshake. Only these get forwarded data, SendActionToAll
        /// messages and client-left notices, and the list is locked whenever it is read or changed.
        /// </summary>
        private List<Client> clients;
        /// <summary>
        /// Connections accepted but not yet identified by an IAm message.
        /// </summary>
        private List<Client> unknownClients;
        /// <summary>
        /// Carries data packets and client-left notices. Its CurrentSequenceNum seeds a new
        /// client's LastSentSequence, and QueueAndSignal is called for a client that reconnects.
        /// </summary>
        private SequencedSender dataSender;
        /// <summary>
        /// Carries the control packets built by SendAction, such as Welcome, Alive and Bye.
        /// </summary>
        private PerClientSender internalSender;
        /// <summary>
        /// Set once at the start of Shutdown. The event handlers check it so callbacks that arrive
        /// during teardown do not close or remove clients again.
        /// </summary>
        private bool disposing;
        /// <summary>
        /// Serializes CloseClient, so two threads never close connections at the same time.
        /// </summary>
        private object closeLock;

        /// <summary>
        /// Both senders get aSenderThreads threads and start running at once, so the hub can send
        /// as soon as it is built.
        /// </summary>
        public ClientHub(int aClientTimeout, int aSenderThreads)
        {
            closeLock = "closelock";
            disposing = false;
            clientTimeout = aClientTimeout;
            dataSender = new SequencedSender(aSenderThreads, "Server-Data");
            internalSender = new PerClientSender(aSenderThreads, "Server-Internal");
            clients = new List<Client>();
            unknownClients = new List<Client>();
            nextId = 1;
            // A failed send on either sender ends in CloseClient for that client, unless the hub
            // is shutting down.
            dataSender.SendFailed += new DataSendFailedCallback(OnSendFailed);
            dataSender.Running = true;
            internalSender.SendFailed += new DataSendFailedCallback(OnSendFailed);
            ((MultiThreadSender)internalSender).Running = true;
        }

        public void Dispose()
        {
            Shutdown();
        }

        private void OnSendFailed(Client aClient, Exception e)
        {
            if (disposing)
            {
                return;
            }
            CloseClient(aClient);
        }

        /// <summary>
        /// Order matters here. The flag is set and the failure handlers are detached first, so
        /// failures during teardown do not re-enter CloseClient. Bye is then sent to online clients
        /// with a bounded wait (argument 200) for it to go out. Next, clients are removed without
        /// client-left notices, since all of them are leaving. Last, unknown clients are closed and
        /// both senders are stopped and cleared.
        /// </summary>
        private void Shutdown()
        {
            disposing = true;
            dataSender.SendFailed -= new DataSendFailedCallback(OnSendFailed);
            internalSender.SendFailed -= new DataSendFailedCallback(OnSendFailed);
            SendActionToAll(PacketProtocol.ServerMessageType.Bye);
            internalSender.WaitUntilAllSent(200);

            Client[] list;
            lock (clients)
            {
                // Iterates a copy because RemoveClient removes entries from clients. RemoveClient
                // takes the same lock again on this thread, which Monitor allows.
                list = clients.ToArray();
                for (int i = 0; i < list.Length; i++)
                {
                    RemoveClient(list[i], false);
                }
            }
            list = unknownClients.ToArray();
            for (int i = 0; i < list.Length; i++)
            {
                // Passing true detaches each unknown client's handlers, then closes and disposes
                // it.
                RemoveUnknownClient(list[i], true);
            }
            dataSender.Running = false;
            dataSender.ClearQueue();
            ((MultiThreadSender)internalSender).Running = false;
            internalSender.ClearQueue();
        }

        /// <summary>
        /// Marks the client Offline and cancels its pending packets in both senders: the internal
        /// sender gets true and the data sender gets false. It then closes the connection if there
        /// is one. Exceptions are swallowed so teardown paths keep going. It never touches either
        /// list, so removal must happen elsewhere.
        /// </summary>
        private void CloseClient(Client aClient)
        {
            if (aClient == null)
            {
                return;
            }
            lock (closeLock)
            {
                try
                {
                    aClient.Status = ClientConnectionStatus.Offline;
                    ((MultiThreadSender)internalSender).CancelSend(aClient, true);
                    dataSender.CancelSend(aClient, false);
                    if (aClient.Connection != null)
                    {
                        aClient.CloseConnection();
                        LoggerClient.Log.LogInformation(LogSource, "Closed connection of client " + aClient.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void RemoveClient(Client aClient)
        {
            RemoveClient(aClient, true);
        }

        /// <summary>
        /// Does nothing for a null client or one not in the main list. Otherwise it removes the
        /// client, detaches its three handlers so late events no longer reach the hub, optionally
        /// notifies the others, then closes and disposes it.
        /// </summary>
        private void RemoveClient(Client aClient, bool aSendLeft)
        {
            if (aClient == null)
            {
                return;
            }
            lock (clients)
            {
                int index = clients.IndexOf(aClient);
                if (index != -1)
                {
                    Client client = clients[index];
                    clients.Remove(client);
                    client.Disconnected -= new Client.ClientEventHandler(OnClientDisconnected);
                    client.DataReceived -= new Client.DataReceivedHandler(OnClientDataReceived);
                    client.Timeout -= new Client.ClientEventHandler(OnClientTimeout);
                    if (aSendLeft)
                    {
                        // Called after the removal, so the notice reaches only the remaining
                        // online clients.
                        SendClientLeft(client);
                    }
                    CloseClient(client);
                    LoggerClient.Log.LogInformation(LogSource, "Removed client " + client.ToString());
                    client.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns whether the client was found in the unknown list. With aCloseConnection false,
        /// the client leaves the list but keeps its handlers and connection; the handshake relies
        /// on this when it promotes a client. With true, the client is detached, closed and
        /// disposed.
        /// </summary>
        private bool RemoveUnknownClient(Client aClient, bool aCloseConnection)
        {
            bool removed = false;
            if (aClient == null)
            {
                return removed;
            }
            lock (unknownClients)
            {
                int index = unknownClients.IndexOf(aClient);
                if (index != -1)
                {
                    removed = true;
                    Client client = unknownClients[index];
                    unknownClients.Remove(client);
                    if (aCloseConnection)
                    {
                        client.Disconnected -= new Client.ClientEventHandler(OnClientDisconnected);
                        client.DataReceived -= new Client.DataReceivedHandler(OnClientDataReceived);
                        client.Timeout -= new Client.ClientEventHandler(OnClientTimeout);
                        CloseClient(client);
                    }
                    LoggerClient.Log.LogInformation(LogSource, "Remove unknown client " + client.ToString() + ". " +
                        (aCloseConnection ? "Closed connection." : "Connection left alive."));
                    if (aCloseConnection)
                    {
                        client.Dispose();
                    }
                }
            }
            return removed;
        }

        private void OnClientDisconnected(Client aClient)
        {
            if (disposing)
            {
                return;
            }
            LoggerClient.Log.LogInformation(LogSource, "Client (" + aClient.ToString() + ") disconnected");
            // Only closes the connection. The client stays in its list until a timeout, a Bye or
            // Shutdown removes it.
            CloseClient(aClient);
        }

        /// <summary>
        /// The state is the Client raised through its Timeout event. Bye is sent and the thread
        /// sleeps 100 ms to give it a chance to go out. Both removals are then tried, and each does
        /// nothing when the client is not in that list.
        /// </summary>
        private void OnClientTimeout(object state)
        {
            if (disposing)
            {
                return;
            }
            Client client = (Client)state;
            LoggerClient.Log.LogInformation(LogSource, "Client (" + client.ToString() + ") timed out");
            SendAction(client, PacketProtocol.ServerMessageType.Bye);
            Thread.Sleep(100);
            RemoveClient(client);
            RemoveUnknownClient(client, true);
        }

        private void OnClientDataReceived(byte[] aData, Client aClient, ref bool aHandled)
        {
            if (disposing)
            {
                return;
            }
            // Any message restarts the timer, so a client stays connected as long as it sends
            // something, KeepAlive included, within clientTimeout.
            aClient.StartTimeoutTimer(clientTimeout);
            // Status chooses the handler: Online clients go to HandleOnlineMessage and every other
            // status goes to the handshake handler. aHandled reports whether the message type was
            // recognised.
            if (aClient.Status == ClientConnectionStatus.Online)
            {
                aHandled = HandleOnlineMessage(aClient, aData);
                return;
            }
            aHandled = HandleHandshakeMessage(aClient, aData);
        }

        private bool HandleOnlineMessage(Client aClient, byte[] aData)
        {
            RawPacket packet = new RawPacket(aData);
            bool handled = false;
            string extension = null;
            // Property 0 holds the message type. A packet without it is reported as unhandled.
            RawPacket.Property property = packet.GetType(0);
            if (property == null)
            {
                return handled;
            }
            PacketProtocol.ClientMessageType messageType = (PacketProtocol.ClientMessageType)property.ValueInt;
            switch (messageType)
            {
                // In a Data message, property 5 is the separator-joined recipient id list,
                // property 7 an optional extension name and property 3 the payload. A Data packet
                // without property 3 is left unhandled.
                case PacketProtocol.ClientMessageType.Data:
                    List<Client> recipients = null;
                    List<int> ids = null;
                    property = packet.GetType(5);
                    if (property != null)
                    {
                        // Ids are matched against the UniqueId of online clients. For example,
                        // "3|5" selects the clients with UniqueId 3 and 5, and a lone -1 selects
                        // all of them, including the sender.
                        ids = Common.StringToIdList(property.ValueString);
                        lock (clients)
                        {
                            recipients = Common.IdListToClientList(clients, ids);
                        }
                    }
                    property = packet.GetType(7);
                    if (property != null)
                    {
                        extension = property.ValueString;
                    }
                    property = packet.GetType(3);
                    if (property != null)
                    {
                        if (recipients != null && recipients.Count > 0)
                        {
                            ForwardData(aClient, recipients, property.Data, property.DataLength, extension);
                        }
                        // Id 0 addresses the server itself, so one message can reach both other
                        // clients and DataReceived.
                        if (ids != null && ids.Contains(Common.SENDDATA_SERVER) && DataReceived != null)
                        {
                            DataReceived(aClient, property.Data, extension);
                        }
                        handled = true;
                    }
                    break;
                case PacketProtocol.ClientMessageType.KeepAlive:
                    SendAction(aClient, PacketProtocol.ServerMessageType.Alive);
                    handled = true;
                    break;
                case PacketProtocol.ClientMessageType.Bye:
                    // Removes the client and tells the others that it left.
                    RemoveClient(aClient);
                    handled = true;
                    break;
            }
            return handled;
        }

        /// <summary>
        /// Builds a type-8 data packet with no sender property and queues it for the online clients
        /// whose UniqueId is in aIds, or for all of them on a lone -1. The clients lock is held
        /// while ids are resolved and the packet is queued.
        /// </summary>
        public void SendDataToClients(List<int> aIds, byte[] aData, int aLen, string aExtension)
        {
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(0, 8));
            if (aExtension != null)
            {
                packet.Add(new RawPacket.Property(7, aExtension));
            }
            packet.Add(new RawPacket.Property(3, aData, 0, aLen));
            lock (clients)
            {
                dataSender.SendToAll(Common.IdListToClientList(clients, aIds), packet.Data);
            }
        }

        /// <summary>
        /// Builds a type-7 packet whose property 4 is the client's string form, then queues it to
        /// every client currently in the main list.
        /// </summary>
        private void SendClientLeft(Client aClient)
        {
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(0, 7));
            packet.Add(new RawPacket.Property(4, aClient.ToString()));
            lock (clients)
            {
                dataSender.SendToAll(clients, packet.Data);
            }
        }

        /// <summary>
        /// Reaches online clients only, so unknown clients get nothing.
        /// </summary>
        public void SendActionToAll(PacketProtocol.ServerMessageType aAction)
        {
            lock (clients)
            {
                foreach (Client client in clients)
                {
                    SendAction(client, aAction);
                }
            }
        }

        /// <summary>
        /// Property 0 carries the action. Welcome adds the client Id as property 1, and WelcomeBack
        /// adds the Id plus LastReceivedSequence as property 8. Other actions carry nothing more.
        /// </summary>
        private void SendAction(Client aClient, PacketProtocol.ServerMessageType aAction)
        {
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(0, (int)aAction));
            switch (aAction)
            {
                case PacketProtocol.ServerMessageType.WelcomeBack:
                    packet.Add(new RawPacket.Property(1, aClient.Id));
                    packet.Add(new RawPacket.Property(8, aClient.LastReceivedSequence));
                    break;
                case PacketProtocol.ServerMessageType.Welcome:
                    packet.Add(new RawPacket.Property(1, aClient.Id));
                    break;
            }
            internalSender.Send(aClient, packet.Data);
        }

        /// <summary>
        /// Handles messages from a client that is not online yet. IAm identifies it and brings it
        /// online. KeepAlive gets Alive, and Bye removes it from whichever list holds it.
        /// </summary>
        private bool HandleHandshakeMessage(Client aClient, byte[] aData)
        {
            RawPacket packet = new RawPacket(aData);
            bool handled = false;
            RawPacket.Property property = packet.GetType(0);
            if (property == null)
            {
                return handled;
            }
            PacketProtocol.ClientMessageType messageType = (PacketProtocol.ClientMessageType)property.ValueInt;
            switch (messageType)
            {
                case PacketProtocol.ClientMessageType.IAm:
                    LoggerClient.Log.LogInformation(LogSource, "Client sent 'hello' message...");
                    int clientId = -1;
                    int lastSequence;
                    Client reported;
                    Client oldClient = null;
                    // Property 4 is the client's self-description, parsed by Client.FromString.
                    // Without it the client gets Denied but stays in the unknown list until it
                    // retries or times out.
                    property = packet.GetType(4);
                    if (property != null)
                    {
                        reported = Client.FromString(property.ValueString);
                    }
                    else
                    {
                        LoggerClient.Log.LogInformation(LogSource, "'hello' reply: denied");
                        SendAction(aClient, PacketProtocol.ServerMessageType.Denied);
                        return true;
                    }
                    // Property 1 is the id the client held before; -1 means none was given.
                    property = packet.GetType(1);
                    if (property != null)
                    {
                        clientId = property.ValueInt;
                    }
                    // Property 8 is the client's sequence number. int.MinValue marks it as
                    // missing, and a missing value later cancels a reconnection.
                    property = packet.GetType(8);
                    if (property != null)
                    {
                        lastSequence = property.ValueInt;
                    }
                    else
                    {
                        lastSequence = int.MinValue;
                    }
                    lock (clients)
                    {
                        bool reconnecting = false;
                        // A reconnection needs an online client with both the given Id and the
                        // reported UniqueId.
                        if (clientId != -1)
                        {
                            foreach (Client existing in clients)
                            {
                                if (existing.Id == clientId && existing.UniqueId == reported.UniqueId)
                                {
                                    LoggerClient.Log.LogInformation(LogSource, "Client is reconnecting. Updating old client.");
                                    oldClient = existing;
                                    reconnecting = true;
                                    break;
                                }
                            }
                        }
                        // Takes the client off the unknown list without closing it, because the
                        // same connection goes on as an online client.
                        if (!RemoveUnknownClient(aClient, false))
                        {
                            LoggerClient.Log.LogWarning(LogSource, "There was no client in unknown list");
                        }
                        // Copies the reported identity onto the live connection's object. This
                        // overwrites the UniqueId that AddUnknownClient assigned.
                        aClient.MAC = reported.MAC;
                        aClient.UserName = reported.UserName;
                        aClient.ComputerName = reported.ComputerName;
                        aClient.UniqueId = reported.UniqueId;
                        aClient.CustomInfo = reported.CustomInfo;
                        if (!reconnecting)
                        {
                            LoggerClient.Log.LogInformation(LogSource,
                                "Client 'hello' contains:\r\n  MAC: " + reported.MAC +
                                "\r\n  UserName: " + reported.UserName +
                                "\r\n  ComputerName: " + reported.ComputerName +
                                "\r\n  UniqueId: " + reported.UniqueId +
                                "\r\n  CustomInfo: " + reported.CustomInfo);
                        }
                        if (!reconnecting && clients.Contains(aClient))
                        {
                            LoggerClient.Log.LogWarning(LogSource, "This client is already in the main list!");
                        }
                        // Example: a client that reports Id 4 and sequence 120, and matches online
                        // client 4, gets that client's LastReceivedSequence and a LastSentSequence
                        // of 120. The same client without property 8 is treated as new.
                        if (reconnecting)
                        {
                            if (lastSequence == int.MinValue)
                            {
                                reconnecting = false;
                            }
                            else
                            {
                                aClient.LastReceivedSequence = oldClient.LastReceivedSequence;
                                aClient.LastSentSequence = lastSequence;
                            }
                        }
                        if (!reconnecting)
                        {
                            // A new client's LastSentSequence starts at the data sender's current
                            // sequence number.
                            aClient.LastSentSequence = dataSender.CurrentSequenceNum;
                        }
                        aClient.StartTimeoutTimer(clientTimeout);
                        // Clears any entry for aClient in the main list before the Add below. A
                        // client-left notice is requested only when the client is not
                        // reconnecting.
                        RemoveClient(aClient, !reconnecting);
                        aClient.Status = ClientConnectionStatus.Online;
                        if (reconnecting)
                        {
                            LoggerClient.Log.LogInformation(LogSource, "'hello' reply: welcome back. Old client reconnected: " + aClient.ToString());
                            SendAction(aClient, PacketProtocol.ServerMessageType.WelcomeBack);
                            // Waits, with a bounded argument of 1500, for the WelcomeBack packet
                            // before the data sender is signalled for this client.
                            internalSender.WaitUntilAllSent(1500);
                            dataSender.QueueAndSignal(aClient);
                        }
                        else
                        {
                            LoggerClient.Log.LogInformation(LogSource, "'hello' reply: welcome. New client connected: " + aClient.ToString());
                            SendAction(aClient, PacketProtocol.ServerMessageType.Welcome);
                            internalSender.WaitUntilAllSent(1500);
                        }
                        // Added while the clients lock is still held, so forwarding code sees the
                        // client only after its status and sequence numbers are set.
                        clients.Add(aClient);
                    }
                    handled = true;
                    break;
                case PacketProtocol.ClientMessageType.Bye:
                    LoggerClient.Log.LogInformation(LogSource, "Client (" + aClient.ToString() + ") sent 'bye'");
                    // Trying both removals covers a Bye from a client in either list; a
                    // client-left notice goes out only if it was in the main list.
                    RemoveClient(aClient);
                    RemoveUnknownClient(aClient, true);
                    handled = true;
                    break;
                case PacketProtocol.ClientMessageType.KeepAlive:
                    SendAction(aClient, PacketProtocol.ServerMessageType.Alive);
                    handled = true;
                    break;
            }
            return handled;
        }

        /// <summary>
        /// Entry point for a freshly accepted connection. It is ignored during shutdown and throws
        /// if the client has no connection. Under the unknownClients lock the client is numbered,
        /// its IP is recorded and its handlers are attached. Its timer is then started, it is
        /// marked Handshake, and receiving is switched on last. Once the lock is released,
        /// WhoAreYou asks it to identify itself.
        /// </summary>
        public void AddUnknownClient(Client aClient)
        {
            if (disposing)
            {
                return;
            }
            LoggerClient.Log.LogInformation(LogSource, "Added new client (" + aClient.ToString() + "), waiting for 'hello'");
            if (aClient.Connection == null)
            {
                throw new InvalidOperationException("Client must have a connection when added!");
            }
            lock (unknownClients)
            {
                // Example: with nextId at 1, UniqueId becomes 1, Id becomes 2 and nextId is left
                // at 2.
                aClient.UniqueId = nextId++;
                aClient.Id = nextId;
                try
                {
                    string ip = aClient.Connection.Client.RemoteEndPoint.ToString();
                    int colon = ip.IndexOf(":");
                    if (colon != -1)
                    {
                        ip = ip.Substring(0, colon);
                    }
                    aClient.IP = ip;
                }
                catch (Exception ex)
                {
                    LoggerClient.Log.LogInformation(LogSource, "Error on client IP resolve! Exception message: " + ex.Message);
                    aClient.IP = "";
                }
                aClient.Disconnected += new Client.ClientEventHandler(OnClientDisconnected);
                aClient.DataReceived += new Client.DataReceivedHandler(OnClientDataReceived);
                aClient.Timeout += new Client.ClientEventHandler(OnClientTimeout);
                aClient.StartTimeoutTimer(clientTimeout);
                aClient.Status = ClientConnectionStatus.Handshake;
                unknownClients.Add(aClient);
                // Set after the handlers are attached and the client is in the list, so incoming
                // messages find the client ready.
                aClient.Receive = true;
            }
            SendAction(aClient, PacketProtocol.ServerMessageType.WhoAreYou);
        }

        /// <summary>
        /// Same packet as SendDataToClients, plus property 4 with the sender's string form so
        /// recipients can tell who sent the data.
        /// </summary>
        private void ForwardData(Client aSender, List<Client> aList, byte[] aData, int aLen, string aExtension)
        {
            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property(0, 8));
            if (aSender != null)
            {
                packet.Add(new RawPacket.Property(4, aSender.ToString()));
            }
            if (aExtension != null)
            {
                packet.Add(new RawPacket.Property(7, aExtension));
            }
            packet.Add(new RawPacket.Property(3, aData, 0, aLen));
            dataSender.SendToAll(aList, packet.Data);
        }
    }
}
