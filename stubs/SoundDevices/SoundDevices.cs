// Stand-in for the machine's sound devices (Windows audio endpoints, WinMM wave in/out, the device enumerator).
// This machine has no sound card: a device is a name in a list with a volume; playing to a device writes the samples
// to <folder>/<name>.wav, recording from a device reads them from <folder>/<name>.wav (a playback device read this way
// is its loopback). The folder comes from the SOUNDDEVICES_DIR environment variable, else the appSetting
// "SoundDevicesFolder", else <temp>/SoundDevices. The list is <folder>/devices.txt, one device a line:
// "playback|capture<TAB>name<TAB>volume[<TAB>sidetone volume]"; without that file a default list stands.
// The first device of each kind is the default one. Editing devices.txt plugs or unplugs devices (DeviceChanged).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace WIN32API.CORE.WinMM
{
    /// <summary>The native device enumerator of Windows audio; only its name is used here.</summary>
    public struct MMDeviceEnumerator
    {
    }

    public class SoundDevice
    {
        public string Name;
        public bool IsCapture;
        public bool IsDefault;
        public float Volume;
        /// <summary>Playback devices that mix the microphone back in (headsets) have a sidetone; the others none.</summary>
        public bool HasSidetone;
        public float SidetoneVolume;
        public bool SidetoneMuted = true;
    }

    public static class SoundDevices
    {
        private static readonly object syncRoot = new object();
        private static List<SoundDevice> devices;
        private static FileSystemWatcher watcher;
        private static Action<string, bool> deviceChanged;

        /// <summary>Raised with a device name and whether it is now present, when devices.txt adds or removes it.</summary>
        public static event Action<string, bool> DeviceChanged
        {
            add
            {
                lock (syncRoot)
                {
                    deviceChanged += value;
                    if (watcher == null)
                    {
                        Directory.CreateDirectory(Folder);
                        watcher = new FileSystemWatcher(Folder, "devices.txt");
                        watcher.Changed += OnListChanged;
                        watcher.Created += OnListChanged;
                        watcher.Deleted += OnListChanged;
                        watcher.EnableRaisingEvents = true;
                    }
                }
            }
            remove
            {
                lock (syncRoot)
                {
                    deviceChanged -= value;
                }
            }
        }

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("SOUNDDEVICES_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = ConfigurationManager.AppSettings["SoundDevicesFolder"];
                }
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "SoundDevices") : folder;
            }
        }

        public static List<SoundDevice> List()
        {
            lock (syncRoot)
            {
                if (devices == null)
                {
                    devices = ReadList();
                }
                return new List<SoundDevice>(devices);
            }
        }

        public static SoundDevice Find(string name)
        {
            foreach (SoundDevice device in List())
            {
                if (device.Name == name)
                {
                    return device;
                }
            }
            throw new InvalidOperationException("No sound device named '" + name + "'");
        }

        public static void SetVolume(string name, float volume)
        {
            Find(name).Volume = Math.Max(0f, Math.Min(1f, volume));
        }

        /// <summary>Opens a playback device: the samples written go to its WAV file, at the pace a device plays them.</summary>
        public static WaveWriter OpenPlayback(string name, int sampleRate, short channels, short bitsPerSample)
        {
            if (Find(name).IsCapture)
            {
                throw new InvalidOperationException("'" + name + "' is not a playback device");
            }
            Directory.CreateDirectory(Folder);
            return new WaveWriter(Path.Combine(Folder, name + ".wav"), sampleRate, channels, bitsPerSample, true);
        }

        /// <summary>Opens a device for recording: the samples come from its WAV file, at the pace a device records them.</summary>
        public static WaveReader OpenCapture(string name)
        {
            Find(name);
            return new WaveReader(Path.Combine(Folder, name + ".wav"), true);
        }

        private static List<SoundDevice> ReadList()
        {
            string file = Path.Combine(Folder, "devices.txt");
            string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[]
            {
                "playback\tSpeakers\t0.5", "playback\tUSB Headset\t0.5\t0.2",
                "capture\tMicrophone\t0.5", "capture\tUSB Headset Microphone\t0.5", "capture\tLine In\t0.5"
            };
            var list = new List<SoundDevice>();
            foreach (string line in lines)
            {
                string[] fields = line.Split('\t');
                if (fields.Length < 3)
                {
                    continue;
                }
                var device = new SoundDevice();
                device.IsCapture = fields[0].Trim() == "capture";
                device.Name = fields[1].Trim();
                device.Volume = float.Parse(fields[2], CultureInfo.InvariantCulture);
                device.HasSidetone = fields.Length > 3;
                if (device.HasSidetone)
                {
                    device.SidetoneVolume = float.Parse(fields[3], CultureInfo.InvariantCulture);
                }
                device.IsDefault = !list.Exists(d => d.IsCapture == device.IsCapture);
                list.Add(device);
            }
            return list;
        }

        private static void OnListChanged(object sender, FileSystemEventArgs e)
        {
            // The event comes as the file is created or written: let the writer finish it first.
            System.Threading.Thread.Sleep(200);
            var changes = new List<KeyValuePair<string, bool>>();
            lock (syncRoot)
            {
                List<SoundDevice> old = devices ?? ReadList();
                try
                {
                    devices = ReadList();
                }
                catch (IOException)
                {
                    return;
                }
                foreach (SoundDevice device in devices)
                {
                    SoundDevice before = old.Find(d => d.Name == device.Name);
                    if (before == null)
                    {
                        changes.Add(new KeyValuePair<string, bool>(device.Name, true));
                    }
                    else
                    {
                        device.Volume = before.Volume;
                        device.SidetoneVolume = before.SidetoneVolume;
                        device.SidetoneMuted = before.SidetoneMuted;
                    }
                }
                foreach (SoundDevice device in old)
                {
                    if (!devices.Exists(d => d.Name == device.Name))
                    {
                        changes.Add(new KeyValuePair<string, bool>(device.Name, false));
                    }
                }
            }
            Action<string, bool> handler = deviceChanged;
            foreach (KeyValuePair<string, bool> change in changes)
            {
                if (handler != null)
                {
                    handler(change.Key, change.Value);
                }
            }
        }
    }
}
