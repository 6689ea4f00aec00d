using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using DrawControl;
using EvbeVel;
using Whiteboard;
using Xunit;

/// <summary>
/// The owner of one whiteboard client, as the multimedia client is: what a client sends reaches the
/// clients of the other owners in the same room, from this owner's user.
/// </summary>
public class RoomOwner : IWhiteboardOwner, ICommonOwner
{
    public List<RoomOwner> Room;
    public string User;
    public Client Client;
    public int Closed;

    public RoomOwner(List<RoomOwner> room, string user)
    {
        Room = room;
        User = user;
        Client = new Client(this);
        lock (room) room.Add(this);
    }

    public int SendData(object classRoom, object to, object data, string packetClass)
    {
        RoomOwner[] others;
        lock (Room) others = Room.ToArray();
        foreach (RoomOwner other in others)
            if (other != this)
                other.Client.DataReceived(classRoom, to, User, data);
        return 0;
    }

    public int SendData(object classRoom, object to, object data, PacketClass packetClass)
    {
        return SendData(classRoom, to, data, packetClass.ToString());
    }

    public int OnClosed(object classRoom, object session)
    {
        Closed++;
        return 0;
    }

    /// <summary>Starts the client and gives the canvas of the window it opened.</summary>
    public Canvas Start()
    {
        List<Form> before = OpenWhiteboards();
        Client.Start("Classroom1", "Session1");
        for (int i = 0; i < 100; i++)
        {
            foreach (Form form in OpenWhiteboards())
                if (!before.Contains(form) && form.IsHandleCreated && form.Visible)
                    return FindCanvas(form);
            Thread.Sleep(100);
        }
        throw new TimeoutException("the whiteboard window did not open");
    }

    internal static List<Form> OpenWhiteboards()
    {
        List<Form> forms = new List<Form>();
        foreach (Form form in Application.OpenForms)
            if (form is FrmMain)
                forms.Add(form);
        return forms;
    }

    internal static Canvas FindCanvas(Control control)
    {
        if (control is Canvas)
            return (Canvas)control;
        foreach (Control child in control.Controls)
        {
            Canvas canvas = FindCanvas(child);
            if (canvas != null)
                return canvas;
        }
        return null;
    }

    public static void Draw(Canvas canvas, Bitmap picture)
    {
        canvas.Invoke(new MethodInvoker(delegate { canvas.SetPictureImage(picture, 10, 10); }));
    }

    public static void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 150 && !condition(); i++)
            Thread.Sleep(100);
        Assert.True(condition());
    }
}

public class SharedWhiteboardTests
{
    [Fact]
    public void ADrawingOnOneClientReachesTheOther()
    {
        List<RoomOwner> room = new List<RoomOwner>();
        RoomOwner a = new RoomOwner(room, "a"), b = new RoomOwner(room, "b");
        try
        {
            Canvas atA = a.Start(), atB = b.Start();
            RoomOwner.Draw(atA, new Bitmap(16, 16));
            RoomOwner.WaitFor(() => atB.GraphList.Count == 1);
            Assert.IsType<GraphPicture>(atB.GraphList[0]);
            Assert.Equal(atA.GraphList[0].Stamp, atB.GraphList[0].Stamp);

            // a message holding anything but whiteboard data is refused
            MemoryStream message = new MemoryStream();
            new BinaryFormatter().Serialize(message, new Hashtable());
            LZO lzo = new LZO();
            Assert.StartsWith("2.", lzo.Version);
            Assert.Equal(-1L, b.Client.DataReceived("Classroom1", "Session1", "a", lzo.Compress(message.ToArray())));

            // a picture too large for one message goes in parts (noise does not compress)
            Bitmap noise = new Bitmap(1000, 1000, PixelFormat.Format24bppRgb);
            BitmapData bits = noise.LockBits(new Rectangle(0, 0, 1000, 1000), ImageLockMode.WriteOnly, noise.PixelFormat);
            byte[] bytes = new byte[bits.Stride * 1000];
            new Random(1).NextBytes(bytes);
            Marshal.Copy(bytes, 0, bits.Scan0, bytes.Length);
            noise.UnlockBits(bits);
            RoomOwner.Draw(atB, noise);
            RoomOwner.WaitFor(() => atA.GraphList.Count == 2);
            Assert.Equal(atB.GraphList[0].Stamp, atA.GraphList[0].Stamp);
        }
        finally
        {
            a.Client.Stop(); b.Client.Stop();
        }
        Assert.Equal(1, a.Closed);
    }

    [Fact]
    public void ALateJoinerGetsTheWholeBoard()
    {
        List<RoomOwner> room = new List<RoomOwner>();
        RoomOwner a = new RoomOwner(room, "a");
        RoomOwner b = null;
        try
        {
            Canvas atA = a.Start();
            RoomOwner.Draw(atA, new Bitmap(16, 16));
            RoomOwner.Draw(atA, new Bitmap(24, 24));

            b = new RoomOwner(room, "b");
            Canvas atB = b.Start();
            RoomOwner.WaitFor(() => atB.GraphList.Count == 2);
            Assert.Equal(atA.GraphList[1].Stamp, atB.GraphList[1].Stamp);
        }
        finally
        {
            a.Client.Stop();
            if (b != null) b.Client.Stop();
        }
    }
}
