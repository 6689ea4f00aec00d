namespace Roundabout
{
  using System;
  using System.Net;
  using System.Net.Sockets;
  using System.Threading;
  using System.Collections.Generic;
  using Protocol;
  using Listening;
  using Concurrency;

  /// <summary>
  /// Server component of the Connectivity system.
  /// </summary>
  public class ConnectivityServer : IDisposable
  {
    private Settings mSettings;

    private string mServerName;
    /// <summary>
    /// Returns true if the server has been started.
    /// </summary>
    private bool mRunning;
    /// <summary>
    /// Set true by Dispose so that the event raiser is released only once.
    /// </summary>
    private bool mDisposed = false;

    private ServerListener mBroadcastListener;
    private ClientHub mPacketDistributor;

    private List<ExtensionInterface> mExtensions;

    /// <summary>
    /// Constructor.
    /// </summary>
    public ConnectivityServer()
    {
      mDisposed = false;
      Logger.LoggerClient.Log.LogInformation("Roundabout_Server", "\r\n\r\n  ********************\r\n  Study Server startup\r\n");
      ThreadedEventRaiser.Init();
      mExtensions = new List<ExtensionInterface>();
      LoadSettings();
      mRunning = false;
      mServerName = mSettings.ServerName;
      Logger.LoggerClient.Log.LogInformation("Roundabout_Server", "* Server settings:\r\n  Name: "+mServerName);
    }

    /// <summary>
    /// Disposes the connectivity server.
    /// </summary>
    public void Dispose()
    {
      if (!mDisposed)
      {
        ThreadedEventRaiser.Release();
      }
      mDisposed = true;
      Stop();
      if (mExtensions != null)
      {
        ExtensionInterface[] Exts = mExtensions.ToArray();
        foreach (ExtensionInterface Ext in Exts)
          RemoveExtensionInterface(Ext);
      }
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~ConnectivityServer()
    {
      Dispose();
    }

    /// <summary>
    /// Initializes the system.
    /// </summary>
    private void LoadSettings()
    {
      mSettings = new Settings();
      Microsoft.Win32.RegistryKey x, y=null;
      x = Microsoft.Win32.Registry.LocalMachine;
      try
      {
        y = x.CreateSubKey("Software\\Pridelio\\Shared components\\Study Server");
      }
      catch (Exception ex)
      {
      }
      int v = -1;
      if (y != null)
      {
        mSettings.ServerName = (string)y.GetValue("ServerName", "Pridelio Study server");
        if (mSettings.ServerName.Equals("Pridelio Study server"))
        {
          try
          {
            y.SetValue("ServerName", "Pridelio Study server");
          }
          catch (Exception ex)
          {
          }
        }
        v = (int)y.GetValue("Port", -1);
        if (v != -1)
          mSettings.Port = v;
        v = (int)y.GetValue("BroadcastPort", -1);
        if (v != -1)
          mSettings.BroadcastPort = v;
        y.Close();
      }
      x.Close();
    }

    /// <summary>
    /// Starts the system. 
    /// Starts a thread that listens for incoming connections and broadcasts on another port
    /// to announce that a client can connect.
    /// Throws <exception cref="SocketException"/> if the port is used by another application.
    /// </summary>
    public void Start()
    {
      if (mRunning) return;
      mRunning = true;
      Logger.LoggerClient.Log.LogInformation("Roundabout_Server", "Server starting. Server name: "+Name);
      mBroadcastListener = new ServerListener(mSettings.Port, mSettings.BroadcastPort);
      mPacketDistributor = new ClientHub(mSettings.Timeout, mSettings.SenderThreads);
      mPacketDistributor.DataReceived += new ClientEvents.ExtensionDataReceivedCallback(DataCallback);
      mBroadcastListener.ClientConnected += new ServerListener.ClientConnectedCallback(ClientConnectedCallback);
      mBroadcastListener.LookupDataReceived += new ServerListener.LookupReceivedCallback(LookupDataReceivedCallback);
      mBroadcastListener.ListenForClients = true;
      mBroadcastListener.ListenForLookups = true;
    }

    /// <summary>
    /// Stops the connectivity server. Closes all connections. 
    /// </summary>
    public void Stop()
    {
      Stop(true);
    }

    /// <summary>
    /// Stops the connectivity server. Closes all connections. 
    /// </summary>
    /// <param name="aSendBye">Not used.</param>
    public void Stop(bool aSendBye)
    {
      if (!mRunning) return;
      mRunning = false;
      // stop our listeners
      Logger.LoggerClient.Log.LogInformation("Roundabout_Server", "Study Server stopping");
      mBroadcastListener.ListenForLookups = false;
      mBroadcastListener.ListenForClients = false;
      // release events
      mPacketDistributor.DataReceived -= new ClientEvents.ExtensionDataReceivedCallback(DataCallback);
      mBroadcastListener.ClientConnected -= new ServerListener.ClientConnectedCallback(ClientConnectedCallback);
      mBroadcastListener.LookupDataReceived -= new ServerListener.LookupReceivedCallback(LookupDataReceivedCallback);
      // stop our sender/receiver threads
      mPacketDistributor.Dispose();
      mPacketDistributor = null;
      mBroadcastListener = null;
      // remove all extensions
      foreach (ExtensionInterface ext in mExtensions)
      {
        ext.releaseHandler = null;
        ext.sendHandler = null;
      }
      mExtensions.Clear();
    } // Stop 

    /// <summary>
    /// Distributes data callback from client sender object.
    /// </summary>
    /// <param name="aFrom"></param>
    /// <param name="aData"></param>
    /// <param name="aExtensionName"></param>
    private void DataCallback(IClient aFrom, byte[] aData, string aExtensionName)
    {
      foreach (ExtensionInterface Ext in mExtensions)
      {
        if (Ext.Name == aExtensionName)
        {
          Ext.RaiseDataReceived(aFrom, aData);
        }
      }
    }

    /// <summary>
    /// Gets/sets the port server listens on for client connections.
    /// </summary>
    public int ClientListenPort
    {
      get { return mSettings.Port; }
      set { mSettings.Port = value; }
    }
    /// <summary>
    /// Gets/sets the port server listens for broadcasts on.
    /// </summary>
    public int BroadcastListenPort
    {
      get { return mSettings.BroadcastPort; }
      set { mSettings.BroadcastPort = value; }
    }
    /// <summary>
    /// Gets/sets the server name. Server name is included in lookup replies.
    /// </summary>
    public string Name
    {
      get { return mServerName; }
      set { mServerName = value; }
    }

    /// <summary>
    /// Checks if the received packet is a lookup packet and then responds to the request.
    /// </summary>
    /// <param name="aFrom">Requesting IP endpoint</param>
    /// <param name="aData">Lookup packet data</param>
    private void LookupDataReceivedCallback(IPEndPoint aFrom, byte[] aData)
    {
      RawPacket rp = new RawPacket(aData);
      RawPacket.Property prop = rp.GetType(RawPacket.RawPropertyTypes.PacketType);
      if (prop == null) return;
      try
      {
        if (prop.ValueInt == (int)RawPacket.RawPacketTypes.PacketLookup)
        {
          rp = new RawPacket();
          rp.Add(new RawPacket.Property(RawPacket.RawPropertyTypes.PacketType, (int)RawPacket.RawPacketTypes.PacketLookupResponse)); // this is a server lookup response
          rp.Add(new RawPacket.Property(RawPacket.RawPropertyTypes.Port, mBroadcastListener.ClientListenPort)); // and this is the port that we should connect to
          rp.Add(new RawPacket.Property(RawPacket.RawPropertyTypes.ServerName, this.Name)); // and this is the server name
          PacketProtocol.PacketBuilder bb = new PacketProtocol.PacketBuilder(0);
          bb.Append(rp.Data);
          byte[] tosend = bb.Finish();
          UdpClient uc = new UdpClient();
          uc.ExclusiveAddressUse = false;
          uc.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
          uc.Send(tosend, tosend.Length, aFrom);
          uc.Client.Close();
        }
      }
      catch (Exception ex)
      {
        Logger.LoggerClient.Log.LogInformation("Roundabout_Server", "Error on lookup data handling. Exception message: "+ex.Message);
      }
    }

    /// <summary>
    /// Method that gets called when broadcastlistener receives a tcp connection request from a client.
    /// </summary>
    /// <param name="aClient"></param>
    private void ClientConnectedCallback(TcpClient aClient)
    {
      if (!mRunning)
      {
        // we're not running. close the connection
        aClient.Client.Close();
        aClient.Close();
        return;
      }
      // create a new Client object that represents our side of the connection
      Client c = new Client();
      c.Connection = aClient;
      // tell packet distributor to init the connection
      mPacketDistributor.AddUnknownClient(c);
    }

    /// <summary>
    /// Sends data to client(s).
    /// </summary>
    /// <param name="aTo">List of client Id's that must receive the data.</param>
    /// <param name="aData">Data to send.</param>
    /// <param name="aLength">Length of the data package.</param>
    /// <param name="aExtensionName">Name of the extension that sends the data.</param>
    private void SendData(List<int> aTo, byte[] aData, int aLength, string aExtensionName)
    {
      if (aExtensionName == null)
        throw new ArgumentNullException("aExtensionName", "Extension name can not be null.");
      mPacketDistributor.SendDataToClients(aTo, aData, aLength, aExtensionName);
      
    } // SendData

    /// <summary>
    /// Creates and registers a new ExtensionInterface with the given name.
    /// </summary>
    /// <param name="aName"></param>
    /// <returns></returns>
    public ExtensionInterface GetExtensionInterface(string aName)
    {
      ExtensionInterface ei;
      lock (mExtensions)
      {
        ei = new ExtensionInterface(aName);
        ei.sendHandler = new ExtensionInterface.SendDataHandler(SendData);
        ei.releaseHandler = new ExtensionInterface.ReleaseHandler(RemoveExtensionInterface);
        mExtensions.Add(ei);
      }
      return ei;
    }

    /// <summary>
    /// Removes a extension.
    /// </summary>
    /// <param name="aExtension"></param>
    public void RemoveExtensionInterface(ExtensionInterface aExtension)
    {
      lock (mExtensions)
      {
        aExtension.RaiseDisconnected();
        mExtensions.Remove(aExtension);
        aExtension.sendHandler = null;
        aExtension.releaseHandler = null;
      }
    }
  }
}
