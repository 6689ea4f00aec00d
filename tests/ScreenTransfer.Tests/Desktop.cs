using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ScreenTransfer;
using Xunit;

// The screen tests share the display and the transfer ports.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScreenTransfer.Tests
{
    /// <summary>
    /// A sender and a receiver on 127.0.0.1 under this display: colored areas on the screen, a ScreenView in the lower right quarter.
    /// </summary>
    internal class Desktop : IDisposable
    {
        public Rectangle Screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
        public List<Form> Forms = new List<Form>();
        public TestView View;
        public Server Server;
        public Client Client;

        public class TestView : ScreenView
        {
            public void Move(Point aPoint) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, aPoint.X, aPoint.Y, 0)); }
        }

        public Desktop(int aPort)
        {
            Common.Port = aPort;
            Common.ControlPort = aPort + 1;
        }

        public static Dictionary<short, string> Properties(int aHighQualityDelay)
        {
            Dictionary<short, string> p = new Dictionary<short, string>();
            p[(short)Common.Properties.KiloBitsPerSecond] = "100000";
            p[(short)Common.Properties.HighQualityDelay] = aHighQualityDelay.ToString();
            return p;
        }

        public Form Area(Rectangle aBounds, Color aColor)
        {
            Form f = new Form();
            f.FormBorderStyle = FormBorderStyle.None;
            f.StartPosition = FormStartPosition.Manual;
            f.Bounds = aBounds;
            f.BackColor = aColor;
            f.Show();
            Forms.Add(f);
            return f;
        }

        /// <summary>Shows the receiver's view in the lower right quarter and starts both ends.</summary>
        public void Start(Dictionary<short, string> aProperties)
        {
            Form f = Area(new Rectangle(Screen.Width / 2, Screen.Height / 2, Screen.Width / 2, Screen.Height / 2), Color.Gray);
            View = new TestView();
            View.Dock = DockStyle.Fill;
            f.Controls.Add(View);
            Pump(() => false, 300);
            Server = new Server(0.5);
            Server.Start("127.0.0.1", false, aProperties);
            Client = new Client(0.5);
            Client.Start("127.0.0.1", "127.0.0.1", false, aProperties, View);
        }

        /// <summary>Color the view shows at the place of a screen point.</summary>
        public Color Seen(Point aScreenPoint)
        {
            Point p = View.PointToScreen(new Point(aScreenPoint.X / 2, aScreenPoint.Y / 2));
            using (Bitmap b = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(b)) g.CopyFromScreen(p, Point.Empty, new Size(1, 1));
                return b.GetPixel(0, 0);
            }
        }

        public static bool Near(Color a, Color b)
        {
            return Math.Abs(a.R - b.R) < 40 && Math.Abs(a.G - b.G) < 40 && Math.Abs(a.B - b.B) < 40;
        }

        public static bool Pump(Func<bool> aDone, int aMilliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(aMilliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (aDone()) return true;
                Thread.Sleep(20);
            }
            return aDone();
        }

        public void Dispose()
        {
            if (Client != null) Client.Close();
            if (Server != null) Server.Stop("127.0.0.1");
            foreach (Form f in Forms) f.Dispose();
        }
    }

    /// <summary>
    /// Forwards UDP datagrams from one port to another, dropping every packet of one screen update once armed.
    /// </summary>
    internal class LossyRelay : IDisposable
    {
        private UdpClient mIn;
        private UdpClient mOut = new UdpClient();
        private int mTo;
        private Thread mThread;
        public volatile bool Armed;
        public volatile int Dropped = -1;
        private int mLast = -1;

        public LossyRelay(int aFrom, int aTo)
        {
            mTo = aTo;
            mIn = new UdpClient(new IPEndPoint(IPAddress.Loopback, aFrom));
            mThread = new Thread(Run);
            mThread.IsBackground = true;
            mThread.Start();
        }

        private void Run()
        {
            try
            {
                IPEndPoint from = null;
                while (true)
                {
                    byte[] d = mIn.Receive(ref from);
                    int sequence = BitConverter.ToInt32(d, 0);
                    if (Armed && Dropped < 0 && sequence > mLast) Dropped = sequence;
                    if (sequence >= 0) mLast = Math.Max(mLast, sequence);
                    if (sequence != Dropped) mOut.Send(d, d.Length, new IPEndPoint(IPAddress.Loopback, mTo));
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            mIn.Close();
            mOut.Close();
        }
    }
}
