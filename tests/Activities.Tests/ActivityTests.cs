using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;
using Roundabout;
using RoundTableLogic;
using VocabActivity;
using VocabActivity.Common;
using Xunit;

namespace Activities.Tests
{
	/// <summary>A Roundabout server with its administrator, and a tutor and a student in one classroom, on 127.0.0.1.</summary>
	public class Classroom : IDisposable
	{
		private static int s_iNextPort = 28700;
		private readonly ConnectivityServer m_Server = new ConnectivityServer();
		private readonly StateManager m_Administrator;
		public readonly StateManager Tutor, Student;
		public IUser TutorUser, StudentUser;

		public Classroom()
		{
			int port = Interlocked.Add(ref s_iNextPort, 2);
			m_Server.ClientListenPort = port;
			m_Server.BroadcastListenPort = port + 1;
			m_Server.Start();
			m_Administrator = Connect(UserType.Administrator, port, null);
			Tutor = Connect(UserType.Tutor, port, "tutor");
			Student = Connect(UserType.Student, port, "student");
			WaitFor(() => Room(Tutor) != null && Room(Tutor).UserListInterface.Count == 2 && Room(Student) != null && Room(Student).UserListInterface.Count == 2);
			Tutor.Interface.WhoAmI(ref TutorUser);
			Student.Interface.WhoAmI(ref StudentUser);
		}

		private static StateManager Connect(UserType a_Type, int a_iPort, string a_strName)
		{
			StateManager manager = new StateManager();
			manager.Initialize(null, false);
			manager.Interface.Connect(a_Type, "127.0.0.1:" + a_iPort, true);
			if (a_strName != null)
			{
				PropertyBag bag = new PropertyBag();
				bag.SetProperty("name", a_strName);
				bag.VisibleToAll = true;
				manager.CommonOperations.JoinClassRoom("room", bag);
			}
			return manager;
		}

		public static IClassRoom Room(StateManager a_Manager)
		{
			return a_Manager.Interface.GetClassRoomInterface("room");
		}

		public static T WaitFor<T>(Func<T> a_Value)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			T value;
			while (object.Equals(value = a_Value(), default(T)))
			{
				Assert.True(DateTime.Now < end, "timed out");
				Thread.Sleep(20);
			}
			return value;
		}

		public static object Field(object a_Object, string a_strName)
		{
			return a_Object.GetType().GetField(a_strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a_Object);
		}

		public void Dispose()
		{
			Student.Interface.Shutdown();
			Tutor.Interface.Shutdown();
			m_Administrator.Interface.Shutdown();
			m_Server.Dispose();
		}
	}

	public class ActivityTests
	{
		[Fact]
		public void PollQuestionReachesTheStudentAndItsAnswerIsCountedForTheTutor()
		{
			using (Classroom c = new Classroom())
			{
				PollQuery.Client tutor = new PollQuery.Client(c.Tutor, true, Point.Empty);
				PollQuery.Client student = new PollQuery.Client(c.Student, false, Point.Empty);
				PropertyBag target = new PropertyBag();
				target.SetProperty(PollQuery.Constants.PN_POLLQUERY_TARGET, Classroom.Room(c.Tutor));
				c.Tutor.CommonOperations.SetState(Classroom.Room(c.Tutor), c.TutorUser, target);

				Form tutorView = Classroom.WaitFor(() => (Form)Classroom.Field(tutor, "withEventsField_m_fTutorView"));
				Classroom.WaitFor(() => tutorView.IsHandleCreated);
				tutorView.Invoke((MethodInvoker)delegate
				{
					TextBox[] boxes = tutorView.Controls.OfType<TextBox>().ToArray();
					boxes[0].Text = "Largest planet?";
					boxes[1].Text = "Mars";
					boxes[2].Text = "Jupiter";
					tutorView.Controls.OfType<Button>().First(b => b.Text == "Send").PerformClick();
				});

				Form studentView = Classroom.WaitFor(() => (Form)Classroom.Field(student, "withEventsField_m_fStudentView"));
				Classroom.WaitFor(() => studentView.IsHandleCreated && (bool)studentView.Invoke((Func<bool>)(() => studentView.Controls.OfType<CmdButton.CmdButton>().Any())));
				studentView.Invoke((MethodInvoker)delegate
				{
					RadioButton[] choices = studentView.Controls.OfType<RadioButton>().ToArray();
					Assert.Equal(new[] { "A        Mars", "B        Jupiter" }, choices.Select(r => r.Text));
					choices[1].Checked = true;
					studentView.GetType().GetMethod("btnSend_ButtonMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(studentView, new object[] { null });
				});

				// The tutor's view counts one answer for B (its count labels stand after each choice's box).
				Classroom.WaitFor(() => (bool)tutorView.Invoke((Func<bool>)(() => tutorView.Controls.OfType<Label>().Any(l => l.Text == "1" && l.Top == tutorView.Controls.OfType<TextBox>().ElementAt(2).Top + 2))));
				studentView.Invoke((MethodInvoker)studentView.Close);
				tutorView.Invoke((MethodInvoker)tutorView.Close);
			}
		}

		[Fact]
		public void RoundTableParticipantAsksForTheFloorIsGivenItAndChats()
		{
			using (Classroom c = new Classroom())
			{
				RoundTable tutor = new RoundTable(c.Tutor, true);
				RoundTable student = new RoundTable(c.Student, false);
				IClassRoom room = Classroom.Room(c.Tutor);
				Conference conference = new Conference(room, RoundTableLogic.Constants.ConferencePrefix + room.Name);
				conference.Participants.Add(new Participant(room.UserListInterface.GetUserInterface(c.TutorUser)));
				conference.Participants.Add(new Participant(room.UserListInterface.GetUserInterface(c.StudentUser)));
				tutor.Conferences.Add(conference);

				Conference studentConference = Classroom.WaitFor(() => student.Conferences.Count == 1 && student.Conferences[0].Participants.Count == 2 ? student.Conferences[0] : null);
				Assert.Equal(Roles.Master, studentConference.Participants.Get(c.TutorUser).Role);
				student.AskForFloor();
				Participant asking = conference.Participants.Get(c.StudentUser);
				Classroom.WaitFor(() => asking.AudioMode == AudioModes.AskingForFloor);

				conference.SetActiveSpeaker(asking, true);
				Classroom.WaitFor(() => studentConference.Participants.Get(c.StudentUser).AudioMode == AudioModes.Speaking);
				studentConference.SendMessage("hello");
				Classroom.WaitFor(() => conference.ChatItems.Any(i => i.Message == "hello"));
				Assert.Equal(c.StudentUser, conference.ChatItems.Single().Participant.User);
			}
		}

		[Fact]
		public void VocabularyTestOfRandomWordsIsAnsweredAndMarkedPerWord()
		{
			using (Classroom c = new Classroom())
			{
				VocabTeacherSide teacher = new VocabTeacherSide(c.Tutor.Interface);
				VocabStudentSide student = new VocabStudentSide(c.Student.Interface);
				TestInfo info = Storing.LoadFromString("@title=Animals\n@time=0\n@random=2\ndog=Hund\ncat=Katze\nbird=Vogel\n");
				teacher.Start(Classroom.Room(c.Tutor), Classroom.Room(c.Tutor), info);

				TesterForm test = Classroom.WaitFor(() => (TesterForm)Classroom.Field(student, "form_test"));
				Classroom.WaitFor(() => test.IsHandleCreated);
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
				IList sessions = (IList)Classroom.Field(teacher, "list_start");
				ResultsForm results = (ResultsForm)sessions[0].GetType().GetField("Form").GetValue(sessions[0]);
				DataGridView grid = (DataGridView)Classroom.Field(results, "listResult");
				Classroom.WaitFor(() => results.IsHandleCreated && results.Visible && (int)results.Invoke((Func<int>)(() => grid.Rows.Count)) == 3);
				results.Invoke((MethodInvoker)delegate
				{
					Assert.Equal(new[] { "student", "1/2", "" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
					Assert.Equal(asked, grid.Rows.Cast<DataGridViewRow>().Take(2).Select(r => (string)r.Cells[1].Value));
					grid.CurrentCell = grid[0, 2];
					Assert.False(((Button)Classroom.Field(results, "buttonSwitchAnswer")).Enabled);
				});
				teacher.Close();
				student.Close();
			}
		}
	}
}
