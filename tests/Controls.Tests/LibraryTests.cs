using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using Xunit;

namespace Controls.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void LocalizationReadsTheResourceFilesAndFallsBackToTheDefaults()
		{
			string folder = Path.Combine(Path.GetTempPath(), "controls-localization-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				var localization = new StudentLocalization.Localization();
				Assert.Equal("Send", localization.GetString("STU_BTN_SEND", "Send"));
				Assert.True(localization.Init("Texts", folder));
				Assert.Equal("Send", localization.GetString("STU_BTN_SEND", "Send"));

				using (var writer = new ResourceWriter(Path.Combine(folder, "Texts.resources")))
					writer.AddResource("STU_BTN_SEND", "Send now");
				using (var writer = new ResourceWriter(Path.Combine(folder, "Texts.de.resources")))
					writer.AddResource("STU_BTN_SEND", "Senden");
				Assert.True(localization.Init("Texts", folder));
				Assert.Equal("Send now", localization.GetString("STU_BTN_SEND", "Send"));
				Assert.Equal("Close", localization.GetString("STU_BTN_CLOSE", "Close"));
				localization.Culture = "de";
				Assert.Equal("Senden", localization.GetString("STU_BTN_SEND", "Send"));
				Assert.Equal("de", Assert.Single(localization.GetAvailableCultures()).Name);
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = uiCulture;
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ParserReplacesEnvironmentVariables()
		{
			Environment.SetEnvironmentVariable("CONTROLS_TESTS_DIR", "/tmp/lab");
			var parser = new EnvironmentVariableParser.Parser();
			Assert.Equal("/tmp/lab/lesson.mff", parser.SubstituteEnvironmentVariables("%CONTROLS_TESTS_DIR%/lesson.mff"));
			Assert.Equal("/lesson.mff", parser.SubstituteEnvironmentVariables("%CONTROLS_TESTS_UNSET%/lesson.mff"));
			Assert.Equal("100% sure", parser.SubstituteEnvironmentVariables("100% sure"));
			// percent signs in a value are text, not markers
			Environment.SetEnvironmentVariable("CONTROLS_TESTS_OFFER", "50% off, 20% more");
			Assert.Equal("Offer: 50% off, 20% more", parser.SubstituteEnvironmentVariables("Offer: %CONTROLS_TESTS_OFFER%"));
		}
	}
}
