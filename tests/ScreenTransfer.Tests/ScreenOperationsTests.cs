using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using EvbeVel;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;
using Roundabout;
using Xunit;

namespace ScreenTransfer.Tests
{
    /// <summary>
    /// A Roundabout server with its administrator, a tutor's and a student's state manager with the client's screen utilities, on 127.0.0.1.
    /// </summary>
    internal class Room : IDisposable
    {
        private ConnectivityServer mServer = new ConnectivityServer();
        private string mHost;
        public StateManager Administrator, Tutor, Student;
        public IUser TutorUser, StudentUser;

        public Room(int aPort)
        {
            mHost = "127.0.0.1:" + aPort;
            mServer.ClientListenPort = aPort;
            mServer.BroadcastListenPort = aPort + 1;
            mServer.Start();
            Administrator = Connect(UserType.Administrator, null);
            Tutor = Connect(UserType.Tutor, "tutor");
            Student = Connect(UserType.Student, "student");
            Tutor.Interface.WhoAmI(ref TutorUser);
            Student.Interface.WhoAmI(ref StudentUser);
            Assert.True(Desktop.Pump(() => Of(Tutor).UserListInterface.Count == 2 && Of(Student).UserListInterface.Count == 2, 10000));
        }

        private StateManager Connect(UserType aType, string aName)
        {
            SYNEVELUtilityInfoBag topology = new SYNEVELUtilityInfoBag();
            topology.CMMAdd(new SYNEVELUtilityInfo((int)Utility.Study));
            topology.CMMAdd(new SYNEVELUtilityInfo((int)etUtilType.SYNEVEL_UTIL_SCREEN_SERVER));
            topology.CMMAdd(new SYNEVELUtilityInfo((int)etUtilType.SYNEVEL_UTIL_SCREEN_CLIENT));
            StateManager manager = new StateManager();
            manager.Initialize(aName == null ? null : topology, false);
            manager.Interface.Connect(aType, mHost, true);
            if (aName != null)
            {
                PropertyBag user = new PropertyBag();
                user.SetProperty("name", aName);
                user.VisibleToAll = true;
                manager.CommonOperations.JoinClassRoom("screenroom", user);
                Assert.True(Desktop.Pump(() => Of(manager) != null, 10000));
            }
            return manager;
        }

        public static IClassRoom Of(StateManager aManager)
        {
            return aManager.Interface.GetClassRoomInterface("screenroom");
        }

        public void Dispose()
        {
            Student.Interface.Shutdown();
            Tutor.Interface.Shutdown();
            Administrator.Interface.Shutdown();
            mServer.Dispose();
        }
    }

    public class ScreenOperationsTests
    {
        [Fact]
        public void TutorsScreenShowsInTheStudentsView()
        {
            using (Desktop d = new Desktop(29101))
            using (Room r = new Room(29110))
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

                Assert.True(r.Tutor.ScreenOperations.StartScreenTransfer(Room.Of(r.Tutor), r.TutorUser, Room.Of(r.Tutor), properties, properties));
                try
                {
                    Point middle = new Point(red.Width / 2, red.Height / 2);
                    Assert.True(Desktop.Pump(() => !d.View.ImageSize.IsEmpty && Desktop.Near(d.Seen(middle), Color.Red), 30000),
                        "the view shows " + (d.View.ImageSize.IsEmpty ? "nothing" : d.Seen(middle).ToString()));
                    Assert.Equal("127.0.0.1", sender);
                }
                finally
                {
                    r.Tutor.ScreenOperations.StopScreenTransfer(Room.Of(r.Tutor), r.TutorUser, Room.Of(r.Tutor));
                    Desktop.Pump(() => false, 1000);
                }
            }
        }

        [Fact]
        public void StudentsThumbnailsReachTheTutor()
        {
            using (Room r = new Room(29112))
            {
                object from = null;
                Bitmap thumb = null;
                r.Tutor.MultimediaClient.m_eThumbnailReceived += delegate(object aRoom, object aSender, Bitmap aThumb)
                {
                    from = aSender;
                    thumb = aThumb;
                    return 0;
                };

                Assert.True(r.Tutor.ScreenOperations.StartThumbnailTransfer(Room.Of(r.Tutor), Room.Of(r.Tutor), r.TutorUser));
                try
                {
                    Assert.True(Desktop.Pump(() => thumb != null, 20000));
                }
                finally
                {
                    r.Tutor.ScreenOperations.StopThumbnailTransfer(Room.Of(r.Tutor), Room.Of(r.Tutor), r.TutorUser);
                }
                Assert.Equal(r.StudentUser, from);
                Assert.Equal(new Size(160, 120), thumb.Size);
            }
        }
    }
}
