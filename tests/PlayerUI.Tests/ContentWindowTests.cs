using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ContentWindow;
using ContentWindow2;
using Xunit;

namespace PlayerUI.Tests
{
	// The content windows as the host holds them, through IStudyContentWindow. No browser engine runs
	// under Mono: the page is what the windows hand the browser, and the page's calls are made on the
	// scripting object the window gives it.
	public class ContentWindowTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "playerui-content-" + Guid.NewGuid().ToString("N"));

		public ContentWindowTests() => Directory.CreateDirectory(Path.Combine(folder, "unit"));

		public void Dispose() => Directory.Delete(folder, true);

		static JavaScriptObject Page(Form window) => (JavaScriptObject)Ui.All(window).OfType<WebBrowser>().Single().ObjectForScripting;

		[Fact]
		public void ExerciseContentOpensIntoThePageWithTheStylesheets()
		{
			string marker = Guid.NewGuid().ToString("N");
			string html = "<HTML><HEAD></HEAD><BODY>" + marker + "</BODY></HTML>";
			string content = Path.Combine(folder, "exercise.xml");
			File.WriteAllText(content, "<PridelioContent><Html>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(html)) + "</Html><Images /></PridelioContent>");
			IStudyContentWindow window = new ExerciseForm(false);

			window.OpenContent(content);

			string page = Directory.GetFiles(Path.GetTempPath(), "StudyExercise_*.html").Single(p => File.ReadAllText(p).Contains(marker));
			Assert.Contains("Exercise_normalize.css", File.ReadAllText(page).Split(new[] { "</HEAD>" }, StringSplitOptions.None)[0]);
			File.Delete(page);

			// A content file without a page opens as an empty page.
			File.WriteAllText(content, "<PridelioContent><Images /></PridelioContent>");
			window.OpenContent(content);

			// A background image after another declaration of the style is found, to be saved and restored.
			Assert.Equal("pic.png", typeof(ExerciseForm).GetMethod("getStyleSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(window, new object[] { "color: red; background-image: url(pic.png)" }));
			window.bClosing = true;
			window.Close();
		}

		[Fact]
		public void DynamicExercisePageDrivesThePlayerAndBookmarks()
		{
			var form = new DynamicContentForm(Path.Combine(folder, "unit", "Exercise.json"), "Study", "1.0", null, false);
			IStudyContentWindow window = form;
			var calls = new List<string>();
			window.ePlayerPlay += () => calls.Add("play");
			window.ePlayerStop += () => calls.Add("stop");
			window.eGotoBookmark += id => calls.Add("bookmark " + id);
			window.eSetBookmarkLimits += (start, end) => calls.Add("limits " + start + "-" + end);
			window.eResetLimits += () => calls.Add("reset");
			window.Show();
			JavaScriptObject page = Page(form);
			Assert.False(window.ContainsNonEmptyDocument());

			page.SetPlayerState(1);
			page.GotoBookmark(3);
			page.SetBookmarkLimits(2, 5);
			page.SetPlayerState(3);
			Assert.True(window.ContainsNonEmptyDocument());
			window.bClosing = true;
			window.Close();
			Assert.Equal(new[] { "play", "bookmark 3", "limits 2-5", "stop", "reset" }, calls);
		}

		[Fact]
		public void AnswerFilesAreWrittenBesideTheExerciseAndNowhereElse()
		{
			var form = new DynamicContentForm(Path.Combine(folder, "unit", "Exercise.json"), "Study", "1.0", null, true);
			form.Show();
			JavaScriptObject page = Page(form);

			page.SaveAnswerFile("answer.txt", "42");
			page.SaveAnswerFile(Path.Combine("..", "escaped.txt"), "x");

			Assert.Equal("42", File.ReadAllText(Path.Combine(folder, "unit", "answer.txt")));
			Assert.False(File.Exists(Path.Combine(folder, "escaped.txt")));
			form.bClosing = true;
			form.Close();
		}
	}
}
