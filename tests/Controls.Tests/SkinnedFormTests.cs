using System.Drawing;
using System.Windows.Forms;
using BorderedWindows;
using Xunit;

namespace Controls.Tests
{
	public class SkinnedFormTests
	{
		class Window : SkinnedForm
		{
			public Window()
			{
				StartPosition = FormStartPosition.Manual;
				ClientSize = new Size(400, 300);
				ApplyLayout();
			}
			public Panel Title => TopPanel;
			public PictureBox Close => CloseButton;
		}

		[Fact]
		public void DraggingTheTitleMovesTheWindowAndCaptionButtonsSwapImages()
		{
			using (var window = new Window())
			{
				window.Location = new Point(100, 100);
				Mouse.Down(window.Title, 50, 10);
				Mouse.Move(window.Title, 70, 25);
				Mouse.Up(window.Title, 70, 25);
				Assert.Equal(new Point(120, 115), window.Location);
				Mouse.Move(window.Title, 90, 45);
				Assert.Equal(new Point(120, 115), window.Location);

				var normal = window.Close.Image;
				typeof(Control).GetMethod("OnMouseEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(window.Close, new object[] { System.EventArgs.Empty });
				Assert.NotSame(normal, window.Close.Image);
				Assert.Equal(new Size(19, 16), window.Close.Image.Size);
			}
		}
	}
}
