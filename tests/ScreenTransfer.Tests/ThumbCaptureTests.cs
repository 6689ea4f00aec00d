using System.Drawing;
using Xunit;

namespace ScreenTransfer.Tests
{
    public class ThumbCaptureTests
    {
        // A student's and a tutor's capture joined as the multimedia client joins them: packets go through the room.
        private static void Join(ThumbCapture.Capture aStudent, ThumbCapture.Capture aTutor)
        {
            aStudent.OnData += (room, user, data) => aTutor.PassData(room, user, "student", data);
            aTutor.OnData += (room, user, data) => aStudent.PassData(room, user, "tutor", data);
        }

        [Fact]
        public void ThumbnailsOfTheStudentsScreenReachTheTutor()
        {
            ThumbCapture.Capture student = new ThumbCapture.Capture(), tutor = new ThumbCapture.Capture();
            Join(student, tutor);
            object from = null;
            Bitmap thumb = null;
            tutor.OnThumbnail += (room, user, bmp) => { from = user; thumb = bmp; };
            student.ThumbnailWidth = 80;
            student.ThumbnailHeight = 60;
            student.Interval = 100;

            student.Start("room", "tutor");
            try
            {
                Assert.True(Desktop.Pump(() => thumb != null, 20000));
            }
            finally
            {
                student.Stop();
            }

            Assert.Equal("student", from);
            Assert.Equal(new Size(80, 60), thumb.Size);
        }

        [Fact]
        public void TutorGetsASnapshotOfTheAskedSize()
        {
            ThumbCapture.Capture student = new ThumbCapture.Capture(), tutor = new ThumbCapture.Capture();
            Join(student, tutor);
            object from = null;
            Bitmap snap = null;
            tutor.OnSnapshot += (room, user, bmp) => { from = user; snap = bmp; };

            tutor.GetSnapshot("room", "student", 320, 200);

            Assert.Equal("student", from);
            Assert.Equal(new Size(320, 200), snap.Size);
        }
    }
}
