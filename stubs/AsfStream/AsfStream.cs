// Stand-in for the Windows Media encoder behind the local video streamer (capture device -> ASF stream served over
// MMS/HTTP). No capture card or encoder exists here: there is one stand-in capture device, and a streamer only keeps
// its settings file and its port; its address is the mms URL of this machine and that port.
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace AsfStream
{
	public class VideoCapture
	{
		public static ArrayList VideoDevices
		{
			get { return new ArrayList { "Video capture (stand-in)" }; }
		}
	}

	public class Streamer
	{
		public readonly string ConfigFile;
		public readonly int Port;

		public Streamer(string a_ConfigFile, int a_VideoDevice, int a_Port)
		{
			ConfigFile = a_ConfigFile;
			Port = a_Port;
		}

		public void Start() { }

		public void Stop() { }

		public string GetMmsURLIP()
		{
			string ip = "127.0.0.1";
			foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
				if (address.AddressFamily == AddressFamily.InterNetwork)
				{
					ip = address.ToString();
					break;
				}
			return "mms://" + ip + ":" + Port;
		}
	}

	public class StreamerContainer
	{
		public readonly Streamer Streamer;

		public StreamerContainer(Streamer a_Streamer) { Streamer = a_Streamer; }
	}

	public class StreamSettingsForm : Form
	{
		public StreamSettingsForm(StreamerContainer a_Container)
		{
			Text = "Stream settings";
			Controls.Add(new Label { Dock = DockStyle.Fill, Text = a_Container.Streamer.ConfigFile + "\n" + a_Container.Streamer.GetMmsURLIP() });
		}
	}
}
