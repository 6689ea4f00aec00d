using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using NCommon;
using NSubtitles;
using Subtitle;
using Xunit;

namespace PlayerUI.Tests
{
	// The host's player as the subtitle editor reaches it: it answers with the lesson's subtitle and
	// image annotations, plays from a position, and reports the position as it moves.
	class LessonPlayer : PlayerInterface
	{
		public event delegatePlayerPositionChanged OnPlayerPositionChanged;
		public event delegateAnnotationListComplete OnAnnotationListComplete;
		public event delegateAnnotationsUpdated OnAnnotationsUpdated;
		public readonly List<TAnnotation> Lesson = new List<TAnnotation>();
		public readonly List<string> Calls = new List<string>();

		public void SetSubtitleAnnotations(List<TAnnotation> annotations) => OnAnnotationsUpdated();
		public void QuerySubtitleAnnotations() => OnAnnotationListComplete(Lesson);
		public void PlayerPlay(long start) => Calls.Add("play " + start);
		public void PlayerStop() => Calls.Add("stop");
		public void Position(long position) => OnPlayerPositionChanged(position);
	}

	public class SubtitleEditorTests : IDisposable
	{
		const string SettingsKey = @"SOFTWARE\Pridelio\Shared Components\SubtitleEditor";
		readonly bool hadSettings = Registry.CurrentUser.OpenSubKey(SettingsKey) != null;
		readonly string image = Path.Combine(Path.GetTempPath(), "playerui-" + Guid.NewGuid().ToString("N") + ".png");

		public SubtitleEditorTests()
		{
			using (var bitmap = new Bitmap(40, 30)) bitmap.Save(image, ImageFormat.Png);
		}

		public void Dispose()
		{
			if (!hadSettings) Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
			File.Delete(image);
		}

		LessonPlayer Lesson()
		{
			var player = new LessonPlayer();
			TAnnotation lines = CCommon.AnnotationConstruct();
			lines.iType = TAnnotationType.AT_SUBTITLE;
			lines.iSubtitles.Add(1000, 3000, "Good morning");
			lines.iSubtitles.Add(4000, 6000, "Thank you");
			TAnnotation picture = CCommon.AnnotationConstruct();
			picture.iType = TAnnotationType.AT_USERIMAGE;
			picture.iFilename = image;
			picture.iStartPos = 1000;
			picture.iPeriod = 2000;
			player.Lesson.Add(picture);
			player.Lesson.Add(lines);
			return player;
		}

		// One row per subtitle line: its text box, start and end boxes and play picture.
		static List<Panel> Rows(Form view) => Ui.All(view).OfType<Panel>().Where(p => p.Controls.OfType<MaskedTextBox>().Any()).OrderBy(p => p.Top).ToList();

		[Fact]
		public void EditorLoadsTheLessonsSubtitlesAndHandsBackTheEditedOnes()
		{
			LessonPlayer player = Lesson();
			var client = new Client(player, new Point(10, 10), "en");
			List<TAnnotation> ready = null;
			client.m_eSubtitlesReady += annotations => ready = annotations;
			Assert.True(Ui.Within(3000, () => Ui.All(client.View).OfType<TabControl>().Single().Visible));

			List<Panel> rows = Rows(client.View);
			Assert.Equal(new[] { "Good morning", "Thank you", "" }, rows.Select(r => r.Controls.OfType<RichTextBox>().Single().Text.Trim()));
			Assert.Equal(new long[] { 1000, 3000 }, rows[0].Controls.OfType<MaskedTextBox>().Select(b => SubtitleForm.EditorView.TimeStringToLong(b.Text)));

			RichTextBox second = rows[1].Controls.OfType<RichTextBox>().Single();
			second.Text = "Thank you very much";
			Ui.Raise(second, "OnKeyDown", new KeyEventArgs(Keys.H));
			client.View.Save();

			TAnnotation picture = ready.Single(a => a.iType == TAnnotationType.AT_USERIMAGE);
			Assert.Equal(image, picture.iFilename);
			Assert.Equal(1000, picture.iStartPos);
			Assert.Equal(2000, picture.iPeriod);
			CSubtitles lines = ready.Single(a => a.iType == TAnnotationType.AT_SUBTITLE).iSubtitles;
			var text = new RichTextBox();
			Assert.Equal(new[] { "Good morning", "Thank you very much" }, Enumerable.Range(0, lines.Count).Select(i => { text.Rtf = lines[i].Text; return text.Text.Trim(); }));
			Assert.Equal(new long[] { 4000, 6000 }, new[] { lines[1].Begin.Time, lines[1].End.Time });
			client.Close(true);
		}

		[Fact]
		public void EnterAtALinesStartAndALanguageChangeKeepTheEditorsText()
		{
			LessonPlayer player = Lesson();
			var client = new Client(player, new Point(10, 10), "en");
			Assert.True(Ui.Within(3000, () => Ui.All(client.View).OfType<TabControl>().Single().Visible));
			TextBox separators = Ui.All(client.View).OfType<TextBox>().Single(t => t.Name == "txtSeparator");
			string separatorText = separators.Text;
			Assert.NotEqual("", separatorText);

			// Enter with the caret at the start moves the whole line down and leaves this one empty.
			RichTextBox first = Rows(client.View)[0].Controls.OfType<RichTextBox>().Single();
			first.SelectionStart = 0;
			Ui.Raise(first, "OnKeyDown", new KeyEventArgs(Keys.Return));
			Ui.Raise(first, "OnKeyPress", new KeyPressEventArgs('\r'));
			Assert.Equal("", first.Text);

			client.View.Culture = "en";
			Assert.Equal(separatorText, separators.Text);
			client.Close(true);
		}

		[Fact]
		public void PlayingALineStopsThePlayerAtItsEnd()
		{
			LessonPlayer player = Lesson();
			var client = new Client(player, new Point(10, 10), "en");
			Assert.True(Ui.Within(3000, () => Ui.All(client.View).OfType<TabControl>().Single().Visible));
			Panel second = Rows(client.View)[1];
			Ui.Raise(second.Controls.OfType<PictureBox>().Single(), "OnClick", EventArgs.Empty);
			player.Position(5000);
			player.Position(6000);
			Assert.Equal(new[] { "play 4000", "stop" }, player.Calls);
			client.Close(true);
		}
	}
}
