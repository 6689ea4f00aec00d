using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvbeVel;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;
using SYNEVEL;
using SYNEVEL.FileUtility;

namespace StudyClient
{
	/// <summary>
	/// The multimedia client's utilities as the client runs them: every client receives files into its
	/// folder's share; the activities' words send, share, list and open.
	/// </summary>
	static class Multimedia
	{
		/// <summary>The utilities of the client's topology.</summary>
		public static readonly etUtilType[] Utilities = { etUtilType.SYNEVEL_UTIL_AUDIO, etUtilType.SYNEVEL_UTIL_FILE, etUtilType.SYNEVEL_UTIL_SCREEN_SERVER,
			etUtilType.SYNEVEL_UTIL_SCREEN_CLIENT, etUtilType.SYNEVEL_UTIL_MARKER, etUtilType.SYNEVEL_UTIL_WORKSTATION,
			etUtilType.SYNEVEL_UTIL_PLAYER, etUtilType.SYNEVEL_UTIL_STREAMER, etUtilType.SYNEVEL_UTIL_WHITEBOARD };

		/// <summary>The share that files sent to a user arrive in.</summary>
		public const string Inbox = "inbox";

		/// <summary>Shares the user's folder (~/Study/&lt;user&gt;) as the inbox and reports what the file utility does.</summary>
		public static void Start(StateManager a_IXVIRO, IClassRoom a_Room, string a_strUser)
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Study", a_strUser);
			Directory.CreateDirectory(folder);
			a_IXVIRO.FileOperations.Share(a_Room, a_Room, folder, Inbox, 0);
			SYNEVELMultimediaClient client = a_IXVIRO.MultimediaClient;
			client.m_eFileUtilStartTransfer += delegate(IFileTransfer transfer)
			{
				transfer.eventTransferEnded += delegate { Console.WriteLine("Transfer of " + transfer.Filename + " ended: " + transfer.Status + " " + transfer.Error); };
				transfer.Continue();
				return 0;
			};
			client.m_eFileUtilShareListReceived += delegate(object a_Classroom, object a_Client, IShareItem[] a_Shares)
			{
				foreach (IShareItem share in a_Shares)
				{
					Console.WriteLine("Share: " + share.Name);
					a_IXVIRO.FileOperations.ListShareFiles(a_Room, (IItem)a_Client, share.Name);
				}
				return 0;
			};
			client.m_eFileUtilFileListReceived += delegate(object a_Classroom, object a_Client, string a_Path, FileInfo[] a_Files, bool a_IsShare)
			{
				foreach (FileInfo file in a_Files)
					Console.WriteLine(a_Path + ": " + file.Name);
				return 0;
			};
		}

		/// <summary>Starts a multimedia word; false if the word is none of these.</summary>
		public static bool StartActivity(string a_strActivity, string[] a_Args, StateManager a_IXVIRO, IClassRoom a_Room)
		{
			switch (a_strActivity)
			{
				case "sendfile":
					if (!File.Exists(a_Args[0]))
					{
						Console.Error.WriteLine("No such file: " + a_Args[0]);
						return true;
					}
					Others(a_IXVIRO, a_Room);
					a_IXVIRO.FileOperations.Send(a_Room, a_Room, Path.GetFullPath(a_Args[0]), Inbox, null);
					return true;
				case "share":
					a_IXVIRO.FileOperations.Share(a_Room, a_Room, Path.GetFullPath(a_Args[0]), Path.GetFileName(Path.GetFullPath(a_Args[0])), 0);
					return true;
				case "shares":
					foreach (IUser user in Others(a_IXVIRO, a_Room))
						a_IXVIRO.FileOperations.ListShares(a_Room, user);
					return true;
				case "document":
					Others(a_IXVIRO, a_Room);
					PropertyBag opened = new PropertyBag();
					opened.SetProperty(EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE, EvbeVelDefs.RROBJ_DOCSTATE_NAME_OPENED);
					a_IXVIRO.WorkstationOperations.OpenDocument(a_Room, a_Room, Path.GetFullPath(a_Args[0]), opened);
					return true;
				case "streamer":
					SYNEVELMultimediaClient client = a_IXVIRO.MultimediaClient;
					ArrayList servers = null;
					Hashtable stream = null;
					client.SetLocalStreamerConfigFilePath(Path.GetTempPath());
					client.GetServers(ref servers);
					Console.WriteLine(client.StartStream((Hashtable)servers[0], new Hashtable(), ref stream) == 0 ? "Streaming at " + stream[Streamer.Properties.MmsURLIP] : "The streamer did not start");
					return true;
			}
			return false;
		}

		/// <summary>The other users of the classroom, once there is one.</summary>
		internal static List<IUser> Others(StateManager a_IXVIRO, IClassRoom a_Room)
		{
			IUser me = null;
			a_IXVIRO.Interface.WhoAmI(ref me);
			List<IUser> others = new List<IUser>();
			while (others.Count == 0)
			{
				Thread.Sleep(500);
				for (int i = 0; i < a_Room.UserListInterface.Count; i++)
				{
					if (!a_Room.UserListInterface.GetUserInterface(i).Equals(me))
						others.Add(a_Room.UserListInterface.GetUserInterface(i));
				}
			}
			return others;
		}
	}
}
