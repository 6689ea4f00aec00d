using System;
using System.Threading;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;

namespace StudyClient
{
	/// <summary>
	/// The classroom's whiteboard and the marker: the words whiteboard and marker; every client reports
	/// when its whiteboard or marker closes.
	/// </summary>
	static class Drawing
	{
		/// <summary>Reports the closing of this machine's whiteboards and marker.</summary>
		public static void Start(StateManager a_IXVIRO, IClassRoom a_Room)
		{
			a_IXVIRO.MultimediaClient.m_eWhiteboardClosed += delegate { Console.WriteLine("Whiteboard closed"); return 0; };
			a_IXVIRO.MultimediaClient.m_eMarkerClosed += delegate { Console.WriteLine("Marker closed"); return 0; };
		}

		/// <summary>Starts a drawing word; false if the word is none of these.</summary>
		public static bool StartActivity(string a_strActivity, string[] a_Args, StateManager a_IXVIRO, IClassRoom a_Room)
		{
			IUser me = null;
			a_IXVIRO.Interface.WhoAmI(ref me);
			switch (a_strActivity)
			{
				case "whiteboard":
					// everyone joins the classroom's whiteboard (a late joiner gets the whole board); the tutor opens it for the others
					a_IXVIRO.WhiteboardOperations.Join(a_Room, a_Room);
					if (me.Type == UserType.Tutor)
					{
						Multimedia.Others(a_IXVIRO, a_Room);
						a_IXVIRO.WhiteboardOperations.Start(a_Room, a_Room);
					}
					return true;
				case "marker":
					// the marker opens over the others' desktops; closed after the seconds given, if any
					int seconds = 0;
					if (a_Args.Length > 0 && !int.TryParse(a_Args[0], out seconds))
					{
						Console.Error.WriteLine("usage: marker [seconds]");
						return true;
					}
					Multimedia.Others(a_IXVIRO, a_Room);
					a_IXVIRO.MarkerOperations.StartMarker(a_Room, me, a_Room);
					if (a_Args.Length > 0)
					{
						Thread end = new Thread(delegate()
						{
							Thread.Sleep(seconds * 1000);
							a_IXVIRO.MarkerOperations.EndMarker(a_Room, me, a_Room);
						});
						end.IsBackground = true;
						end.Start();
					}
					return true;
			}
			return false;
		}
	}
}
