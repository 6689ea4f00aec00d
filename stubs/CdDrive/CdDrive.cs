// Stand-in for the machine's CD drive. There is no CD drive here: the drive (letter D) is a folder, and the WAV files
// in it, sorted by name, are the audio tracks of the disc in the drive (no WAV file: no disc). The folder comes from
// the CDDRIVE_DIR environment variable, else the appSetting "CdDriveFolder", else <temp>/CdDrive.
using System;
using System.Configuration;
using System.IO;

namespace CdDrive
{
    public static class Drive
    {
        public const char Letter = 'D';

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("CDDRIVE_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = ConfigurationManager.AppSettings["CdDriveFolder"];
                }
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "CdDrive") : folder;
            }
        }

        /// <summary>The track files of the disc, track 1 first.</summary>
        public static string[] Tracks()
        {
            if (!Directory.Exists(Folder))
            {
                return new string[0];
            }
            string[] tracks = Directory.GetFiles(Folder, "*.wav");
            Array.Sort(tracks, StringComparer.OrdinalIgnoreCase);
            return tracks;
        }
    }
}
