using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SliderControl;
using Xunit;

namespace Controls.Tests
{
	public class SliderTests
	{
		// A horizontal slider with 200 pixels of travel and a 20 x 16 thumb.
		static SliderButton Slider(out PictureBox thumb, List<MyEventArgs> events)
		{
			var slider = new SliderButton();
			var image = Mouse.Image(20, 16);
			slider.Initialize(TypeSlider.Horizontal, 0, 0, 200, 16, image, image, image, image);
			thumb = slider.Controls.OfType<PictureBox>().Single();
			slider.EventSlider += (s, e) => events.Add(e);
			return slider;
		}

		[Fact]
		public void DraggingTheThumbReportsAndKeepsTheNewPosition()
		{
			var events = new List<MyEventArgs>();
			var slider = Slider(out var thumb, events);
			slider.SetProperty(PropertySetSlider.AdjustResult, 50000L);
			Assert.Equal(100, slider.GetProperty(PropertyGetSlider.SliderLocationX));

			Mouse.Down(thumb, 5, 5); Mouse.Move(thumb, 5, 5); Mouse.Move(thumb, 55, 5); Mouse.Up(thumb, 55, 5);
			Assert.Equal("MouseDown,MouseMoved,MouseUp,AdjustBackground", string.Join(",", events.Select(e => e.Event)));
			Assert.Equal(75000, events[2].Persentage);
			Assert.Equal(75000, slider.GetPropertyLong(PropertyGetSlider.Range));
			Assert.Equal(150, slider.GetProperty(PropertyGetSlider.SliderLocationX));
		}

		[Fact]
		public void DragPastTheEndStopsAtTheLimit()
		{
			var events = new List<MyEventArgs>();
			var slider = Slider(out var thumb, events);
			Mouse.Down(thumb, 5, 5); Mouse.Move(thumb, 5, 5); Mouse.Move(thumb, 400, 5); Mouse.Up(thumb, 400, 5);
			Assert.Equal(100000, events.Single(e => e.Event == EventTypeSlider.NewPosition).Persentage);
			Assert.Equal(200, slider.GetProperty(PropertyGetSlider.SliderLocationX));
		}

		[Fact]
		public void RightReleaseOnTheThumbIsReportedAsRightMouseUp()
		{
			var events = new List<MyEventArgs>();
			var slider = Slider(out var thumb, events);
			Mouse.Down(thumb, 5, 5, MouseButtons.Right); Mouse.Move(thumb, 5, 5); Mouse.Up(thumb, 5, 5, MouseButtons.Right);
			Assert.Contains(events, e => e.Event == EventTypeSlider.RightMouseUp);
			Assert.DoesNotContain(events, e => e.Event == EventTypeSlider.NewPosition);
		}

		[Fact]
		public void ClickOnTheTrackAsksForAResetToThatPlace()
		{
			var events = new List<MyEventArgs>();
			var slider = Slider(out _, events);
			Mouse.Down(slider, 110, 5); Mouse.Up(slider, 110, 5);
			Assert.Equal(EventTypeSlider.CurrentPositionReset, events.Last().Event);
			Assert.Equal(50000, slider.GetPropertyLong(PropertyGetSlider.Result));
		}

		[Fact]
		public void SlaveFollowsTheMastersPlace()
		{
			var slave = new SliderButton();
			var image = Mouse.Image(20, 16);
			slave.Initialize(TypeSlider.HorizontalInherited, 0, 0, 100, 16, image, image, image, image);
			slave.SetProperty(PropertySetSlider.PROGRESS_DATA, 150, 200);
			Assert.Equal(75, slave.GetProperty(PropertyGetSlider.SliderLocationX));
			slave.PreviousPositionX = 40;
			slave.DeltaValue = 7;
			slave.SetProperty(PropertySetSlider.SliderReposition);
			Assert.Equal(40, slave.GetProperty(PropertyGetSlider.SliderLocationX));
			Assert.Equal(0, slave.DeltaValue);
			slave.SetProperty(PropertySetSlider.SliderReset);
			Assert.Equal(0, slave.GetProperty(PropertyGetSlider.SliderLocationX));
		}
	}
}
