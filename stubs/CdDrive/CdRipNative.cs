// Stand-in for CDRip.dll, the CD ripper behind CdRipTool's CdRipNative declarations (012 RipDLL.cs), with the members
// its callers use, over the stand-in drive of CdDrive.cs. Tracks are numbered from 0. ExtractTracks copies the
// samples of the given tracks, one after another, into one WAV file; while it runs the progress callback gets
// (sectors read, sectors to read) and the track callback (tracks done, tracks to rip) at the start of each track.
// It returns 0, or an error code that GetError gives too (1 no disc, 2 no such track, 3 stopped, 4 tracks of
// different formats, 5 the file can't be written).
using System;
using System.IO;
using WIN32API.CORE.WinMM;

namespace CdRipTool
{
    public static class CdRipNative
    {
        public delegate void TrackProgressHandler(int track, int count);

        private const int SectorBytes = 2352;
        private const int ErrorNoDisc = 1;
        private const int ErrorNoTrack = 2;
        private const int ErrorStopped = 3;
        private const int ErrorFormat = 4;
        private const int ErrorWrite = 5;

        private static string[] tracks;
        private static TrackProgressHandler progress;
        private static TrackProgressHandler trackProgress;
        private static volatile bool stop;
        private static int error;

        public static bool Open(char drive)
        {
            tracks = IsCDReady(drive) ? CdDrive.Drive.Tracks() : null;
            return tracks != null;
        }

        public static void Close()
        {
            tracks = null;
        }

        public static int GetNumAudioTracks()
        {
            return tracks == null ? 0 : tracks.Length;
        }

        public static char GetCDDriveLetter(int index)
        {
            return CdDrive.Drive.Letter;
        }

        public static int GetCDDriveCount()
        {
            return 1;
        }

        public static bool IsCDReady(char drive)
        {
            return char.ToUpperInvariant(drive) == CdDrive.Drive.Letter && CdDrive.Drive.Tracks().Length > 0;
        }

        public static void SetProgressCallBack(TrackProgressHandler callbackMethod)
        {
            progress = callbackMethod;
        }

        public static void SetTrackProgressCallBack(TrackProgressHandler callbackMethod)
        {
            trackProgress = callbackMethod;
        }

        public static void StopExtractTrack()
        {
            stop = true;
        }

        public static int GetError()
        {
            return error;
        }

        public static int ExtractTracks(int[] trks, int numTrks, string Path)
        {
            stop = false;
            error = 0;
            string[] disc = tracks;
            if (disc == null)
            {
                return error = ErrorNoDisc;
            }
            long sectors = 0;
            for (int i = 0; i < numTrks; i++)
            {
                if (trks[i] < 0 || trks[i] >= disc.Length)
                {
                    return error = ErrorNoTrack;
                }
                using (var input = new WaveReader(disc[trks[i]], false))
                {
                    sectors += (input.Length + SectorBytes - 1) / SectorBytes;
                }
            }
            WaveWriter output = null;
            try
            {
                long read = 0;
                byte[] sector = new byte[SectorBytes];
                for (int i = 0; i < numTrks; i++)
                {
                    if (trackProgress != null)
                    {
                        trackProgress(i, numTrks);
                    }
                    using (var input = new WaveReader(disc[trks[i]], false))
                    {
                        if (output == null)
                        {
                            output = new WaveWriter(Path, input.SampleRate, input.Channels, input.BitsPerSample, false);
                        }
                        else if (input.SampleRate != output.SampleRate || input.Channels != output.Channels || input.BitsPerSample != output.BitsPerSample)
                        {
                            return error = ErrorFormat;
                        }
                        int count;
                        while ((count = input.Read(sector, 0, SectorBytes)) > 0)
                        {
                            if (stop)
                            {
                                return error = ErrorStopped;
                            }
                            output.Write(sector, 0, count);
                            if (progress != null)
                            {
                                progress((int)++read, (int)sectors);
                            }
                        }
                    }
                }
                return 0;
            }
            catch (IOException)
            {
                return error = ErrorWrite;
            }
            catch (UnauthorizedAccessException)
            {
                return error = ErrorWrite;
            }
            finally
            {
                if (output != null)
                {
                    output.Dispose();
                }
            }
        }
    }
}
