using System;
using System.Collections.Generic;
using System.Threading;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Events;
using IXVIRO.Objects;
using Roundabout;
using Xunit;

namespace StateCore.Tests
{
	/// <summary>
	/// A Roundabout server with its administrator state manager (as the StudyServer starts them),
	/// and a tutor's and a student's state manager joined to one classroom, all on 127.0.0.1.
	/// </summary>
	public class Classroom : IDisposable
	{
		private static int s_iNextPort = 28600;
		public readonly ConnectivityServer Server;
		public readonly StateManager Administrator, Tutor, Student;
		public IUser TutorUser, StudentUser;
		public readonly string Host;

		public Classroom(bool a_bJoinStudent = true)
		{
			int port = Interlocked.Add(ref s_iNextPort, 2);
			Host = "127.0.0.1:" + port;
			Server = new ConnectivityServer();
			Server.ClientListenPort = port;
			Server.BroadcastListenPort = port + 1;
			Server.Start();
			Administrator = Connect(UserType.Administrator, null);
			Tutor = Connect(UserType.Tutor, "tutor");
			Tutor.Interface.WhoAmI(ref TutorUser);
			Student = new StateManager();
			if (a_bJoinStudent)
				JoinStudent();
		}

		public void JoinStudent()
		{
			Student.Initialize(null, false);
			Student.Interface.Connect(UserType.Student, Host, true);
			Student.CommonOperations.JoinClassRoom("room", Name("student"));
			Student.Interface.WhoAmI(ref StudentUser);
			WaitFor(() => Room(Tutor) != null && Room(Tutor).UserListInterface.Count == 2 && Room(Student) != null && Room(Student).UserListInterface.Count == 2);
		}

		private StateManager Connect(UserType a_Type, string a_strName)
		{
			StateManager manager = new StateManager();
			manager.Initialize(null, false);
			manager.Interface.Connect(a_Type, Host, true);
			if (a_strName != null)
			{
				manager.CommonOperations.JoinClassRoom("room", Name(a_strName));
				WaitFor(() => Room(manager) != null);
			}
			return manager;
		}

		private static PropertyBag Name(string a_strName)
		{
			PropertyBag bag = new PropertyBag();
			bag.SetProperty("name", a_strName);
			bag.VisibleToAll = true;
			return bag;
		}

		public static IClassRoom Room(StateManager a_Manager)
		{
			return a_Manager.Interface.GetClassRoomInterface("room");
		}

		public static void WaitFor(Func<bool> a_Condition, Func<string> a_Seen = null)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!a_Condition())
			{
				Assert.True(DateTime.Now < end, "timed out " + (a_Seen == null ? "" : a_Seen()));
				Thread.Sleep(20);
			}
		}

		public void Dispose()
		{
			Student.Interface.Shutdown();
			Tutor.Interface.Shutdown();
			Administrator.Interface.Shutdown();
			Server.Dispose();
		}
	}

	public class StateManagerTests
	{
		private static string Op(StateOperation a_Operation)
		{
			return a_Operation == StateOperation.Add ? "Add" : "Remove";
		}

		private static PropertyBag Bag(string a_strName, object a_Value, bool a_bVisibleToAll)
		{
			PropertyBag bag = new PropertyBag();
			bag.SetProperty(a_strName, a_Value);
			bag.VisibleToAll = a_bVisibleToAll;
			return bag;
		}

		[Fact]
		public void StateSetByOneSideRaisesTheOthersHookedEvent()
		{
			using (Classroom c = new Classroom())
			{
				List<string> seenByStudent = new List<string>(), seenByTutor = new List<string>();
				c.Student.Interface.Events.HookProperty("Poll/Question", new IXVIROUserPropertyChanged(
					(room, user, name, state, op) => { lock (seenByStudent) seenByStudent.Add(user.Equals(c.StudentUser) + " " + state.Value + " " + state.Creator.Equals(c.TutorUser) + " " + Op(op)); }));
				c.Tutor.Interface.Events.HookProperty(Names.Concat("Poll/Answers", Names.Wildcards._Any), new IXVIROUserPropertyChanged(
					(room, user, name, state, op) => { lock (seenByTutor) seenByTutor.Add(name + "=" + state.Value + " " + user.Equals(c.StudentUser)); }));

				c.Tutor.CommonOperations.SetState(Classroom.Room(c.Tutor), c.StudentUser, Bag("Poll/Question", "2+2?", false));
				Classroom.WaitFor(() => seenByStudent.Count == 1);
				Assert.Equal("True 2+2? True Add", seenByStudent[0]);

				c.Student.CommonOperations.SetState(Classroom.Room(c.Student), c.StudentUser, Bag("Poll/Answers/" + c.StudentUser, "B", true));
				Classroom.WaitFor(() => seenByTutor.Count == 1);
				Assert.Equal("Poll/Answers/" + c.StudentUser + "=B True", seenByTutor[0]);
				IUser student = Classroom.Room(c.Tutor).UserListInterface.GetUserInterface(c.StudentUser);
				Assert.Equal("student", student.StateListInterface.GetProperty("name"));
				Assert.Equal(1, student.StateListInterface.GetStateInterface("Poll/Answers").Count);
			}
		}

		[Fact]
		public void ObjectSentToAUserArrivesFromTheSender()
		{
			using (Classroom c = new Classroom())
			{
				List<string> received = new List<string>();
				c.Tutor.CommonOperations.Events.eventUserObjectReceived += (from, room, obj) => { lock (received) received.Add(from.StateListInterface.GetProperty("name") + ":" + obj + "@" + room.Name); };

				Assert.True(c.Student.CommonOperations.SendObject(Classroom.Room(c.Student), c.TutorUser, "result"));
				Classroom.WaitFor(() => received.Count == 1);
				Assert.Equal("student:result@room", received[0]);
			}
		}

		[Fact]
		public void StoppingTheServerRaisesDisconnectedOnTheClients()
		{
			Classroom c = new Classroom();
			int disconnected = 0;
			c.Tutor.Interface.Events.eventDisconnected += () => Interlocked.Increment(ref disconnected);
			c.Student.Interface.Events.eventDisconnected += () => Interlocked.Increment(ref disconnected);
			c.Server.Stop();
			Classroom.WaitFor(() => disconnected == 2);
			c.Dispose();
		}

		[Fact]
		public void TheAdministratorReconnectsWhenDisconnectedAndKeepsTheState()
		{
			using (Classroom c = new Classroom(false))
			{
				// As the StudyServer does: connect again whenever IXVIRO goes disconnected.
				c.Administrator.Interface.Events.eventDisconnected += () => c.Administrator.Interface.Connect(UserType.Administrator, c.Host, true);
				c.Tutor.Interface.Events.eventDisconnected += () => c.Tutor.Interface.Connect(UserType.Tutor, c.Host, true);
				IClassRoom room0 = Classroom.Room(c.Tutor);
				c.Tutor.CommonOperations.SetState(room0, c.TutorUser, Bag("Kept", 1, true));
				Classroom.WaitFor(() => 1.Equals(room0.UserListInterface.GetUserInterface(c.TutorUser).StateListInterface.GetProperty("Kept")));

				c.Server.Stop();
				c.Server.Start();
				c.JoinStudent();
				Assert.Equal(1, Classroom.Room(c.Student).UserListInterface.GetUserInterface(c.TutorUser).StateListInterface.GetProperty("Kept"));
			}
		}

		[Fact]
		public void InheritedStateReachesEachUserButIsRaisedOnlyOnItsOwnMachineUnlessVisibleToAll()
		{
			using (Classroom c = new Classroom())
			{
				List<string> tutorSaw = new List<string>(), studentSaw = new List<string>();
				c.Tutor.Interface.Events.HookProperty("Test/*", new IXVIROUserPropertyChanged((room, user, name, state, op) => { lock (tutorSaw) tutorSaw.Add(name + " " + user.Equals(c.StudentUser) + " " + Op(op)); }));
				c.Student.Interface.Events.HookProperty("Test/*", new IXVIROUserPropertyChanged((room, user, name, state, op) => { lock (studentSaw) studentSaw.Add(name + " " + user.Equals(c.StudentUser) + " " + Op(op)); }));

				IClassRoom room0 = Classroom.Room(c.Tutor);
				c.Tutor.CommonOperations.SetState(room0, room0, Bag("Test/Info", 1, false));
				Classroom.WaitFor(() => studentSaw.Count == 1 && tutorSaw.Count == 1);
				Assert.Equal("Test/Info True Add", studentSaw[0]);
				Assert.Equal("Test/Info False Add", tutorSaw[0]);
				Assert.Equal(1, Classroom.Room(c.Tutor).UserListInterface.GetUserInterface(c.StudentUser).StateListInterface.GetProperty("Test/Info"));

				// Removing a parent removes what lies under it and raises the removal of each value, where its setting was seen.
				c.Tutor.CommonOperations.SetState(room0, c.StudentUser, Bag("Test/Answers/a", "x", true));
				c.Tutor.CommonOperations.RemoveState(room0, c.StudentUser, Bag("Test", null, true));
				Classroom.WaitFor(() => tutorSaw.Count == 3 && studentSaw.Count == 4);
				Assert.Equal(new[] { "Test/Answers/a True Add", "Test/Info True Remove", "Test/Answers/a True Remove" }, studentSaw.GetRange(1, 3));
				Assert.Equal(new[] { "Test/Answers/a True Add", "Test/Answers/a True Remove" }, tutorSaw.GetRange(1, 2));
				Assert.Null(Classroom.Room(c.Tutor).UserListInterface.GetUserInterface(c.StudentUser).StateListInterface.GetStateInterface("Test"));
			}
		}

		[Fact]
		public void SessionsTheirUsersAndObjectsReachEveryMachine()
		{
			using (Classroom c = new Classroom())
			{
				List<string> studentSaw = new List<string>(), tutorSaw = new List<string>();
				c.Student.Interface.Events.eventClassRoomSessionChanged += (room, session, op) => { lock (studentSaw) studentSaw.Add("session " + session.SessionId + " " + Op(op)); };
				c.Student.Interface.Events.eventSessionUserChanged += (room, session, user, op) => { lock (studentSaw) studentSaw.Add("user " + user.StateListInterface.GetProperty("name") + " " + Op(op)); };
				c.Student.CommonOperations.Events.eventSessionObjectReceived += (from, room, session, obj) => { lock (studentSaw) studentSaw.Add("object " + obj + " in " + session.SessionId); };
				c.Tutor.CommonOperations.Events.eventSessionObjectReceived += (from, room, session, obj) => { lock (tutorSaw) tutorSaw.Add("object " + obj); };
				c.Tutor.Interface.Events.eventSessionUserChanged += (room, session, user, op) => { lock (tutorSaw) tutorSaw.Add("user " + user.StateListInterface.GetProperty("name") + " " + Op(op)); };

				ISession conference = null;
				c.Tutor.Interface.Events.eventClassRoomSessionChanged += (room, session, op) => conference = session;
				IClassRoom room0 = Classroom.Room(c.Tutor);
				c.Tutor.CommonOperations.CreateSession(room0, "Conference", SessionType.Conferencing);
				Classroom.WaitFor(() => studentSaw.Count == 1 && conference != null);
				c.Tutor.CommonOperations.AddUserToSession(room0, conference, c.TutorUser);
				c.Tutor.CommonOperations.AddUserToSession(room0, conference, c.StudentUser);
				Classroom.WaitFor(() => tutorSaw.Count == 2);
				Assert.True(c.Tutor.CommonOperations.SendObject(room0, conference, "hello"));
				Classroom.WaitFor(() => studentSaw.Count == 4);
				Assert.Equal(new[] { "session Conference Add", "user tutor Add", "user student Add", "object hello in Conference" }, studentSaw);

				// The student's machine leaves: the administrator takes it out of the session for all.
				c.Student.Interface.Shutdown();
				Classroom.WaitFor(() => tutorSaw.Count == 3);
				Assert.Equal(new[] { "user tutor Add", "user student Add", "user student Remove" }, tutorSaw);
				Assert.Equal(1, Classroom.Room(c.Tutor).UserListInterface.Count);
			}
		}

		[Fact]
		public void ALateJoinerGetsTheStateAlreadySet()
		{
			using (Classroom c = new Classroom(false))
			{
				IClassRoom room0 = Classroom.Room(c.Tutor);
				c.Tutor.CommonOperations.SetState(room0, c.TutorUser, Bag("Poll/Data", "question", true));
				Classroom.WaitFor(() => "question".Equals(room0.UserListInterface.GetUserInterface(c.TutorUser).StateListInterface.GetProperty("Poll/Data")));
				c.JoinStudent();
				IUser tutor = Classroom.Room(c.Student).UserListInterface.GetUserInterface(c.TutorUser);
				Assert.Equal("question", tutor.StateListInterface.GetProperty("Poll/Data"));
				Assert.Equal("tutor", tutor.StateListInterface.GetProperty("name"));
			}
		}
	}
}
