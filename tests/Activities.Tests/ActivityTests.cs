using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvbeVel;
using IXVIRO;
using IXVIRO.Objects;
using RoundTableLogic;
using VocabActivity;
using VocabActivity.Common;
using Xunit;

namespace Activities.Tests
{
	public class ActivityTests
	{
		private static object Field(object a_Object, string a_strName)
		{
			return a_Object.GetType().GetField(a_strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a_Object);
		}

		/// <summary>A setting of the session's audio kept by the audio engine (stand-in) of the manager's machine.</summary>
		private static unsafe object AudioSetting(StateManager a_Manager, string a_strAddress, string a_strName)
		{
			// Mono's reflection misreads a pointer field: the engine's pointer is loaded by IL.
			System.Reflection.Emit.DynamicMethod load = new System.Reflection.Emit.DynamicMethod("engine", typeof(IntPtr), new[] { typeof(CAudioInterface) }, typeof(CAudioInterface));
			System.Reflection.Emit.ILGenerator il = load.GetILGenerator();
			il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
			il.Emit(System.Reflection.Emit.OpCodes.Ldfld, typeof(CAudioInterface).GetField("engine", BindingFlags.Instance | BindingFlags.NonPublic));
			il.Emit(System.Reflection.Emit.OpCodes.Ret);
			IntPtr engine = (IntPtr)load.Invoke(null, new[] { Field(a_Manager.MultimediaClient, "m_Audio") });
			return NativeMethods.GetStreamSetting((EngineCore.AudioEngine*)engine, a_strAddress, a_strName);
		}

		[Fact]
		public void PollQuestionReachesTheStudentAndItsAnswerIsCountedForTheTutor()
		{
			using (TestClassroom c = new TestClassroom(28700))
			{
				PollQuery.Client tutor = new PollQuery.Client(c.Tutor, true, Point.Empty);
				PollQuery.Client student = new PollQuery.Client(c.Student, false, Point.Empty);
				PropertyBag target = new PropertyBag();
				target.SetProperty(PollQuery.Constants.PN_POLLQUERY_TARGET, TestClassroom.Room(c.Tutor));
				c.Tutor.CommonOperations.SetState(TestClassroom.Room(c.Tutor), c.TutorUser, target);

				Form tutorView = TestClassroom.WaitFor(() => (Form)Field(tutor, "withEventsField_m_fTutorView"));
				// A window is ready once Mono has given it its thread, just after its handle: until then InvokeRequired is false and Invoke runs on the caller's thread.
				TestClassroom.WaitFor(() => tutorView.InvokeRequired);
				tutorView.Invoke((MethodInvoker)delegate
				{
					TextBox[] boxes = tutorView.Controls.OfType<TextBox>().ToArray();
					boxes[0].Text = "Largest planet?";
					boxes[1].Text = "Mars";
					boxes[3].Text = "Jupiter";
					tutorView.Controls.OfType<Button>().First(b => b.Text == "Send").PerformClick();
				});

				Form studentView = TestClassroom.WaitFor(() => (Form)Field(student, "withEventsField_m_fStudentView"));
				TestClassroom.WaitFor(() => studentView.InvokeRequired && (bool)studentView.Invoke((Func<bool>)(() => studentView.Controls.OfType<CmdButton.CmdButton>().Any())));
				studentView.Invoke((MethodInvoker)delegate
				{
					RadioButton[] choices = studentView.Controls.OfType<RadioButton>().ToArray();
					Assert.Equal(new[] { "A        Mars", "C        Jupiter" }, choices.Select(r => r.Text));
					choices[1].Checked = true;
					studentView.GetType().GetMethod("btnSend_ButtonMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(studentView, new object[] { null });
				});

				// Choice B is left blank: the tutor's view counts the answer for C (its count labels stand after each choice's box).
				TestClassroom.WaitFor(() => (bool)tutorView.Invoke((Func<bool>)(() => tutorView.Controls.OfType<Label>().Any(l => l.Text == "1" && l.Top == tutorView.Controls.OfType<TextBox>().ElementAt(3).Top + 2))));
				studentView.Invoke((MethodInvoker)studentView.Close);
				tutorView.Invoke((MethodInvoker)tutorView.Close);
			}
		}

		[Fact]
		public void RoundTableParticipantAsksForTheFloorIsGivenItAndChats()
		{
			using (TestClassroom c = new TestClassroom(28700, etUtilType.SYNEVEL_UTIL_AUDIO))
			{
				RoundTable tutor = new RoundTable(c.Tutor, true);
				RoundTable student = new RoundTable(c.Student, false);
				IClassRoom room = TestClassroom.Room(c.Tutor);
				Conference conference = new Conference(room, RoundTableLogic.Constants.ConferencePrefix + room.Name);
				conference.Participants.Add(new Participant(room.UserListInterface.GetUserInterface(c.TutorUser)));
				conference.Participants.Add(new Participant(room.UserListInterface.GetUserInterface(c.StudentUser)));
				tutor.Conferences.Add(conference);

				Conference studentConference = TestClassroom.WaitFor(() => student.Conferences.Count == 1 && student.Conferences[0].Participants.Count == 2 ? student.Conferences[0] : null);
				Assert.Equal(Roles.Master, studentConference.Participants.Get(c.TutorUser).Role);
				student.AskForFloor();
				Participant asking = conference.Participants.Get(c.StudentUser);
				TestClassroom.WaitFor(() => asking.AudioMode == AudioModes.AskingForFloor);
				TestClassroom.WaitFor(() => true.Equals(AudioSetting(c.Student, conference.Session.SessionId, "MicMute")));

				// The floor unblocks the speaker's sending in the audio engine of its machine.
				conference.SetActiveSpeaker(asking, true);
				TestClassroom.WaitFor(() => studentConference.Participants.Get(c.StudentUser).AudioMode == AudioModes.Speaking);
				TestClassroom.WaitFor(() => false.Equals(AudioSetting(c.Student, conference.Session.SessionId, "MicMute")));
				studentConference.SendMessage("hello");
				TestClassroom.WaitFor(() => conference.ChatItems.Any(i => i.Message == "hello"));
				Assert.Equal(c.StudentUser, conference.ChatItems.Single().Participant.User);

				// Taken out of the list (as one who leaves), the participant is reported once and its changes no more.
				int removals = 0, modes = 0;
				conference.OnParticipantChanged += delegate(object s, ParticipantChangedEventArgs p) { removals += p.Added ? 0 : 1; };
				conference.OnParticipantAudioModeChanged += delegate { modes++; };
				Participant left = new Participant(room.UserListInterface.GetUserInterface(c.StudentUser));
				conference.Participants.Remove(left);
				conference.Participants.Remove(left);
				asking.AudioMode = AudioModes.Silent;
				Assert.Equal(new[] { 1, 0 }, new[] { removals, modes });
			}
		}

		[Fact]
		public void VocabularyTestOfRandomWordsIsAnsweredAndMarkedPerWord()
		{
			using (TestClassroom c = new TestClassroom(28700))
			{
				VocabTeacherSide teacher = new VocabTeacherSide(c.Tutor.Interface);
				VocabStudentSide student = new VocabStudentSide(c.Student.Interface);
				TestInfo info = Storing.LoadFromString("@title=Animals\n@random=2\ndog=Hund\ncat=Katze\nbird=Vogel\n");
				teacher.Start(TestClassroom.Room(c.Tutor), TestClassroom.Room(c.Tutor), info);

				TesterForm test = TestClassroom.WaitFor(() => (TesterForm)Field(student, "form_test"));
				TestClassroom.WaitFor(() => test.InvokeRequired);
				string[] asked = null;
				test.Invoke((MethodInvoker)delegate
				{
					DataGridView words = test.Controls.OfType<DataGridView>().Single();
					asked = words.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
					words.Rows[0].Cells[1].Value = info.Words.First(w => w.Vocab == asked[0]).Answers[0];
					words.Rows[1].Cells[1].Value = "wrong";
					test.Close();
				});
				Assert.Equal(2, asked.Length);

				// The tutor's results: the student's two words and a blank row; the blank row can't be marked.
				IList sessions = (IList)Field(teacher, "list_start");
				ResultsForm results = (ResultsForm)sessions[0].GetType().GetField("Form").GetValue(sessions[0]);
				DataGridView grid = (DataGridView)Field(results, "listResult");
				TestClassroom.WaitFor(() => results.InvokeRequired && results.Visible && (int)results.Invoke((Func<int>)(() => grid.Rows.Count)) == 3);
				results.Invoke((MethodInvoker)delegate
				{
					Assert.Equal(new[] { "student", "1/2", "" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
					Assert.Equal(asked, grid.Rows.Cast<DataGridViewRow>().Take(2).Select(r => (string)r.Cells[1].Value));
					grid.CurrentCell = grid[0, 2];
					Assert.False(((Button)Field(results, "buttonSwitchAnswer")).Enabled);
				});
				teacher.Close();
				student.Close();
			}
		}

		[Fact]
		public void SavedWordListLoadsBackWithItsTitleTimeAndInstructions()
		{
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vocab-" + Guid.NewGuid().ToString("N") + ".txt");
			try
			{
				TestInfo info = Storing.LoadFromString("@title=Animals = Tiere\n@instructions begin\nTranslate the words.\n@instructions end\ndog=Hund\n");
				info.Time = TimeSpan.FromSeconds(90.5);
				Storing.Save(file, info);
				TestInfo loaded = Storing.Load(file);
				Storing.Save(file, loaded);
				loaded = Storing.Load(file);
				Assert.Equal("Animals = Tiere", loaded.Name);
				Assert.Equal(TimeSpan.FromSeconds(90), loaded.Time);
				Assert.Equal("Translate the words.\r\n", loaded.Instructions);
				Assert.Equal("Hund", loaded.Words.Single().Answers.Single());
			}
			finally
			{
				System.IO.File.Delete(file);
			}
		}
	}
}
