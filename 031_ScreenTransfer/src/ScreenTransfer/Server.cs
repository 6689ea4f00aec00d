using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using ScreenTransfer.Packets;
using BitmapOps;
using Logger;

namespace ScreenTransfer
{
    /// <summary>
    /// ScreenTransfer server. Sends the screen to the receiving nodes and applies their remote control input.
    /// </summary>
    public class Server
    {
        #region PRIVATE VARIABLES
        private RSEncoding mEncoding;
        private ScreenCapturer mCapturer;
        private Common.Connection mConnection = null;           // data socket
        private UdpReceiver mControlReceiver = null;            // connect notices and inputs
        private Thread mSendThread = null;
        private bool mRunning = false;
        private bool mMulticast;
        private List<string> mDestinations = new List<string>();   // started addresses
        private List<string> mJoined = new List<string>();         // unicast receivers that said hello
        private Size mReceiverSize = Size.Empty;
        private Rectangle mCaptureArea;
        private Size mFinalSize;
        private bool mFullUpdateRequested = false;
        private int mSequence = 0;                      // screen updates, each one must arrive
        private int mCursorSequence = int.MinValue;     // cursor only updates
        private int mBlockSeq = 0;
        private Point mLastCursor = new Point(-1, -1);
        private Stopwatch mRate = new Stopwatch();
        private long mBytesSent = 0;
        private object mLock = "ScreenTransfer.Server.mLock";
        #endregion

        /// <summary>
        /// Constructor, sets server parameters.
        /// </summary>
        /// <param name="aParity">Amount Parity data from the total packet (0 - 1)</param>
        public Server(double aParity)
        {
            LoggerClient.Log.LogInformation(LC.Screen_Server, "Server initializing");
            Common.InitMemCpy();
            Common.Parity = aParity;
            mEncoding = new RSEncoding(Common.MaxPacketsPerEncoding, Common.Parity);
        }

        public void SetProperties(Dictionary<short, string> aProperties)
        {
            if (aProperties == null)
            {
                return;
            }
            string v = null;
            if (Common.ReadProperty(aProperties, (short)Common.Properties.BlockSize, ref v)) Common.BlockSize = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.QualityLow, ref v)) Common.QualityLow = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.QualityHigh, ref v)) Common.QualityHigh = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.QualityVideo, ref v)) Common.QualityVideo = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.KiloBitsPerSecond, ref v)) Common.SendingRateKbps = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.MaxFPS, ref v)) Common.ServerMaxFPS = Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.PacketSize, ref v)) Common.PacketSize = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.Randomized, ref v)) Common.Randomized = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.Parity, ref v)) Common.Parity = Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.AutoResize, ref v)) Common.UseAutoResize = Convert.ToInt32(v) != 0;
            if (Common.ReadProperty(aProperties, (short)Common.Properties.InterpolationAutoResize, ref v)) Common.ResizeInterpolationWhenAutoResize = (InterpolationMode)Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.InterpolationManualResize, ref v)) Common.ResizeInterpolationWhenNoResize = (InterpolationMode)Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.HighQualityDelay, ref v)) Common.HighQualityDelay = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.TimeToVideoMode, ref v)) Common.TimeToVideoMode = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.TimeToFallFromVideoMode, ref v)) Common.TimeToFallFromVideoMode = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.CaptureDevice, ref v)) Common.CaptureDevice = Convert.ToInt32(v);
            if (Common.ReadProperty(aProperties, (short)Common.Properties.MulticastLoopback, ref v)) Common.MulticastLoopback = Convert.ToInt32(v) != 0;
            Common.ResizeInterpolation = Common.UseAutoResize ? Common.ResizeInterpolationWhenAutoResize : Common.ResizeInterpolationWhenNoResize;
        }

        /// <summary>
        /// Starts sending the screen to the address (multicast group or receiver).
        /// </summary>
        public void Start(string aIp, bool aMulticast, Dictionary<short, string> aProperties)
        {
            LoggerClient.Log.LogInformation(LC.Screen_Server, "Starting: ip:" + aIp + " multicast:" + aMulticast);
            SetProperties(aProperties);
            lock (mLock)
            {
                if (!mDestinations.Contains(aIp)) mDestinations.Add(aIp);
                mFullUpdateRequested = true;
                if (mRunning)
                {
                    return;
                }
                mMulticast = aMulticast;
                mConnection = new Common.Connection(aIp, Common.GetUdpClient(aIp, false, aMulticast, false));
                mControlReceiver = new UdpReceiver();
                mControlReceiver.DataReceived += new UdpReceiver.OnDataReceived(ControlReceived);
                mControlReceiver.Start(new Common.Connection(aIp, Common.GetUdpClient(aIp, true, false, true)));
                mCapturer = new ScreenCapturer(Common.BlockSize);
                mRunning = true;
                mSendThread = new Thread(new ThreadStart(SendThread));
                mSendThread.IsBackground = true;
                mSendThread.Start();
            }
        }

        /// <summary>
        /// Stops sending to the address; the server closes when no address is left.
        /// </summary>
        public void Stop(string aIp)
        {
            LoggerClient.Log.LogInformation(LC.Screen_Server, "Stop: ip:" + aIp);
            lock (mLock)
            {
                mDestinations.Remove(aIp);
                mJoined.Remove(aIp);
                if (mDestinations.Count > 0 || !mRunning)
                {
                    return;
                }
                mRunning = false;
            }
            if (!mSendThread.Join(Common.ThreadAbortTime * 10))
            {
                mSendThread.Abort();
            }
            mControlReceiver.Stop();
            mControlReceiver.CloseSocket();
            mConnection.Dispose();
            mCapturer.Dispose();
            mJoined.Clear();
        }

        #region Control data
        /// <summary>
        /// Handles connect notices, remote control inputs and commands from the receivers.
        /// </summary>
        private void ControlReceived(byte[] aData, int aCount, IPEndPoint aSender)
        {
            try
            {
                int seq = 0, missing = 0;
                byte[] packets = null;
                if (DataBlock.Decode(aData, 0, aCount, ref seq, ref packets, ref missing) == 0)
                {
                    return;
                }
                int i = 0;
                while (i < packets.Length)
                {
                    switch (packets[i])
                    {
                        case (byte)PacketSource.ConnectNotice:
                            {
                                ConnectNoticeType type = ConnectNoticeType.Bye;
                                string ip = null;
                                short w = 0, h = 0;
                                i += ConnectNotice.Decode(packets, i, packets.Length - i, ref type, ref ip, ref w, ref h);
                                Notice(type, ip ?? aSender.Address.ToString(), new Size(w, h));
                                break;
                            }
                        case (byte)PacketTypes.D_INPUTS:
                            {
                                Input.INPUT[] inputs;
                                i += Inputs.Decode(packets, i, packets.Length - i, out inputs);
                                for (int k = 0; k < inputs.Length; k++)
                                {
                                    if (inputs[k].type == Input.INPUT_MOUSE && mFinalSize.Width > 0 && mFinalSize.Height > 0)
                                    {
                                        inputs[k].mi.dx = mCaptureArea.X + inputs[k].mi.dx * mCaptureArea.Width / mFinalSize.Width;
                                        inputs[k].mi.dy = mCaptureArea.Y + inputs[k].mi.dy * mCaptureArea.Height / mFinalSize.Height;
                                    }
                                }
                                Input.SendInput(inputs);
                                break;
                            }
                        case (byte)PacketTypes.D_GENERALCMD:
                            {
                                GeneralCommand command = GeneralCommand.None;
                                i += GeneralCmd.Decode(packets, i, packets.Length - i, ref command);
                                if (command == GeneralCommand.LostFocus)
                                {
                                    Input.ReleaseAll();
                                }
                                break;
                            }
                        default:
                            throw new InvalidDataException("Unknown control packet " + packets[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogWarning(LC.Screen_Server, "Invalid control data from " + aSender + ": " + ex.Message);
            }
        }

        private void Notice(ConnectNoticeType aType, string aIp, Size aScreen)
        {
            LoggerClient.Log.LogInformation(LC.Screen_Server, "Connect notice " + aType + " from " + aIp);
            lock (mLock)
            {
                switch (aType)
                {
                    case ConnectNoticeType.HelloUnicast:
                    case ConnectNoticeType.HelloMulticast:
                        mReceiverSize = aScreen;
                        if (aType == ConnectNoticeType.HelloUnicast && !mMulticast && !mJoined.Contains(aIp) && !mDestinations.Contains(aIp))
                        {
                            mJoined.Add(aIp);
                        }
                        mFullUpdateRequested = true;
                        break;
                    case ConnectNoticeType.FullUpdate:
                        mFullUpdateRequested = true;
                        break;
                    case ConnectNoticeType.Bye:
                        mJoined.Remove(aIp);
                        break;
                }
            }
        }
        #endregion

        #region Sending
        /// <summary>
        /// Captures the screen at the configured rate and sends the changes.
        /// </summary>
        private void SendThread()
        {
            byte[] lowQuality = null, highQuality = null;
            Stopwatch frame = new Stopwatch();
            long lastUpdate = 0;
            mRate.Start();
            while (mRunning)
            {
                frame.Reset();
                frame.Start();
                try
                {
                    bool full;
                    lock (mLock)
                    {
                        full = mFullUpdateRequested;
                        mFullUpdateRequested = false;
                    }
                    if (full)
                    {
                        mCapturer.RequestFullUpdate(true);
                    }

                    mCaptureArea = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                    Size receiverSize = (Common.UseAutoResize && !mReceiverSize.IsEmpty) ? mReceiverSize : mCaptureArea.Size;
                    mCapturer.Capture(out mFinalSize, receiverSize, mCaptureArea);

                    bool video;
                    mCapturer.UpdateVideoMode(out video);
                    int bufferSize = mFinalSize.Width * mFinalSize.Height * 4 + 65536;
                    if (lowQuality == null || lowQuality.Length < bufferSize)
                    {
                        lowQuality = new byte[bufferSize];
                        highQuality = new byte[bufferSize];
                    }
                    int lowUsed, highUsed;
                    bool lowFull, highFull;
                    mCapturer.EncodeVideoFrame(lowQuality, 0, lowQuality.Length, out lowUsed, out lowFull);
                    mCapturer.EncodeHighQualityFrame(highQuality, 0, highQuality.Length, out highUsed, out highFull);
                    mCapturer.ClearStaleChanges();

                    Point cursor = new Point();
                    mCapturer.GetCursorLocation(ref cursor, mCaptureArea);
                    cursor = new Point(cursor.X * mFinalSize.Width / mCaptureArea.Width, cursor.Y * mFinalSize.Height / mCaptureArea.Height);

                    if (lowUsed > 0 || highUsed > 0 || cursor != mLastCursor)
                    {
                        List<byte[]> packets = new List<byte[]>();
                        long now = mRate.ElapsedMilliseconds;
                        packets.Add(ScreenInfo.Encode((short)mFinalSize.Width, (short)mFinalSize.Height, 32,
                            (float)mFinalSize.Width / mCaptureArea.Width, (byte)Math.Min(255, now - lastUpdate)));
                        lastUpdate = now;
                        if (lowUsed > 0) packets.Add(ImgData.Encode(0, lowQuality, lowUsed));
                        if (highUsed > 0) packets.Add(ImgData.Encode(1, highQuality, highUsed));
                        packets.Add(CursorPosition.Encode((short)cursor.X, (short)cursor.Y));
                        packets.Add(EndUpdate.Encode(lowFull || highFull));
                        mLastCursor = cursor;

                        SendUpdate((lowUsed > 0 || highUsed > 0) ? mSequence++ : mCursorSequence++, packets);
                    }
                }
                catch (Exception ex)
                {
                    LoggerClient.Log.LogError(LC.Screen_Server, "Screen update failed: " + ex.ToString());
                }

                int wait = (int)(1000.0 / Common.ServerMaxFPS - frame.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>
        /// Frames the packets in data blocks, encodes them with parity and sends them paced by the sending rate.
        /// </summary>
        private void SendUpdate(int aSequence, List<byte[]> aPackets)
        {
            MemoryStream stream = new MemoryStream();
            foreach (byte[] packet in aPackets)
            {
                DataBlock block = new DataBlock(mBlockSeq++);
                block.AddData(packet);
                byte[] bytes = block.Encode();
                stream.Write(bytes, 0, bytes.Length);
                block.Dispose();
            }
            byte[] data = stream.ToArray();

            RSEncoding.EncodeResult encoded = mEncoding.UnsafeEncode(aSequence, data, data.Length,
                (short)Common.PacketSize, Common.MaxPacketsPerEncoding, Common.Parity);
            List<RSEncoding.Packet> send = new List<RSEncoding.Packet>();
            foreach (RSEncoding.EncodedBlock block in encoded.Blocks)
            {
                send.AddRange(block.Data);
                send.AddRange(block.Parity);
            }
            if (Common.Randomized != 0)
            {
                send = mEncoding.RandomizeData(send);
            }

            string[] destinations;
            lock (mLock)
            {
                List<string> all = new List<string>(mDestinations);
                foreach (string ip in mJoined) if (!all.Contains(ip)) all.Add(ip);
                destinations = all.ToArray();
            }
            long bytesPerSecond = BitRateConverter.KiloBitsToBytes(Common.SendingRateKbps);
            foreach (RSEncoding.Packet p in send)
            {
                foreach (string ip in destinations)
                {
                    mConnection.Client.Send(p.Data, p.Data.Length, ip, Common.Port);
                    mBytesSent += p.Data.Length;
                }
                // pace: the bytes sent must not run ahead of the sending rate
                long ahead = mBytesSent * 1000 / bytesPerSecond - mRate.ElapsedMilliseconds;
                if (ahead > 0)
                {
                    Thread.Sleep((int)ahead);
                }
                else if (ahead < -1000)
                {
                    mBytesSent = mRate.ElapsedMilliseconds * bytesPerSecond / 1000;
                }
            }
        }
        #endregion
    }
}
