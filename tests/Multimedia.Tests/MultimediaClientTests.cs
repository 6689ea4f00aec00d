using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using EvbeVel;
using SYNEVEL;
using SYNEVEL.FileUtility;
using Xunit;

namespace Multimedia.Tests
{
	public class MultimediaClientTests
	{
		// Two multimedia clients whose packets reach each other as the state core hands them on: in order, on another
		// thread, all in the session "lesson".
		static SYNEVELMultimediaClient[] Pair(params int[] utilities)
		{
			var topology = new SYNEVELUtilityInfoBag();
			foreach (int u in utilities) topology.CMMAdd(new SYNEVELUtilityInfo(u));
			var clients = new[] { new SYNEVELMultimediaClient(), new SYNEVELMultimediaClient() };
			var wire = new BlockingCollection<System.Action>();
			new Thread(() => { foreach (var a in wire.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
			for (int i = 0; i < 2; i++)
			{
				var to = clients[1 - i];
				string from = i == 0 ? "tutor" : "student";
				clients[i].EnumUtility(topology);
				clients[i].m_eSendObject += (c, s, d, p) => { wire.Add(() => to.OnDataReceived(c, "lesson", from, d, p)); return 0; };
			}
			return clients;
		}

		static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mm3-" + name + "-" + System.Guid.NewGuid().ToString("N"))).FullName;

		[Fact]
		public void TheTutorSendsAFileIntoTheStudentsFolderAndTheStudentReadsTheTutorsShare()
		{
			var pair = Pair((int)etUtilType.cam_files);
			SYNEVELMultimediaClient tutor = pair[0], student = pair[1];
			string tutorFolder = Folder("tutor"), studentFolder = Folder("student");
			var events = new BlockingCollection<object[]>();
			student.m_eFileUtilStartTransfer += t => { t.eventTransferEnded += e => events.Add(new object[] { "ended", e.Transfer }); t.Continue(); return 0; };
			student.m_eFileUtilShareListReceived += (c, client, shares) => { events.Add(new object[] { "shares", client, shares }); return 0; };
			student.m_eFileUtilFileListReceived += (c, client, path, files, share) => { events.Add(new object[] { "files", path, files }); return 0; };
			object[] Next(string kind) { object[] e; while (events.TryTake(out e, 15000)) if ((string)e[0] == kind) return e; throw new System.TimeoutException(kind); }
			try
			{
				student.Share("room", "lesson", studentFolder, "inbox", 0);
				tutor.Share("room", "lesson", tutorFolder, "material", 0);
				File.WriteAllText(Path.Combine(tutorFolder, "lesson.txt"), "lesson");
				Thread.Sleep(300);

				tutor.SendFile("room", "lesson", "inbox", Path.Combine(tutorFolder, "lesson.txt"), "127.0.0.1", null);
				Assert.Equal(FileTransferStatus.Completed, ((IFileTransfer)Next("ended")[1]).Status);
				Assert.Equal("lesson", File.ReadAllText(Path.Combine(studentFolder, "lesson.txt")));

				student.ListShares("room", "tutor");
				var shares = Next("shares");
				Assert.Equal("tutor", shares[1]);
				Assert.Equal("material", ((IShareItem[])shares[2]).Single().Name);
				student.ListShareFiles("room", "tutor", "material");
				Assert.Equal("lesson.txt", ((FileInfo[])Next("files")[2]).Single().Name);
			}
			finally
			{
				tutor.CloseFileTransfer();
				student.CloseFileTransfer();
				Directory.Delete(tutorFolder, true);
				Directory.Delete(studentFolder, true);
			}
		}

		[Fact]
		public void TheStreamerUtilityStartsTheLocalStreamerAndHandsOnItsAddress()
		{
			var client = Pair(9)[0];
			client.SetLocalStreamerConfigFilePath(Path.GetTempPath());
			ArrayList servers = null;
			Assert.Equal(0, client.GetServers(ref servers));
			Hashtable stream = null;
			Assert.Equal(0, client.StartStream((Hashtable)servers[0], new Hashtable(), ref stream));
			Assert.EndsWith(":8080", (string)stream[Streamer.Properties.MmsURLIP]);
			client.ReleaseUtility(new SYNEVELUtilityInfoBag { m_ListOfUtilInfos = { new SYNEVELUtilityInfo(9) } });
		}
	

		[Fact]
		public void ClientsConnectByTheServersNameOrAddressAndReachEachOther()
		{
			const string key = "Software\\Pridelio\\Shared components\\Study Server";
			using (var settings = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key))
			{
				settings.SetValue("BroadcastAddress", "127.0.0.1");
				settings.SetValue("BroadcastPort", 26711);
			}
			var server = new Roundabout.ConnectivityServer { ClientListenPort = 26710, BroadcastListenPort = 26711, Name = "Lab 3" };
			server.Start();
			var tutor = new SYNEVELMultimediaClient();
			var student = new SYNEVELMultimediaClient();
			var connected = new CountdownEvent(2);
			tutor.m_eConnected += again => { connected.Signal(); return 0; };
			student.m_eConnected += again => { connected.Signal(); return 0; };
			var received = new BlockingCollection<object[]>();
			student.m_eDataReceived += (from, data) => { received.Add(new object[] { from, data }); return 0; };
			try
			{
				// By name the server finder looks the server up; the port comes from its reply.
				tutor.Connect("Lab 3", "tutor", AddressType.Server_Name);
				student.Connect("127.0.0.1:26710", "student", AddressType.DNS_or_IP);
				Assert.True(connected.Wait(15000));

				SYNEVELClientAddress me = null, them = null;
				tutor.WhoAmI(ref me);
				student.WhoAmI(ref them);
				var to = new SYNEVELAddressBag();
				to.CCMAdd(them);
				tutor.SendDataTo(to, new byte[] { 7, 8, 9 }, 3);

				object[] got;
				Assert.True(received.TryTake(out got, 10000));
				Assert.Equal(me.m_lWsId, ((SYNEVELClientAddress)got[0]).m_lWsId);
				Assert.Equal(new byte[] { 7, 8, 9 }, got[1]);
			}
			finally
			{
				tutor.DisConnect();
				student.DisConnect();
				server.Dispose();
				using (var settings = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key))
					settings.DeleteValue("BroadcastPort", false);
			}
		}
	}
}
