// Stand-in for DirectShow's filter graph and the filters registered on a Windows machine, kept to what the media parts
// build: a graph renders PCM WAV files (other media can't be decoded here: RenderFile says so), its filters pass the
// samples along on the graph's streaming thread, and its audio renderers play them to the devices of the sound device
// stand-in (stubs/SoundDevices) at the pace a device plays. Positions are in 100 ns units, as DirectShow's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using NDxNet.Device;
using WIN32API.CORE.WinMM;

namespace NDxNet
{
	internal static class HResult
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int E_ABORT = unchecked((int)0x80004004);
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_POINTER = unchecked((int)0x80004003);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
		public const int FileNotFound = unchecked((int)0x80070002);
		public const int AlreadyConnected = unchecked((int)0x80040204);
		public const int NotConnected = unchecked((int)0x80040209);
		public const int NotFound = unchecked((int)0x80040216);
		public const int UnsupportedStream = unchecked((int)0x80040265);
	}

	/// <summary>A PCM format.</summary>
	internal class Pcm
	{
		public int Rate;
		public short Channels;
		public short Bits;

		public Pcm(int rate, short channels, short bits)
		{
			Rate = rate;
			Channels = channels;
			Bits = bits;
		}

		public int BlockAlign
		{
			get { return Channels * Bits / 8; }
		}

		public int BytesPerSecond
		{
			get { return Rate * BlockAlign; }
		}

		/// <summary>A WAVEFORMATEX in memory from AllocCoTaskMem, as a media type's format block is.</summary>
		public IntPtr ToWaveFormatEx()
		{
			IntPtr format = Marshal.AllocCoTaskMem(18);
			Marshal.WriteInt16(format, 0, 1);
			Marshal.WriteInt16(format, 2, Channels);
			Marshal.WriteInt32(format, 4, Rate);
			Marshal.WriteInt32(format, 8, BytesPerSecond);
			Marshal.WriteInt16(format, 12, (short)BlockAlign);
			Marshal.WriteInt16(format, 14, Bits);
			Marshal.WriteInt16(format, 16, 0);
			return format;
		}

		public static Pcm FromWaveFormatEx(IntPtr format)
		{
			return new Pcm(Marshal.ReadInt32(format, 4), Marshal.ReadInt16(format, 2), Marshal.ReadInt16(format, 14));
		}

		/// <summary>PCM of format aFrom as this format: bits, channels (mixed down or repeated) and rate (linear).</summary>
		public byte[] Convert(byte[] aData, int aCount, Pcm aFrom)
		{
			int frames = aCount / aFrom.BlockAlign;
			int outFrames = (int)((long)frames * Rate / aFrom.Rate);
			byte[] result = new byte[outFrames * BlockAlign];
			for (int frame = 0; frame < outFrames; frame++)
			{
				double at = (double)frame * aFrom.Rate / Rate;
				int first = Math.Min((int)at, frames - 1);
				int second = Math.Min(first + 1, frames - 1);
				double weight = at - first;
				for (int channel = 0; channel < Channels; channel++)
				{
					int from = Math.Min(channel, aFrom.Channels - 1);
					double value = aFrom.Sample(aData, first, from) * (1 - weight) + aFrom.Sample(aData, second, from) * weight;
					if (Channels < aFrom.Channels && channel == Channels - 1)
					{
						for (int rest = channel + 1; rest < aFrom.Channels; rest++)
						{
							value = (value + aFrom.Sample(aData, first, rest)) / 2;
						}
					}
					Put(result, frame, channel, (int)value);
				}
			}
			return result;
		}

		/// <summary>A sample as 16 bits.</summary>
		public int Sample(byte[] aData, int aFrame, int aChannel)
		{
			int offset = aFrame * BlockAlign + aChannel * Bits / 8;
			return Bits == 8 ? (aData[offset] - 128) << 8 : BitConverter.ToInt16(aData, offset);
		}

		private void Put(byte[] aData, int aFrame, int aChannel, int aValue)
		{
			int offset = aFrame * BlockAlign + aChannel * Bits / 8;
			aValue = Math.Max(short.MinValue, Math.Min(short.MaxValue, aValue));
			if (Bits == 8)
			{
				aData[offset] = (byte)((aValue >> 8) + 128);
				return;
			}
			aData[offset] = (byte)aValue;
			aData[offset + 1] = (byte)(aValue >> 8);
		}
	}

	public class Pin : IPin, IAMStreamConfig
	{
		internal Filter Owner;
		internal PinDirection Direction;
		internal Pin Connected;
		/// <summary>The output format set through IAMStreamConfig (the ACM Wrapper's).</summary>
		internal Pcm Forced;

		internal Pin(Filter aOwner, PinDirection aDirection)
		{
			Owner = aOwner;
			Direction = aDirection;
		}

		internal Pcm Format
		{
			get
			{
				if (Direction == PinDirection.Output)
				{
					return Forced ?? Owner.OutputFormat();
				}
				return Connected == null ? null : Connected.Format;
			}
		}

		public int ConnectedTo(out IPin ppPin)
		{
			ppPin = Connected;
			return Connected == null ? HResult.NotConnected : HResult.S_OK;
		}

		public int QueryDirection(out PinDirection pPinDir)
		{
			pPinDir = Direction;
			return HResult.S_OK;
		}

		public int ConnectionMediaType(AMMediaType pmt)
		{
			Pcm format = Format;
			if (Connected == null || format == null)
			{
				return HResult.NotConnected;
			}
			pmt.majorType = MediaType.Audio;
			pmt.subType = MediaSubType.PCM;
			pmt.formatType = FormatType.WaveEx;
			pmt.fixedSizeSamples = true;
			pmt.sampleSize = format.BlockAlign;
			pmt.formatSize = 18;
			pmt.formatPtr = format.ToWaveFormatEx();
			return HResult.S_OK;
		}

		public int GetNumberOfCapabilities(out int piCount, out int piSize)
		{
			piCount = Owner.Converts && Direction == PinDirection.Output ? 1 : 0;
			piSize = 18;
			return HResult.S_OK;
		}

		public int SetFormat(AMMediaType pmt)
		{
			if (!Owner.Converts || Direction != PinDirection.Output || pmt.subType != MediaSubType.PCM || pmt.formatPtr == IntPtr.Zero)
			{
				return HResult.E_FAIL;
			}
			Forced = Pcm.FromWaveFormatEx(pmt.formatPtr);
			return HResult.S_OK;
		}
	}

	/// <summary>A filter: its pins, and the samples that pass it while the graph runs.</summary>
	public abstract class Filter : IBaseFilter
	{
		internal string Name;
		internal FilterGraph Graph;
		internal List<Pin> Pins = new List<Pin>();
		/// <summary>False once the graph takes the clock away (SetSyncSource(null)): a renderer then renders at once.</summary>
		internal bool Clocked = true;
		/// <summary>Whether the output format can be set (IAMStreamConfig).</summary>
		internal bool Converts;

		protected Filter(string aName, bool aInput, bool aOutput)
		{
			Name = aName;
			if (aInput)
			{
				Pins.Add(new Pin(this, PinDirection.Input));
			}
			if (aOutput)
			{
				Pins.Add(new Pin(this, PinDirection.Output));
			}
		}

		internal Pin Input
		{
			get { return Pins.Find(p => p.Direction == PinDirection.Input); }
		}

		internal Pin Output
		{
			get { return Pins.Find(p => p.Direction == PinDirection.Output); }
		}

		public int EnumPins(out IEnumPins ppEnum)
		{
			ppEnum = new PinEnum(Pins);
			return HResult.S_OK;
		}

		public int SetSyncSource(object pClock)
		{
			Clocked = pClock != null;
			return HResult.S_OK;
		}

		internal virtual Pcm OutputFormat()
		{
			return Input == null ? null : Input.Format;
		}

		/// <summary>The graph starts streaming.</summary>
		internal virtual void Begin()
		{
		}

		/// <summary>Samples arrive at the input pin; aTime is their stream time in seconds.</summary>
		internal virtual void Receive(byte[] aData, int aCount, double aTime)
		{
			Send(aData, aCount, aTime);
		}

		/// <summary>The stream has ended.</summary>
		internal virtual void End()
		{
			Pin output = Output;
			if (output != null && output.Connected != null)
			{
				output.Connected.Owner.End();
			}
		}

		/// <summary>The graph stops.</summary>
		internal virtual void Halt()
		{
		}

		protected void Send(byte[] aData, int aCount, double aTime)
		{
			Pin output = Output;
			if (output != null && output.Connected != null)
			{
				output.Connected.Owner.Receive(aData, aCount, aTime);
			}
		}

		/// <summary>A renderer with a clock takes as long as the samples last.</summary>
		protected void Pace(int aCount)
		{
			Pcm format = Input.Format;
			if (Clocked && format != null && format.BytesPerSecond > 0)
			{
				Thread.Sleep((int)(1000L * aCount / format.BytesPerSecond));
			}
		}
	}

	/// <summary>The source filter of a rendered file: the PCM of a WAV file.</summary>
	internal class FileSource : Filter
	{
		internal readonly string File;
		internal readonly Pcm Format;
		internal readonly long Length;

		public FileSource(string aFile) : base(aFile, false, true)
		{
			File = aFile;
			using (WaveReader reader = new WaveReader(aFile, false))
			{
				Format = new Pcm(reader.SampleRate, reader.Channels, reader.BitsPerSample);
				Length = reader.Length;
			}
		}

		internal override Pcm OutputFormat()
		{
			return Format;
		}
	}

	/// <summary>"Default DirectSound Device" and "DirectSound: name": plays to a playback device.</summary>
	internal class AudioRenderer : Filter
	{
		private readonly string device;
		private WaveWriter writer;
		internal int Volume;

		public AudioRenderer(string aName, string aDevice) : base(aName, true, false)
		{
			device = aDevice;
		}

		internal override void Receive(byte[] aData, int aCount, double aTime)
		{
			Pcm format = Input.Format;
			if (writer == null)
			{
				string name = device;
				if (name == null)
				{
					name = SoundDevices.List().Find(d => !d.IsCapture && d.IsDefault).Name;
				}
				writer = SoundDevices.OpenPlayback(name, format.Rate, format.Channels, format.Bits);
			}
			if (Volume < 0 && format.Bits == 16)
			{
				double gain = Math.Pow(10, Volume / 2000.0);
				byte[] quieter = new byte[aCount];
				for (int index = 0; index + 1 < aCount; index += 2)
				{
					short sample = (short)(BitConverter.ToInt16(aData, index) * gain);
					quieter[index] = (byte)sample;
					quieter[index + 1] = (byte)(sample >> 8);
				}
				aData = quieter;
			}
			writer.Write(aData, 0, aCount);
		}

		internal override void End()
		{
			Halt();
		}

		internal override void Halt()
		{
			if (writer != null)
			{
				writer.Dispose();
				writer = null;
			}
		}
	}

	internal class NullRenderer : Filter
	{
		public NullRenderer() : base("Null Renderer", true, false)
		{
		}

		internal override void Receive(byte[] aData, int aCount, double aTime)
		{
			Pace(aCount);
		}
	}

	/// <summary>"ACM Wrapper": converts PCM to the format set on its output pin.</summary>
	internal class AcmWrapper : Filter
	{
		public AcmWrapper() : base("ACM Wrapper", true, true)
		{
			Converts = true;
		}

		internal override void Receive(byte[] aData, int aCount, double aTime)
		{
			Pcm from = Input.Format;
			Pcm to = Output.Format;
			if (to.Rate == from.Rate && to.Channels == from.Channels && to.Bits == from.Bits)
			{
				Send(aData, aCount, aTime);
				return;
			}
			byte[] converted = to.Convert(aData, aCount, from);
			Send(converted, converted.Length, aTime);
		}
	}

	/// <summary>"SampleGrabber": hands each buffer to its callback and passes it on.</summary>
	internal class SampleGrabber : Filter, ISampleGrabber
	{
		private ISampleGrabberCB callback;
		private int method;

		public SampleGrabber() : base("SampleGrabber", true, true)
		{
		}

		public int SetBufferSamples(bool BufferThem)
		{
			return HResult.S_OK;
		}

		public int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback)
		{
			callback = pCallback;
			method = WhichMethodToCallback;
			return HResult.S_OK;
		}

		internal override void Receive(byte[] aData, int aCount, double aTime)
		{
			if (callback != null && method == 1)
			{
				IntPtr buffer = Marshal.AllocHGlobal(aCount);
				try
				{
					Marshal.Copy(aData, 0, buffer, aCount);
					callback.BufferCB(aTime, buffer, aCount);
				}
				finally
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
			Send(aData, aCount, aTime);
		}
	}

	/// <summary>"WAV Dest": puts the PCM into a WAV file's layout for the file writer behind it.</summary>
	internal class WavDest : Filter
	{
		private int dataBytes;

		public WavDest() : base("WAV Dest", true, true)
		{
		}

		internal override void Begin()
		{
			dataBytes = 0;
		}

		internal override void Receive(byte[] aData, int aCount, double aTime)
		{
			if (dataBytes == 0)
			{
				byte[] header = Header(Input.Format);
				Send(header, header.Length, aTime);
			}
			dataBytes += aCount;
			Send(aData, aCount, aTime);
		}

		internal override void End()
		{
			FileWriter file = Output.Connected == null ? null : Output.Connected.Owner as FileWriter;
			if (file != null)
			{
				file.Patch(4, 36 + dataBytes);
				file.Patch(40, dataBytes);
			}
			base.End();
		}

		internal static byte[] Header(Pcm aFormat)
		{
			MemoryStream header = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(header);
			writer.Write(new char[] { 'R', 'I', 'F', 'F' });
			writer.Write(36);
			writer.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
			writer.Write(16);
			writer.Write((short)1);
			writer.Write(aFormat.Channels);
			writer.Write(aFormat.Rate);
			writer.Write(aFormat.BytesPerSecond);
			writer.Write((short)aFormat.BlockAlign);
			writer.Write(aFormat.Bits);
			writer.Write(new char[] { 'd', 'a', 't', 'a' });
			writer.Write(0);
			writer.Flush();
			return header.ToArray();
		}
	}

	/// <summary>"File writer": writes what it receives to its file.</summary>
	internal class FileWriter : Filter, IFileSinkFilter
	{
		protected string file;
		private FileStream stream;

		public FileWriter(string aName) : base(aName, true, false)
		{
		}

		public int SetFileName(string pszFileName, AMMediaType pmt)
		{
			file = pszFileName;
			return HResult.S_OK;
		}

		internal override void Begin()
		{
			if (file != null)
			{
				stream = new FileStream(file, FileMode.Create, FileAccess.Write);
			}
		}

		internal override void Receive(byte[] aData, int aCount, double aTime)
		{
			if (stream != null)
			{
				stream.Write(aData, 0, aCount);
			}
		}

		internal void Patch(long aOffset, int aValue)
		{
			if (stream != null)
			{
				long end = stream.Position;
				stream.Position = aOffset;
				stream.Write(BitConverter.GetBytes(aValue), 0, 4);
				stream.Position = end;
			}
		}

		internal override void End()
		{
			Halt();
		}

		internal override void Halt()
		{
			if (stream != null)
			{
				stream.Close();
				stream = null;
			}
		}
	}

	/// <summary>"WM ASF Writer": there is no Windows Media encoder here; it keeps the audio as PCM in a WAV layout under
	/// the file name it is given.</summary>
	internal class AsfWriter : FileWriter
	{
		private int dataBytes;

		public AsfWriter() : base("WM ASF Writer")
		{
		}

		internal override void Begin()
		{
			base.Begin();
			dataBytes = 0;
			if (Input.Format != null)
			{
				byte[] header = WavDest.Header(Input.Format);
				base.Receive(header, header.Length, 0);
			}
		}

		internal override void Receive(byte[] aData, int aCount, double aTime)
		{
			dataBytes += aCount;
			base.Receive(aData, aCount, aTime);
		}

		internal override void End()
		{
			Patch(4, 36 + dataBytes);
			Patch(40, dataBytes);
			base.End();
		}
	}

	internal class PinEnum : IEnumPins
	{
		private readonly List<Pin> pins;
		private int next;

		public PinEnum(List<Pin> aPins)
		{
			pins = new List<Pin>(aPins);
		}

		/// <summary>The pins as pointers that DsMarshal.GetObjectForIUnknown turns back into pins and Release lets go.</summary>
		public int Next(int cPins, IntPtr[] ppPins, out int pcFetched)
		{
			pcFetched = 0;
			while (pcFetched < cPins && next < pins.Count)
			{
				ppPins[pcFetched++] = DsMarshal.Handle(pins[next++]);
			}
			return pcFetched == cPins ? HResult.S_OK : HResult.S_FALSE;
		}
	}

	internal class FilterEnum : IEnumFilters
	{
		internal readonly List<Filter> Filters;

		public FilterEnum(List<Filter> aFilters)
		{
			Filters = new List<Filter>(aFilters);
		}
	}

	/// <summary>The filter graph manager: builds, runs, seeks and waits for a graph.</summary>
	internal class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IMediaPosition, IMediaSeeking, IBasicAudio
	{
		private readonly List<Filter> filters = new List<Filter>();
		private readonly ManualResetEvent resume = new ManualResetEvent(false);
		private readonly ManualResetEvent completed = new ManualResetEvent(false);
		private Thread streaming;
		private volatile bool stopping;
		private FilterState state = FilterState.Stopped;
		private long start;
		private long stop = -1;
		private double position;
		private double rate = 1.0;
		private int volume;

		public int AddFilter(IBaseFilter pFilter, string pName)
		{
			Filter filter = pFilter as Filter;
			if (filter == null)
			{
				return HResult.E_POINTER;
			}
			lock (filters)
			{
				filter.Graph = this;
				if (pName != null)
				{
					filter.Name = pName;
				}
				filters.Add(filter);
			}
			return HResult.S_OK;
		}

		public int RemoveFilter(IBaseFilter pFilter)
		{
			Filter filter = pFilter as Filter;
			lock (filters)
			{
				if (filter == null || !filters.Remove(filter))
				{
					return HResult.NotFound;
				}
				foreach (Pin pin in filter.Pins)
				{
					if (pin.Connected != null && pin.Connected.Connected == pin)
					{
						pin.Connected.Connected = null;
					}
					pin.Connected = null;
				}
				filter.Graph = null;
			}
			return HResult.S_OK;
		}

		public int EnumFilters(ref IEnumFilters ppEnum)
		{
			lock (filters)
			{
				ppEnum = new FilterEnum(filters);
			}
			return HResult.S_OK;
		}

		public int FindFilterByName(string pName, out IBaseFilter ppFilter)
		{
			lock (filters)
			{
				ppFilter = filters.Find(f => f.Name == pName);
			}
			return ppFilter == null ? HResult.NotFound : HResult.S_OK;
		}

		public int Connect(IPin ppinOut, IPin ppinIn)
		{
			Pin output = ppinOut as Pin;
			Pin input = ppinIn as Pin;
			if (output == null || input == null)
			{
				return HResult.E_POINTER;
			}
			if (output.Direction != PinDirection.Output || input.Direction != PinDirection.Input)
			{
				return HResult.E_INVALIDARG;
			}
			if (output.Connected != null || input.Connected != null)
			{
				return HResult.AlreadyConnected;
			}
			output.Connected = input;
			input.Connected = output;
			return HResult.S_OK;
		}

		public int Disconnect(IPin ppin)
		{
			Pin pin = ppin as Pin;
			if (pin == null)
			{
				return HResult.E_POINTER;
			}
			pin.Connected = null;
			return HResult.S_OK;
		}

		/// <summary>Adds the file's source filter and connects it to an audio renderer of the graph that is free, else to
		/// a new "Default DirectSound Device".</summary>
		public int RenderFile(string lpcwstrFile, string lpcwstrPlayList)
		{
			if (!File.Exists(lpcwstrFile))
			{
				return HResult.FileNotFound;
			}
			FileSource source;
			try
			{
				source = new FileSource(lpcwstrFile);
			}
			catch (InvalidDataException)
			{
				return HResult.UnsupportedStream;
			}
			AddFilter(source, null);
			AudioRenderer renderer;
			lock (filters)
			{
				renderer = (AudioRenderer)filters.Find(f => f is AudioRenderer && f.Input.Connected == null);
			}
			if (renderer == null)
			{
				renderer = new AudioRenderer("Default DirectSound Device", null);
				AddFilter(renderer, null);
			}
			return Connect(source.Output, renderer.Input);
		}

		public int SetDefaultSyncSource()
		{
			return HResult.S_OK;
		}

		public int Abort()
		{
			return HResult.S_OK;
		}

		public int Run()
		{
			lock (this)
			{
				if (state == FilterState.Stopped)
				{
					Start();
				}
				state = FilterState.Running;
				resume.Set();
			}
			return HResult.S_OK;
		}

		public int Pause()
		{
			lock (this)
			{
				resume.Reset();
				if (state == FilterState.Stopped)
				{
					Start();
				}
				state = FilterState.Paused;
			}
			return HResult.S_OK;
		}

		public int Stop()
		{
			Thread thread;
			lock (this)
			{
				stopping = true;
				resume.Set();
				thread = streaming;
				streaming = null;
				state = FilterState.Stopped;
			}
			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join();
			}
			lock (filters)
			{
				filters.ForEach(f => f.Halt());
			}
			position = start / 10000000.0;
			return HResult.S_OK;
		}

		public int StopWhenReady()
		{
			return Stop();
		}

		public int GetState(int msTimeout, out int pfs)
		{
			pfs = (int)state;
			return HResult.S_OK;
		}

		public int WaitForCompletion(int msTimeout, ref int pEvCode)
		{
			if (!completed.WaitOne(msTimeout < 0 ? Timeout.Infinite : msTimeout))
			{
				return HResult.E_ABORT;
			}
			pEvCode = 1;
			return HResult.S_OK;
		}

		public int get_CurrentPosition(out double pllTime)
		{
			pllTime = position;
			return HResult.S_OK;
		}

		public int get_Rate(out double pdRate)
		{
			pdRate = rate;
			return HResult.S_OK;
		}

		public int put_Rate(double dRate)
		{
			if (dRate <= 0)
			{
				return HResult.E_INVALIDARG;
			}
			rate = dRate;
			return HResult.S_OK;
		}

		public int SetPositions(DsOptInt64 pCurrent, SeekingFlags dwCurrentFlags, DsOptInt64 pStop, SeekingFlags dwStopFlags)
		{
			FilterState was = state;
			if (was != FilterState.Stopped)
			{
				Stop();
			}
			if (pCurrent != null && (dwCurrentFlags & SeekingFlags.AbsolutePositioning) != 0)
			{
				start = Math.Max(pCurrent.Value, 0);
				position = start / 10000000.0;
			}
			if (pStop != null && (dwStopFlags & SeekingFlags.AbsolutePositioning) != 0)
			{
				stop = pStop.Value;
			}
			if (was == FilterState.Running)
			{
				Run();
			}
			else if (was == FilterState.Paused)
			{
				Pause();
			}
			return HResult.S_OK;
		}

		public int GetDuration(out long pDuration)
		{
			FileSource source = Source();
			pDuration = source == null ? 0 : source.Length * 10000000L / source.Format.BytesPerSecond;
			return source == null ? HResult.E_FAIL : HResult.S_OK;
		}

		public int put_Volume(int lVolume)
		{
			volume = lVolume;
			lock (filters)
			{
				foreach (Filter filter in filters)
				{
					if (filter is AudioRenderer)
					{
						((AudioRenderer)filter).Volume = lVolume;
					}
				}
			}
			return HResult.S_OK;
		}

		private FileSource Source()
		{
			lock (filters)
			{
				return (FileSource)filters.Find(f => f is FileSource);
			}
		}

		private void Start()
		{
			stopping = false;
			completed.Reset();
			streaming = new Thread(Stream);
			streaming.IsBackground = true;
			streaming.Name = "Graph streaming";
			streaming.Start();
		}

		/// <summary>Reads the source from the start position to the stop position (or its end) and passes the samples
		/// down the graph in twentieths of a second; at the end the filters learn of it and the graph completes.</summary>
		private void Stream()
		{
			FileSource source = Source();
			List<Filter> running;
			lock (filters)
			{
				running = new List<Filter>(filters);
			}
			try
			{
				if (source != null)
				{
					running.ForEach(f => f.Begin());
					Pcm format = source.Format;
					long first = start * format.BytesPerSecond / 10000000L / format.BlockAlign * format.BlockAlign;
					long last = stop < 0 ? source.Length : Math.Min(source.Length, stop * format.BytesPerSecond / 10000000L / format.BlockAlign * format.BlockAlign);
					byte[] block = new byte[Math.Max(format.BlockAlign, format.BytesPerSecond / 20 / format.BlockAlign * format.BlockAlign)];
					using (WaveReader reader = new WaveReader(source.File, false))
					{
						long at = 0;
						while (at < first)
						{
							int skipped = reader.Read(block, 0, (int)Math.Min(block.Length, first - at));
							if (skipped <= 0)
							{
								break;
							}
							at += skipped;
						}
						while (!stopping && at < last)
						{
							resume.WaitOne();
							if (stopping)
							{
								break;
							}
							int read = reader.Read(block, 0, (int)Math.Min(block.Length, last - at));
							if (read <= 0)
							{
								break;
							}
							double time = (double)at / format.BytesPerSecond;
							at += read;
							source.Output.Connected.Owner.Receive(block, read, time);
							position = (double)at / format.BytesPerSecond;
						}
					}
					if (!stopping)
					{
						source.End();
					}
				}
			}
			finally
			{
				if (!stopping)
				{
					completed.Set();
				}
			}
		}
	}

	/// <summary>The system device enumerator: the filters of a category as monikers.</summary>
	internal class DevEnum : ICreateDevEnum
	{
		public int CreateClassEnumerator(ref Guid pType, out UCOMIEnumMoniker ppEnumMoniker, int dwFlags)
		{
			ppEnumMoniker = new MonikerEnum(Moniker.OfCategory(pType));
			return HResult.S_OK;
		}
	}

#pragma warning disable 618
	/// <summary>A registered filter: its friendly name in a property bag, and the filter it makes.</summary>
	internal class Moniker : UCOMIMoniker
	{
		internal Guid Category;
		internal string Name;
		private readonly Func<Filter> make;

		private Moniker(Guid aCategory, string aName, Func<Filter> aMake)
		{
			Category = aCategory;
			Name = aName;
			make = aMake;
		}

		internal static List<Moniker> OfCategory(Guid aCategory)
		{
			List<Moniker> monikers = new List<Moniker>();
			if (aCategory == FilterCategory.LegacyAmFilterCategory)
			{
				monikers.Add(new Moniker(aCategory, "Null Renderer", () => new NullRenderer()));
				monikers.Add(new Moniker(aCategory, "ACM Wrapper", () => new AcmWrapper()));
				monikers.Add(new Moniker(aCategory, "SampleGrabber", () => new SampleGrabber()));
				monikers.Add(new Moniker(aCategory, "WAV Dest", () => new WavDest()));
				monikers.Add(new Moniker(aCategory, "File writer", () => new FileWriter("File writer")));
				monikers.Add(new Moniker(aCategory, "WM ASF Writer", () => new AsfWriter()));
				monikers.Add(new Moniker(aCategory, "PRIDELIO GraphDataPridelio", () => new NCSharpFilters.GraphData()));
			}
			if (aCategory == FilterCategory.AudioRendererCategory)
			{
				monikers.Add(new Moniker(aCategory, "Default DirectSound Device", () => new AudioRenderer("Default DirectSound Device", null)));
				foreach (SoundDevice device in SoundDevices.List())
				{
					if (!device.IsCapture)
					{
						string name = device.Name;
						monikers.Add(new Moniker(aCategory, "DirectSound: " + name, () => new AudioRenderer("DirectSound: " + name, name)));
					}
				}
			}
			return monikers;
		}

		/// <summary>The filter of a display name that GetDisplayName gave, else null.</summary>
		internal static object Bind(string aDisplayName)
		{
			foreach (Guid category in new Guid[] { FilterCategory.LegacyAmFilterCategory, FilterCategory.AudioRendererCategory })
			{
				Moniker moniker = OfCategory(category).Find(m => m.DisplayName == aDisplayName);
				if (moniker != null)
				{
					return moniker.make();
				}
			}
			return null;
		}

		private string DisplayName
		{
			get { return "@device:sw:{" + Category.ToString().ToUpperInvariant() + "}\\" + Name; }
		}

		public void BindToObject(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, ref Guid riidResult, out object ppvResult)
		{
			ppvResult = make();
		}

		public void BindToStorage(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, ref Guid riid, out object ppvObj)
		{
			PropertyBag bag = new PropertyBag();
			object name = Name;
			bag.Write("FriendlyName", ref name);
			ppvObj = bag;
		}

		public void GetDisplayName(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, out string ppszDisplayName)
		{
			ppszDisplayName = DisplayName;
		}

		public void GetClassID(out Guid pClassID) { throw new NotImplementedException(); }
		public int IsDirty() { throw new NotImplementedException(); }
		public void Load(UCOMIStream pStm) { throw new NotImplementedException(); }
		public void Save(UCOMIStream pStm, bool fClearDirty) { throw new NotImplementedException(); }
		public void GetSizeMax(out long pcbSize) { throw new NotImplementedException(); }
		public void Reduce(UCOMIBindCtx pbc, int dwReduceHowFar, ref UCOMIMoniker ppmkToLeft, out UCOMIMoniker ppmkReduced) { throw new NotImplementedException(); }
		public void ComposeWith(UCOMIMoniker pmkRight, bool fOnlyIfNotGeneric, out UCOMIMoniker ppmkComposite) { throw new NotImplementedException(); }
		public void Enum(bool fForward, out UCOMIEnumMoniker ppenumMoniker) { throw new NotImplementedException(); }
		public void IsEqual(UCOMIMoniker pmkOtherMoniker) { throw new NotImplementedException(); }
		public void Hash(out int pdwHash) { throw new NotImplementedException(); }
		public void IsRunning(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, UCOMIMoniker pmkNewlyRunning) { throw new NotImplementedException(); }
		public void GetTimeOfLastChange(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, out FILETIME pFileTime) { throw new NotImplementedException(); }
		public void Inverse(out UCOMIMoniker ppmk) { throw new NotImplementedException(); }
		public void CommonPrefixWith(UCOMIMoniker pmkOther, out UCOMIMoniker ppmkPrefix) { throw new NotImplementedException(); }
		public void RelativePathTo(UCOMIMoniker pmkOther, out UCOMIMoniker ppmkRelPath) { throw new NotImplementedException(); }
		public void ParseDisplayName(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, string pszDisplayName, out int pchEaten, out UCOMIMoniker ppmkOut) { throw new NotImplementedException(); }
		public void IsSystemMoniker(out int pdwMksys) { throw new NotImplementedException(); }
	}

	internal class MonikerEnum : UCOMIEnumMoniker
	{
		private readonly List<Moniker> monikers;
		private int next;

		public MonikerEnum(List<Moniker> aMonikers)
		{
			monikers = aMonikers;
		}

		public int Next(int celt, [Out] UCOMIMoniker[] rgelt, out int pceltFetched)
		{
			pceltFetched = 0;
			while (pceltFetched < celt && next < monikers.Count)
			{
				rgelt[pceltFetched++] = monikers[next++];
			}
			return pceltFetched == celt ? HResult.S_OK : HResult.S_FALSE;
		}

		public int Skip(int celt)
		{
			next += celt;
			return next <= monikers.Count ? HResult.S_OK : HResult.S_FALSE;
		}

		public int Reset()
		{
			next = 0;
			return HResult.S_OK;
		}

		public void Clone(out UCOMIEnumMoniker ppenum)
		{
			ppenum = new MonikerEnum(monikers);
		}
	}
#pragma warning restore 618

	internal class PropertyBag : IPropertyBag
	{
		private readonly Hashtable values = new Hashtable();

		public int Read(string pszPropName, ref object pVar, IntPtr pErrorLog)
		{
			if (!values.ContainsKey(pszPropName))
			{
				return HResult.E_INVALIDARG;
			}
			pVar = values[pszPropName];
			return HResult.S_OK;
		}

		public int Write(string pszPropName, ref object pVar)
		{
			values[pszPropName] = pVar;
			return HResult.S_OK;
		}
	}
}
