using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ButtonControl;
using Xunit;

namespace Controls.Tests
{
	public class ButtonTests
	{
		static Image[] Images(int n) => Enumerable.Range(0, n).Select(i => (Image)Mouse.Image(40, 20)).ToArray();

		[Fact]
		public void PressAndReleaseOverTheButtonClicksUnlessLocked()
		{
			var button = new ButtonControl.Button();
			var images = Images(4);
			button.SetImages(images);
			button.Status = ButtonStateType.Up;
			var picture = button.Controls.OfType<PictureBox>().Single();
			var clicks = new List<ButtonControl.EventTypeButton>();
			button.EventButton += (s, e) => clicks.Add(e.Event);

			button.Locked = true;
			Mouse.Down(picture, 5, 5); Mouse.Move(picture, 5, 5); Mouse.Up(picture, 5, 5);
			Assert.Empty(clicks);
			Assert.Same(images[3], picture.Image);

			button.Locked = false;
			Mouse.Down(picture, 5, 5);
			Assert.Same(images[2], picture.Image);
			Mouse.Move(picture, 5, 5);
			Mouse.Up(picture, 5, 5);
			Assert.Equal("ButtonClicked", string.Join(",", clicks));
			Assert.Same(images[1], picture.Image);
		}

		[Fact]
		public void ReleaseAfterLeavingCancelsTheClick()
		{
			var button = new ButtonControl.Button();
			button.SetImages(Images(4));
			var picture = button.Controls.OfType<PictureBox>().Single();
			int clicks = 0;
			button.EventButton += (s, e) => clicks++;
			Mouse.Down(picture, 5, 5); Mouse.Move(picture, 5, 5); Mouse.Move(picture, 100, 5); Mouse.Up(picture, 100, 5);
			Assert.Equal(0, clicks);
		}

		[Fact]
		public void DisabledStatusShowsTheOffImageAndVisiblePropertyShowsOrHides()
		{
			var button = new ButtonControl.Button();
			var images = Images(4);
			button.SetImages(images);
			button.Status = ButtonStateType.Disable;
			Assert.Same(images[3], button.ButtonImage);
			button.SetProperty(ButtonProperty.Visible, false);
			Assert.True(button.Invisible);
			button.SetProperty(ButtonProperty.Visible, true);
			Assert.False(button.Invisible);
		}

		[Fact]
		public void ToggleButtonSwitchesBetweenUpAndDownOnEachClick()
		{
			var toggle = new ButtonToggleControl.ToggleButton();
			var images = Images(8);
			toggle.SetButtonImage(images);
			var inner = toggle.Controls.OfType<ButtonControl.Button>().Single();
			var picture = inner.Controls.OfType<PictureBox>().Single();
			var events = new List<ButtonToggleControl.EventTypeButton>();
			toggle.EventButton += (s, e) => events.Add(e.Event);

			Mouse.Down(picture, 5, 5); Mouse.Move(picture, 5, 5); Mouse.Up(picture, 5, 5);
			Assert.Equal(ButtonToggleControl.ToggleButton.ToggleState.Down, toggle.State);
			Mouse.Down(picture, 5, 5); Mouse.Move(picture, 5, 5); Mouse.Up(picture, 5, 5);
			Assert.Equal(ButtonToggleControl.ToggleButton.ToggleState.Up, toggle.State);
			Assert.Equal("UpClicked,DownClicked", string.Join(",", events));

			toggle.Status = ButtonToggleControl.ToggleButtonStatusType.Disabled;
			Assert.Equal(ButtonToggleControl.ToggleButtonStatusType.Disabled, toggle.Status);
			Assert.Equal(ButtonStateType.Disabled, inner.Status);
			toggle.Status = ButtonToggleControl.ToggleButtonStatusType.Enabled;
			Assert.Equal(ButtonToggleControl.ToggleButtonStatusType.Enabled, toggle.Status);
		}

		[Fact]
		public void CmdButtonTakesItsImageSizeAndRaisesClicks()
		{
			var button = new CmdButton.CmdButton();
			Assert.Equal(new Size(83, 21), button.Size);
			var list = new ImageList { ImageSize = new Size(75, 20) };
			for (int i = 0; i < 6; i++) list.Images.Add(Mouse.Image(75, 20));
			button.ButtonImageList = list;

			var canvas = button.Controls.OfType<PictureBox>().Single(p => p.Name == "picCanvas");
			int clicks = 0;
			button.ButtonMouseClick += s => clicks++;
			button.ButtonClickBehavior = CmdButton.CmdButton.ButtonClickBehaveType.Toggle;
			Mouse.Down(canvas, 5, 5); Mouse.Up(canvas, 5, 5);
			Assert.Equal(1, clicks);
			Assert.Equal(CmdButton.CmdButton.ButtonStateType.ButtonDown, button.ButtonState);
			Mouse.Down(canvas, 5, 5); Mouse.Up(canvas, 5, 5);
			Assert.Equal(CmdButton.CmdButton.ButtonStateType.ButtonUp, button.ButtonState);
		}

		[Fact]
		public void CmdButtonShowsTheIconAsSoonAsTheIconListIsSet()
		{
			var button = new CmdButton.CmdButton();
			var icons = new ImageList { ImageSize = new Size(16, 16) };
			icons.Images.Add(Mouse.Image(16, 16));
			button.ButtonIconList = icons;
			var icon = button.Controls.OfType<PictureBox>().Single(p => p.Name == "picCanvas").Controls.OfType<PictureBox>().Single();
			Assert.NotNull(icon.Image);
		}
	}
}
