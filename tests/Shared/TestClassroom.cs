using System;
using System.Threading;
using EvbeVel;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;
using Roundabout;
using Xunit;

/// <summary>
/// A Roundabout server with its administrator's state manager (as the StudyServer starts them), and a tutor's and a
/// student's state manager (and a second student's on request), whose multimedia clients run the given utilities, joined to
/// one classroom, all on 127.0.0.1.
/// Each test project keeps its own ports: a classroom takes the next two above the number the project gives.
/// </summary>
public class TestClassroom : IDisposable
{
	private static int s_iPorts;
	public readonly ConnectivityServer Server = new ConnectivityServer();
	public readonly StateManager Administrator, Tutor, Student = new StateManager(), SecondStudent = new StateManager();
	public IClassRoom TutorRoom, StudentRoom;
	public IUser TutorUser, StudentUser;
	public readonly string Host;
	private readonly etUtilType[] m_Utilities;
	private readonly Action m_Idle;

	public TestClassroom(int a_iPorts, params etUtilType[] a_Utilities) : this(a_iPorts, true, null, a_Utilities)
	{
	}

	/// <param name="a_Idle">What the waits do between their looks besides sleeping (pumping the forms' messages).</param>
	public TestClassroom(int a_iPorts, bool a_bJoinStudent, Action a_Idle, params etUtilType[] a_Utilities)
	{
		int port = a_iPorts + Interlocked.Add(ref s_iPorts, 2);
		Host = "127.0.0.1:" + port;
		m_Utilities = a_Utilities;
		m_Idle = a_Idle;
		Server.ClientListenPort = port;
		Server.BroadcastListenPort = port + 1;
		Server.Start();
		Administrator = Connect(new StateManager(), UserType.Administrator, null);
		Tutor = Connect(new StateManager(), UserType.Tutor, "tutor");
		Tutor.Interface.WhoAmI(ref TutorUser);
		if (a_bJoinStudent)
			JoinStudent();
	}

	public void JoinStudent()
	{
		Connect(Student, UserType.Student, "student");
		Student.Interface.WhoAmI(ref StudentUser);
		WaitFor(() => (TutorRoom = Room(Tutor)) != null && TutorRoom.UserListInterface.Count == 2
			&& (StudentRoom = Room(Student)) != null && StudentRoom.UserListInterface.Count == 2, null, m_Idle);
	}

	/// <summary>Joins a second student, once every user's classroom holds the three.</summary>
	public void JoinSecondStudent()
	{
		Connect(SecondStudent, UserType.Student, "student2");
		WaitFor(() => Room(Tutor).UserListInterface.Count == 3 && Room(Student).UserListInterface.Count == 3
			&& Room(SecondStudent).UserListInterface.Count == 3, null, m_Idle);
	}

	private StateManager Connect(StateManager a_Manager, UserType a_Type, string a_strName)
	{
		SYNEVELUtilityInfoBag topology = null;
		if (a_strName != null && m_Utilities.Length > 0)
		{
			topology = new SYNEVELUtilityInfoBag();
			foreach (etUtilType utility in m_Utilities)
				topology.CMMAdd(new SYNEVELUtilityInfo((int)utility));
		}
		a_Manager.Initialize(topology, false);
		a_Manager.Interface.Connect(a_Type, Host, true);
		if (a_strName != null)
		{
			PropertyBag bag = new PropertyBag();
			bag.SetProperty("name", a_strName);
			bag.VisibleToAll = true;
			a_Manager.CommonOperations.JoinClassRoom("room", bag);
			WaitFor(() => Room(a_Manager) != null, null, m_Idle);
		}
		return a_Manager;
	}

	public static IClassRoom Room(StateManager a_Manager)
	{
		return a_Manager.Interface.GetClassRoomInterface("room");
	}

	/// <summary>Waits up to 30 s for a value other than the default (false, null) and gives it.</summary>
	public static T WaitFor<T>(Func<T> a_Value, Func<string> a_Seen = null, Action a_Idle = null)
	{
		DateTime end = DateTime.Now.AddSeconds(30);
		T value;
		while (object.Equals(value = a_Value(), default(T)))
		{
			Assert.True(DateTime.Now < end, "timed out " + (a_Seen == null ? "" : a_Seen()));
			if (a_Idle != null)
				a_Idle();
			Thread.Sleep(20);
		}
		return value;
	}

	public void Dispose()
	{
		SecondStudent.Interface.Shutdown();
		Student.Interface.Shutdown();
		Tutor.Interface.Shutdown();
		Administrator.Interface.Shutdown();
		Server.Dispose();
	}
}
