using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvbeVel;
using SYNEVEL.FileUtility;

namespace Multimedia.Tests
{
	// Carries the file utilities' packets between peers the way the connection does: in order, on another thread.
	class Classroom : IDisposable
	{
		public const string Room = "room", Session = "lesson";
		readonly Dictionary<string, Peer> peers = new Dictionary<string, Peer>();
		readonly BlockingCollection<Action> wire = new BlockingCollection<Action>();
		readonly Thread thread;

		public Classroom() { thread = new Thread(() => { foreach (var a in wire.GetConsumingEnumerable()) a(); }) { IsBackground = true }; thread.Start(); }

		public Peer Join(string name) => peers[name] = new Peer(this, name);

		// "all" reaches every other peer, a name reaches that peer; all packets belong to one session.
		internal void Send(string from, object to, byte[] data)
		{
			foreach (var p in peers.Values)
				if (p.Name != from && (to.Equals("all") || to.Equals(p.Name)))
					wire.Add(() => p.Files.PassData(Room, Session, from, data));
		}

		public void Dispose()
		{
			foreach (var p in peers.Values) p.Files.Close();
			wire.CompleteAdding();
			foreach (var p in peers.Values) try { Directory.Delete(p.Folder, true); } catch (IOException) { }
		}
	}

	class Peer : IFileUtilOwner
	{
		readonly Classroom room;
		public readonly string Name;
		public readonly IFileUtil Files;
		public readonly string Folder;
		public readonly BlockingCollection<object[]> Events = new BlockingCollection<object[]>();
		public Action<IFileTransfer> OnTransfer;

		public Peer(Classroom a_Room, string a_Name)
		{
			room = a_Room; Name = a_Name;
			Folder = Path.Combine(Path.GetTempPath(), "mm-" + a_Name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Files = new IFileUtil(this);
		}

		public string File(string name, string text = null)
		{
			string path = Path.Combine(Folder, name);
			if (text != null) System.IO.File.WriteAllText(path, text);
			return path;
		}

		// The folder watcher polls every 10 s; tests shorten that.
		public void PollEvery(int ms)
		{
			var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			object manager = typeof(IFileUtil).GetField("m_Manager", flags).GetValue(Files);
			object watcher = manager.GetType().GetField("m_FolderWatcher", flags).GetValue(manager);
			watcher.GetType().GetProperty("Interval").SetValue(watcher, ms);
		}

		public object[] Next(string kind, int ms = 15000)
		{
			object[] e;
			while (Events.TryTake(out e, ms))
				if ((string)e[0] == kind) return e;
			throw new TimeoutException(Name + ": no " + kind);
		}

		public int SendData(object a_pClassRoom, object a_pTo, object a_pData, string a_strPacketClass) { room.Send(Name, a_pTo, (byte[])a_pData); return 0; }
		public void OnFolderUpdated(object a_Classroom, object a_Sender, string a_Path, bool a_IsShare) => Events.Add(new object[] { "updated", a_Sender, a_Path, a_IsShare });
		public void OnFolderShare(object a_Share, bool a_Removed) => Events.Add(new object[] { "share", a_Share, a_Removed });
		public void OnFileListReceived(object a_Classroom, object a_Client, string a_Path, object[] a_Files, bool a_IsShare) => Events.Add(new object[] { "files", a_Client, a_Path, a_Files, a_IsShare });
		public void OnShareListReceived(object a_Classroom, object a_Client, object[] a_Shares) => Events.Add(new object[] { "shares", a_Client, a_Shares });
		public void OnStartTransfer(object a_Transfer)
		{
			var t = (IFileTransfer)a_Transfer;
			t.eventTransferEnded += e => Events.Add(new object[] { "ended", e.Transfer });
			Events.Add(new object[] { "start", t });
			OnTransfer?.Invoke(t);
		}
	}
}
