using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EvbeVel;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;
using Roundabout;
using SYNEVEL.FileUtility;
using Xunit;

namespace Multimedia.Tests
{
	// A Roundabout server with its administrator, and a tutor's and a student's state manager whose
	// multimedia clients run the file and workstation utilities, joined to one classroom on 127.0.0.1.
	public class ClassroomJoinTests : IDisposable
	{
		static int s_iNextPort = 28900;
		readonly ConnectivityServer server = new ConnectivityServer();
		readonly List<StateManager> managers = new List<StateManager>();
		readonly string folder = Path.Combine(Path.GetTempPath(), "mm-join-" + Guid.NewGuid().ToString("N"));
		readonly StateManager tutor, student;
		IClassRoom tutorRoom, studentRoom;

		public ClassroomJoinTests()
		{
			int port = Interlocked.Add(ref s_iNextPort, 2);
			server.ClientListenPort = port;
			server.BroadcastListenPort = port + 1;
			server.Start();
			Connect(UserType.Administrator, port, null);
			tutor = Connect(UserType.Tutor, port, "tutor");
			student = Connect(UserType.Student, port, "student");
			Wait(() => (tutorRoom = tutor.Interface.GetClassRoomInterface("room")) != null && tutorRoom.UserListInterface.Count == 2
				&& (studentRoom = student.Interface.GetClassRoomInterface("room")) != null && studentRoom.UserListInterface.Count == 2);
			Directory.CreateDirectory(folder);
		}

		StateManager Connect(UserType a_Type, int a_iPort, string a_strName)
		{
			SYNEVELUtilityInfoBag topology = new SYNEVELUtilityInfoBag();
			topology.CMMAdd(new SYNEVELUtilityInfo((int)etUtilType.SYNEVEL_UTIL_FILE));
			topology.CMMAdd(new SYNEVELUtilityInfo((int)etUtilType.SYNEVEL_UTIL_WORKSTATION));
			StateManager manager = new StateManager();
			manager.Initialize(a_strName == null ? null : topology, false);
			manager.Interface.Connect(a_Type, "127.0.0.1:" + a_iPort, true);
			if (a_strName != null)
				manager.CommonOperations.JoinClassRoom("room", new PropertyBag());
			managers.Add(manager);
			return manager;
		}

		static void Wait(Func<bool> a_Condition)
		{
			for (DateTime end = DateTime.Now.AddSeconds(15); !a_Condition(); Thread.Sleep(50))
				Assert.True(DateTime.Now < end, "timed out");
		}

		[Fact]
		public void AFileSentToTheClassroomArrivesInTheStudentsShareAndTheShareListsReachTheAsker()
		{
			string inbox = Directory.CreateDirectory(Path.Combine(folder, "inbox")).FullName;
			student.FileOperations.Share(studentRoom, studentRoom, inbox, "inbox", 0);
			student.MultimediaClient.m_eFileUtilStartTransfer += t => { t.Continue(); return 0; };
			string lesson = Path.Combine(folder, "lesson.txt");
			File.WriteAllText(lesson, "hello student");

			tutor.FileOperations.Send(tutorRoom, tutorRoom, lesson, "inbox", null);
			string arrived = Path.Combine(inbox, "lesson.txt");
			Wait(() => File.Exists(arrived) && new FileInfo(arrived).Length == 13);
			Thread.Sleep(200);
			Assert.Equal("hello student", File.ReadAllText(arrived));

			// The tutor asks the student's machine for its shares and gets them from the student.
			IShareItem[] shares = null;
			object sender = null;
			tutor.MultimediaClient.m_eFileUtilShareListReceived += (room, client, list) => { sender = client; shares = list; return 0; };
			IUser me = null;
			student.Interface.WhoAmI(ref me);
			tutor.FileOperations.ListShares(tutorRoom, me);
			Wait(() => shares != null);
			Assert.Equal(me, sender);
			Assert.Equal("inbox", Assert.Single(shares).Name);
		}

		[Fact]
		public void ADocumentOpenedForTheClassroomOpensOnTheStudentsMachineOnly()
		{
			// Without a desktop the shell runs an executable document itself.
			string opened = Path.Combine(folder, "opened");
			string document = Path.Combine(folder, "lesson.sh");
			File.WriteAllText(document, "#!/bin/sh\necho $$ >> " + opened + "\n");
			Process.Start("chmod", "+x " + document).WaitForExit();
			PropertyBag properties = new PropertyBag();
			properties.SetProperty(EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE, EvbeVelDefs.RROBJ_DOCSTATE_NAME_OPENED);

			Assert.True(tutor.WorkstationOperations.OpenDocument(tutorRoom, tutorRoom, document, properties));
			Wait(() => File.Exists(opened));
			Thread.Sleep(1000);
			Assert.Single(File.ReadAllLines(opened));
		}

		public void Dispose()
		{
			foreach (StateManager manager in managers)
				manager.Interface.Shutdown();
			server.Dispose();
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}
	}
}
