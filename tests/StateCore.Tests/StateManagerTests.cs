using System;
using System.Collections.Generic;
using System.Threading;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Events;
using IXVIRO.Objects;
using Xunit;

namespace StateCore.Tests
{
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
			using (TestClassroom c = new TestClassroom(28600))
			{
				List<string> seenByStudent = new List<string>(), seenByTutor = new List<string>();
				c.Student.Interface.Events.HookProperty("Poll/Question", new IXVIROUserPropertyChanged(
					(room, user, name, state, op) => { lock (seenByStudent) seenByStudent.Add(user.Equals(c.StudentUser) + " " + state.Value + " " + state.Creator.Equals(c.TutorUser) + " " + Op(op)); }));
				c.Tutor.Interface.Events.HookProperty(Names.Concat("Poll/Answers", Names.Wildcards._Any), new IXVIROUserPropertyChanged(
					(room, user, name, state, op) => { lock (seenByTutor) seenByTutor.Add(name + "=" + state.Value + " " + user.Equals(c.StudentUser)); }));

				c.Tutor.CommonOperations.SetState(TestClassroom.Room(c.Tutor), c.StudentUser, Bag("Poll/Question", "2+2?", false));
				TestClassroom.WaitFor(() => seenByStudent.Count == 1);
				Assert.Equal("True 2+2? True Add", seenByStudent[0]);

				c.Student.CommonOperations.SetState(TestClassroom.Room(c.Student), c.StudentUser, Bag("Poll/Answers/" + c.StudentUser, "B", true));
				TestClassroom.WaitFor(() => seenByTutor.Count == 1);
				Assert.Equal("Poll/Answers/" + c.StudentUser + "=B True", seenByTutor[0]);
				IUser student = TestClassroom.Room(c.Tutor).UserListInterface.GetUserInterface(c.StudentUser);
				Assert.Equal("student", student.StateListInterface.GetProperty("name"));
				Assert.Equal(1, student.StateListInterface.GetStateInterface("Poll/Answers").Count);
			}
		}

		[Fact]
		public void ObjectSentToAUserArrivesFromTheSender()
		{
			using (TestClassroom c = new TestClassroom(28600))
			{
				List<string> received = new List<string>();
				c.Tutor.CommonOperations.Events.eventUserObjectReceived += (from, room, obj) => { lock (received) received.Add(from.StateListInterface.GetProperty("name") + ":" + obj + "@" + room.Name); };

				Assert.True(c.Student.CommonOperations.SendObject(TestClassroom.Room(c.Student), c.TutorUser, "result"));
				TestClassroom.WaitFor(() => received.Count == 1);
				Assert.Equal("student:result@room", received[0]);
			}
		}

		[Fact]
		public void StoppingTheServerRaisesDisconnectedOnTheClients()
		{
			TestClassroom c = new TestClassroom(28600);
			int disconnected = 0;
			c.Tutor.Interface.Events.eventDisconnected += () => Interlocked.Increment(ref disconnected);
			c.Student.Interface.Events.eventDisconnected += () => Interlocked.Increment(ref disconnected);
			c.Server.Stop();
			TestClassroom.WaitFor(() => disconnected == 2);
			c.Dispose();
		}

		[Fact]
		public void TheAdministratorReconnectsWhenDisconnectedAndKeepsTheState()
		{
			using (TestClassroom c = new TestClassroom(28600, false, null))
			{
				// As the StudyServer does: connect again whenever IXVIRO goes disconnected.
				c.Administrator.Interface.Events.eventDisconnected += () => c.Administrator.Interface.Connect(UserType.Administrator, c.Host, true);
				c.Tutor.Interface.Events.eventDisconnected += () => c.Tutor.Interface.Connect(UserType.Tutor, c.Host, true);
				IClassRoom room0 = TestClassroom.Room(c.Tutor);
				c.Tutor.CommonOperations.SetState(room0, c.TutorUser, Bag("Kept", 1, true));
				TestClassroom.WaitFor(() => 1.Equals(room0.UserListInterface.GetUserInterface(c.TutorUser).StateListInterface.GetProperty("Kept")));

				c.Server.Stop();
				c.Server.Start();
				c.JoinStudent();
				Assert.Equal(1, TestClassroom.Room(c.Student).UserListInterface.GetUserInterface(c.TutorUser).StateListInterface.GetProperty("Kept"));
			}
		}

		[Fact]
		public void InheritedStateReachesEachUserButIsRaisedOnlyOnItsOwnMachineUnlessVisibleToAll()
		{
			using (TestClassroom c = new TestClassroom(28600))
			{
				List<string> tutorSaw = new List<string>(), studentSaw = new List<string>();
				c.Tutor.Interface.Events.HookProperty("Test/*", new IXVIROUserPropertyChanged((room, user, name, state, op) => { lock (tutorSaw) tutorSaw.Add(name + " " + user.Equals(c.StudentUser) + " " + Op(op)); }));
				c.Student.Interface.Events.HookProperty("Test/*", new IXVIROUserPropertyChanged((room, user, name, state, op) => { lock (studentSaw) studentSaw.Add(name + " " + user.Equals(c.StudentUser) + " " + Op(op)); }));

				IClassRoom room0 = TestClassroom.Room(c.Tutor);
				c.Tutor.CommonOperations.SetState(room0, room0, Bag("Test/Info", 1, false));
				TestClassroom.WaitFor(() => studentSaw.Count == 1 && tutorSaw.Count == 1);
				Assert.Equal("Test/Info True Add", studentSaw[0]);
				Assert.Equal("Test/Info False Add", tutorSaw[0]);
				Assert.Equal(1, TestClassroom.Room(c.Tutor).UserListInterface.GetUserInterface(c.StudentUser).StateListInterface.GetProperty("Test/Info"));

				// Removing a parent removes what lies under it and raises the removal of each value, where its setting was seen.
				c.Tutor.CommonOperations.SetState(room0, c.StudentUser, Bag("Test/Answers/a", "x", true));
				c.Tutor.CommonOperations.RemoveState(room0, c.StudentUser, Bag("Test", null, true));
				TestClassroom.WaitFor(() => tutorSaw.Count == 3 && studentSaw.Count == 4);
				Assert.Equal(new[] { "Test/Answers/a True Add", "Test/Info True Remove", "Test/Answers/a True Remove" }, studentSaw.GetRange(1, 3));
				Assert.Equal(new[] { "Test/Answers/a True Add", "Test/Answers/a True Remove" }, tutorSaw.GetRange(1, 2));
				Assert.Null(TestClassroom.Room(c.Tutor).UserListInterface.GetUserInterface(c.StudentUser).StateListInterface.GetStateInterface("Test"));
			}
		}

		[Fact]
		public void SessionsTheirUsersAndObjectsReachEveryMachine()
		{
			using (TestClassroom c = new TestClassroom(28600))
			{
				List<string> studentSaw = new List<string>(), tutorSaw = new List<string>();
				c.Student.Interface.Events.eventClassRoomSessionChanged += (room, session, op) => { lock (studentSaw) studentSaw.Add("session " + session.SessionId + " " + Op(op)); };
				c.Student.Interface.Events.eventSessionUserChanged += (room, session, user, op) => { lock (studentSaw) studentSaw.Add("user " + user.StateListInterface.GetProperty("name") + " " + Op(op)); };
				c.Student.CommonOperations.Events.eventSessionObjectReceived += (from, room, session, obj) => { lock (studentSaw) studentSaw.Add("object " + obj + " in " + session.SessionId); };
				c.Tutor.CommonOperations.Events.eventSessionObjectReceived += (from, room, session, obj) => { lock (tutorSaw) tutorSaw.Add("object " + obj); };
				c.Tutor.Interface.Events.eventSessionUserChanged += (room, session, user, op) => { lock (tutorSaw) tutorSaw.Add("user " + user.StateListInterface.GetProperty("name") + " " + Op(op)); };

				ISession conference = null;
				c.Tutor.Interface.Events.eventClassRoomSessionChanged += (room, session, op) => conference = session;
				IClassRoom room0 = TestClassroom.Room(c.Tutor);
				c.Tutor.CommonOperations.CreateSession(room0, "Conference", SessionType.Conferencing);
				TestClassroom.WaitFor(() => studentSaw.Count == 1 && conference != null);
				c.Tutor.CommonOperations.AddUserToSession(room0, conference, c.TutorUser);
				c.Tutor.CommonOperations.AddUserToSession(room0, conference, c.StudentUser);
				TestClassroom.WaitFor(() => tutorSaw.Count == 2);
				Assert.True(c.Tutor.CommonOperations.SendObject(room0, conference, "hello"));
				TestClassroom.WaitFor(() => studentSaw.Count == 4);
				Assert.Equal(new[] { "session Conference Add", "user tutor Add", "user student Add", "object hello in Conference" }, studentSaw);

				// The student's machine leaves: the administrator takes it out of the session for all.
				c.Student.Interface.Shutdown();
				TestClassroom.WaitFor(() => tutorSaw.Count == 3);
				Assert.Equal(new[] { "user tutor Add", "user student Add", "user student Remove" }, tutorSaw);
				Assert.Equal(1, TestClassroom.Room(c.Tutor).UserListInterface.Count);
			}
		}

		[Fact]
		public void ALateJoinerGetsTheStateAlreadySet()
		{
			using (TestClassroom c = new TestClassroom(28600, false, null))
			{
				IClassRoom room0 = TestClassroom.Room(c.Tutor);
				c.Tutor.CommonOperations.SetState(room0, c.TutorUser, Bag("Poll/Data", "question", true));
				TestClassroom.WaitFor(() => "question".Equals(room0.UserListInterface.GetUserInterface(c.TutorUser).StateListInterface.GetProperty("Poll/Data")));
				c.JoinStudent();
				IUser tutor = TestClassroom.Room(c.Student).UserListInterface.GetUserInterface(c.TutorUser);
				Assert.Equal("question", tutor.StateListInterface.GetProperty("Poll/Data"));
				Assert.Equal("tutor", tutor.StateListInterface.GetProperty("name"));
			}
		}
	}
}
