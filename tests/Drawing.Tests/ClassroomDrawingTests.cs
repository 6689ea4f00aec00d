using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using EvbeVel;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;
using MarkerTool;
using Roundabout;
using Whiteboard;
using Xunit;

/// <summary>
/// A Roundabout server with its administrator, and a tutor's and a student's state manager with the whiteboard
/// and marker utilities, joined to one classroom on 127.0.0.1 (as the StudyServer and StudyClient run them).
/// </summary>
public class DrawingRoom : IDisposable
{
    readonly ConnectivityServer m_Server = new ConnectivityServer();
    public readonly StateManager Administrator, Tutor, Student;
    public IClassRoom TutorRoom, StudentRoom;
    public IUser TutorUser, StudentUser;

    public DrawingRoom(int port)
    {
        m_Server.ClientListenPort = port;
        m_Server.BroadcastListenPort = port + 1;
        m_Server.Start();
        Administrator = Connect(UserType.Administrator, port, null);
        Tutor = Connect(UserType.Tutor, port, "tut9");
        Student = Connect(UserType.Student, port, "stu9");
        RoomOwner.WaitFor(() => (TutorRoom = Tutor.Interface.GetClassRoomInterface("drawroom")) != null && TutorRoom.UserListInterface.Count == 2
            && (StudentRoom = Student.Interface.GetClassRoomInterface("drawroom")) != null && StudentRoom.UserListInterface.Count == 2);
        Tutor.Interface.WhoAmI(ref TutorUser);
        Student.Interface.WhoAmI(ref StudentUser);
    }

    static StateManager Connect(UserType type, int port, string name)
    {
        SYNEVELUtilityInfoBag topology = new SYNEVELUtilityInfoBag();
        topology.CMMAdd(new SYNEVELUtilityInfo((int)etUtilType.SYNEVEL_UTIL_MARKER));
        topology.CMMAdd(new SYNEVELUtilityInfo((int)etUtilType.SYNEVEL_UTIL_WHITEBOARD));
        StateManager manager = new StateManager();
        manager.Initialize(name == null ? null : topology, false);
        manager.Interface.Connect(type, "127.0.0.1:" + port, true);
        if (name != null)
        {
            PropertyBag user = new PropertyBag();
            user.SetProperty("name", name);
            user.VisibleToAll = true;
            manager.CommonOperations.JoinClassRoom("drawroom", user);
        }
        return manager;
    }

    public void Dispose()
    {
        Student.Interface.Shutdown();
        Tutor.Interface.Shutdown();
        Administrator.Interface.Shutdown();
        m_Server.Dispose();
    }
}

public class ClassroomDrawingTests
{
    /// <summary>The canvas of the whiteboard window that opens next.</summary>
    static Canvas NextWhiteboard(Action open)
    {
        List<Form> before = RoomOwner.OpenWhiteboards();
        open();
        Form opened = null;
        RoomOwner.WaitFor(() => (opened = RoomOwner.OpenWhiteboards().Find(f => !before.Contains(f) && f.IsHandleCreated && f.Visible)) != null);
        return RoomOwner.FindCanvas(opened);
    }

    static bool Open(Canvas canvas)
    {
        return RoomOwner.OpenWhiteboards().Exists(f => RoomOwner.FindCanvas(f) == canvas);
    }

    [Fact]
    public void TheTutorsWhiteboardOpensForTheClassAndDrawingsReachEachOther()
    {
        using (DrawingRoom c = new DrawingRoom(29200))
        {
            Canvas atTutor = NextWhiteboard(() => c.Tutor.WhiteboardOperations.Join(c.TutorRoom, c.TutorRoom));
            RoomOwner.Draw(atTutor, new Bitmap(16, 16));
            RoomOwner.WaitFor(() => atTutor.GraphList.Count == 1);

            // the student's board opens with the tutor's drawing, and the student's drawing reaches the tutor
            Canvas atStudent = NextWhiteboard(() => c.Tutor.WhiteboardOperations.Start(c.TutorRoom, c.TutorRoom));
            RoomOwner.WaitFor(() => atStudent.GraphList.Count == 1);
            Assert.Equal(atTutor.GraphList[0].Stamp, atStudent.GraphList[0].Stamp);
            RoomOwner.Draw(atStudent, new Bitmap(24, 24));
            RoomOwner.WaitFor(() => atTutor.GraphList.Count == 2);

            int closed = 0;
            c.Student.MultimediaClient.m_eWhiteboardClosed += delegate { closed++; return 0; };
            // (under Mono, of two whiteboard windows in one process the later one has to close first)
            c.Tutor.WhiteboardOperations.Stop(c.TutorRoom, c.TutorRoom);
            RoomOwner.WaitFor(() => closed == 1 && !Open(atStudent));
            c.Tutor.WhiteboardOperations.Leave(c.TutorRoom, c.TutorRoom);
            RoomOwner.WaitFor(() => !Open(atTutor));
        }
    }

    [Fact]
    public void TheTutorsMarkerOpensOverTheStudentsDesktopAndItsClosingIsReported()
    {
        using (DrawingRoom c = new DrawingRoom(29210))
        {
            int closed = 0;
            c.Student.MultimediaClient.m_eMarkerClosed += delegate { closed++; return 0; };
            Assert.True(c.Tutor.MarkerOperations.StartMarker(c.TutorRoom, c.TutorUser, c.StudentUser));
            RoomOwner.WaitFor(() => MarkerTests.OpenMarker() != null);
            Assert.Equal(Screen.PrimaryScreen.Bounds, MarkerTests.OpenMarker().Bounds);

            Assert.True(c.Tutor.MarkerOperations.EndMarker(c.TutorRoom, c.TutorUser, c.StudentUser));
            RoomOwner.WaitFor(() => closed == 1 && MarkerTests.OpenMarker() == null);
        }
    }
}
