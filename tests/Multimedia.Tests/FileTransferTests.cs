using System.IO;
using System.Linq;
using SYNEVEL.FileUtility;
using Xunit;

namespace Multimedia.Tests
{
	// Multicast transfers all receive on port 6131 and tell theirs apart by ids that each sender counts from 0: one at a time.
	[Collection("File transfers")]
	public class FileTransferTests
	{
		static string Text(int kb) => string.Concat(Enumerable.Range(0, kb * 64).Select(i => i.ToString("D15") + "\n"));

		[Fact]
		public void TutorSendsAFileIntoTheStudentsSharedFolderOverTcp()
		{
			using (var room = new Classroom())
			{
				var tutor = room.Join("tutor");
				var student = room.Join("student");
				student.Files.Share(Classroom.Room, Classroom.Session, student.Folder, "inbox", 0);
				student.Next("share");
				student.OnTransfer = t => t.Continue();
				string text = Text(200);

				tutor.Files.Send(Classroom.Room, "all", "inbox", tutor.File("lesson.txt", text), "127.0.0.1", "tag");

				var transfer = (IFileTransfer)student.Next("ended")[1];
				Assert.Equal(FileTransferStatus.Completed, transfer.Status);
				Assert.Equal(text, File.ReadAllText(student.File("lesson.txt")));
			}
		}
	

		[Fact]
		public void StudentGetsAFileFromTheTutorsShareOverMulticast()
		{
			using (var room = new Classroom())
			{
				var tutor = room.Join("tutor");
				var student = room.Join("student");
				tutor.Files.Share(Classroom.Room, Classroom.Session, tutor.Folder, "material", 0);
				tutor.Next("share");
				string text = Text(50);
				tutor.File("words.txt", text);
				string saveTo = student.File("copy.txt");
				student.OnTransfer = t => { t.SaveTo = new FileStream(saveTo, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite); t.Continue(); };

				student.Files.Get(Classroom.Room, "tutor", "material", "words.txt", "239.255.42.99", null);

				var transfer = (IFileTransfer)student.Next("ended")[1];
				Assert.Equal(FileTransferStatus.Completed, transfer.Status);
				Assert.Equal(text, File.ReadAllText(saveTo));
			}
		}
	

		[Fact]
		public void StudentListsTheTutorsSharesAndTheFilesOfOne()
		{
			using (var room = new Classroom())
			{
				var tutor = room.Join("tutor");
				var student = room.Join("student");
				tutor.File("a.txt", "a");
				tutor.File("b.txt", "b");
				tutor.Files.Share(Classroom.Room, Classroom.Session, tutor.Folder, "material", 0);
				tutor.Next("share");

				student.Files.GetShareList(Classroom.Room, "tutor");
				var shares = student.Next("shares");
				Assert.Equal("tutor", shares[1]);
				Assert.Equal(new[] { "material" }, ((object[])shares[2]).Select(x => ((IShareItem)x).Name));

				student.Files.GetShareFileList(Classroom.Room, "tutor", "material");
				var files = student.Next("files");
				Assert.Equal("material", files[2]);
				Assert.True((bool)files[4]);
				Assert.Equal(new[] { "a.txt", "b.txt" }, ((object[])files[3]).Select(x => ((FileInfo)x).Name).OrderBy(x => x));
			}
		}

		[Fact]
		public void AWatchedShareTellsItsListenersWhenItsFilesChange()
		{
			using (var room = new Classroom())
			{
				var tutor = room.Join("tutor");
				var student = room.Join("student");
				tutor.Files.Share(Classroom.Room, Classroom.Session, tutor.Folder, "material", 0);
				tutor.Next("share");
				tutor.Files.WatchFolder(Classroom.Room, Classroom.Session, "material");
				tutor.PollEvery(100);

				student.Files.GetShareFileList(Classroom.Room, "tutor", "material");
				var first = student.Next("updated");
				Assert.Equal(new object[] { "tutor", "material", true }, first.Skip(1));
				tutor.File("new.txt", "n");
				student.Next("updated");
			}
		}
	

		[Fact]
		public void AListenerLeavingOneWatchedShareKeepsTheOthersWatched()
		{
			using (var room = new Classroom())
			{
				var tutor = room.Join("tutor");
				var student = room.Join("student");
				string extra = Directory.CreateDirectory(Path.Combine(tutor.Folder, "extra")).FullName;
				tutor.Files.Share(Classroom.Room, Classroom.Session, tutor.Folder, "material", 0);
				tutor.Next("share");
				tutor.Files.Share(Classroom.Room, Classroom.Session, extra, "extra", 0);
				tutor.Next("share");
				tutor.Files.WatchFolder(Classroom.Room, Classroom.Session, "material");
				tutor.Files.WatchFolder(Classroom.Room, Classroom.Session, "extra");
				tutor.PollEvery(100);
				tutor.Files.ListenFolder(Classroom.Room, Classroom.Session, "student", "material");
				tutor.Files.ListenFolder(Classroom.Room, Classroom.Session, "student", "extra");
				var seen = new[] { student.Next("updated")[2], student.Next("updated")[2] };
				Assert.Equal(new[] { "extra", "material" }, seen.Cast<string>().OrderBy(x => x));

				tutor.Files.RemoveListenFolder(Classroom.Room, Classroom.Session, "student", "extra");
				tutor.File("new.txt", "n");
				Assert.Equal("material", student.Next("updated", 5000)[2]);
			}
		}

		[Fact]
		public void AFileOutsideTheShareIsRefusedAndTheRefusalDeletesNothingOnTheStudentsSide()
		{
			using (var room = new Classroom())
			{
				var tutor = room.Join("tutor");
				var student = room.Join("student");
				string share = Directory.CreateDirectory(Path.Combine(tutor.Folder, "share")).FullName;
				File.WriteAllText(Path.Combine(share, "ok.txt"), "ok");
				tutor.File("secret.txt", "secret");
				tutor.Files.Share(Classroom.Room, Classroom.Session, share, "material", 0);
				tutor.Next("share");
				string mine = Path.GetFullPath("secret.txt");
				File.WriteAllText(mine, "mine");
				student.OnTransfer = t => { t.SaveTo = new FileStream(student.File(t.Filename), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite); t.Continue(); };
				try
				{
					student.Files.Get(Classroom.Room, "tutor", "material", "../secret.txt", "127.0.0.1", null);
					student.Files.Get(Classroom.Room, "tutor", "material", "secret.txt", "127.0.0.1", null);
					System.Threading.Thread.Sleep(500);
					student.Files.Get(Classroom.Room, "tutor", "material", "ok.txt", "127.0.0.1", null);

					Assert.Equal("ok.txt", ((IFileTransfer)student.Next("start")[1]).Filename);
					student.Next("ended");
					Assert.False(File.Exists(student.File("secret.txt")));
					Assert.Equal("mine", File.ReadAllText(mine));
				}
				finally
				{
					File.Delete(mine);
				}
			}
		}

		[Fact]
		public void AFileSentOutsideAnyShareArrivesByItsNameAloneForTheStudentToPlace()
		{
			using (var room = new Classroom())
			{
				var tutor = room.Join("tutor");
				var student = room.Join("student");
				string notes = tutor.File("notes.txt", "the tutor's notes");
				student.OnTransfer = t => t.Continue();
				// A sender that names the file by its whole path.
				var packet = new RawPacket();
				packet.Add(new RawPacket.Property(2, 0));
				packet.Add(new RawPacket.Property(0, 1));
				packet.Add(new RawPacket.Property(5, (int)FileTransferType.Send));
				packet.Add(new RawPacket.Property(4, notes));
				packet.Add(new RawPacket.Property(6, 17));
				packet.Add(new RawPacket.Property(14, "127.0.0.1"));

				student.Files.PassData(Classroom.Room, Classroom.Session, "tutor", packet.Data);

				Assert.Equal("notes.txt", ((IFileTransfer)student.Next("start")[1]).Filename);
				Assert.Equal(FileTransferError.StreamNotSet, ((IFileTransfer)student.Next("ended")[1]).Error);
				Assert.Equal("the tutor's notes", File.ReadAllText(notes));
			}
		}

		[Fact]
		public void TheTrackerReportsTheGapsBetweenOverlappingPiecesInAWindow()
		{
			var tracker = new TransferTracker(100);
			tracker.Add(50, 10);
			tracker.Add(0, 20);
			tracker.Add(10, 15);
			tracker.Add(0, 5);
			string Gaps(System.Collections.ArrayList l) => string.Join(" ", l.Cast<Missing>().Select(m => m.Pos + "+" + m.Len));
			Assert.Equal("25+25 60+40", Gaps(tracker.GetMissing()));
			Assert.Equal("30+20 60+10", Gaps(tracker.GetMissing(30, 40)));
			Assert.Equal("", Gaps(tracker.GetMissing(52, 5)));
		}
	}
}
