// Stand-in for the Windows Media Encoder (WMEncoderLib): an encoding session with an audio source and a screen capture
// source. There is no Windows Media codec here: Start records the audio source (the default capture device of the sound
// device stand-in, stubs/SoundDevices) as PCM in a WAV layout to the session's file, and grabs the screen capture
// rectangle once a second into a folder beside it ("<file>.frames/00001.png", ...), until Stop.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using WIN32API.CORE.WinMM;

namespace WMEncoderLib
{
	public enum WMENC_SOURCE_TYPE { WMENC_AUDIO = 1, WMENC_VIDEO = 2 }

	public interface IWMEncSource
	{
		void SetInput(string bstrInput, string bstrScheme, string bstrStreamName);
	}

	public interface IWMEncVideoSource2 : IWMEncSource
	{
	}

	public interface IWMEncProfile
	{
		string Name { get; }
	}

	public interface IWMEncProfileCollection
	{
		int Count { get; }
		IWMEncProfile Item(int lIndex);
	}

	public interface IWMEncSourceGroup
	{
		IWMEncSource AddSource(WMENC_SOURCE_TYPE enumType);
		IWMEncProfile Profile { get; set; }
	}

	public interface IWMEncSourceGroupCollection
	{
		IWMEncSourceGroup Add(string bstrName);
	}

	public interface IWMEncFile
	{
		string LocalFileName { get; set; }
	}

	public interface IWMEncDisplayInfo
	{
		string Author { get; set; }
		string Copyright { get; set; }
		string Description { get; set; }
		string Rating { get; set; }
		string Title { get; set; }
	}

	public interface WMEncoder
	{
		IWMEncSourceGroupCollection SourceGroupCollection { get; }
		IWMEncProfileCollection ProfileCollection { get; }
		IWMEncFile File { get; }
		IWMEncDisplayInfo DisplayInfo { get; }
		void PrepareToEncode(bool bPrepare);
		void Start();
		void Flush();
		void Stop();
	}

	internal class Source : IWMEncVideoSource2, NDxNet.Device.IPropertyBag
	{
		internal WMENC_SOURCE_TYPE Type;
		internal string Input;
		internal readonly Hashtable Properties = new Hashtable();

		public void SetInput(string bstrInput, string bstrScheme, string bstrStreamName)
		{
			Input = bstrInput;
		}

		public int Read(string pszPropName, ref object pVar, IntPtr pErrorLog)
		{
			pVar = Properties[pszPropName];
			return pVar == null ? unchecked((int)0x80070057) : 0;
		}

		public int Write(string pszPropName, ref object pVar)
		{
			Properties[pszPropName] = pVar;
			return 0;
		}
	}

	internal class SourceGroup : IWMEncSourceGroup
	{
		internal readonly ArrayList Sources = new ArrayList();

		public IWMEncProfile Profile { get; set; }

		public IWMEncSource AddSource(WMENC_SOURCE_TYPE enumType)
		{
			Source source = new Source();
			source.Type = enumType;
			Sources.Add(source);
			return source;
		}
	}

	internal class SourceGroups : IWMEncSourceGroupCollection
	{
		internal readonly ArrayList Groups = new ArrayList();

		public IWMEncSourceGroup Add(string bstrName)
		{
			SourceGroup group = new SourceGroup();
			Groups.Add(group);
			return group;
		}
	}

	internal class Profile : IWMEncProfile
	{
		public string Name { get; internal set; }
	}

	internal class Profiles : IWMEncProfileCollection
	{
		private readonly Profile[] profiles = { new Profile { Name = "Windows Media Video 8 for Local Area Network (768 Kbps)" } };

		public int Count
		{
			get { return profiles.Length; }
		}

		public IWMEncProfile Item(int lIndex)
		{
			return profiles[lIndex];
		}
	}

	internal class EncFile : IWMEncFile
	{
		public string LocalFileName { get; set; }
	}

	internal class DisplayInformation : IWMEncDisplayInfo
	{
		public string Author { get; set; }
		public string Copyright { get; set; }
		public string Description { get; set; }
		public string Rating { get; set; }
		public string Title { get; set; }
	}

	public class WMEncoderClass : WMEncoder
	{
		private readonly SourceGroups groups = new SourceGroups();
		private readonly EncFile file = new EncFile();
		private readonly DisplayInformation display = new DisplayInformation();
		private readonly Profiles profiles = new Profiles();
		private Thread audio;
		private Thread screen;
		private volatile bool encoding;

		public IWMEncSourceGroupCollection SourceGroupCollection
		{
			get { return groups; }
		}

		public IWMEncProfileCollection ProfileCollection
		{
			get { return profiles; }
		}

		public IWMEncFile File
		{
			get { return file; }
		}

		public IWMEncDisplayInfo DisplayInfo
		{
			get { return display; }
		}

		public void PrepareToEncode(bool bPrepare)
		{
		}

		public void Start()
		{
			if (file.LocalFileName == null)
			{
				throw new InvalidOperationException("The encoder has no output file");
			}
			Source audioSource = null;
			Source videoSource = null;
			foreach (SourceGroup group in groups.Groups)
			{
				foreach (Source source in group.Sources)
				{
					if (source.Type == WMENC_SOURCE_TYPE.WMENC_AUDIO)
					{
						audioSource = source;
					}
					else
					{
						videoSource = source;
					}
				}
			}
			encoding = true;
			if (audioSource != null)
			{
				SoundDevice device = SoundDevices.List().Find(d => d.IsCapture && d.IsDefault);
				WaveReader input = SoundDevices.OpenCapture(device.Name);
				audio = new Thread(delegate() { Record(input); });
				audio.IsBackground = true;
				audio.Start();
			}
			if (videoSource != null)
			{
				Rectangle area = Rectangle.FromLTRB(Edge(videoSource, "Left"), Edge(videoSource, "Top"), Edge(videoSource, "Right"), Edge(videoSource, "Bottom"));
				string frames = file.LocalFileName + ".frames";
				Directory.CreateDirectory(frames);
				screen = new Thread(delegate() { Grab(area, frames); });
				screen.IsBackground = true;
				screen.Start();
			}
		}

		public void Flush()
		{
		}

		public void Stop()
		{
			encoding = false;
			if (audio != null)
			{
				audio.Join();
				audio = null;
			}
			if (screen != null)
			{
				screen.Join();
				screen = null;
			}
		}

		private static int Edge(Source aSource, string aName)
		{
			object value = aSource.Properties[aName];
			return value == null ? 0 : Convert.ToInt32(value);
		}

		private void Record(WaveReader aInput)
		{
			using (aInput)
			using (WaveWriter output = new WaveWriter(file.LocalFileName, aInput.SampleRate, aInput.Channels, aInput.BitsPerSample, false))
			{
				byte[] block = new byte[Math.Max(1, aInput.BytesPerSecond / 20)];
				while (encoding)
				{
					int read = aInput.Read(block, 0, block.Length);
					if (read <= 0)
					{
						break;
					}
					output.Write(block, 0, read);
				}
			}
		}

		private void Grab(Rectangle aArea, string aFolder)
		{
			for (int frame = 1; encoding; frame++)
			{
				if (aArea.Width > 0 && aArea.Height > 0)
				{
					using (Bitmap bitmap = new Bitmap(aArea.Width, aArea.Height))
					{
						using (Graphics graphics = Graphics.FromImage(bitmap))
						{
							graphics.CopyFromScreen(aArea.Location, Point.Empty, aArea.Size);
						}
						bitmap.Save(Path.Combine(aFolder, frame.ToString("00000") + ".png"), ImageFormat.Png);
					}
				}
				for (int wait = 0; wait < 10 && encoding; wait++)
				{
					Thread.Sleep(100);
				}
			}
		}
	}
}
