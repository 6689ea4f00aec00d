using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Controls.Tests
{
	// Raises a control's own mouse events, as Windows Forms does for a real pointer.
	static class Mouse
	{
		static void Raise(Control c, string name, object args) =>
			typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new[] { args });

		public static void Down(Control c, int x, int y, MouseButtons b = MouseButtons.Left) => Raise(c, "OnMouseDown", new MouseEventArgs(b, 1, x, y, 0));
		public static void Move(Control c, int x, int y) => Raise(c, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
		public static void Up(Control c, int x, int y, MouseButtons b = MouseButtons.Left) => Raise(c, "OnMouseUp", new MouseEventArgs(b, 1, x, y, 0));

		public static Bitmap Image(int w, int h) => new Bitmap(w, h);
	}
}
