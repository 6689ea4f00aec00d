namespace Roundabout
{
  using System;
  using System.Net;
  using System.Net.Sockets;
  using System.Collections.Generic;
  using System.Threading;
  using Protocol;

  /// <summary>
  /// Client connected to our sockets
  /// </summary>
  public class Client : IClient, IDisposable
  {
    /// <summary>
    /// Services a request from client.
    /// </summary>
    /// <param name="aData">Data by the client</param>
    /// <param name="aClient">Client that sent us the reguest</param>
    /// <param name="aHandled">This should be set true by the delegate if the packet was handled.</param>
    internal delegate void DataReceivedHandler(byte[] aData, Client aClient, ref bool aHandled);
    /// <summary>
    /// Services a client event such as a disconnect or a timeout.
    /// </summary>
    /// <param name="aClient">Client that raised the event</param>
    internal delegate void ClientEventHandler(Client aClient);

    /// <summary>
    /// Packet received event.
    /// </summary>
    internal event DataReceivedHandler DataReceived;

    /// <summary>
    /// Client disconnected event.
    /// </summary>
    internal event ClientEventHandler Disconnected;

    /// <summary>
    /// Timeout event callback handler.
    /// </summary>
    internal event ClientEventHandler Timeout;

    private string mComputerName;
    private string mMAC;
    private string mIP;
    private string mUserName;
    private int mUniqueId;
    private string mCustomInfo;
    
    private int mId;

    private TcpClient mConnection;
    private NetworkStream mConnectionStream;

    private bool mReceive;
    private object mSocketSyncObj;

    private int mLastSeqReceived;
    private int mLastSentSequence;

    private byte[] mBuf;
    private object mBufSyncObj;
    private bool mBufInited;

    private PacketProtocol.PacketBuffer mActualBuffer;

    private ClientConnectionStatus mStatus;

    private static volatile int mCount;

    private Timer mTimer;
    private bool mTimerEnabled;

    /// <summary>
    /// Default constructor.
    /// </summary>
    internal Client()
    {
      int instance = mCount++;
      mBufSyncObj = "bufinitlock"+instance.ToString();
      mSocketSyncObj = "socklock"+instance.ToString();

      mId = -1;

      mConnection = null;
      mConnectionStream = null;

      Status = ClientConnectionStatus.Offline;
      mReceive = false;

      mLastSeqReceived = 0;
      mLastSentSequence = 0;

      UniqueId = -1;
      IP = "";
      MAC = "";
      ComputerName = "";
      CustomInfo = "";

      mBuf = null;
      mActualBuffer = null;
      mBufInited = false;

      mTimerEnabled = true;
      mTimer = null;
    }

    /// <summary>
    /// Disposes this client.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (mTimer != null)
        {
          mTimer.Dispose();
          mTimer = null;
        }
        Receive = false;
        mBuf = null;
        mActualBuffer = null;
        mConnection = null;
        mConnectionStream = null;
      }
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~Client()
    {
      Dispose(false);
    }

    /// <summary>
    /// Checks if this object is equal with another.
    /// </summary>
    /// <param name="obj">Another client.</param>
    public override bool Equals(object obj)
    {
      return (obj != null && ((Client)obj).GetHashCode() == GetHashCode());
    }

    /// <summary>
    /// Returns a hashcode for this object.
    /// </summary>
    public override int GetHashCode()
    {
      return mUniqueId;
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    public override string ToString()
    {
      return this.IP + '|' + this.MAC + '|' + ComputerName + '|' + CustomInfo + '|' + UserName + '|' + UniqueId.ToString();
    }

    /// <summary>
    /// Static method to create the string representation of a client from its values.
    /// </summary>
    public static string ToString(string IP, string MAC, string ComputerName, string CustomInfo, string UserName, int UniqueId)
    {
      return IP + '|' + MAC + '|' + ComputerName + '|' + CustomInfo + '|' + UserName + '|' + UniqueId.ToString();
    }

    /// <summary>
    /// Static method to parse a client from string.
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static Client FromString(string str)
    {
      Client tmp = new Client();
      String[] splitted = str.Split('|');
      try
      {
        tmp.IP = splitted[0];
        tmp.MAC = splitted[1];
        tmp.ComputerName = splitted[2];
        tmp.CustomInfo = splitted[3];
        tmp.UserName = splitted[4];
        tmp.UniqueId = Convert.ToInt32(splitted[5]);
      }
      catch (Exception ex)
      {
        Logger.LoggerClient.Log.LogError("Roundabout", "Exception in Client.FromString, str = "+str);
        throw;
      }
      return tmp;
    }

    /// <summary>
    /// Gets the object that this client uses to syncronise access to operations on it's socket.
    /// </summary>
    public object SocketSyncObj
    {
      get { return mSocketSyncObj; }
    }

    /// <summary>
    /// Initializes the receive buffer. Must be called before setting Receive to true.
    /// </summary>
    internal void InitializeBuffers()
    {
      lock (mBufSyncObj)
      {
        if (!mBufInited)
        {
          mBufInited = true;
          mBuf = new byte[Settings.ClientReceiveBufferSize];
        }
        // always initialize new buffer
        mActualBuffer = new PacketProtocol.PacketBuffer();
      }
    }

    /// <summary>
    /// Shuts down connection to the client.
    /// </summary>
    internal void CloseConnection()
    {
      if (this.Connection != null)
      {
        this.Connection.Client.Close();
        this.Connection.Close();
        this.Connection = null;
      }
    }

    /// <summary>
    /// This is for setting client status to receive data from network.
    /// </summary>
    internal bool Receive
    {
      get { return mReceive; }
      set
      {
        if (mReceive != value)
        {
          mReceive = value;
          if (value == true)
          {
            InitializeBuffers();
            // begin reading
            mConnectionStream.BeginRead(mBuf, 0, mBuf.Length, new AsyncCallback(ReadCallback), mConnectionStream);
          }
        }
      }
    }

    private void ReadCallback(IAsyncResult ar)
    {
      IPEndPoint ep = new IPEndPoint(0,0);
      NetworkStream client = (NetworkStream)ar.AsyncState;
      int bytesRead;

      // End the read
      try
      {
        // read all data received
        bytesRead = client.EndRead(ar);
        if (bytesRead == -1)
        {
          Receive = false;
          if (this.Disconnected != null)
            this.Disconnected(this);
          return;
        }
        else if (bytesRead > 0)
        {
          mActualBuffer.Append(mBuf, bytesRead);
          List<PacketProtocol.ReceivedPacket> packets = mActualBuffer.ExtractPackets();
          if (packets != null && packets.Count != 0)
          {
            for (int i=0; i<packets.Count; i++)
            {
              // notify ConnectivityServer that we have data
              if (DataReceived != null)
              {
                bool handled = false;
                DataReceived(packets[i].Payload, this, ref handled);
                if (handled)
                {
                  if (packets[i].Sequence > mLastSeqReceived)
                  {
                    this.mLastSeqReceived = packets[i].Sequence;
                  }
                }
                else
                {
                  Logger.LoggerClient.Log.LogError("Roundabout", "Packet " + packets[i].Sequence + " was not handled! Client("+this.ToString()+").ReadCallback");
                }
              }
            }
          }
        }
        // suppress 0
        if (bytesRead == 0)
          Thread.Sleep(10);
        if (Receive && mConnectionStream != null)
        {
          // begin reading again
          mConnectionStream.BeginRead(mBuf, 0, mBuf.Length, new AsyncCallback(ReadCallback), mConnectionStream);
        }
      }
      catch (Exception ex)
      {
        Logger.LoggerClient.Log.LogError("Roundabout", "Exception at Client(" + this.ToString() + ").ReadCallback: " + ex.ToString());
        Receive = false;
        if (this.Disconnected != null)
          this.Disconnected(this);
      }
    } // ReadCallback

    private void TimeoutCallback(Object state)
    {
      if (TimeoutEnabled && Timeout != null)
        Timeout(this);
    }

    /// <summary>
    /// Starts the timeout timer.
    /// </summary>
    public void StartTimeoutTimer(int aTimeMs)
    {
      if (mTimer != null)
      {
        lock (mTimer)
        {
          mTimer.Change(aTimeMs, System.Threading.Timeout.Infinite);
        }
      }
      else
      {
        mTimer = new Timer(new TimerCallback(TimeoutCallback), this, aTimeMs, System.Threading.Timeout.Infinite);
      }
    }

    /// <summary>
    /// Stops the timeout timer.
    /// </summary>
    public void StopTimeoutTimer()
    {
      if (mTimer != null)
      {
        lock (mTimer)
        {
          mTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
      }
    }

    /// <summary>
    /// Returns the last received sequence number
    /// </summary>
    public int LastReceivedSequence
    {
      get { return mLastSeqReceived; }
      set { mLastSeqReceived = value; }
    }

    /// <summary>
    /// Returns the last sent sequence number
    /// </summary>
    public int LastSentSequence
    {
      get { return mLastSentSequence; }
      set { mLastSentSequence = value; }
    }

    /// <summary>
    /// Returns id of this client.
    /// </summary>
    public int Id
    {
      get { return mId; }
      internal set { mId = value; }
    }

    /// <summary>
    /// Returns the socket this client is connected to.
    /// </summary>
    internal TcpClient Connection
    {
      get { return mConnection; }
      set
      {
        mConnection = value;
        if (mConnection != null && mConnection.Connected)
        {
          mConnectionStream = mConnection.GetStream();
        }
        if (mConnection == null)
          mConnection = null;
      }
    }

    internal NetworkStream ConnectionStream
    {
      get { return mConnectionStream; }
    }

    /// <summary>
    /// Returns the internal data buffer of this client.
    /// </summary>
    internal PacketProtocol.PacketBuffer BlockBuffer
    {
      get { return mActualBuffer; }
      set { mActualBuffer = value; }
    }

    /// <summary>
    /// Returns the connection status of this client.
    /// </summary>
    public ClientConnectionStatus Status 
    {
      get { return mStatus; }
      internal set
      {
        if (mStatus != value)
          mStatus = value;
      }
    }
    /// <summary>
    /// Returns the computer name this client has.
    /// </summary>
    public string ComputerName
    {
      get { return mComputerName; }
      internal set { mComputerName = value; }
    }
    /// <summary>
    /// Returns the mac address this client has.
    /// </summary>
    public string MAC
    {
      get { return mMAC; }
      internal set { mMAC = value; }
    }
    /// <summary>
    /// Returns the IP address.
    /// </summary>
    public string IP
    {
      get { return mIP; }
      internal set { mIP = value; }
    }

    /// <summary>
    /// Returns custom information. Not used by Roundabout.
    /// </summary>
    public string CustomInfo
    {
      get { return mCustomInfo; }
      internal set { mCustomInfo = value; }
    }

    /// <summary>
    /// Return the username.
    /// </summary>
    public string UserName
    {
      get { return mUserName; }
      internal set { mUserName = value; }
    }

    /// <summary>
    /// Returns unique id of the client.
    /// </summary>
    public int UniqueId
    {
      get { return mUniqueId; }
      internal set { mUniqueId = value; }
    }

    public bool TimeoutEnabled
    {
      get { return mTimerEnabled; }
      set { mTimerEnabled = value; }
    }
  } // Client
}
