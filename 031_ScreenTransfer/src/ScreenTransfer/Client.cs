/*
 * Receives a remote screen stream and shows it in a ScreenView, and can send local mouse and
 * keyboard input back to the sender. Data arrives through a ScreenDataReceiver, which calls
 * DecodeData; DecodeData cuts the byte stream into DataBlocks, and PacketReceived collects the
 * packets of one master sequence into a CaptureState. A finished CaptureState goes into a locked
 * queue and mSync is signalled, and then ScreenUpdateThread draws it onto mBasicPic and renders
 * it. A separate control socket sends connect notices, full-update requests and Bye to the sender,
 * and two timers drive the notice resends and the detection of a stalled stream. Start must run
 * before any data flows, and Close tears everything down in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using ScreenTransfer.Packets;
using BitmapOps;
using Logger;
using Microsoft.Win32;
using System.Drawing;
using System.Net;
using System.Diagnostics;


namespace ScreenTransfer
{
    /// <summary>
    /// ScreenTransfer client. Used to receive screen data from remote node.
    /// </summary>
    public class Client
    {
        #region PRIVATE VARIABLES
        private const int CursorSize = 32;              // cursor overlay edge length in pixels
        private const int InputCommandBase = 3;         // input event types from this value on are commands
        private const int InputCommandLostFocus = 1;    // command offset of the lost focus command

        /// <summary>
        /// Share of parity data in each encoding (0 to 1), passed to both RSEncoding and the
        /// ScreenDataReceiver.
        /// </summary>
        private double mParity;
        /// <summary>
        /// Sleep time worked out by DrawScreen to pace renders. It is kept as a field but used only
        /// inside one call.
        /// </summary>
        private long mSleepTime;
        /// <summary>
        /// Measures the time since the last render. DrawScreen compares it with each update's State
        /// to decide how long to wait.
        /// </summary>
        private Stopwatch mTimer;
        private ScreenDataReceiver mDataReceiver;
        /// <summary>
        /// Reassembly buffer for DecodeData. Bytes from successive receive calls are appended here
        /// until a whole DataBlock is present.
        /// </summary>
        private byte[] mDataBuffer;
        /// <summary>
        /// Number of valid bytes at the start of mDataBuffer. It is reset to 0 on timeout, on
        /// overflow and when a packet uses up the whole buffer.
        /// </summary>
        private int mDataBufferUsed;
        /// <summary>
        /// Set by the receive timer callback so that the next DecodeData call drops any partial
        /// data left from before the stall.
        /// </summary>
        private bool mReceivingTimeout;
        private bool mRecordClient;
        private bool mPlayClientRecord;
        /// <summary>
        /// Finished update sets waiting to be drawn. The receive side and the draw thread share it,
        /// and every access locks on the list itself.
        /// </summary>
        private List<CaptureState> mQueue;
        /// <summary>
        /// Update sets still being filled, keyed by master sequence. A set leaves this list once
        /// its ENDUPDATE packet arrives.
        /// </summary>
        private SortedList<int, CaptureState> mUpdateSets;
        private RSEncoding mEncoding;
        /// <summary>
        /// Local copy of the remote screen. All change sets and the cursor are drawn into it, and
        /// it is replaced whenever the capture size changes.
        /// </summary>
        private Bitmap mBasicPic;
        /// <summary>
        /// Remembers where the cursor was drawn and the pixels it covered, so the next DrawScreen
        /// can put those pixels back first.
        /// </summary>
        private CursorOverlay mCursor;
        /// <summary>
        /// Last cursor position drawn. A change counts as a visible difference even when no image
        /// data arrived.
        /// </summary>
        private Point mCurrPos;
        /// <summary>
        /// Capture size of the current mBasicPic. Starting at 0x0 forces a new bitmap for the first
        /// update that carries a size.
        /// </summary>
        private Size mSize;
        private Common.Connection mConnection = null;
        private Common.Connection mControlConnection = null;
        private Thread mInputThread = null;
        /// <summary>
        /// Sequence number for each outgoing DataBlock on the control socket. Both connect notices
        /// and input events take from it.
        /// </summary>
        private int mCommandSeq = 0;
        private bool mRemoteControl = false;
        private string mIp;
        private string mSenderIp;
        /// <summary>
        /// Signalled when a finished update set is queued, to wake the draw thread. It auto-resets,
        /// so several sets queued in a row cause only one wake-up, and the thread then drains the
        /// whole queue.
        /// </summary>
        private System.Threading.AutoResetEvent mSync;
        private Thread mScreenUpdateThread;
        /// <summary>
        /// Run flag for the draw thread's loops. Close clears it, and the draw thread also clears
        /// it itself when the queue grows past 50.
        /// </summary>
        private bool mIsReceiving;
        private ScreenView mScreen;               // window to show stuff in
        /// <summary>
        /// Guards Close. It is entered with TryEnter, so a Close call from another thread while one
        /// is running returns at once.
        /// </summary>
        private object mCloseLock = new object();

        private System.Threading.Timer mNoticeSendTimer = null;// timer to send connect notices
        private System.Threading.Timer mReceivingTimer = null;       // timer to detect a stopped input stream
        private bool mMulticast;

        /// <summary>
        /// While true and ClientRequestFullUpdateAfterError is on, finished update sets are dropped
        /// instead of drawn, until a set ending with endOfData arrives.
        /// </summary>
        private bool mFullUpdateRequested = false;

        #endregion
        #region EVENTS, DELEGATES, EVENT HANDLERS
        /// <summary>
        /// Lets the host supply the ScreenView by reference when Start is called without one.
        /// </summary>
        public delegate void OnStartReceive(ref ScreenView aScreen);
        public event OnStartReceive StartReceive = null;
        /// <summary>
        /// Kept so that the same delegate instance can be unsubscribed from the view later.
        /// </summary>
        private ScreenView.delegateScreenViewDisposing mScreenViewDisposing;
        #endregion
        #region PUBLIC METHODS
        #region Constructors / destructors
        /// <summary>
        /// Constructor, sets client parameters.
        /// </summary>
        /// <param name="aParity">Amount Parity data from the total packet (0 - 1)</param>
        public Client(double aParity)
        {
            // Common.InitMemCpy runs before any receive or draw work, since that code uses Common
            // helpers.
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Client initializing");
            Common.InitMemCpy();

            // set higher thread scheduling recolution
            uint wantedResolution = TimerNative.SetMinimumPeriod();
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Set minimum sleep time to " + wantedResolution);

            mParity = aParity;
            // The parity share sets up both this encoding and the receiver that CreateDataReceiver
            // makes next.
            mEncoding = new RSEncoding(Common.MaxPacketsPerEncoding, aParity);
            CreateDataReceiver();
            mSync = new AutoResetEvent(false);
            
            mScreenUpdateThread = null;
            mIsReceiving = false;
            mFullUpdateRequested = false;
            mInputThread = null;
            mSize = new Size(0, 0);

            mConnection = null; // no UDP client created yet
            StartReceive = null;
            mScreenViewDisposing = null;
        }

        /// <summary>
        /// Destructor, sets higher thread scheduling recolution to normal and closes all connections.
        /// </summary>
        ~Client()
        {
            // reset to normal timing 
            TimerNative.EndMinimumPeriod();

            // Runs the full Close from the finalizer thread. Close tolerates fields that are
            // already null, so a client that was stopped earlier passes through it harmlessly.
            Close();
        }
        #endregion
        #region Main methods
        /// <summary>
        /// Closes client. Destroys connections, drawing view, closes threads.
        /// </summary>
        public void Close()
        {
            // If another thread holds the lock, that Close is already tearing things down, so this
            // call returns without doing anything.
            if (!Monitor.TryEnter(mCloseLock))
            {
                return;
            }
            try
            {
                // Cleared first so that the draw thread's loops stop on their next check, which
                // comes within about 50 ms because of its WaitOne timeout.
                mIsReceiving = false;

                // The RemoteControl setter joins the input thread, or aborts it after
                // Common.ThreadAbortTime, before the sockets it sends on are closed.
                RemoteControl = false;

                LoggerClient.Log.LogInformation(LC.Screen_Client, "Stop multicast receiver");
                if (mDataReceiver != null)
                {
                    // A new delegate over the same method still matches the subscribed one, so
                    // these lines really detach the handlers. DataStreamActivated stays
                    // subscribed.
                    mDataReceiver.DataReceived -= new ScreenDataReceiver.OnDataReceived(DecodeData);
                    mDataReceiver.DataCorrupted -= new ScreenDataReceiver.OnDataCorrupted(mDataReceiver_DataCorrupted);
                    mDataReceiver.Stop();
                }               

                // stop receiving timeout timer
                if (mReceivingTimer != null)
                {
                    // Disposing the timer stops the stall detection, so a late timeout cannot
                    // restart the notice sends after the close.
                    mReceivingTimer.Dispose();
                }
                mReceivingTimer = null;

                // stop sending connect notices
                StopSendingConnectNotices();
                
                // send Bye notice
                Thread byeThread = new Thread(new ThreadStart(SendBye));
                // The Bye is sent on a background thread and waited on for at most 100 ms, so a
                // blocked send cannot hold up Close or keep the process alive. It must go out
                // before the control socket is closed, because SendConnectNotice returns early
                // once mControlConnection is null.
                byeThread.IsBackground = true;
                byeThread.Start();

                // max wait time for bye thread to complete
                byeThread.Join(100);

                // close control socket
                Thread closeThread = new Thread(new ThreadStart(CloseControlSocket));
                // Disposing a socket may block, so it runs on a background thread with a short
                // join.
                closeThread.IsBackground = true;
                closeThread.Start();
                // After this join the field is set to null further down whether or not the thread
                // has finished.
                closeThread.Join(50);

                // close data socket
                closeThread = new Thread(new ThreadStart(CloseDataSocket));
                // Same bounded pattern as for the control socket, here for the UDP data socket.
                closeThread.IsBackground = true;
                closeThread.Start();
                closeThread.Join(50);

                mControlConnection = null;

                mConnection = null;

                // Dropping the receiver makes Start2 create a new one with fresh event
                // subscriptions the next time the client starts.
                mDataReceiver = null;

                if (mScreenUpdateThread != null)
                {
                    LoggerClient.Log.LogInformation(LC.Screen_Client, "Close drawing thread");
                    // close draw thread
                    try
                    {
                        if (mScreenUpdateThread.IsAlive)
                        {
                            // The draw thread normally ends within about 50 ms once mIsReceiving
                            // is false. Abort is used only if it is still alive after
                            // Common.ThreadAbortTime.
                            mScreenUpdateThread.Join(Common.ThreadAbortTime);
                            if (mScreenUpdateThread.IsAlive)
                            {
                                LoggerClient.Log.LogInformation(LC.Screen_Client, "Abort drawing thread");
                                mScreenUpdateThread.Abort();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.ToString());
                    }

                    mScreenUpdateThread = null;
                }
                if (mUpdateSets != null)
                {
                    // Each CaptureState owns bitmaps, so both the partial and the queued sets are
                    // disposed, not just dropped.
                    foreach (CaptureState aUpdateSet in mUpdateSets.Values)
                    {
                        aUpdateSet.Dispose();
                    }

                    mUpdateSets = null;
                }

                if (mQueue != null)
                {
                    foreach (CaptureState aUpdateSet in mQueue)
                    {
                        aUpdateSet.Dispose();
                    }

                    mQueue = null;
                }

                // close encoding
                mEncoding = null;

                // close draw bitmap
                if (mBasicPic != null)
                {
                    LoggerClient.Log.LogInformation(LC.Screen_Client, "Dispose screen bitmap");
                    // Disposed only after the draw thread has been stopped or aborted above,
                    // because that thread draws into this bitmap.
                    mBasicPic.Dispose();
                    mBasicPic = null;
                }

                mCursor = null;

                // close draw target view 
                if (mScreen != null)
                {
                    if (mScreenViewDisposing != null)
                    {
                        // Detaching the view event stops a later disposal of the view from calling
                        // Stop on this closed client.
                        mScreen.OnScreenViewDisposing -= mScreenViewDisposing;
                    }
                }

                mScreen = null;
                mScreenViewDisposing = null;
            }
            finally
            {
                Monitor.Exit(mCloseLock);
            }
        }
        public void Start(string aIp, string aSenderIp, bool aMulticast, Dictionary<short, string> aProperties)
        {
            // The field is cleared on purpose, so the check below is always true when a
            // StartReceive handler is attached. The handler then supplies the view through the ref
            // argument.
            mScreen = null;
            if (StartReceive != null && mScreen == null)
            {
                StartReceive(ref mScreen);

                if (mScreen != null)
                {
                    // The disposing event is subscribed only when the handler actually supplied a
                    // view. With no view, Start2 still runs and updates are queued but not drawn.
                    mScreenViewDisposing = new ScreenView.delegateScreenViewDisposing(mScreen_OnScreenViewDisposing);
                    mScreen.OnScreenViewDisposing += mScreenViewDisposing;
                }
            }
            Start2(aIp, aSenderIp, aMulticast, aProperties);
        }

        public void Start(string aIp, string aSenderIp, bool aMulticast, Dictionary<short, string> aProperties, ScreenView aScreenView)
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Starting: ip:" + aIp + " sender:" + aSenderIp + " multicast:" + aMulticast.ToString());
            // Unsubscribes from a view given by an earlier Start, so an old view being disposed
            // cannot stop this client.
            if (mScreenViewDisposing != null && mScreen != null)
            {
                mScreen.OnScreenViewDisposing -= mScreenViewDisposing;
            }
     
            mScreen = aScreenView;      // window to show stuff in
            mScreenViewDisposing = new ScreenView.delegateScreenViewDisposing(this.mScreen_OnScreenViewDisposing);
            // aScreenView must not be null, since its event is subscribed at once.
            mScreen.OnScreenViewDisposing += mScreenViewDisposing;

            Start2(aIp, aSenderIp, aMulticast, aProperties);
        }

        public void Stop()
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Stop receiving");
            Close();
        }

        private void mScreen_OnScreenViewDisposing()
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Screenview disposing, stop receiving");
            // Stop runs Close, which unsubscribes this handler and clears mScreen. Setting mScreen
            // to null again here changes nothing after that.
            Stop();
            mScreen = null;
        }

        private void CreateDataReceiver()
        {
            // A new receiver is built with the current parity and gets all three handlers. Close
            // detaches only two of them.
            mDataReceiver = new ScreenDataReceiver(mParity);
            mDataReceiver.DataReceived += new ScreenDataReceiver.OnDataReceived(DecodeData);
            mDataReceiver.DataCorrupted += new ScreenDataReceiver.OnDataCorrupted(mDataReceiver_DataCorrupted);
            mDataReceiver.DataStreamActivated += new ScreenDataReceiver.OnDataStreamActivate(mDataReceiver_DataStreamActivated);
        }

        private void Start2(string aIp, string aSenderIp, bool aMulticast, Dictionary<short, string> aProperties)
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Initializing start");
            // Properties are applied to the static Common settings even when the early return
            // below skips the rest of the start.
            SetProperties(aProperties);

            // A non-null data connection means the client is already started, so a second Start
            // only updates the properties.
            if (mConnection != null)
            {
                LoggerClient.Log.LogInformation(LC.Screen_Client, "Data socket exists, break from initialize");
                return;
            }

            if (mDataReceiver == null)
            {
                // a closed client gets a new receiver
                CreateDataReceiver();
            }
           
            mSize = new Size(0, 0);
            mRemoteControl = false;
            mCommandSeq = 0;
            // A new session waits for a full update, so partial updates are dropped until one
            // marked endOfData arrives, when ClientRequestFullUpdateAfterError is on.
            mFullUpdateRequested = true;

            LoggerClient.Log.LogInformation(LC.Screen_Client, "Create data socket");
            // The data socket listens on aIp, as a multicast group when aMulticast is true. The
            // control socket is made later for the sender address.
            UdpClient udpClient = Common.GetUdpClient(aIp, true, aMulticast, false);
            mConnection = new Common.Connection(aIp, udpClient);

            mQueue = new List<CaptureState>();
            mUpdateSets = new SortedList<int, CaptureState>();
            mRecordClient = false;
            mPlayClientRecord = false;
            // Reads the record and playback flags, which decide below whether data comes from the
            // network or from a file.
            ReadRegSettings();

            LoggerClient.Log.LogInformation(LC.Screen_Client, "Create draw thread");
            mIsReceiving = true;
            mScreenUpdateThread = new Thread(new ThreadStart(ScreenUpdateThread));
            // A foreground thread, so it keeps the process alive until mIsReceiving is cleared.
            mScreenUpdateThread.IsBackground = false;
            mScreenUpdateThread.Start();

            if (mRecordClient)
            {
                LoggerClient.Log.LogInformation(LC.Screen_Client, "DEBUG: Start recording received data.");
                // The recording path is built from the common application data folder. StartRecord
                // gets a folder, not a file name.
                mDataReceiver.StartRecord(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PRIDELIO\ScreenTransfer\");
            }

            // reserve buffer for receiving data
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Create receive buffer");
            mDataBufferUsed = 0;
            mDataBuffer = new byte[Common.ReceiveBufferSize];
            mReceivingTimeout = false;
            mMulticast = aMulticast;
            mIp = aIp;
            mSenderIp = aSenderIp;

            LoggerClient.Log.LogInformation(LC.Screen_Client, "Create control data socket");
            // The control socket must exist before the notice timer starts, because
            // SendConnectNotice does nothing without it.
            mControlConnection = new Common.Connection(mSenderIp, Common.GetUdpClient(mSenderIp, false, false, true));

            // The hello type tells the sender whether this client joined by unicast or multicast.
            // The timer resends it every Common.ConnectNoticeInterval ms until the data stream is
            // active.
            if (!mMulticast)
            {
                // send notice every 5 seconds
                StartSendingConnectNotices(ConnectNoticeType.HelloUnicast);
            }
            else
            {
                // send notice every 5 seconds
                StartSendingConnectNotices(ConnectNoticeType.HelloMulticast);
            }

            if (mPlayClientRecord)
            {
                // If no view is available or the file dialog is cancelled, PlayRecords returns
                // false, and the normal network receiver starts instead.
                mPlayClientRecord = PlayRecords();
            }

            if (mPlayClientRecord == false)
            {
                LoggerClient.Log.LogInformation(LC.Screen_Client, "Start receiver");
                mDataReceiver.Start(mConnection);
            }
        }

        /// <summary>
        /// Restarts timer to send notices.
        /// </summary>
        private void StartSendingConnectNoticesTimer()
        {
            // Starts sending again with the timer's existing PeerNotice after 5 ms. This requires
            // that StartSendingConnectNotices has created the timer.
            mNoticeSendTimer.Change(5, Common.ConnectNoticeInterval);
        }

        /// <summary>
        /// Stops timer to send notices.
        /// </summary>
        private void StopSendingConnectNotices()
        {
            if (mNoticeSendTimer != null)
            {
                // A due time and period of -1 suspend the timer without disposing it, so
                // StartSendingConnectNoticesTimer can resume it later.
                mNoticeSendTimer.Change(-1, -1);
            }
        }


        /// <summary>
        /// Starts timer to send notices.
        /// </summary>
        private void StartSendingConnectNotices(ConnectNoticeType aType)
        {
            if (mNoticeSendTimer != null)
            {
                // Any earlier timer is stopped and disposed, so only one notice timer ever runs.
                mNoticeSendTimer.Change(-1, -1);
                mNoticeSendTimer.Dispose();     
                mNoticeSendTimer = null;
            }


            LoggerClient.Log.LogInformation(LC.Screen_Client, "Start notice timer (IP=" + mIp + ", sender=" + mSenderIp + ", type=" + aType.ToString() + ")");            

            PeerNotice args = new PeerNotice();
            // Address carries this client's listening address and Label carries the sender's IP.
            // SendConnectNotice parses Label as the destination.
            args.Address = mIp;
            args.Label = mSenderIp;
            args.Notice = aType;

            // The first notice goes out after 5 ms, then every Common.ConnectNoticeInterval ms.
            // The same args object is reused for every send.
            mNoticeSendTimer = new System.Threading.Timer(new TimerCallback(this.SendConnectNotice), args, 5 , Common.ConnectNoticeInterval);
        }


        #endregion
        #region Other methods
        /// <summary>
        /// Check if record playback mode. Pops up dialog to select recording if in record playback mode
        /// </summary>
        /// <returns>True to continue starting, False to cancel</returns>
        private bool PlayRecords()
        {
            // With no view there is no UI thread to show the dialog on, so playback is skipped.
            if (mScreen == null)
            {
                return false;
            }

            if (mScreen.InvokeRequired == true)
            {
                // The file dialog must run on the view's UI thread. This call marshals the same
                // method there through Invoke and returns its result.
                object retObject = mScreen.Invoke(new StartPlaybackDelegate(PlayRecords));
                return (bool)retObject;
            }
            else
            {
                bool retVal = true;

                LoggerClient.Log.LogInformation(LC.Screen_Client, "Starting record playback...");
                bool defDir = true;
                

                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

                // check directory
                string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PRIDELIO\ScreenTransfer\";
                if (System.IO.Directory.Exists(dir) == false)
                {
                    LoggerClient.Log.LogWarning(LC.Screen_Client, "Screen record folder does not exist");                    
                    defDir = false;
                }
                
                // select file
                while (true)
                {
                    LoggerClient.Log.LogInformation(LC.Screen_Client, "Open file selection dialog.");

                    // set initial folder
                    if (defDir)
                    {
                        dialog.InitialDirectory = dir;
                    }

                    dialog.Title = "Open screen recording file";
                    dialog.Filter = "Screen record files|*.record";
                    dialog.FilterIndex = 1;

                    System.Windows.Forms.DialogResult dialogResult = dialog.ShowDialog();
                    if (dialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        if (dialog.FileName.EndsWith(".record") == true)
                        {
                            break;  // exit while
                        }
                        else
                        {
                            LoggerClient.Log.LogError(LC.Screen_Client, "Record playback error: \"" + dialog.FileName + "\" is not a record file!");
                            System.Windows.Forms.MessageBox.Show("\"" + dialog.FileName + "\" is not a record file.", "File open error");
                        }
                    }
                    else
                    {
                        // cancel was pressed
                        LoggerClient.Log.LogInformation(LC.Screen_Client, "Start record playback cancelled.");
                        retVal = false;
                        break;  // exit while
                    }
                }

                // start playback
                if (retVal)
                {
                    LoggerClient.Log.LogInformation(LC.Screen_Client, @"Start record playback: """ + dialog.FileName + @"""");
                    // The receiver reads from the file instead of the network, so Start2 skips
                    // mDataReceiver.Start(mConnection) when this returns true.
                    mDataReceiver.Start(dialog.FileName);                
                }

                return retVal;
            }
        }

        private void ReadRegSettings()
        {                
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Load registry settings");
            RegistryKey machine = Registry.LocalMachine;
            RegistryKey mkey = null;

            try
            {                
                // CreateSubKey opens the key, or creates it if it is missing, under LocalMachine.
                // If that fails, the exception is swallowed, mkey stays null, and both flags keep
                // their false defaults.
                mkey = machine.CreateSubKey("Software\\Pridelio\\Shared components\\ScreenTransfer");                
            }
            catch (Exception)
            {
            }

            if (mkey != null)
            {
                // ClientRecord
                int regVal = (int)mkey.GetValue("ClientRecord", 0);
                if (regVal != 0)
                {
                    mRecordClient = true;
                }

                // ClientPlayRecord
                int regVal2 = (int)mkey.GetValue("ClientPlayRecord", 0);
                if (regVal2 != 0)
                {
                    mPlayClientRecord = true;
                }
                mkey.Close();
            }
            // Recording and playback exclude each other. When both are set, only playback is kept.
            if (mRecordClient && mPlayClientRecord)
            {
                LoggerClient.Log.LogWarning(LC.Screen_Client, "ClientRecord and ClientPlayRecord registry values cannot be simultaneously true. Setting ClientRecord to false, doing record playback only.");
                mRecordClient = false;
            }

            machine.Close();            
        }

        /// <summary>
        /// Sends ConnectNotice to remote node.
        /// </summary>
        private void SendConnectNotice(object state)
        {
            // Timer callback form. The state is the PeerNotice that StartSendingConnectNotices
            // handed to the timer.
            PeerNotice info = (PeerNotice)state;

            SendConnectNotice(info);
        }

        private void SendBye(object state)
        {
            PeerNotice info = (PeerNotice)state;

            SendConnectNotice(info);
        }

        /// <summary>
        /// Sends ConnectNotice to remote node.
        /// </summary>
        private void SendConnectNotice(PeerNotice info)
        {
            // Without the control socket nothing can be sent. This is also the path when SendBye
            // runs after the socket is closed.
            if (mControlConnection == null)
            {
                LoggerClient.Log.LogWarning(LC.Screen_Client, "Control data socket is closed");    
                return;
            }

            // Label holds the destination IP. A notice with a null Label is dropped without
            // logging.
            if (info.Label != null)
            {
                IPEndPoint receiver = null;

                try
                {
                    // Each notice carries the local primary screen size as two 16-bit values along
                    // with the notice type and this client's address.
                    Rectangle screenRect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                    receiver = new IPEndPoint(IPAddress.Parse(info.Label), Common.ControlPort);
                    // Each notice takes the next control sequence number, so hello resends,
                    // full-update requests and Bye all advance mCommandSeq.
                    DataBlock notice = new DataBlock(mCommandSeq++);
                    byte[] connectInfo = ConnectNotice.Encode(info.Notice, info.Address, (Int16)screenRect.Width, (Int16)screenRect.Height);
                    notice.AddData(connectInfo);

                    connectInfo = notice.Encode();

                    LoggerClient.Log.LogInformation(LC.Screen_Client, "Send connect notice, screen size:" + screenRect.Size.ToString());
                    // Sent to Common.ControlPort on the sender's address, not to the port the data
                    // came from.
                    mControlConnection.Client.Send(connectInfo, connectInfo.Length, receiver);
                }
                catch (Exception ex)
                {
                    LoggerClient.Log.LogError(LC.Screen_Client, "Could not send full update request to " + receiver + ". Error message: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Static, so the values go into the global Common settings and affect every client in the
        /// process. Null or missing keys leave the current settings unchanged.
        /// </summary>
        public static void SetProperties(Dictionary<short, string> aProperties)
        {
            if (aProperties == null)
            {
                return;
            }
            if (aProperties.Count > 0)
            {
                string pl = "";
                foreach (KeyValuePair<short, string> val in aProperties)
                {
                    // Builds one log line of name=value pairs. The key is cast to
                    // Common.Properties only to get a readable name.
                    pl = pl + ((Common.Properties)val.Key).ToString() + "=" + val.Value.ToString() + "   ";
                }
                LoggerClient.Log.LogInformation(LC.Screen_Client, "Client properties: " + pl);
            }

            string value = null;

            bool hasProperty = Common.ReadProperty(aProperties, (int)Common.Properties.PROP_FPS, ref value);
            if (hasProperty)
            {
                // ClientMaxFPS sets the input thread's send interval. For example, 25 gives
                // 1000/25 = 40 ms between polls.
                Common.ClientMaxFPS = Convert.ToInt32(value);
            }

            hasProperty = Common.ReadProperty(aProperties, (int)Common.Properties.PROP_AUTORESIZE, ref value);
            if (hasProperty)
            {
                // Any non-zero integer turns auto resize on and 0 turns it off. The same rule
                // applies to the next property.
                Common.UseAutoResize = (Convert.ToInt32(value) == 0 ? false : true);
            }

            hasProperty = Common.ReadProperty(aProperties, (int)Common.Properties.PROP_UPDATEISMANDATORY, ref value);
            if (hasProperty)
            {
                // Controls whether PacketReceived drops updates and asks for another full update
                // while mFullUpdateRequested is set.
                Common.ClientRequestFullUpdateAfterError = (Convert.ToInt32(value) == 0 ? false : true);  
            }
        }
        #endregion
        #endregion
        #region PRIVATE METHODS
        #region Properties
        public bool RemoteControl
        {
            get
            {
                return mRemoteControl;
            }

            set
            {
                // Acts only on a real change, so setting the current value again neither starts
                // nor joins a thread.
                if (mRemoteControl != value)
                {
                    mRemoteControl = value;
                    if (value == true)
                    {
                        LoggerClient.Log.LogInformation(LC.Screen_Client, "RemoteControl = true");
                        if (mInputThread == null)
                        {
                            LoggerClient.Log.LogInformation(LC.Screen_Client, "Create remote control thread");
                            // The field is set before the thread starts, so InputThread's first
                            // wait loop sees RemoteControl as true straight away.
                            mInputThread = new Thread(new ThreadStart(InputThread));
                            mInputThread.IsBackground = false;
                            mInputThread.Start();
                        }
                    }
                    else
                    {
                        LoggerClient.Log.LogInformation(LC.Screen_Client, "RemoteControl = false");
                        if (mInputThread != null)
                        {
                            LoggerClient.Log.LogInformation(LC.Screen_Client, "Close remote control thread");
                            // Waits up to Common.ThreadAbortTime for InputThread to see the flag
                            // change and leave its loop, then aborts it.
                            if (!mInputThread.Join(Common.ThreadAbortTime))
                            {
                                try
                                {
                                    LoggerClient.Log.LogInformation(LC.Screen_Client, "Abort remote control thread");
                                    mInputThread.Abort();
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(ex.ToString());
                                }
                            }
                        }
                        // Cleared in both cases, so a later true value always starts a new thread.
                        mInputThread = null;
                    }
                }
            }
        }
        #endregion
        #region Screen drawing, screen thread
        /// <summary>
        /// Applies one finished update set to mBasicPic and, when something changed and sync is
        /// true, paces and renders it. It runs only on the draw thread, which owns mBasicPic and
        /// mCursor.
        /// </summary>
        private void DrawScreen(CaptureState updateSet, bool sync)
        {
            bool dirty = false;
            try
            {
                if (updateSet == null)
                {
                    return;         // nothing to draw :)
                }
                // After Close has cleared these fields there is nothing to draw on, so the set is
                // ignored.
                if (mScreenUpdateThread == null)
                {
                    return;
                }
                if (mScreen == null)
                {
                    return;
                }
                // The pixels saved under last frame's cursor are put back before the new changes
                // are applied, so the cursor does not leave a trail on the screen copy.
                if (mCursor != null && mCursor.Image != null)
                {
                    // restore old picture
                    BitmapProcessor.CopyRectangle(mCursor.Image, mCursor.ImageRect, mBasicPic, mCursor.DrawRect);
                }

                // draw change set no. 1
                if (updateSet.Image != null)
                {
                    // Change set 0 uses the Image, SampleBuffer, Width and Left fields that
                    // PacketReceived filled from an IMAGEDATA packet with changeSet 0.
                    ScreenUpdate.DrawChanges(updateSet.Image, mBasicPic, updateSet.SampleBuffer, updateSet.Width, updateSet.Left);
                    dirty = true;
                }

                // draw change set no. 2
                if (updateSet.ScaledImage != null)
                {                    
                    // Change set 1 uses ScaledImage, PreviousSamples, Height and Top, which come
                    // from changeSet 1.
                    ScreenUpdate.DrawChanges(updateSet.ScaledImage, mBasicPic, updateSet.PreviousSamples, updateSet.Height, updateSet.Top);
                    dirty = true;        
                }

                // draw cursor AFTER drawing total changes                
                if (updateSet.IsCursorVisible)
                {
                    // Only positions whose top-left corner lies inside the bitmap are drawn. Any
                    // other position clears mCursor, so the next frame restores nothing.
                    if (updateSet.Offset.X >= 0 && updateSet.Offset.Y >= 0)
                    {
                        if (updateSet.Offset.X < mBasicPic.Size.Width && updateSet.Offset.Y < mBasicPic.Height)
                        {
                            if (mCurrPos != updateSet.Offset)
                            {
                                dirty = true;
                            }
                            mCurrPos = updateSet.Offset;
                            if (mCursor == null)
                            {
                                // The overlay keeps a 32x32 save area in the screen bitmap's pixel
                                // format. It is created once and reused while the screen size
                                // stays the same.
                                mCursor = new CursorOverlay(new Bitmap(CursorSize, CursorSize, mBasicPic.PixelFormat), new Rectangle(0, 0, CursorSize, CursorSize));
                            }
                            
                            mCursor.DrawRect.X = updateSet.Offset.X;
                            mCursor.DrawRect.Y = updateSet.Offset.Y;
                            // The pixels under the new cursor position are saved first, and then
                            // the view's cursor image is blended on top. The next call restores
                            // the saved pixels.
                            BitmapProcessor.CopyRectangle(mBasicPic, mCursor.DrawRect, mCursor.Image, mCursor.ImageRect);
                            BitmapProcessor.BlendRectangle(mScreen.CursorBitmap, mCursor.ImageRect, mBasicPic, mCursor.DrawRect);
                        }
                        else
                        {
                            mCursor = null;
                        }
                    }
                    else
                    {
                        mCursor = null;
                    }
                }

                if (dirty)
                {
                    // With sync false, because five or more sets were queued, the bitmap is still
                    // updated but not rendered, so the draw thread can catch up.
                    if (sync)
                    {
                        mSleepTime = 0;
                        if (mTimer.IsRunning)
                        {
                            // The wait is 75% of what remains of the update's State compared with
                            // the elapsed time since the last render. For example, State 80 and 40
                            // ms elapsed give (80-40)*0.75 = 30 ms. State 400 with 0 ms elapsed
                            // gives 300, which is capped to 100 below.
                            mSleepTime = (long)((updateSet.State - mTimer.ElapsedMilliseconds) * 0.75);
                        }

                        if (mSleepTime > 100)
                        {
                            mSleepTime = 100;
                        }

                        if (mSleepTime > 0)
                        {
                            if (sync)
                            {
                                Thread.Sleep((int)mSleepTime);
                            }
                        }

                        // Restarted just before rendering, so the next set's wait is measured from
                        // this render.
                        mTimer.Reset();
                        mTimer.Start();
                        mScreen.Render(mBasicPic);      // update desktop
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Thread function to make screen updates
        /// </summary>
        private void ScreenUpdateThread()
        {
            bool sync;
            CaptureState screenUpdate = null;
            // Owned by this thread. Before the first render the Stopwatch is not running, so the
            // first update is drawn without waiting.
            mTimer = new Stopwatch();
            mTimer.Stop();
            mSleepTime = 0;
            try
            {                
                sync = true;
                while (mIsReceiving == true)
                {
                    // A 50 ms timeout means mIsReceiving is checked again even when no set is
                    // signalled.
                    if (mSync.WaitOne(50, false))
                    {
                                                
                        // empty queue and draw updates;
                        while (mIsReceiving == true)
                        {                            
                            lock (mQueue)
                            {
                                if (mQueue.Count == 0)
                                {
                                    break;      // while loop
                                }

                                // If more than 50 sets pile up, the draw thread stops receiving
                                // entirely and exits its loops. The remaining sets stay queued
                                // until Close disposes them.
                                if (mQueue.Count > 50)
                                {
                                    mIsReceiving = false;
                                    break;
                                }
                                screenUpdate = mQueue[0];
                                mQueue.RemoveAt(0);
                                // Called while holding the mQueue lock. Monitor is re-entrant, so
                                // taking the same lock again in SyncThreadReady is allowed.
                                sync = SyncThreadReady();                    
                            }

                            // A set with no SCREENINFO packet keeps the 0x0 size and is disposed
                            // without being drawn.
                            if (screenUpdate.CaptureSize.Equals(new Size(0, 0)) == false)
                            {
                                if (mSize.Equals(screenUpdate.CaptureSize) == false)
                                {
                                    // new bitmap received!                                    
                                    mCursor = null;
                                    mSize = screenUpdate.CaptureSize;                                    
                                    if (mBasicPic != null)
                                    {
                                        mBasicPic.Dispose();
                                    }
                                    mBasicPic = new Bitmap(screenUpdate.CaptureSize.Width, screenUpdate.CaptureSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                    if (mScreen != null)
                                    {
                                        // Tells the view the new size before the first render of
                                        // the new bitmap.
                                        mScreen.ImageSize = mBasicPic.Size;
                                    }
                                }

                                try
                                {
                                    DrawScreen(screenUpdate, sync);
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine("ERROR: " + ex.ToString());
                                }
                            }

                            try
                            {
                                // Every dequeued set is disposed here after it is drawn or
                                // skipped, since the queue no longer references it.
                                screenUpdate.Dispose();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("ERROR: " + ex.ToString());
                            }
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Checks if sync thread is ready to receive next update
        /// </summary>
        /// <returns></returns>
        private bool SyncThreadReady()
        {
            int count;
            lock (mQueue)
            {
                count = mQueue.Count;
            }

            // Five or more waiting sets put drawing into catch-up mode. For example, 4 queued
            // returns true and 5 returns false.
            if (count >= 5)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        #region Receive data
        #region Error and timeout handling
        /// <summary>
        /// Stops sending connect notices and starts timer that detects a stopped input stream.
        /// </summary>
        private void StartRecTimer()
        {            
            // Data or corruption means the sender is reachable, so hello notices stop while the
            // stall timer runs.
            StopSendingConnectNotices();
            if (mReceivingTimer == null)
            {
                // Created with both times set to -1, so it does not fire until the Change call
                // below arms it.
                mReceivingTimer = new System.Threading.Timer(new TimerCallback(this.ReceivingTimeout), null, -1, -1);
            }

            // A one-shot timer that every call pushes forward. It fires only if no data or
            // corruption report arrives for Common.ReceivingTimeout seconds.
            mReceivingTimer.Change(Common.ReceivingTimeout * 1000, -1);
        }

        /// <summary>
        /// Called when input stream has stopped. Resets receive buffer on next data and restarts connect notices.
        /// </summary>
        private void ReceivingTimeout(object state)
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Receiving timeout!");

            // DecodeData checks this flag and drops any partial data, since bytes from before the
            // stall cannot join with new ones.
            mReceivingTimeout = true;          
            // Hello notices resume on the existing timer, so the sender learns that this client is
            // still waiting.
            StartSendingConnectNoticesTimer();
            mDataReceiver.ReinformAboutDatastreamActivation();            
        }

        /// <summary>
        /// Called when remote node has sent enough data.
        /// </summary>
        private void mDataReceiver_DataStreamActivated()
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Data stream activated!");
            // The sender is now streaming, so hellos stop. Old partial and queued sets are
            // discarded before a full update is requested, so the screen is rebuilt from a
            // complete frame.
            StopSendingConnectNotices();

            ResetUpdateState();
            RequestFullUpdate();
        }

        /// <summary>
        /// Called when data stream is found corrupted.
        /// </summary>
        private void mDataReceiver_DataCorrupted()
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Data stream corrupted!");
            StartRecTimer();
            // When ClientRequestFullUpdateAfterError is on, later finished sets are dropped until
            // a full update ending in endOfData arrives.
            mFullUpdateRequested = true;
        }

        private void RequestFullUpdateAfterError()
        {
            if (Common.ClientRequestFullUpdateAfterError)
            {
                RequestFullUpdate();
            }
        }

        private void ResetUpdateState()
        {
            // Locks mQueue so that the draw thread cannot dequeue a set while it is being
            // disposed.
            lock (mQueue)
            {
                foreach (CaptureState aUpdateSet in mQueue)
                {
                    aUpdateSet.Dispose();
                }
                mQueue.Clear();
            }
            lock (mUpdateSets)
            {
                foreach (CaptureState aUpdateSet in mUpdateSets.Values)
                {
                    aUpdateSet.Dispose();
                }
                mUpdateSets.Clear();
            }
        }
        /// <summary>
        /// Sends SendFullUpdate-notice to remote node
        /// </summary>
        private void RequestFullUpdate()
        {
            PeerNotice args = new PeerNotice();
            args.Address = mIp;
            args.Label = mSenderIp;
            // Sent once and directly, not through the notice timer.
            args.Notice = ConnectNoticeType.FullUpdate;
            SendConnectNotice(args);
        }
        #endregion


        /// <summary>
        /// Collects received data, decodes whole packets and sends them to packet handler for processing 
        /// </summary>
        /// <param name="aMasterSequence">Sequence of the received data</param>
        /// <param name="aData">Received data</param>
        /// <param name="aCount">Bytecount in the data</param>
        private void DecodeData(int aMasterSequence, byte[] aData, int aCount)
        {
            // Every arriving chunk re-arms the stall timer and pauses hello notices.
            StartRecTimer();
            int dataLen = 0;
            int retVal = 0;

            if (mReceivingTimeout)
            {
                mReceivingTimeout = false;
                mDataBufferUsed = 0;                
            }

            // check buffer overflow
            if (mDataBufferUsed + aCount > Common.ReceiveBufferSize)
            {
                mDataBufferUsed = 0;
            }

            Buffer.BlockCopy(aData, 0, mDataBuffer, mDataBufferUsed, aCount);
            mDataBufferUsed += aCount;

            // get first bytecount
            while (mDataBufferUsed > DataBlock.HeaderLen)
            {
                dataLen = DataBlock.PeekLength(mDataBuffer, 0, mDataBufferUsed);                
                if (dataLen < 1 && DataBlock.FindNext(ref mDataBuffer, ref mDataBufferUsed, 1))
                {
                    // wrong start character --> next start character found
                    continue;
                }

                // check if whole packet has arrived
                if (dataLen + DataBlock.HeaderLen > mDataBufferUsed)
                {
                    // wait for new packet
                    return;
                }
                
                // check packet terminator
                if (DataBlock.FindNext(ref mDataBuffer, ref mDataBufferUsed, 0) == false)
                {
                    if (mDataBufferUsed >= dataLen + DataBlock.HeaderLen)
                    {
                        try
                        {
                            byte[] packetBytes = null;
                            int decodedCount = 0;
                            int tailStart = 0;

                            // Decode returns the number of bytes it used, which decides how much
                            // of the buffer is shifted out below. A packet is handed on with the
                            // chunk's master sequence as its update set id.
                            retVal = DataBlock.Decode(mDataBuffer, 0, mDataBufferUsed, ref tailStart, ref packetBytes, ref decodedCount);

                            PacketReceived(aMasterSequence, packetBytes, dataLen);
                        }
                        catch (System.IO.InvalidDataException)
                        {
                            LoggerClient.Log.LogInformation(LC.Screen_Client, "Invalid data!");

                            // invalid data, skip wrong start characters
                            retVal = 0;
                            // When decoding fails, the buffer is moved to the next start character
                            // and retVal is set to 0, so no further shift happens this round.
                            DataBlock.FindNext(ref mDataBuffer, ref mDataBufferUsed, 1);
                        }
                        catch (System.Runtime.InteropServices.ExternalException)
                        {
                            LoggerClient.Log.LogInformation(LC.Screen_Client, "External exception from PacketReceived handler!");

                            retVal = 0;
                            DataBlock.FindNext(ref mDataBuffer, ref mDataBufferUsed, 1);
                        }

                        // If the packet filled the buffer exactly, the buffer is simply marked
                        // empty. For example, 300 used and retVal 300 gives 0.
                        if (mDataBufferUsed - retVal == 0)
                        {
                            // no data left                             
                            mDataBufferUsed = 0;
                        }
                        else if (retVal != 0)
                        {
                            // move rest of data to the beginning of the buffer
                            byte[] tail = new byte[mDataBufferUsed - retVal];
                            // Moves the leftover bytes to the front through a temporary array. For
                            // example, 300 used and retVal 120: bytes 120 to 299 move to 0 to 179
                            // and 180 bytes remain.
                            mDataBufferUsed -= retVal;

                            Buffer.BlockCopy(mDataBuffer, retVal, tail, 0, mDataBufferUsed);
                            Buffer.BlockCopy(tail, 0, mDataBuffer, 0, mDataBufferUsed);
                        }
                    }
                    else
                    {
                        // not enough data --> wait for new packet
                        LoggerClient.Log.LogWarning(LC.Screen_Client, "Not enough data to process sequence " + aMasterSequence + "!");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Processes one decoded packet and collects it into the update set of its sequence.
        /// Finished update sets are queued for drawing.
        /// </summary>        
        /// <param name="aId">Sequence of the update set</param>
        /// <param name="aData">Decoded packet data</param>
        /// <param name="aCount">Byte count in data array.</param>
        private void PacketReceived(int aId, byte[] aData, int aCount)
        {
            try
            {
                byte[] packet = aData;
                byte[] imageData = null;

                int size;
                short width, height, cursorX, cursorY;
                byte screenIndex, changeSet;
                int state, id;
                bool endOfData = false;
                bool endUpdate = false;
                int imageDataLength = 0;
                Bitmap decodedImage = null;

                width = height = cursorX = cursorY = 0;
                screenIndex = changeSet = 0;

                size = aCount;

                int start, count, startX;
                int[] rects;
                float scale;
                bool meCreated = false;

                id = aId;

                CaptureState updateSet;
                // All packets with the same master sequence build one CaptureState. A new set is
                // added to mUpdateSets only after its packet is processed.
                if (mUpdateSets.ContainsKey(id) == false)
                {
                    updateSet = new CaptureState(id);
                    meCreated = true;
                }
                else
                {
                    updateSet = mUpdateSets[id];
                }
                // The first payload byte is the packet type. Unknown types change nothing but
                // still register a new set.
                switch (packet[0])
                {
                    case (byte)PacketType.SCREENINFO:     // screen information
                        {
                            ScreenInfo.Decode(packet, 0, size, out width, out height, out screenIndex, out scale, out state);
                            updateSet.CaptureSize = new Size(width, height);
                            updateSet.Scale = scale;
                            updateSet.State = state;
                            break;
                        }
                    case (byte)PacketType.IMAGEDATA:     // image data
                        {
                            ImgData.Decode(packet, 0, size, out changeSet, out imageData, out imageDataLength);
                            ScreenUpdate.DecompressChangeSet(imageData, 0, imageDataLength, out decodedImage, out start, out count, out rects, out startX);

                            // The changeSet byte chooses which pair of image fields gets the
                            // decoded image, so one update can carry two independent change areas.
                            if (changeSet == 0)
                            {
                                updateSet.Image = decodedImage;
                                updateSet.SampleBuffer = rects;
                                updateSet.Width = count;
                                updateSet.Left = start;
                            }

                            if (changeSet == 1)
                            {
                                updateSet.ScaledImage = decodedImage;
                                updateSet.PreviousSamples = rects;
                                updateSet.Height = count;
                                updateSet.Top = start;
                            }
                            break;
                        }
                    case (byte)PacketType.CURSORINFO:     // cursor position data
                        {                
                            CursorPosition.Decode(packet, 0, size, out cursorX, out cursorY);
                            // A cursor packet also makes the cursor visible. A set without one
                            // leaves the cursor untouched in DrawScreen.
                            updateSet.Offset = new Point(cursorX, cursorY);
                            updateSet.IsCursorVisible = true;
                            break;
                        }
                    case (byte)PacketType.ENDUPDATE:     // end of update data
                        {
                            EndUpdate.Decode(packet, 0, size, ref endOfData);
                            // ENDUPDATE completes the set. endOfData marks whether it was a full
                            // update, which is what clears a pending full-update wait.
                            endUpdate = true;
                            break;
                        }
                }
                
                if (endUpdate)
                {
                    // mFullUpdateRequested and both collections are changed under the queue lock,
                    // so the draw thread and ResetUpdateState see a consistent state.
                    lock (mQueue)
                    {
                        // a finished full update ends the wait for a full update
                        if (mFullUpdateRequested)
                        {
                            if (endOfData)
                            {
                                mFullUpdateRequested = false;
                            }
                        }

                        // remove the finished set from the partial update sets
                        mUpdateSets.Remove(updateSet.Id);

                        // A set is queued unless full updates after errors are required and one is
                        // still pending. For example, with that option on, a set without endOfData
                        // after a corruption is disposed and another full update is requested.
                        if (Common.ClientRequestFullUpdateAfterError == false ||
                            (Common.ClientRequestFullUpdateAfterError == true && mFullUpdateRequested == false))
                        {                            
                            mQueue.Add(updateSet);
                            // Wakes the draw thread. Sets queued while it is busy are picked up by
                            // its drain loop.
                            mSync.Set();
                        }
                        else
                        {
                            LoggerClient.Log.LogInformation(LC.Screen_Client, "Screen is still broken!");
                            updateSet.Dispose();
                            // ignore the update and request another full update
                            RequestFullUpdateAfterError();
                        }
                    }
                }

                if (meCreated)
                {
                    mUpdateSets.Add(updateSet.Id, updateSet);
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogInformation(LC.Screen_Client, "Exception in packet handling: " + ex.ToString());
                Trace.WriteLine(ex.ToString());
            }
        }
        #endregion

        #region INPUT STREAM
        private void SendMouseCommands(IPEndPoint aIp, byte[] aData)
        {
            // Changes the port on the endpoint object that the receiver passed in. The send itself
            // uses the address string and Common.ControlPort directly.
            aIp.Port = Common.ControlPort;
            if (mControlConnection != null)
            {
                mControlConnection.Client.Send(aData, aData.Length, aIp.Address.ToString(), Common.ControlPort);
            }
        }

        #endregion
        #region Close methods
        /// <summary>
        /// Sends Bye command to remote node.
        /// </summary>
        private void SendBye()
        {
            // Uses the same notice path as hellos, so it too is sent only while the control socket
            // is open.
            PeerNotice args = new PeerNotice();
            args.Notice = ConnectNoticeType.Bye;
            args.Label = mSenderIp;
            args.Address = mIp;
            SendConnectNotice(args);
        }

        /// <summary>
        /// Close control data socket
        /// </summary>
        private void CloseControlSocket()
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Close control data socket");
            if (mControlConnection != null)
            {
                // Also called from a background thread during Close, which sets the field to null
                // itself after a 50 ms join.
                mControlConnection.Dispose();
            }
            mControlConnection = null;
        }

        /// <summary>
        /// Close data socket
        /// </summary>
        private void CloseDataSocket()
        {
            LoggerClient.Log.LogInformation(LC.Screen_Client, "Close data socket");
            if (mConnection != null)
            {
                mConnection.Dispose();
            }
            mConnection = null;
        }
        #endregion
        #region InputThread
        private void InputThread()
        {
            try
            {
                // Waits until RemoteControl is set. The setter sets the flag before it starts this
                // thread, so this normally passes at once.
                while (RemoteControl == false)
                {
                    Thread.Sleep(50);
                }

                // Input cannot be captured without a view, so the loop waits for one unless remote
                // control is turned off first.
                while (RemoteControl == true && mScreen == null)
                {
                    Thread.Sleep(50);
                }

                // Turns on input capture in the view, so GetInputs has events to return.
                mScreen.CaptureInputs = true;

                while (RemoteControl == true)
                {
                    // Polls and sends at most ClientMaxFPS times per second, one DataBlock per
                    // poll. Empty polls send nothing.
                    Thread.Sleep((int)(1000.0 / Common.ClientMaxFPS));                    
                    if (mScreen != null)
                    {
                        if (mScreen.CanInvoke)
                        {
                            byte[] eventBytes;
                            Input.INPUT[] events = mScreen.GetInputs();

                            if (events.Length == 0)
                            {
                                continue;
                            }
                            // Each non-empty batch takes the next control sequence number, the
                            // same counter used by connect notices.
                            DataBlock notice = new DataBlock(mCommandSeq++);

                            // split eventlist if events other than input events exist
                            int i, offset = 0;
                            GeneralCommand gcom;
                            for (i = 0; i < events.Length; i++)
                            {
                                gcom = GeneralCommand.None;
                                // Event types at or above InputCommandBase are commands. Plain
                                // events before a command are encoded first, so the order is kept.
                                // For example, types 0,0,4,1 give: events 0 and 1 encoded, then
                                // type 4 minus 3 = 1, which is LostFocus, then event 3 encoded
                                // after the loop.
                                if (events[i].type >= InputCommandBase)
                                {
                                    // process input events before command event for correct ordering
                                    if ((i - offset) > 0)
                                    {
                                        eventBytes = Inputs.Encode(events, offset, i - offset);
                                        notice.AddData(eventBytes);
                                    }
                                    // Moves the start of the next plain run past the command, so
                                    // the command itself is never encoded as an input event.
                                    offset = i + 1;

                                    switch (events[i].type - InputCommandBase)
                                    {
                                        case InputCommandLostFocus:
                                            {
                                                gcom = GeneralCommand.LostFocus;
                                                break;
                                            }
                                    }

                                    if (gcom != GeneralCommand.None)
                                    {                                        
                                        eventBytes = GeneralCmd.Encode(gcom);
                                        notice.AddData(eventBytes);
                                    }
                                }
                            }

                            if (events.Length - offset > 0)
                            {
                                eventBytes = Inputs.Encode(events, offset, events.Length - offset);
                                notice.AddData(eventBytes);
                            }
                            eventBytes = notice.Encode();            
                                                        
                            // Sent to the address of the node the screen data came from, as the
                            // receiver reports it, on the control port.
                            SendMouseCommands(mDataReceiver.Sender, eventBytes);
                        }
                    }
                }

                // Capture is turned off only if the view is still alive, because the view may have
                // been disposed while this thread ran.
                if (mScreen != null && !mScreen.IsDisposed)
                {
                    mScreen.CaptureInputs = false;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// The signature PlayRecords needs so it can be passed to Invoke and return its bool from
        /// the UI thread.
        /// </summary>
        private delegate bool StartPlaybackDelegate();
        private delegate void VoidTask();
        private delegate void UpdateSetHandler(CaptureState updateSet);
        #endregion
    }
}
