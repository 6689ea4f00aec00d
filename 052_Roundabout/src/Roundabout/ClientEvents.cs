using System;

namespace Roundabout {
    public class ClientEvents {
        /// <summary>
        /// Called when data has been received
        /// </summary>
        /// <param name="aData">client's data</param>
        /// <param name="aFrom">client object</param>
        public delegate void DataReceivedCallback(IClient aFrom, byte[] aData);
        /// <summary>
        /// Called when the client connects to the server
        /// </summary>
        public delegate void ConnectedCallback(bool bReconnected);
        /// <summary>
        /// Called when the client disconnects from the server
        /// </summary>
        public delegate void DisconnectedCallback();
        public delegate void ClientChangedCallback(IClient aClient);
        /// <summary>
        /// Same as DataReceived, but an additional argument is passed that tells the sending extension's name
        /// </summary>
        /// <param name="aData">client's data</param>
        /// <param name="aFrom">client object</param>
        /// <param name="aExtensionName">name of the extension that used the send function</param>
        public delegate void ExtensionDataReceivedCallback(IClient aFrom, byte[] aData, String aExtensionName);
    }
}
