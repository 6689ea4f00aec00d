using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using EvbeVel;
using MarkerTool;
using Whiteboard;
using Xunit;

public class ClassroomDrawingTests
{
    /// <summary>The canvas of the whiteboard window that opens next.</summary>
    /// <remarks>Mono gives a window its thread just after its handle: until then InvokeRequired is false on every thread, and a Stop would close it from the wrong one.</remarks>
    static Canvas NextWhiteboard(Action open)
    {
        List<Form> before = RoomOwner.OpenWhiteboards();
        open();
        Form opened = null;
        RoomOwner.WaitFor(() => (opened = RoomOwner.OpenWhiteboards().Find(f => !before.Contains(f) && f.Visible && f.InvokeRequired)) != null);
        return RoomOwner.FindCanvas(opened);
    }

    static bool Open(Canvas canvas)
    {
        return RoomOwner.OpenWhiteboards().Exists(f => RoomOwner.FindCanvas(f) == canvas);
    }

    [Fact]
    public void TheTutorsWhiteboardOpensForTheClassAndDrawingsReachEachOther()
    {
        using (TestClassroom c = new TestClassroom(29200, etUtilType.SYNEVEL_UTIL_MARKER, etUtilType.SYNEVEL_UTIL_WHITEBOARD))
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
    public void AWhiteboardJoinedTwiceOpensOnceAndOpensAgainAfterItsUserClosedIt()
    {
        using (TestClassroom c = new TestClassroom(29200, etUtilType.SYNEVEL_UTIL_MARKER, etUtilType.SYNEVEL_UTIL_WHITEBOARD))
        {
            List<Form> before = RoomOwner.OpenWhiteboards();
            Canvas board = NextWhiteboard(() => c.Tutor.WhiteboardOperations.Join(c.TutorRoom, c.TutorRoom));
            c.Tutor.WhiteboardOperations.Join(c.TutorRoom, c.TutorRoom);
            System.Threading.Thread.Sleep(3000);
            Assert.Single(RoomOwner.OpenWhiteboards().FindAll(f => !before.Contains(f)));   // boards of earlier tests may still be closing

            Form window = (Form)board.Invoke((Func<Form>)board.FindForm);
            window.Invoke((MethodInvoker)window.Close);
            RoomOwner.WaitFor(() => !Open(board));
            Canvas again = NextWhiteboard(() => c.Tutor.WhiteboardOperations.Join(c.TutorRoom, c.TutorRoom));
            c.Tutor.WhiteboardOperations.Leave(c.TutorRoom, c.TutorRoom);
            RoomOwner.WaitFor(() => !Open(again));
        }
    }

    [Fact]
    public void TheTutorsMarkerOpensOverTheStudentsDesktopAndItsClosingIsReported()
    {
        using (TestClassroom c = new TestClassroom(29200, etUtilType.SYNEVEL_UTIL_MARKER, etUtilType.SYNEVEL_UTIL_WHITEBOARD))
        {
            int closed = 0;
            c.Student.MultimediaClient.m_eMarkerClosed += delegate { closed++; return 0; };
            Assert.True(c.Tutor.MarkerOperations.StartMarker(c.TutorRoom, c.TutorUser, c.StudentUser));
            RoomOwner.WaitFor(MarkerTests.MarkerCoversTheScreen);

            Assert.True(c.Tutor.MarkerOperations.EndMarker(c.TutorRoom, c.TutorUser, c.StudentUser));
            RoomOwner.WaitFor(() => closed == 1 && MarkerTests.OpenMarker() == null);
        }
    }
}
