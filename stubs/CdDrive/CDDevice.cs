// Stand-in for NDxCdController's CDDevice, the CD player device, over the stand-in drive of CdDrive.cs: tracks are
// numbered from 1 and play to the default playback device of the sound device stand-in (stubs/SoundDevices).
using System;
using System.Collections;
using System.Threading;
using WIN32API.CORE.WinMM;

namespace NDxCdController
{
    public class CDDevice : IDisposable
    {
        private int currentDrive;
        private int currentTrack = 1;
        private Thread playThread;
        private volatile bool playing;

        /// <summary>The drives' root paths, such as "D:\".</summary>
        public ArrayList Drives
        {
            get { return new ArrayList(new string[] { CdDrive.Drive.Letter + ":\\" }); }
        }

        public int CurrentDrive
        {
            get { return this.currentDrive; }
        }

        public int CurrentTrack
        {
            get { return this.currentTrack; }
            set { this.currentTrack = value; }
        }

        public int TrackDurationMs
        {
            get
            {
                using (var track = new WaveReader(this.TrackFile, false))
                {
                    return (int)(track.Length * 1000 / track.BytesPerSecond);
                }
            }
        }

        private string TrackFile
        {
            get
            {
                string[] tracks = CdDrive.Drive.Tracks();
                if (this.currentTrack < 1 || this.currentTrack > tracks.Length)
                {
                    throw new InvalidOperationException("No track " + this.currentTrack + " on the disc");
                }
                return tracks[this.currentTrack - 1];
            }
        }

        public void ChangeDrive(int drive)
        {
            if (drive != 0)
            {
                throw new ArgumentOutOfRangeException("drive", "No CD drive " + drive);
            }
            this.Stop();
            this.currentDrive = drive;
        }

        public void Play()
        {
            this.Stop();
            var track = new WaveReader(this.TrackFile, false);
            SoundDevice speakers = SoundDevices.List().Find(d => !d.IsCapture && d.IsDefault);
            WaveWriter output = SoundDevices.OpenPlayback(speakers.Name, track.SampleRate, track.Channels, track.BitsPerSample);
            this.playing = true;
            this.playThread = new Thread(() =>
            {
                try
                {
                    byte[] buffer = new byte[Math.Max(track.BytesPerSecond / 10, 1)];
                    int read;
                    while (this.playing && (read = track.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                    }
                }
                finally
                {
                    output.Dispose();
                    track.Dispose();
                }
            });
            this.playThread.IsBackground = true;
            this.playThread.Start();
        }

        public void Stop()
        {
            this.playing = false;
            if (this.playThread != null)
            {
                this.playThread.Join();
                this.playThread = null;
            }
        }

        /// <summary>The drive is being closed: playing stops.</summary>
        public void Closing()
        {
            this.Stop();
        }

        public void Dispose()
        {
            this.Stop();
        }
    }
}
