/*
 * Gives one extension a handle for sending data and receiving connection events through a host
 * that fills in the two internal handler fields. Every send overload ends in SendData(List<int>,
 * ...), which passes the recipient ids and this extension's name to sendHandler. Release hands the
 * instance back through releaseHandler. The host calls the Raise methods: data is delivered on the
 * caller's thread, while the other events are queued to ThreadedEventRaiser and run later on its
 * thread.
 */
using System.Collections.Generic;

namespace Roundabout {
    public class ExtensionInterface {
        internal delegate void SendDataHandler(List<int> aTo, byte[] aData, int aLength, string aExtensionName);
        internal delegate void ReleaseHandler(ExtensionInterface aInterface);
        public event ClientEvents.DataReceivedCallback DataReceived;
        public event ClientEvents.ConnectedCallback Connected;
        public event ClientEvents.DisconnectedCallback Disconnected;
        public event ClientEvents.DisconnectedCallback ConnectionProblem;
        public event ClientEvents.ClientChangedCallback ClientLeft;
        /// <summary>
        /// Set by the host. While it is null every send method returns at once, so data sent
        /// through an unattached interface is dropped without notice.
        /// </summary>
        internal SendDataHandler sendHandler;
        internal ReleaseHandler releaseHandler;
        private string m_name;
        public ExtensionInterface() {

        }
        public ExtensionInterface(string aName) {
            m_name = aName;
        }
        public string Name {
            get {
                return m_name;
            }
        }
        /// <summary>
        /// Unlike the other Raise methods, this one runs subscribers right away on the calling
        /// thread, so a slow handler holds up the caller.
        /// </summary>
        internal void RaiseDataReceived(IClient aFrom, byte[] aData) {
            if(DataReceived != null) {
                DataReceived(aFrom, aData);
            }
        }
        internal void RaiseConnected(bool aReconnected) {
            if(Connected != null) {
                // Queues the invocation instead of calling it. ThreadedEventRaiser.Raise locks a
                // list that only ThreadedEventRaiser.Init creates, so Init must have run first.
                ThreadedEventRaiser.Raise(new ThreadedEvent(Connected, new object[] { aReconnected }));
            }
        }
        internal void RaiseConnectionProblem() {
            if(ConnectionProblem != null) {
                ThreadedEventRaiser.Raise(new ThreadedEvent(ConnectionProblem, new object[] { }));
            }
        }
        internal void RaiseDisconnected() {
            if(Disconnected != null) {
                ThreadedEventRaiser.Raise(new ThreadedEvent(Disconnected, new object[] { }));
            }
        }
        internal void RaiseClientLeft(IClient aClient) {
            if(ClientLeft != null) {
                ThreadedEventRaiser.Raise(new ThreadedEvent(ClientLeft, new object[] { aClient }));
            }
        }
        /// <summary>
        /// Equality and the hash code depend only on the name, so any two interfaces with the same
        /// name compare equal, including two unnamed ones.
        /// </summary>
        public override bool Equals(object obj) {
            if(obj != null && ((ExtensionInterface)obj).m_name == this.m_name)
                return true;
            return false;
        }
        public override int GetHashCode() {
            return m_name == null ? 0 : m_name.GetHashCode();
        }
        public void SendDataToServer(byte[] aData, int aLength) {
            if(sendHandler == null)
                return;
            List<int> cids = new List<int>();
            // The single recipient is id 0. SendDataToAll below uses -1 in the same way.
            cids.Add(0);
            SendData(cids, aData, aLength);
        }
        public void SendDataToAll(byte[] aData, int aLength) {
            if(sendHandler == null)
                return;
            List<int> cids = new List<int>();
            cids.Add(-1);
            SendData(cids, aData, aLength);
        }
        public void SendData(int aId, byte[] aData, int aLength) {
            if(sendHandler == null)
                return;
            List<int> cids = new List<int>();
            cids.Add(aId);
            SendData(cids, aData, aLength);
        }
        public void SendData(List<int> aTo, byte[] aData, int aLength) {
            if(sendHandler == null)
                return;
            sendHandler(aTo, aData, aLength, m_name);
        }
        public void Release() {
            if(releaseHandler == null)
                return;
            releaseHandler(this);
        }
    }
}
