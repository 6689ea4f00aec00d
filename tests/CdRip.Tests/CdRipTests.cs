using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CdRipTool;
using NCommon;
using NTimeline;
using WIN32API.CORE.WinMM;
using Xunit;

namespace CdRip.Tests
{
    // One collection: the stand-in drive and sound devices are folders named once per process.
    [Collection("CD drive")]
    public class CdRipTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "CdRipTests-" + Guid.NewGuid().ToString("N"));
        private static readonly byte[] Track1 = TestWaves.Samples(2400, 7);
        private static readonly byte[] Track2 = TestWaves.Samples(3200, 11);

        static CdRipTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "disc"));
            Directory.CreateDirectory(Path.Combine(Root, "sound"));
            Environment.SetEnvironmentVariable("CDDRIVE_DIR", Path.Combine(Root, "disc"));
            Environment.SetEnvironmentVariable("SOUNDDEVICES_DIR", Path.Combine(Root, "sound"));
            TestWaves.WriteWave(Path.Combine(Root, "disc", "01.wav"), Track1);
            TestWaves.WriteWave(Path.Combine(Root, "disc", "02.wav"), Track2);
        }

        private readonly string output = Path.Combine(Root, Guid.NewGuid().ToString("N"));

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        private static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done());
        }

        // Starts the wizard at the CD step, ripping to the output folder as WAV.
        private RipWizard OpenCd()
        {
            Directory.CreateDirectory(this.output);
            var wizard = new RipWizard();
            wizard.Show();
            Find<Button>(wizard, "buttonNext").PerformClick();
            var cd = wizard.Controls.OfType<TargetSelectionControl2>().Single();
            cd.TargetPath = this.output;
            Find<RadioButton>(cd, "radioButtonWAV").Checked = true;
            return wizard;
        }

        private static void Rip(RipWizard wizard)
        {
            Find<Button>(wizard, "buttonNext").PerformClick();
            WaitFor(() => Find<Label>(wizard, "labelStatus").Text.StartsWith("Tracks ripped"));
        }

        [Fact]
        public void RipsBothTracksIntoOneWaveFile()
        {
            RipWizard wizard = this.OpenCd();
            Rip(wizard);
            Assert.Equal(Track1.Concat(Track2).ToArray(), TestWaves.ReadWave(Path.Combine(this.output, "Track.WAV")));
            wizard.Close();
        }

        [Fact]
        public void RipsBothTracksIntoAnMffLessonWithABookmarkATrack()
        {
            RipWizard wizard = this.OpenCd();
            Find<RadioButton>(wizard.Controls.OfType<TargetSelectionControl2>().Single(), "radioButtonMFF").Checked = true;
            Rip(wizard);
            wizard.Close();
            Assert.Equal(new[] { "Track.MFF" }, Directory.GetFiles(this.output).Select(Path.GetFileName));

            // Read back as the player reads a lesson.
            CTimeline timeline = TestLessons.ReadLesson(Path.Combine(this.output, "Track.MFF"));
            TAnnotation[] audio = timeline.iAnnotations.Where(a => a.iType == TAnnotationType.TAudioAnnotation).ToArray();
            Assert.Equal(new long[] { 0, Track1.Length * 1000 / 16000 }, audio.Select(a => a.iStartPos));
            Assert.Equal(Track1, TestWaves.ReadWave(audio[0].iFilename));
            Assert.Equal(Track2, TestWaves.ReadWave(audio[1].iFilename));
            Assert.Equal(2, timeline.iAnnotations.Count(a => a.iType == TAnnotationType.TGuiAnnotation));
        }

        [Fact]
        public void RipsTheCheckedTracksToAWmaFileEachNamedAfterTheirTrack()
        {
            RipWizard wizard = this.OpenCd();
            var cd = wizard.Controls.OfType<TargetSelectionControl2>().Single();
            Find<RadioButton>(cd, "radioButtonWMA").Checked = true;
            Find<CheckBox>(cd, "checkBoxRipToSingleFile").Checked = false;
            cd.Controls.Find("panelTracks", true)[0].Controls.OfType<CheckBox>().First().Checked = false;
            Find<TextBox>(cd, "textBoxPrefix").Text = "Lesson";
            Rip(wizard);
            Assert.Equal(new[] { "Lesson02.WMA" }, Directory.GetFiles(this.output).Select(Path.GetFileName));
            // The Windows Media encoder's stand-in keeps the samples in a WAV layout.
            Assert.Equal(Track2, TestWaves.ReadWave(Path.Combine(this.output, "Lesson02.WMA")));
            wizard.Close();
        }

        [Fact]
        public void RipIntoAMissingFolderReportsTheFailureAndCanBeRepeated()
        {
            RipWizard wizard = this.OpenCd();
            var cd = wizard.Controls.OfType<TargetSelectionControl2>().Single();
            cd.TargetPath = Path.Combine(this.output, "missing");
            Find<Button>(wizard, "buttonNext").PerformClick();
            WaitFor(() => Find<Label>(wizard, "labelStatus").Text.StartsWith("Ripping failed"));
            Assert.True(Find<Button>(wizard, "buttonNext").Enabled);
            cd.TargetPath = this.output;
            Rip(wizard);
            wizard.Close();
        }

        [Fact]
        public void PlayLinkPlaysItsTrackUntilTheTrackEnds()
        {
            RipWizard wizard = this.OpenCd();
            var cd = wizard.Controls.OfType<TargetSelectionControl2>().Single();
            LinkLabel play = cd.Controls.Find("panelTracks", true)[0].Controls.OfType<LinkLabel>().Last();
            // The dialog is modal: it returns once the track's time is over.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(play, new object[] { EventArgs.Empty });
            Assert.Equal(Track2, TestWaves.ReadWave(Path.Combine(Root, "sound", "Speakers.wav")));
            wizard.Close();
        }

        [Fact]
        public void RecordsTheLoopbackIntoAWaveFile()
        {
            byte[] played = TestWaves.Samples(2000, 5);
            TestWaves.WriteWave(Path.Combine(Root, "sound", "Speakers.wav"), played);
            Directory.CreateDirectory(this.output);
            var wizard = new RipWizard();
            wizard.Show();
            Find<RadioButton>(wizard, "radioButtonInternetAudio").Checked = true;
            Find<Button>(wizard, "buttonNext").PerformClick();
            var target = wizard.Controls.OfType<TargetSelectionControl>().Single();
            target.TargetPath = this.output;
            Find<RadioButton>(target, "radioButtonWAV").Checked = true;
            Find<Button>(wizard, "buttonNext").PerformClick();
            WaitFor(() => Find<Label>(wizard, "labelStatus").Text.StartsWith("Recorded:"));
            Assert.Equal(played, TestWaves.ReadWave(Path.Combine(this.output, "MyRip.WAV")));
            wizard.Close();
        }
    }
}
