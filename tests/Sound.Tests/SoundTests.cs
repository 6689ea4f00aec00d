using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AudioTester;
using MixerControl;
using SoundDeviceManager;
using StudentLocalization;
using WIN32API.CORE.WinMM;
using Xunit;

namespace Sound.Tests
{
    // One collection: the sound devices are one list per process, in one temp folder.
    [Collection("Sound devices")]
    public class SoundTests : IDisposable
    {
        static SoundTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SoundTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("SOUNDDEVICES_DIR", folder);
        }

        private readonly string user = "T" + Guid.NewGuid().ToString("N") + "_AudioDeviceAssociations.xml";

        public void Dispose()
        {
            string dir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Pridelio"), "Study");
            File.Delete(Path.Combine(dir, this.user));
        }

        [Fact]
        public void MixerSavesRolesVolumesAndSidetoneAndLoadsThemBack()
        {
            using (var mixer = new Mixer())
            {
                mixer.LoadConfiguration(this.user);
                Assert.Equal("Microphone", mixer.GetAssociatedDevice(StudyAudioDevice.Microphone).DeviceName);
                AudioDevice headset = mixer.GetAudioDevices(StudyAudioDevice.Playback).Find(d => d.DeviceName == "USB Headset");
                mixer.AssociateDevice(StudyAudioDevice.Playback, headset);
                mixer.AssociateDevice(StudyAudioDevice.LineIn, mixer.GetAudioDevices(StudyAudioDevice.LineIn).Find(d => d.DeviceName == "Line In"));
                mixer.SetVolume(StudyAudioDevice.Playback, 0.3f);
                mixer.SetVolume(StudyAudioDevice.LineIn, 0.7f);
                mixer.SetSidetoneMute(false);
                mixer.SetSidetoneVolume(0.4f);
                mixer.SaveConfiguration(this.user);
            }
            SoundDevices.SetVolume("USB Headset", 1f);
            SoundDevices.SetVolume("Line In", 1f);
            SoundDevices.Find("USB Headset").SidetoneMuted = true;

            using (var mixer = new Mixer())
            {
                SidetoneChangedEventArgs sidetone = null;
                mixer.SidetoneChanged += (s, e) => sidetone = e;
                mixer.LoadConfiguration(this.user);
                Assert.Equal("USB Headset", mixer.GetAssociatedDevice(StudyAudioDevice.Playback).DeviceName);
                Assert.Equal("Line In", mixer.GetAssociatedDevice(StudyAudioDevice.LineIn).DeviceName);
                Assert.Equal(0.3f, SoundDevices.Find("USB Headset").Volume);
                Assert.Equal(0.7f, mixer.GetVolume(StudyAudioDevice.LineIn));
                Assert.True(sidetone.IsSidetoneSupported);
                Assert.False(mixer.GetSidetoneMute());
                Assert.Equal(0.4f, mixer.GetSidetoneVolume());
            }
        }

        [Fact]
        public void SidetoneOfAPlaybackDeviceWithoutOneIsRefused()
        {
            using (var mixer = new Mixer())
            {
                mixer.AssociateDevice(StudyAudioDevice.Playback, mixer.GetAudioDevices(StudyAudioDevice.Playback).Find(d => d.DeviceName == "Speakers"));
                Assert.False(mixer.IsSidetoneSupported);
                Assert.Throws<InvalidOperationException>(() => mixer.SetSidetoneMute(false));
                Assert.Throws<InvalidOperationException>(() => mixer.GetSidetoneVolume());
            }
        }

        [Fact]
        public void SavedDevicesThatAreGoneFallBackToTheDefaultOrNone()
        {
            string dir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Pridelio"), "Study");
            using (var mixer = new Mixer())
            {
                // The mixer makes the folder, as in the program.
                File.WriteAllText(Path.Combine(dir, this.user),
                    "<Mixer><Metadata><FileVersion>1.0</FileVersion></Metadata><Devices>" +
                    "<Microphone><DeviceName>Old Mic</DeviceName><FullName>Old Mic</FullName><LineName></LineName><Type>0</Type><HardWareID></HardWareID><Volume>0.2</Volume></Microphone>" +
                    "<LineIn><DeviceName>Old Line</DeviceName><FullName>Old Line</FullName><LineName></LineName><Type>0</Type><HardWareID></HardWareID><Volume>0.2</Volume></LineIn>" +
                    "</Devices></Mixer>");
                mixer.LoadConfiguration(this.user);
                Assert.Equal("Microphone", mixer.GetAssociatedDevice(StudyAudioDevice.Microphone).DeviceName);
                Assert.Null(mixer.GetAssociatedDevice(StudyAudioDevice.LineIn));
            }
        }

        [Fact]
        public void UnpluggingADeviceRaisesTheDeviceEventAndRebindsItsRole()
        {
            using (var mixer = new Mixer())
            {
                mixer.AssociateDevice(StudyAudioDevice.Microphone, mixer.GetAudioDevices(StudyAudioDevice.Microphone).Find(d => d.DeviceName == "USB Headset Microphone"));
                var raised = new ManualResetEvent(false);
                mixer.AudioDeviceEventOccured += (s, e) => raised.Set();
                File.WriteAllText(Path.Combine(SoundDevices.Folder, "devices.txt"),
                    "playback\tSpeakers\t0.5\nplayback\tUSB Headset\t0.5\t0.2\ncapture\tMicrophone\t0.5\ncapture\tLine In\t0.5\n");
                Assert.True(raised.WaitOne(10000));
                Assert.Equal("Microphone", mixer.GetAssociatedDevice(StudyAudioDevice.Microphone).DeviceName);
            }
        }

        [Fact]
        public void TesterRecordsFromADeviceAndPlaysTheRecordingToAnother()
        {
            byte[] voice = TestWaves.Samples(800, 7);
            TestWaves.WriteWave(Path.Combine(SoundDevices.Folder, "Line In.wav"), voice);
            var tester = new Tester();
            tester.StartRecord("Line In");
            Thread.Sleep(300);
            tester.StopRecord();
            tester.StartPlayback("Speakers");
            Thread.Sleep(300);
            tester.Dispose();
            Assert.Equal(voice, TestWaves.ReadWave(Path.Combine(SoundDevices.Folder, "Speakers.wav")));
        }

        [Fact]
        public void TesterPlaysAWaveFile()
        {
            byte[] sample = TestWaves.Samples(400, 13);
            string file = Path.Combine(SoundDevices.Folder, "sample.wav");
            TestWaves.WriteWave(file, sample);
            var tester = new Tester();
            var stopped = new ManualResetEvent(false);
            tester.OnPlaybackStop += () => stopped.Set();
            tester.ReadWave(file);
            tester.StartPlayback("USB Headset");
            Assert.True(stopped.WaitOne(5000));
            Assert.Equal(sample, TestWaves.ReadWave(Path.Combine(SoundDevices.Folder, "USB Headset.wav")));
        }

        [Fact]
        public void DeviceViewBindsTheChosenDeviceAndSetsItsVolume()
        {
            var mixer = new Mixer();
            mixer.Tag = this.user;
            var view = new SoundDeviceControl();
            view.mixer = mixer;
            view.LOCAL = new Localization();
            view.BuildLayout(new TabPage());
            Assert.Equal("Microphone", view.micComboBox.Text);
            view.playbackComboBox.SelectedIndex = view.playbackComboBox.FindStringExact("USB Headset");
            Assert.Equal("USB Headset", mixer.GetAssociatedDevice(StudyAudioDevice.PLAYBACKMASTER).DeviceName);
            Assert.Equal("USB Headset", mixer.GetAssociatedDevice(StudyAudioDevice.LOOPBACK).DeviceName);
            view.playbackTrackBar.Value = 80;
            view.OnVolumeTrackBarScroll(view.playbackTrackBar, EventArgs.Empty);
            Assert.Equal(0.8f, SoundDevices.Find("USB Headset").Volume);
            view.Dispose();
        }
    }
}
