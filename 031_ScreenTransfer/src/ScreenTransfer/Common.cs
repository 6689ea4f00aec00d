using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Timers;
using System.Reflection.Emit;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ScreenTransfer
{
    public class Common
    {
        [DllImport("msvcrt.dll", EntryPoint = "memcpy")]
        public static extern unsafe int memcpy(void* b1, void* b2, int count);
        [DllImport("msvcrt.dll", EntryPoint = "memcmp")]
        public static extern unsafe int memcmp(void* b1, void* b2, int count);

        public unsafe delegate void delegateMemCpy(void* des, void* src, int bytes);
        public static delegateMemCpy MemCpy;

        public const int ThreadAbortTime = 200;
        public const int SocketReceiveBufferSize = 65536;
        public const int SocketSendBufferSize = 16384;

        public static int Port = 15525;
        public static int ControlPort = 15535;
        public const int TTL = 2;

        public static double ServerMaxFPS = 30;
        public static double ClientMaxFPS = 30;
        public static int TimeToVideoMode = 3000;
        public static int TimeToFallFromVideoMode = 1000;
        public static int ServerStartupFullUpdateCount = 1;
        public static bool MulticastLoopback = false;
        public static int BlockSize = 32;
        public static int QualityLow = 30;
        public static int QualityHigh = 60;
        public static int QualityVideo = 25;
        public static int SendingRateKbps = 1024;

        public static int PacketSize = 1450;
        public static int HighQualityDelay = 1000;
        public static int Randomized = 1;
        private static double __Parity = 0.5;
        public static double Parity 
        {
            get { return __Parity; }
            set
            {
                double p = value;
                double max = ((256.0 - MaxPacketsPerEncoding) / 256.0);
                if (p > max) p = max;
                
                if (p < 0) p = 0;
                __Parity = p;
            }
        }
        public static short mMaxPacketsPerEncoding = 128;
        public static short MaxPacketsPerEncoding 
        {
            get 
            {
                return mMaxPacketsPerEncoding;
            }
            set
            {
                short val = value;
                if (val > 128) val = 128;
                if (val < 4) val = 4;
                mMaxPacketsPerEncoding = val;
                Parity = __Parity;
            }
        }

        public static int ReceivingTimeout = 15;
        public static int CaptureDevice = -1;
        public static CaptureMode CaptureMode = CaptureMode.GDI;
        public static bool UseAutoResize = false;
        public static InterpolationMode ResizeInterpolationWhenAutoResize = InterpolationMode.Bilinear;
        public static InterpolationMode ResizeInterpolationWhenNoResize = InterpolationMode.NearestNeighbor;
        public static InterpolationMode ResizeInterpolation = ResizeInterpolationWhenNoResize;
        public static int ConnectNoticeInterval = 2000;
        public static bool ClientRequestFullUpdateAfterError = true;

        public enum Properties
        {
            BlockSize = 0,
            QualityLow,
            QualityHigh,
            KiloBitsPerSecond,
            MaxFPS,
            UpdateAllInterval,
            PacketSize,
            Randomized,
            Parity,
            Sender,
            CaptureMode,
            AutoResize,
            InterpolationAutoResize,
            InterpolationManualResize,
            FullUpdateOnError,
            HighQualityDelay,
            QualityVideo,
            TimeToVideoMode,
            TimeToFallFromVideoMode,
            CaptureDevice,
            MulticastLoopback,
            PROP_FPS = MaxFPS,
            PROP_AUTORESIZE = AutoResize,
            PROP_UPDATEISMANDATORY = FullUpdateOnError
        }

        public class Connection : IDisposable
        {
            public string Ip;
            public UdpClient Client;
            public Connection(string aIp, UdpClient aClient)
            {
                Ip = aIp;
                Client = aClient;
            }

            #region IDisposable Members

            public void Dispose()
            {
                if(Client != null) Client.Close();
                Client = null;
            }
            #endregion

            public override bool Equals(object obj)
            {
                return ((Connection)obj).Ip.Equals(Ip);
            }

            public override int GetHashCode()
            {
                return Ip.GetHashCode();
            }

            public override string ToString()
            {
                return Ip.ToString();
            }
        }

        public static unsafe void InitMemCpy()
        {
            if (MemCpy != null) return;
            DynamicMethod method = new DynamicMethod("MemCpy", typeof(void),
                new Type[] { typeof(void *), typeof(void *), typeof(int) }, typeof(Common));
            ILGenerator gen = method.GetILGenerator();

            gen.Emit(OpCodes.Ldarg_0);
            gen.Emit(OpCodes.Ldarg_1);
            gen.Emit(OpCodes.Ldarg_2);
            gen.Emit(OpCodes.Cpblk);
            gen.Emit(OpCodes.Ret);

            MemCpy = (delegateMemCpy)method.CreateDelegate(typeof(delegateMemCpy));
        }

        public static bool ReadProperty(Dictionary<short, string> aProperties, short aProperty, ref string aValue)
        {
            if (!aProperties.ContainsKey(aProperty)) return false;
            aValue = aProperties[aProperty];
            return true;
        }

        public static UdpClient GetUdpClient(string aIp, bool aReceive, bool aMulticast, bool bControl)
        {
            int port;

            if (bControl)
            {
                port = ControlPort;
            }
            else
            {
                port = Port;
            }
            return GetUdpClient(aIp, port, aReceive, aMulticast);
        }
        public static UdpClient GetUdpClient(string aIp, int aPort, bool aReceive, bool aMulticast)
        {
            int port = aPort;

            UdpClient result;

            if (aReceive)
            {
                result = new UdpClient();
                result.ExclusiveAddressUse = false;

                result.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                result.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            }
            else
            {
                result = new UdpClient(0);
            }

            result.DontFragment = true;

            result.Client.Blocking = true;
            result.Client.SendTimeout = 1000;

            if (aMulticast)
            {
                result.MulticastLoopback = MulticastLoopback;
            }

            result.Client.ReceiveBufferSize = SocketReceiveBufferSize;
            result.Client.SendBufferSize = SocketSendBufferSize;

            if (aMulticast) result.JoinMulticastGroup(IPAddress.Parse(aIp), TTL);

            return result;
        }

        public static int ReceiveBufferSize = 4*1024*1024;

        public class PerfMonitor
        {
            private Stopwatch sw;
            public PerfMonitor()
            {
                sw = new Stopwatch();
            }

            public void Start()
            {
                sw.Reset();
                sw.Start();
            }
            
            public void Elapsed(string aBlockName)
            {
                Trace.WriteLine("" + aBlockName + " took " + sw.ElapsedMilliseconds + "ms");
            }
        }
 
    }
}
