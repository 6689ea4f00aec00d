using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using EvbeVel;
using IXVIRO;
using IXVIRO.Objects;
using ScreenTransfer;

namespace StudyClient
{
	/// <summary>
	/// The screen transfer as the client runs it: every client shows a screen sent to it in a window;
	/// the tutor's words send its screen to the classroom and have the students' thumbnails sent to it.
	/// </summary>
	static class Screens
	{
		static Form s_Form;
		static ScreenView s_View;

		/// <summary>Gives the screen transfers to this machine a view, in a window made on this (the windows') thread.</summary>
		public static void Start(StateManager a_IXVIRO, IClassRoom a_Room)
		{
			s_Form = new Form();
			s_Form.StartPosition = FormStartPosition.Manual;
			s_Form.Bounds = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
			s_View = new ScreenView();
			s_View.Dock = DockStyle.Fill;
			s_Form.Controls.Add(s_View);
			IntPtr handle = s_Form.Handle;
			a_IXVIRO.MultimediaClient.m_eScreenTransferStart += delegate(SYNEVELClientAddress a_Sender, ref ScreenView a_View)
			{
				s_Form.Invoke((MethodInvoker)delegate
				{
					s_Form.Text = "Screen of " + a_Sender.m_cstrDomain;
					s_Form.Show();
				});
				Console.WriteLine("Showing the screen of " + a_Sender.m_cstrDomain);
				a_View = s_View;
				return 0;
			};
		}

		/// <summary>Starts a screen word; false if the word is none of these.</summary>
		public static bool StartActivity(string a_strActivity, string[] a_Args, StateManager a_IXVIRO, IClassRoom a_Room)
		{
			IUser me = null;
			switch (a_strActivity)
			{
				case "screen":
					// to a multicast group, or to one address (a student on this machine by default)
					string address = a_Args.Length > 0 ? a_Args[0] : "127.0.0.1";
					IPAddress ip;
					if (!IPAddress.TryParse(address, out ip))
					{
						Console.Error.WriteLine("usage: screen [group|address]");
						return true;
					}
					byte first = ip.GetAddressBytes()[0];
					PropertyBag properties = new PropertyBag();
					properties.SetProperty(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_IP, address);
					properties.SetProperty(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_TYPE, first >= 224 && first <= 239
						? EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_TYPE_MULTICAST : EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_TYPE_UNICAST);
					a_IXVIRO.Interface.WhoAmI(ref me);
					Multimedia.Others(a_IXVIRO, a_Room);
					Console.WriteLine("Screen transfer to " + address + ": " + a_IXVIRO.ScreenOperations.StartScreenTransfer(a_Room, me, a_Room, properties, properties));
					return true;
				case "thumbnails":
					a_IXVIRO.MultimediaClient.m_eThumbnailReceived += delegate(object a_Classroom, object a_Sender, Bitmap a_Thumb)
					{
						Console.WriteLine("Thumbnail of " + a_Room.UserListInterface.GetUserInterface((IUser)a_Sender).StateListInterface.GetProperty("name") + ": " + a_Thumb.Width + "x" + a_Thumb.Height);
						return 0;
					};
					a_IXVIRO.Interface.WhoAmI(ref me);
					Multimedia.Others(a_IXVIRO, a_Room);
					a_IXVIRO.ScreenOperations.StartThumbnailTransfer(a_Room, a_Room, me);
					return true;
			}
			return false;
		}
	}
}
