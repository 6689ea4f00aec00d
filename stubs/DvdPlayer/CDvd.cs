// Stand-in for the DVD navigator (DVDPlayerNET.CDvd): a window that shows where the commands have taken the disc
// (menus, chapter, playing, paused, stopped, closed). No DVD drive or decoder exists here.
using System.Drawing;
using System.Windows.Forms;
using NCommon;

namespace DVDPlayerNET
{
	public class CDvd : Form
	{
		private readonly Label state = new Label();
		public int Chapter = 1;
		public string State = "Stopped";

		public CDvd()
		{
			Text = "DVD";
			ClientSize = new Size(320, 240);
			state.Dock = DockStyle.Fill;
			state.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(state);
			Show("Stopped");
		}

		public TError Play()
		{
			Show("Playing");
			return TError.eNone;
		}

		public void stop()
		{
			Chapter = 1;
			Show("Stopped");
		}

		public void pause()
		{
			Show("Paused");
		}

		public void fw()
		{
			Show("Fast forward");
		}

		public void nextChapter()
		{
			Chapter++;
			Show(State);
		}

		public void prevChapter()
		{
			if (Chapter > 1)
			{
				Chapter--;
			}
			Show(State);
		}

		public void rootmenu()
		{
			Show("Root menu");
		}

		public void titlemenu()
		{
			Show("Title menu");
		}

		public void close()
		{
			Show("Closed");
			Close();
		}

		public void fullscreen()
		{
			WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
		}

		/// <summary>Arrow keys step through the chapters, Enter plays, Escape stops.</summary>
		public void dvd_key(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Right)
			{
				nextChapter();
			}
			else if (e.KeyCode == Keys.Left)
			{
				prevChapter();
			}
			else if (e.KeyCode == Keys.Enter)
			{
				Play();
			}
			else if (e.KeyCode == Keys.Escape)
			{
				stop();
			}
		}

		private void Show(string aState)
		{
			State = aState;
			state.Text = aState + " - chapter " + Chapter;
		}
	}
}
