using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NCommon;
using VisualPlayer;
using VisualPlayer.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlayerUI.Tests
{
	// The player windows as the host drives them: it opens the visual player on its main form and hands
	// it each annotation call of the timeline.
	public class VisualPlayerTests : IDisposable
	{
		readonly Form parent = new Form();
		readonly CVisualPlayer player = new CVisualPlayer();
		readonly string image = Path.Combine(Path.GetTempPath(), "playerui-" + Guid.NewGuid().ToString("N") + ".png");

		public VisualPlayerTests()
		{
			parent.Show();
			player.Open(parent);
			using (var bitmap = new Bitmap(200, 100)) bitmap.Save(image, ImageFormat.Png);
		}

		public void Dispose()
		{
			player.Dispose();
			parent.Dispose();
			File.Delete(image);
		}

		static TAnnotation Annotation(TAnnotationType type, short id, string filename, string data)
		{
			TAnnotation annotation = CCommon.AnnotationConstruct();
			annotation.iType = type;
			annotation.iId = id;
			annotation.iFilename = filename;
			annotation.iData = data;
			return annotation;
		}

		void Call(TAnnotationCallType call, params TAnnotation[] annotations)
		{
			foreach (TAnnotation annotation in annotations)
				player.HandleAnnotations(new PlayerAnnotationEventArgs(call, annotation));
			Application.DoEvents();
		}

		T Window<T>() where T : Form => Application.OpenForms.OfType<T>().Single(f => f.Owner == parent);

		[Fact]
		public void ImageTextAndSubtitleShowWhileTheirAnnotationsPlay()
		{
			player.ShowSubtitle = true;
			player.ShowNote = true;
			TAnnotation picture = Annotation(TAnnotationType.EAnnotationTypeImage, 1, image, "");
			TAnnotation note = Annotation(TAnnotationType.EAnnotationTypeText, 2, "", "Listen and repeat.");
			TAnnotation line = Annotation(TAnnotationType.EAnnotationTypeSubtitle, 3, "", "Hello, how are you?");

			Call(TAnnotationCallType.ECreated, picture, note, line);
			Call(TAnnotationCallType.EStart, picture, note, line);
			ImageControl imageWindow = Window<ImageControl>();
			TextControl textWindow = Window<TextControl>();
			RichTextBox subtitle = Ui.All(Window<SubtitleWindow>()).OfType<RichTextBox>().Single();
			Assert.True(imageWindow.Visible);
			Assert.Equal(new Size(200, 100), imageWindow.Picture.Size);
			Assert.True(textWindow.Visible);
			Assert.Equal("Listen and repeat.", textWindow.TextData);
			Assert.Equal("Hello, how are you?", subtitle.Text.Trim());

			Call(TAnnotationCallType.EEnd, picture, note, line);
			Assert.False(imageWindow.Visible);
			Assert.False(textWindow.Visible);
			Assert.Equal("", subtitle.Text.Trim());
		}

		[Fact]
		public void VideoWindowTakesItsSizeAndCarriesTheSubtitlesOverItUntilRemoved()
		{
			player.ShowSubtitle = true;
			var video = new Form();
			var box = new PictureBox();
			video.Controls.Add(box);
			TAnnotation clip = Annotation(TAnnotationType.EAnnotationTypeVideo, 5, "clip.avi", "");
			clip.iAVQTrackType = TAVQTrackType.EAVQTrackTypeVideo;
			clip.iForm = video;
			clip.iOwner = box;
			clip.VideoWidth = 320;
			clip.VideoHeight = 240;

			Call(TAnnotationCallType.ECreated, clip);
			Assert.Equal(new Size(320, 240), video.ClientSize);
			Call(TAnnotationCallType.EStart, clip);
			Assert.True(video.Visible);
			Assert.Equal(video.Location, player.ProgramTrackVideoLocation);
			SubtitleWindow subtitles = Window<SubtitleWindow>();
			Assert.Equal(FormBorderStyle.None, subtitles.FormBorderStyle);
			Assert.Equal(video.Width, subtitles.Width);
			Assert.True(video.Bounds.Contains(subtitles.Location));

			Call(TAnnotationCallType.EDurationUpdate, clip);
			Assert.Null(player.ProgramTrackVideoSize);
			Assert.False(player.ShowSubtitle);
			video.Dispose();
		}

		[Fact]
		public void HidingTheAnnotationsHidesAPlayingImageAndAVideoOpensWhereItsLocationWasSet()
		{
			TAnnotation picture = Annotation(TAnnotationType.EAnnotationTypeImage, 1, image, "");
			Call(TAnnotationCallType.ECreated, picture);
			Call(TAnnotationCallType.EStart, picture);
			ImageControl imageWindow = Window<ImageControl>();
			player.ShowAnnotations = false;
			Assert.False(imageWindow.Visible);
			player.ShowAnnotations = true;
			Assert.True(imageWindow.Visible);

			Form Video(short id, string name, TAVQTrackType trackType)
			{
				var form = new Form { StartPosition = FormStartPosition.Manual };
				var box = new PictureBox();
				form.Controls.Add(box);
				TAnnotation clip = Annotation(TAnnotationType.EAnnotationTypeVideo, id, name, "");
				clip.iAVQTrackType = trackType;
				clip.iForm = form;
				clip.iOwner = box;
				Call(TAnnotationCallType.ECreated, clip);
				return form;
			}

			player.ProgramTrackVideoLocation = new Point(40, 30);
			Form video = Video(5, "clip.avi", TAVQTrackType.EAVQTrackTypeVideo);
			Assert.Equal(new Point(40, 30), video.Location);

			// A stream video beside it: placing and sizing the stream leaves the lesson's video where it is.
			Form streamVideo = Video(6, "stream", TAVQTrackType.EAVQTrackTypeStreamVideo);
			Size videoSize = video.Size;
			player.StreamVideoLocation = new Point(300, 200);
			player.VideoStreamWidth = 480;
			Assert.Equal(new Point(300, 200), streamVideo.Location);
			Assert.Equal(480, streamVideo.Width);
			Assert.Equal(new Point(40, 30), video.Location);
			Assert.Equal(videoSize, video.Size);
			streamVideo.Dispose();
			video.Dispose();
		}
	}
}
