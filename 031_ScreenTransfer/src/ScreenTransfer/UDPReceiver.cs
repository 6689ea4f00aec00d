/*
 * Receives UDP datagrams on background threads and hands them to listeners. UdpReceiver polls a
 * connection and raises DataReceived with each raw datagram. In ScreenDataReceiver, a receive
 * thread fills a shared locked list from the socket or from a recorded file. A packet handler
 * thread drains that list, parses each datagram as an RSEncoding packet, groups packets by master
 * sequence until enough parts are in, decodes them and raises DataReceived. It also raises
 * DataStreamActivated on a new or restarted sender and DataCorrupted when a non-negative sequence
 * completes without its predecessor; datagrams can be recorded to a timestamped file and replayed
 * with their original timing.
 */
using System;
using System.Threading;
using System.Net;
using System.Diagnostics;
using System.Net.Sockets;
using System.Collections.Generic;
using ScreenTransfer.Packets;

namespace ScreenTransfer
{
    /// <summary>
    /// Polls a single connection on its own background thread and forwards every datagram as
    /// received, without parsing it.
    /// </summary>
    public class UdpReceiver
    {
        public delegate void OnDataReceived( byte[] aData, int aCount, IPEndPoint aSender );
        private OnDataReceived _DataReceived = null;

        /// <summary>
        /// Each accessor swaps in the combined delegate only if no other thread changed the field
        /// since it was read; otherwise it retries with the newer value, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public event OnDataReceived DataReceived
        {
            add { OnDataReceived tmpEventHandler = _DataReceived;
                OnDataReceived expectedEventHandler;
                do {
                    expectedEventHandler = tmpEventHandler;
                    OnDataReceived combinedEventHandler = (OnDataReceived)Delegate.Combine(expectedEventHandler, value);
                    tmpEventHandler = Interlocked.CompareExchange(ref _DataReceived, combinedEventHandler, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
            remove { OnDataReceived tmpEventHandler = _DataReceived;
                OnDataReceived expectedEventHandler;
                do {
                    expectedEventHandler = tmpEventHandler;
                    OnDataReceived combinedEventHandler = (OnDataReceived)Delegate.Remove(expectedEventHandler, value);
                    tmpEventHandler = Interlocked.CompareExchange(ref _DataReceived, combinedEventHandler, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
        }

        private Common.Connection _Connection = null;
        private Thread _RecieveThread = null;
        private bool _Running = false;

        public UdpReceiver()
        {
            _Running = false;
            _Connection = null;
        }


        /// <summary>
        /// Ignored when a connection is already set or the argument is null, so only the first
        /// valid call starts a thread.
        /// </summary>
        public void Start( Common.Connection aConnection )
        {
            if (_Connection != null || aConnection == null)
                return;
            _Connection = aConnection;
            _Running = true;
            _RecieveThread = new Thread(new ThreadStart(Run));
            _RecieveThread.IsBackground = true;
            _RecieveThread.Start();
        }

        /// <summary>
        /// Only clears the flag; the thread ends at its next loop check, within about one 5 ms poll
        /// sleep. The connection stays open until CloseSocket is called.
        /// </summary>
        public void Stop()
        {
            _Running = false;           
        }

        /// <summary>
        /// Disposing the connection makes Run stop, either through its null check or through the
        /// ObjectDisposedException handler.
        /// </summary>
        public void CloseSocket()
        {
            if (_Connection != null)
            {
                _Connection.Dispose();
                _Connection = null;
            }
        }

        private void Run()
        {
            byte[] r_data;
            IPEndPoint iep = null;
            while (_Running)
            {
                // Copied to a local so that a concurrent CloseSocket nulling the field cannot
                // break the call between the check and the use.
                Common.Connection conn = _Connection;
                if (conn == null)
                    break;
                try
                {
                    // Checking Available first keeps Receive from blocking, so _Running is
                    // rechecked about every 5 ms while idle.
                    if (conn.Client.Available != 0)
                    {
                        // Receive fills iep with this datagram's sender, which is passed on to
                        // listeners.
                        r_data = conn.Client.Receive(ref iep);
                    }
                    else
                    {
                        Thread.Sleep(5);
                        continue;
                    }
                }
                catch (SocketException se)
                {
                    // Socket errors are traced and the loop keeps going.
                    Trace.WriteLine("Error: " + se.ToString());
                    Thread.Sleep(5);
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                if ( _DataReceived != null )
                    _DataReceived( r_data, r_data.Length, iep );
            }
        }
    }

    /// <summary>
    /// Collects datagrams, reassembles them per master sequence through RSEncoding and raises
    /// DataReceived with each decoded block; Start and Stop manage its two threads.
    /// </summary>
    public class ScreenDataReceiver
    {
        public delegate void OnDataCorrupted();

        public delegate void OnDataReceived(int aMasterSequence, byte[] aData, int aCount );
        private OnDataReceived _DataReceived = null;
        private OnDataCorrupted _DataCorrupted = null;

        public delegate void OnDataStreamActivate();
        private OnDataStreamActivate _DataStreamActivated = null;

        public event OnDataReceived DataReceived
        {
            add
            {
                OnDataReceived tmpEventHandler = _DataReceived;
                OnDataReceived expectedEventHandler;
                do
                {
                    expectedEventHandler = tmpEventHandler;
                    OnDataReceived combinedEventHandler = (OnDataReceived)Delegate.Combine(expectedEventHandler, value);
                    tmpEventHandler = Interlocked.CompareExchange(ref _DataReceived, 
                        combinedEventHandler, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
            remove
            {
                OnDataReceived tmpEventHandler = _DataReceived;
                OnDataReceived expectedEventHandler;
                do
                {
                    expectedEventHandler = tmpEventHandler;
                    OnDataReceived combinedEventHandler = (OnDataReceived)Delegate.Remove(expectedEventHandler, value);
                    tmpEventHandler = Interlocked.CompareExchange(ref _DataReceived,
                        combinedEventHandler, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
        }

        public event OnDataCorrupted DataCorrupted
        {
            add
            {
                OnDataCorrupted tmpEventHandler = _DataCorrupted;
                OnDataCorrupted expectedEventHandler;
                do
                {
                    expectedEventHandler = tmpEventHandler;
                    OnDataCorrupted combinedEventHandler = (OnDataCorrupted)Delegate.Combine(expectedEventHandler, value);
                    tmpEventHandler = Interlocked.CompareExchange(ref _DataCorrupted,
                        combinedEventHandler, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
            remove
            {
                OnDataCorrupted tmpEventHandler = _DataCorrupted;
                OnDataCorrupted expectedEventHandler;
                do
                {
                    expectedEventHandler = tmpEventHandler;
                    OnDataCorrupted combinedEventHandler = (OnDataCorrupted)Delegate.Remove(expectedEventHandler, value);
                    tmpEventHandler = Interlocked.CompareExchange(ref _DataCorrupted,
                        combinedEventHandler, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
        }

        public event OnDataStreamActivate DataStreamActivated
        {
            add
            {
                OnDataStreamActivate tmpEventHandler = _DataStreamActivated;
                OnDataStreamActivate expectedEventHandler;
                do
                {
                    expectedEventHandler = tmpEventHandler;
                    OnDataStreamActivate combinedEventHandler = (OnDataStreamActivate)Delegate.Combine(expectedEventHandler, value);
                    tmpEventHandler = Interlocked.CompareExchange(ref _DataStreamActivated,
                        combinedEventHandler, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
            remove
            {
                OnDataStreamActivate tmpEventHandler = _DataStreamActivated;
                OnDataStreamActivate expectedEventHandler;
                do
                {
                    expectedEventHandler = tmpEventHandler;
                    OnDataStreamActivate combinedEventHandler = (OnDataStreamActivate)Delegate.Remove(expectedEventHandler, value);
                    tmpEventHandler = Interlocked.CompareExchange(ref _DataStreamActivated,
                        combinedEventHandler, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
        }

        private bool _Running;
        private bool _PreviousSender;
        private IPEndPoint _Sender = null;
        private IPEndPoint _PreviousDataStream = null;


        private RSEncoding _EncodingHandler;

        private AutoResetEvent _NewData;
        private AutoResetEvent _WatchDataSignal;

        private Common.Connection _Connection = null;
        private Thread _RecieveThread;
        private Thread _PacketHandlerThread;

        /// <summary>
        /// Packet list with a timestamp; in this class, the dictionary that holds these batches is
        /// only created and cleared.
        /// </summary>
        private class PacketBatch : List<RSEncoding.Packet>
        {
            public DateTime Timestamp;
            public PacketBatch()
            {
                Timestamp = DateTime.MinValue;
            }
        }
        private SortedDictionary<int, PacketBatch> _LastReiceivedPackets;
        private List<int> _AlreadyLoggedPackets;
        private List<byte[]> _DataStack;


        public class PacketLossInfo
        {
            public int MasterSequence;
            public bool AllLost;
            public SortedDictionary<int, int> LostCounts;

            public PacketLossInfo(int aMasterSequence)
            {
                MasterSequence = aMasterSequence;
                LostCounts = new SortedDictionary<int, int>();
                AllLost = false;
            }
        }
        /// <summary>
        /// Collects the packets of one master sequence, bucketed by part number in ascending order.
        /// </summary>
        private class PacketGroup
        {
            public int MasterSequence2;
            public SortedDictionary<int, List<RSEncoding.Packet>> partsByNumber;

            public PacketGroup(int aMasterSequence)
            {
                MasterSequence2 = aMasterSequence;
                partsByNumber = new SortedDictionary<int, List<RSEncoding.Packet>>();
            }
            public void AddPacket(RSEncoding.Packet p)
            {
                if (!partsByNumber.ContainsKey(p.PartNum))
                {
                    partsByNumber.Add(p.PartNum, new List<RSEncoding.Packet>());
                }
                List<RSEncoding.Packet> part = partsByNumber[p.PartNum];
                part.Add(p);



            }

            /// <summary>
            /// True when the number of distinct parts equals the first packet's PartsTotal and each
            /// part holds at least DataCount packets with Parity 0. For example, with PartsTotal 2
            /// and DataCount 3, parts holding 3 data packets and 2 data plus 1 parity make the
            /// group decodable but not easily decodable.
            /// </summary>
            public bool IsEasilyDecodable
            {
                get 
                {
                    SortedDictionary<int, List<RSEncoding.Packet>>.Enumerator e;
                    e = partsByNumber.GetEnumerator();
                    if ( e.MoveNext() )
                        if (partsByNumber.Count == e.Current.Value[0].PartsTotal)
                        {
                            //prefer to receive data packets. 
                            foreach (List<RSEncoding.Packet> plist in partsByNumber.Values)
                            {
                                int dataPackets = 0;
                                foreach (RSEncoding.Packet p in plist)
                                    if (p.Parity == 0)
                                        dataPackets++;

                                if (dataPackets < plist[0].DataCount)
                                    return false;
                            }
                            return true;
                        }
                    return false; 
                }
            }

            /// <summary>
            /// True when the number of distinct part numbers equals PartsTotal of the first packet
            /// and each part holds at least its DataCount packets, data and parity alike. An empty
            /// group is never decodable.
            /// </summary>
            public bool IsDecodable
            {
                get
                {
                    SortedDictionary<int, List<RSEncoding.Packet>>.Enumerator e;
                    e = partsByNumber.GetEnumerator();
                    if ( e.MoveNext() )
                        if (partsByNumber.Count == e.Current.Value[0].PartsTotal)
                        {
                            foreach (List<RSEncoding.Packet> plist in partsByNumber.Values)
                            {                               
                                if (plist.Count < plist[0].DataCount)
                                    return false;
                            }
                            return true;
                        }
                    return false; 
                }
            }

            /// <summary>
            /// Flattens the parts in ascending part number order, keeping arrival order within each
            /// part.
            /// </summary>
            public List<RSEncoding.Packet> GetPackets()
            {
                List<RSEncoding.Packet> list = new List<RSEncoding.Packet>();
                foreach (List<RSEncoding.Packet> l in partsByNumber.Values)
                    list.AddRange(l);
                return list;
            }
        }

        /// <summary>
        /// Decoding state for one range of master sequences: the group being filled and the last
        /// fully received sequence. Reset returns both to the starting sequence.
        /// </summary>
        private class SequenceSlot
        {
            public PacketGroup Group;
            public int LastSequence;
            /// <summary>
            /// Only critical slots report a missing predecessor through DataCorrupted.
            /// </summary>
            public bool IsCritical;
            private int _InitialSequence;

            public SequenceSlot(int seq, bool critical)
            {
                _InitialSequence = seq;
                LastSequence = seq;
                IsCritical = critical;
                Reset();
            }

            public void Reset()
            {
                LastSequence = _InitialSequence;
                Group = new PacketGroup( LastSequence);
            }
        }

        public string ReceivingIp
        {
            get { return _Connection.Ip; }
        }

        public IPEndPoint Sender
        {
            get { return _Sender; }
        }

        /// <summary>
        /// aParity is handed to RSEncoding together with Common.MaxPacketsPerEncoding; no thread
        /// starts until Start is called.
        /// </summary>
        public ScreenDataReceiver(double aParity )
        {
            this._Sender = null;
            this._PreviousDataStream = null;
            this._Running = false;
            this._PreviousSender = false;
            this._NewData = new AutoResetEvent(false);
            this._WatchDataSignal = new AutoResetEvent(false);
            this._Connection = null;
            this._EncodingHandler = new RSEncoding(Common.MaxPacketsPerEncoding, aParity);
            this._Record = false;
            this._RecordRunning = false;
            this._RecordFile = null;
        }


        //dont get data from the network , but from file instead !
        private bool _RecordRunning;
        private System.IO.FileStream _RecordFile;
        private bool _RecordedPlayback = false;
        private DateTime _RecordStart;

        /// <summary>
        /// Ignored when a connection is already set or the argument is null.
        /// </summary>
        public void Start(Common.Connection aConnection)
        {
            if (this._Connection != null || aConnection == null)
                return;
            this._Connection = aConnection;
            Start();
        }
        /// <summary>
        /// Replays a recorded file instead of reading the network; _RecordStart marks the start of
        /// playback so that recorded timestamps can be waited for.
        /// </summary>
        public void Start(string aRecordFile)
        {
            this._RecordFile = new System.IO.FileStream(aRecordFile, System.IO.FileMode.Open);
            this._RecordedPlayback = true;
            this._RecordStart = DateTime.Now;
            this._Connection = null;
            Start();
        }

        /// <summary>
        /// Clears sender tracking and the packet lists, then starts both threads. The handler
        /// thread is not a background thread, so it keeps the process alive until Stop ends it.
        /// </summary>
        private void Start()
        {
            _Sender = null;
            _PreviousSender = false;

            _LastReiceivedPackets = new SortedDictionary<int, PacketBatch>();
            _AlreadyLoggedPackets = new List<int>();
            _DataStack = new List<byte[]>();                       

            _Running = true;
            _PacketHandlerThread = new Thread(new ThreadStart(HandlePackets));
            _PacketHandlerThread.IsBackground = false;
            _PacketHandlerThread.Start();

            _RecordRunning = true;
            _RecieveThread = new Thread(new ThreadStart(Run));
            _RecieveThread.Priority = ThreadPriority.Highest;
            _RecieveThread.IsBackground = true;
            _RecieveThread.Start();
            _NewData.Set();

        }

        /// <summary>
        /// Stops the producer first so that no more data is queued, closes the playback file, stops
        /// the handler thread and finally closes the socket. Each thread gets
        /// Common.ThreadAbortTime to exit before Abort is tried.
        /// </summary>
        public void Stop()
        {
            if ( _RecordRunning )
            {
                _RecordRunning = false;
                if (_RecieveThread != null)
                {
                    if (!_RecieveThread.Join(Common.ThreadAbortTime))
                    {
                        Logger.LoggerClient.Log.LogWarning("Screen_Client", "Receive thread did not terminate in time. Abort.");
                        try
                        {
                            _RecieveThread.Abort();
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine(e.ToString());
                        }
                    }
                }
                _RecieveThread = null;
            }

            if (_RecordedPlayback)
            {
                if (this._RecordFile != null)
                {
                    this._RecordFile.Close();
                    this._RecordFile = null;
                }
                _RecordedPlayback = false;
            }

            if (_Running)
            {
                _Running = false;
                if (_PacketHandlerThread != null)
                {
                    if (!_PacketHandlerThread.Join(Common.ThreadAbortTime))
                    {
                        Logger.LoggerClient.Log.LogWarning("Screen_Client", "Packet handler thread did not terminate in time. Abort.");
                        try
                        {
                            _PacketHandlerThread.Abort();
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine(e.ToString());
                        }
                    }
                }
                _PacketHandlerThread = null;
            }
            // Errors while closing are ignored so that the connection field is still cleared.
            if (this._Connection == null)
                return;
            try
            {
                this._Connection.Client.Close();
                this._Connection.Dispose();
            }
            catch (Exception)
            {
            }
            this._Connection = null;
        }

        #region record a data file.
        private bool _Record = false;

        /// <summary>
        /// Opens a new record file named from the current date and time, turning ':', '/' and '-'
        /// into '.' and any other invalid file name character into '_'. aPath is joined by plain
        /// concatenation, so it needs a trailing separator. The file shares the _RecordFile field
        /// with playback.
        /// </summary>
        public void StartRecord(string aPath)
        {
            string path = aPath;
            string filename = DateTime.Now.ToShortDateString();
            filename = filename.Replace(':', '.');
            filename = filename.Replace('/', '.');
            filename = filename.Replace('-', '.');
            // Milliseconds are appended, so recordings started within the same second get
            // different names.
            string time = DateTime.Now.ToLongTimeString() + "." + DateTime.Now.Millisecond;
            time = time.Replace(':', '.');
            time = time.Replace('/', '.');
            time = time.Replace('-', '.');
            filename = filename + "_" + time + ".record";
            
            char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (char c in invalidChars)
            {
                if (filename.IndexOf(c) != -1)
                {
                    filename = filename.Replace(c, '_');
                }
            }

            System.IO.Directory.CreateDirectory(path);
            this._RecordFile = new System.IO.FileStream(path + filename, 
                System.IO.FileMode.Create);
            this._RecordStart = DateTime.Now;
            this._Record = true;
        }
        /// <summary>
        /// Clears _Record before taking the lock, so a RecordData call waiting on the same lock
        /// sees the flag and returns.
        /// </summary>
        public void StopRecord()
        {
            this._Record = false;
            if (this._RecordFile != null)
            {
                lock (this._RecordFile)
                {
                    this._RecordFile.Flush();
                    this._RecordFile.Close();
                }
                this._RecordFile = null;
            }
        }
        #endregion

        #region receiving data thread.
        /// <summary>
        /// Producer loop: each pass takes one datagram from the playback file or the socket,
        /// appends it to _DataStack under the lock and wakes the handler. A null block from
        /// playback means the file has ended, so the file is closed and the loop stops. Any other
        /// playback error also stops it.
        /// </summary>
        private void Run()
        {
            try
            {
                byte[] r_data = null;
                byte[] tmpBuffer = new byte[Common.ReceiveBufferSize];
                while (_RecordRunning)
                {
                    try
                    {
                        if (_RecordedPlayback)
                        {
                            try
                            {
                                r_data = PlaybackRecord(tmpBuffer);

                                if (r_data == null)
                                {
                                    this._RecordFile.Close();
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Polling Available keeps Receive from blocking, so _RecordRunning is
                            // rechecked within about 5 ms. Receive stores the datagram's origin in
                            // _Sender, which the handler compares between packets.
                            if (_Connection.Client.Available != 0)
                            {
                                r_data = _Connection.Client.Receive(ref this._Sender);
                            }
                            else
                            {
                                Thread.Sleep(5);
                                continue;
                            }
                        }
                        lock (_DataStack)
                        {
                            _DataStack.Add(r_data);
                        }
                    }
                    catch (SocketException se)
                    {
                        Trace.WriteLine("Error: " + se.ToString());
                        Thread.Sleep(5);
                        continue;
                    }
                    this._WatchDataSignal.Set();
                }
            } 
            catch (Exception e)
            {
                // Any exception other than SocketException, such as one from a missing connection,
                // ends the thread after it is traced.
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
        }
        #endregion

        #region data stream activation
        public void ReinformAboutDatastreamActivation()
        {
            _PreviousSender = false;
        }
        #endregion

        #region handling of packets.
        /// <summary>
        /// Consumer loop. Slot 0 takes negative master sequences, is non-critical and starts at
        /// int.MinValue; slot 1 takes non-negative sequences, is critical and starts at 0.
        /// </summary>
        private void HandlePackets()
        {
            _DataStreams = new SequenceSlot[2];
            _DataStreams[0] = new SequenceSlot(int.MinValue, false);
            _DataStreams[1] = new SequenceSlot(0, true);


            while (_Running)
            {                
                // The 50 ms timeout lets the loop recheck _Running even when no data arrives.
                if (_WatchDataSignal.WaitOne(50, false))
                {                    
                    try
                    {
                        while (true)                        
                        {

                            byte[][] currentData;
                            lock (_DataStack)
                            {
                                if (_DataStack.Count == 0)
                                    break;
                                // Takes a snapshot and empties the list under the lock, so parsing
                                // and decoding run without blocking the receive thread.
                                currentData = _DataStack.ToArray();
                                _DataStack.Clear();
                            }
                            foreach (byte[] dd in currentData)
                            {
                                if (dd == null)
                                    continue;

                                // Raw datagrams are recorded before parsing, so ones that fail to
                                // parse are kept too.
                                if (_Record)
                                {
                                    RecordData(dd);
                                }

                                RSEncoding.Packet p = new RSEncoding.Packet();
                                // A result of -1 means the bytes are not a valid packet, and they
                                // are skipped.
                                int i = _EncodingHandler.ReadPacket(dd, 0, dd.Length, ref p);
                                if (i == -1)
                                {
                                    continue;
                                }

                                SequenceSlot ds;
                                if (p.MasterSequence < 0)
                                {
                                    ds = _DataStreams[0];
                                }
                                else
                                {
                                    ds = _DataStreams[1];
                                }

                                int ms = p.MasterSequence;
                                int lastDecoded = ds.LastSequence;

                                // Allows reordering of up to 8 sequences before a lower sequence
                                // counts as a restart, and the clamp keeps the subtraction from
                                // wrapping. For example, LastSequence 100 gives 92, so a packet
                                // with sequence 91 triggers the reset below while 95 does not. A
                                // slot at int.MinValue stays at int.MinValue.
                                if (lastDecoded > (int.MinValue + 8))
                                    lastDecoded -= 8;
                                else
                                    lastDecoded = int.MinValue;


                                // A reset happens for the first packet, for a change of sender
                                // endpoint, or for a sequence far behind the last decoded one.
                                // IPEndPoint.Equals compares address and port, so the fresh
                                // endpoint that playback creates for each block still matches.
                                // Both slots, the decoded list and the batch dictionary are
                                // cleared, and DataStreamActivated fires.
                                if ((_PreviousDataStream == null) ||
                                       (!_Sender.Equals(_PreviousDataStream)) || (ms < lastDecoded))
                                {
                                    _DataStreams[0].Reset();
                                    _DataStreams[1].Reset();
                                    lock (_AlreadyLoggedPackets)
                                    {
                                        this._AlreadyLoggedPackets.Clear();
                                    }
                                    lock (_LastReiceivedPackets)
                                    {
                                        this._LastReiceivedPackets.Clear();
                                    }
                                    _PreviousDataStream = _Sender;
                                    if (_DataStreamActivated != null)
                                        _DataStreamActivated();
                                }

                                bool newData = false;
                                bool requestResend = false;
                                lock (this._AlreadyLoggedPackets)
                                {
                                    // Sequences that were already decoded are dropped, so extra
                                    // parity packets arriving after decoding do not decode them
                                    // again.
                                    if (_AlreadyLoggedPackets.Contains(ms))
                                        continue;
                                    // A packet from another sequence replaces the group,
                                    // discarding any unfinished one.
                                    if (ds.Group.MasterSequence2 != ms)
                                        ds.Group = new PacketGroup(ms);
                                    ds.Group.AddPacket(p);
                                    if (ds.Group.IsDecodable)
                                    {
                                        // A critical sequence that completes while its predecessor
                                        // was never decoded asks for a resend. For example, after
                                        // 5 is decoded, completing 7 fires DataCorrupted because 6
                                        // is missing. Right after a reset, the first completed
                                        // sequence fires it too.
                                        if (ds.IsCritical && !_AlreadyLoggedPackets.Contains(ms - 1))
                                        {
                                            requestResend = true;
                                        }
                                        ds.LastSequence = ms;
                                        _AlreadyLoggedPackets.Add(ms);
                                        newData = true;
                                    }
                                }
                                // The event and the decoding both run outside the lock.
                                if (requestResend && _DataCorrupted != null)
                                {
                                    _DataCorrupted();
                                }
                                if (newData)
                                {
                                    DecodePacket(ds.Group);
                                }
                            }
                        }
                    }
                    catch (SocketException se)
                    {
                        Trace.WriteLine("Error: " + se.ToString());
                        // A socket error clears the connection field, and handling continues.
                        this._Connection = null;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every key at or below lastKnownSequence and returns whether any key was removed.
        /// Keys are gathered first because the dictionary cannot change during enumeration. Keys 3,
        /// 5 and 9 with limit 5 leave only 9 and return true.
        /// </summary>
        private bool PacketListCleanup(SortedDictionary<int, PacketGroup> encodedPackets, int lastKnownSequence)
        {
            bool removed = false;
            List<int> l = new List<int>();
            SortedDictionary<int, PacketGroup>.KeyCollection k = encodedPackets.Keys;
            SortedDictionary<int, PacketGroup>.KeyCollection.Enumerator e = k.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Current <= lastKnownSequence)
                {
                    removed = true;
                    l.Add(e.Current);
                }
            }
            foreach (int i in l)
            {
                encodedPackets.Remove(i);
            }
            return removed;
        }

        /// <summary>
        /// Passes all packets of the group to UnsafeDecode and raises DataReceived with the group's
        /// sequence only for a non-null, non-empty result.
        /// </summary>
        private void DecodePacket(PacketGroup list)
        {
               byte[] temp = this._EncodingHandler.UnsafeDecode(list.GetPackets());
                if (temp != null)
                {
                    if (temp.Length != 0)
                    {
                        if (_DataReceived != null)
                        {
                            _DataReceived( list.MasterSequence2, temp, temp.Length);
                        }
                    }                    
                }
        }
        #endregion

        #region RECORD AND PLAYBACK
        /// <summary>
        /// Appends one block holding the datagram and the milliseconds since recording started.
        /// </summary>
        private void RecordData(byte[] data)
        {
            // The local copy means StopRecord nulling the field mid-call does not matter; the lock
            // is on the same object that StopRecord locks.
            System.IO.FileStream file = _RecordFile;
            if (file == null)
                return;
            lock (file)
            {
                // Rechecked inside the lock because StopRecord may have closed the file while this
                // thread waited.
                if (!_Record || !file.CanWrite)
                    return;
                RecordBlock rb = new RecordBlock( (int)(DateTime.Now - this._RecordStart).TotalMilliseconds);
                rb.AddData(data);

                byte[] encoded = rb.Encode();
                file.Write(encoded, 0, encoded.Length);
                // Flushed after each block, so a recording cut off early keeps what was written.
                file.Flush();
            }
        }
        /// <summary>
        /// Reads one block from the playback file: a fixed-size header, then the payload length
        /// that the header gives, and decodes it into a new array. Returns null when either read
        /// returns no bytes.
        /// </summary>
        private byte[] PlaybackRecord(byte[] tmpBuffer)
        {
            byte[] ret = null;
            int read = 0;

            // Every replayed packet gets the same endpoint value, so the handler treats them all
            // as one sender.
            this._Sender = new IPEndPoint(0,1);
            read = this._RecordFile.Read(tmpBuffer, 0, RecordBlock.HeaderLen);
            if (read != 0)
            {
                int inLen = RecordBlock.PeekLength(tmpBuffer, 0, RecordBlock.HeaderLen);
                read = this._RecordFile.Read(tmpBuffer, RecordBlock.HeaderLen, inLen);
                if (read != 0)
                {
                    int packetTime = 0;
                    int bytesused = 0;
                    ret = new byte[inLen];
                    RecordBlock.Decode(tmpBuffer, 0, inLen + RecordBlock.HeaderLen, ref packetTime, ref ret, ref bytesused);

                    // Waits until the block's recorded offset is reached, measured from the start
                    // of playback. A block stamped 1500 ms that is read 1200 ms into playback
                    // sleeps 300 ms; late blocks are passed on at once.
                    int delay = packetTime - (int)(DateTime.Now - this._RecordStart).TotalMilliseconds;
                    if (delay > 0)
                    {
                        Thread.Sleep(delay);
                    }
	            }
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Slots for the two sequence ranges, created anew each time HandlePackets starts.
        /// </summary>
        private SequenceSlot[] _DataStreams;
    }
}
