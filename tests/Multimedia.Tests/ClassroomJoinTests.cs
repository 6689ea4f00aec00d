using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EvbeVel;
using IXVIRO;
using IXVIRO.Objects;
using SYNEVEL.FileUtility;
using Xunit;

namespace Multimedia.Tests
{
	// The tutor and the students of a TestClassroom, whose multimedia clients run the file and workstation utilities.
	// Multicast transfers all receive on port 6131 and tell theirs apart by ids that each sender counts from 0: one at a time.
	[Collection("File transfers")]
	public class ClassroomJoinTests : IDisposable
	{
		readonly TestClassroom c = new TestClassroom(28900, etUtilType.SYNEVEL_UTIL_FILE, etUtilType.SYNEVEL_UTIL_WORKSTATION);
		readonly string folder = Path.Combine(Path.GetTempPath(), "mm-join-" + Guid.NewGuid().ToString("N"));

		public ClassroomJoinTests()
		{
			Directory.CreateDirectory(folder);
		}

		[Fact]
		public void AFileSentToTheClassroomArrivesInEachStudentsShareAndTheShareListsReachTheAsker()
		{
			c.JoinSecondStudent();
			List<string> arrivals = new List<string>();
			foreach (StateManager student in new[] { c.Student, c.SecondStudent })
			{
				IClassRoom room = TestClassroom.Room(student);
				string inbox = Directory.CreateDirectory(Path.Combine(folder, "inbox" + arrivals.Count)).FullName;
				student.FileOperations.Share(room, room, inbox, "inbox", 0);
				// The file utility registers a share on the thread pool.
				TestClassroom.WaitFor(() => student.MultimediaClient.GetLocalShare(room, room, "inbox"));
				student.MultimediaClient.m_eFileUtilStartTransfer += t => { t.Continue(); return 0; };
				arrivals.Add(Path.Combine(inbox, "lesson.txt"));
			}
			string lesson = Path.Combine(folder, "lesson.txt");
			File.WriteAllText(lesson, "hello student");

			c.Tutor.FileOperations.Send(c.TutorRoom, c.TutorRoom, lesson, "inbox", null);
			foreach (string arrived in arrivals)
			{
				TestClassroom.WaitFor(() => File.Exists(arrived) && new FileInfo(arrived).Length == 13);
				Thread.Sleep(200);
				Assert.Equal("hello student", File.ReadAllText(arrived));
			}

			// The tutor asks the student's machine for its shares and gets them from the student.
			IShareItem[] shares = null;
			object sender = null;
			c.Tutor.MultimediaClient.m_eFileUtilShareListReceived += (room, client, list) => { sender = client; shares = list; return 0; };
			c.Tutor.FileOperations.ListShares(c.TutorRoom, c.StudentUser);
			TestClassroom.WaitFor(() => shares != null);
			Assert.Equal(c.StudentUser, sender);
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

			Assert.True(c.Tutor.WorkstationOperations.OpenDocument(c.TutorRoom, c.TutorRoom, document, properties));
			TestClassroom.WaitFor(() => File.Exists(opened));
			Thread.Sleep(1000);
			Assert.Single(File.ReadAllLines(opened));
		}

		public void Dispose()
		{
			c.Dispose();
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}
	}
}
