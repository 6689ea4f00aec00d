using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using EvbeVel;
using IXVIRO.Objects;
using Xunit;

namespace ScreenTransfer.Tests
{
    public class ScreenOperationsTests
    {
        /// <summary>A classroom whose machines run the client's screen utilities; its waits pump the forms' messages.</summary>
        private static TestClassroom Room()
        {
            return new TestClassroom(29110, true, Application.DoEvents, (etUtilType)Utility.Study, etUtilType.SYNEVEL_UTIL_SCREEN_SERVER, etUtilType.SYNEVEL_UTIL_SCREEN_CLIENT);
        }

        [Fact]
        public void TutorsScreenShowsInTheStudentsView()
        {
            using (Desktop d = new Desktop(29101))
            using (TestClassroom r = Room())
            {
                Rectangle red = new Rectangle(0, 0, d.Screen.Width / 2, d.Screen.Height / 2);
                d.Area(red, Color.Red);
                Form f = d.Area(new Rectangle(d.Screen.Width / 2, d.Screen.Height / 2, d.Screen.Width / 2, d.Screen.Height / 2), Color.Gray);
                d.View = new Desktop.TestView();
                d.View.Dock = DockStyle.Fill;
                f.Controls.Add(d.View);
                string sender = null;
                r.Student.MultimediaClient.m_eScreenTransferStart += delegate(SYNEVELClientAddress aSender, ref ScreenView aView)
                {
                    sender = aSender.m_cstrDomain;
                    aView = d.View;
                    return 0;
                };
                PropertyBag properties = new PropertyBag();
                properties.SetProperty(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_IP, "127.0.0.1");
                properties.SetProperty(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_TYPE, EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_TYPE_UNICAST);
                properties.SetProperty(EvbeVelDefs.SYNEVEL_SCREEN_BITRATE, "100000");

                Assert.True(r.Tutor.ScreenOperations.StartScreenTransfer(r.TutorRoom, r.TutorUser, r.TutorRoom, properties, properties));
                try
                {
                    Point middle = new Point(red.Width / 2, red.Height / 2);
                    Assert.True(Desktop.Pump(() => !d.View.ImageSize.IsEmpty && Desktop.Near(d.Seen(middle), Color.Red), 30000),
                        "the view shows " + (d.View.ImageSize.IsEmpty ? "nothing" : d.Seen(middle).ToString()));
                    Assert.Equal("127.0.0.1", sender);
                }
                finally
                {
                    r.Tutor.ScreenOperations.StopScreenTransfer(r.TutorRoom, r.TutorUser, r.TutorRoom);
                    Desktop.Pump(() => false, 1000);
                }
            }
        }

        [Fact]
        public void StudentsThumbnailsReachTheTutor()
        {
            using (TestClassroom r = Room())
            {
                object from = null;
                Bitmap thumb = null;
                r.Tutor.MultimediaClient.m_eThumbnailReceived += delegate(object aRoom, object aSender, Bitmap aThumb)
                {
                    from = aSender;
                    thumb = aThumb;
                    return 0;
                };

                Assert.True(r.Tutor.ScreenOperations.StartThumbnailTransfer(r.TutorRoom, r.TutorRoom, r.TutorUser));
                try
                {
                    Assert.True(Desktop.Pump(() => thumb != null, 20000));
                }
                finally
                {
                    r.Tutor.ScreenOperations.StopThumbnailTransfer(r.TutorRoom, r.TutorRoom, r.TutorUser);
                }
                Assert.Equal(r.StudentUser, from);
                Assert.Equal(new Size(160, 120), thumb.Size);
            }
        }
    }
}
