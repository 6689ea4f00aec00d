using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BasicDisplayControl;
using GraphDisplayControl;
using NCommon;
using PlayerControl;
using SliderControl;
using Xunit;

namespace PlayerUI.Tests
{
	// The player controls as the client hosts them on its player form.
	public class PlayerControlTests : IDisposable
	{
		readonly Form host = new Form();

		public void Dispose() => host.Dispose();

		T Hosted<T>(T control) where T : Control
		{
			host.Controls.Add(control);
			host.Show();
			return control;
		}

		static void Drag(Control thumb, int dx)
		{
			Ui.Raise(thumb, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			Ui.Raise(thumb, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0));
			Ui.Raise(thumb, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5 + dx, 5, 0));
			Ui.Raise(thumb, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5 + dx, 5, 0));
		}

		static SliderButton Slider(Control display, string name) => display.Controls.OfType<SliderButton>().Single(s => s.Name == name);

		[Fact]
		public void BasicDisplayShowsThePositionAndReportsWhereTheStudentDragsIt()
		{
			var display = Hosted(new CtrlDisplayBasic());
			var thumb = new Bitmap(10, 10);
			foreach (DBControlType slider in new[] { DBControlType.TabulatorLeft, DBControlType.TabulatorRight, DBControlType.CurPosUpper, DBControlType.CurPosLower })
				display.SetControlImage(slider, thumb, thumb, thumb, thumb);
			var events = new List<BasicDisplayControl.MyEventArgs>();
			display.EventDisplayBasic += (s, e) => events.Add(e);

			display.SetControlProperty(DBControlType.CurrentTimeLabel, DBControlProperty.CurrentTime, "00:12");
			display.SetControlProperty(DBControlType.BothCurPos, DBControlProperty.Position, 50000L);
			SliderButton upper = Slider(display, "Current position upper"), lower = Slider(display, "Current position lower");
			Assert.Contains(display.Controls.OfType<Label>(), l => l.Text == "00:12");
			Assert.Equal(303 / 2, upper.GetProperty(PropertyGetSlider.SliderLocationX));
			Assert.Equal(upper.GetProperty(PropertyGetSlider.SliderLocationX), lower.GetProperty(PropertyGetSlider.SliderLocationX));

			Drag(upper.Controls.OfType<PictureBox>().Single(), 75);
			BasicDisplayControl.MyEventArgs moved = events.Last();
			Assert.Equal(EventTypeDisplayBasic.NewPosition, moved.Event);
			Assert.InRange(moved.Parameter, 73000, 77000);
			Assert.Equal(upper.GetProperty(PropertyGetSlider.SliderLocationX), lower.GetProperty(PropertyGetSlider.SliderLocationX));

			events.Clear();
			Drag(lower.Controls.OfType<PictureBox>().Single(), 40);
			Assert.Contains(events, e => e.Event == EventTypeDisplayBasic.SeekStart);
			Assert.All(events, e => Assert.Equal(DBControlType.CurPosLower, e.Control));
		}

		[Fact]
		public void LessonFilesListTheFilesAndAskForTheOneChosen()
		{
			var files = Hosted(new LessonFilesControl());
			var events = new List<EventTypeLessonFile>();
			files.EventLessonFiles += (s, e) => events.Add(e.Event);
			ListBox list = files.Controls.OfType<ListBox>().Single();

			files.AddFileArea("lesson1.mff");
			files.AddFileArea("lesson2.mff");
			list.SelectedIndex = 1;
			Assert.Equal("lesson2.mff", files.SelectedFile);
			Ui.Raise(list, "OnDoubleClick", EventArgs.Empty);
			files.SetCommand(LFCommandType.DeleteSelectedMyFile);
			Assert.Equal(new[] { EventTypeLessonFile.FileListDoubleClicked, EventTypeLessonFile.FileDelete }, events.ToArray());

			files.ListType = LFFileListDirectory.HandoutFiles;
			files.SetCommand(LFCommandType.ClearFileArea);
			files.AddFileArea(System.IO.Path.Combine("handouts", "notes.pdf"));
			Assert.Equal("notes.pdf", list.Items[0].ToString());
			Assert.Equal(SelectionMode.MultiExtended, list.SelectionMode);
			files.SetCommand(LFCommandType.DisableHandoutFiles);
			Assert.Equal(ButtonControl.ButtonStateType.Disabled, Ui.All(files).OfType<ButtonControl.Button>().Single(b => b.Name == "handoutButton").Status);
		}

		[Fact]
		public void TabsLineUpSideBySide()
		{
			var tabs = Hosted(new PlayerTabContainer());
			PlayerTab player = new PlayerTab { Text = "Player" }, files = new PlayerTab { Text = "Files" };
			tabs.Controls.Add(player);
			tabs.Controls.Add(files);
			Assert.Equal(new Point(player.Width, 0), files.Location);
		}

		// The screen's pixels where the control shows, as the student sees them.
		static Bitmap Screen(Control c)
		{
			var shot = new Bitmap(c.Width, c.Height);
			using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(c.PointToScreen(Point.Empty), Point.Empty, c.Size);
			return shot;
		}

		[Fact]
		public void GraphDisplayDrawsTheLevelsAndMapsTheCursorToTheTrack()
		{
			var display = Hosted(new CtrlDisplayGraph());
			display.ForeColor = Color.Red;
			var thumb = new Bitmap(10, 10);
			display.SetProperty(DGControlProperty.CursorUpper, thumb, thumb, thumb, thumb);
			display.SetProperty(DGControlProperty.CursorLower, thumb, thumb, thumb, thumb);
			Ui.Within(300, () => false);
			var levels = new TGraphData { iStartPos = 10000, iPeriod = 20000, iData = Enumerable.Range(0, 100).Select(i => (short)(i % 10 * 1000 + 1000)).ToArray() };
			display.SetProperty(DGControlProperty.GraphDataProgram, levels);
			PictureBox program = display.Controls.OfType<PictureBox>().Single(p => p.Name == "programtrackPictureBox");
			PictureBox student = display.Controls.OfType<PictureBox>().Single(p => p.Name == "studenttrackPictureBox");
			Assert.True(Red(Screen(program)) > 100);
			Assert.Equal(0, Red(Screen(student)));

			display.SetProperty(DGControlProperty.CurrentPositionGraph, 15000L);
			Assert.Equal(15000, display.GetProperty(DGControlType.CurrentPositionSliderMouseUpBoth));
		}

		static int Red(Bitmap b)
		{
			int n = 0;
			for (int x = 0; x < b.Width; x++)
				for (int y = 0; y < b.Height; y++)
					if (b.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()) n++;
			return n;
		}
	}
}
