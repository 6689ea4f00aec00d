using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DrawControl;
using EvbeVel;
using MarkerTool;
using Xunit;

public class MarkerTests
{
    class Owner : IMarkerOwner
    {
        public int Closed;
        public int OnMarkerClosed() { Closed++; return 0; }
    }

    internal static MarkerToolCanvas OpenMarker()
    {
        foreach (Form form in Application.OpenForms)
            if (form is MarkerToolCanvas && form.Visible)
                return (MarkerToolCanvas)form;
        return null;
    }

    /// <summary>Whether a marker is open over the whole screen, where its Load puts it after it shows.</summary>
    internal static bool MarkerCoversTheScreen()
    {
        MarkerToolCanvas marker = OpenMarker();
        return marker != null && marker.Bounds == Screen.PrimaryScreen.Bounds;
    }

    [Fact]
    public void TheMarkerOpensOverTheDesktopAndReportsItsClosing()
    {
        Form desktop = new Form();   // something on the desktop to find in the marker's picture
        desktop.FormBorderStyle = FormBorderStyle.None;
        desktop.StartPosition = FormStartPosition.Manual;
        Rectangle screen = Screen.PrimaryScreen.Bounds;   // a corner that other windows seldom take
        desktop.Bounds = new Rectangle(screen.Right - 120, screen.Bottom - 120, 100, 100);
        desktop.BackColor = Color.Lime;
        desktop.Show();
        for (int i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(20); }

        Owner owner = new Owner();
        Marker marker = new Marker(owner);
        marker.Start();
        RoomOwner.WaitFor(MarkerCoversTheScreen);
        MarkerToolCanvas form = OpenMarker();
        Canvas canvas = null;
        foreach (Control control in form.Controls)
            if (control is Canvas)
                canvas = (Canvas)control;
        form.Invoke(new MethodInvoker(delegate { canvas.DrawBitmap = true; canvas.Refresh(); }));
        RoomOwner.WaitFor(() => canvas.Drawing != null);
        int pixel = 0;
        form.Invoke(new MethodInvoker(delegate { pixel = canvas.Drawing.GetPixel(screen.Right - 70, screen.Bottom - 70).ToArgb(); }));
        Assert.Equal(Color.Lime.ToArgb(), pixel);
        desktop.Dispose();
        Assert.Equal("en", marker.GetProperty(MarkerToolCanvas.Property.Language, null));

        marker.Stop();
        RoomOwner.WaitFor(() => owner.Closed == 1);
        Assert.Null(OpenMarker());
    }
}
