// Stand-in for DirectShow's .NET interop (NDxNet, NDxNet.Device): the interfaces, ids and helpers that the media parts
// call. The objects behind them are the small managed filter graph of Graph.cs. Mono can't create COM objects from a
// class id or release managed objects as COM objects, so DsActivator and DsMarshal take those calls for the files that
// build graphs (each names them in a using alias) and hand anything else on to the framework.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using NDxNet.Device;

namespace NDxNet
{
	public enum PinDirection { Input = 0, Output = 1 }
	public enum FilterState { Stopped = 0, Paused = 1, Running = 2 }
	public enum State { Stopped = 0, Paused = 1, Running = 2 }
	[Flags]
	public enum SeekingFlags { NoPositioning = 0, AbsolutePositioning = 1, RelativePositioning = 2, IncrementalPositioning = 3, SeekToKeyFrame = 4, ReturnTime = 8, Segment = 16, NoFlush = 32 }

	/// <summary>Data of a stream filter, one buffer per call.</summary>
	public delegate void DataCallback(byte[] aData, int aLength);
	/// <summary>A chunk of a stream that is being played, with its format.</summary>
	public delegate void CdRipcallback(byte[] aData, uint aLength, Microsoft.DirectX.DirectSound.WaveFormat aFormat);
	public delegate void StreamimgDone();

	/// <summary>A position in 100 ns units.</summary>
	public class DsOptInt64
	{
		public long Value;

		public DsOptInt64(long value)
		{
			Value = value;
		}
	}

	public class AMMediaType
	{
		public Guid majorType;
		public Guid subType;
		public bool fixedSizeSamples;
		public bool temporalCompression;
		public int sampleSize;
		public Guid formatType;
		public IntPtr unkPtr;
		public int formatSize;
		public IntPtr formatPtr;
	}

	public static class Clsid
	{
		public static readonly Guid FilterGraph = new Guid("e436ebb3-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid SystemDeviceEnum = new Guid("62BE5D10-60EB-11d0-BD3B-00A0C911CE86");
	}

	public static class FilterCategory
	{
		public static readonly Guid LegacyAmFilterCategory = new Guid("083863F1-70DE-11d0-BD40-00A0C911CE86");
		public static readonly Guid LegacyAudioCompressors = new Guid("33D9A761-90C8-11d0-BD43-00A0C911CE86");
		public static readonly Guid AudioRendererCategory = new Guid("e0f158e1-cb04-11d0-bd4e-00a0c911ce86");
	}

	public static class MediaType
	{
		public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00AA00389B71");
	}

	public static class MediaSubType
	{
		public static readonly Guid PCM = new Guid("00000001-0000-0010-8000-00AA00389B71");
	}

	public static class FormatType
	{
		public static readonly Guid WaveEx = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");
	}

	public interface IMediaSample
	{
	}

	public interface ISampleGrabberCB
	{
		int SampleCB(double SampleTime, IMediaSample pSample);
		int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
	}

	public interface ISampleGrabber
	{
		int SetBufferSamples(bool BufferThem);
		int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
	}

	[Guid("56a86895-0ad4-11ce-b03a-0020af0ba770")]
	public interface IBaseFilter
	{
		int EnumPins(out IEnumPins ppEnum);
		int SetSyncSource(object pClock);
	}

	public interface IPin
	{
		int ConnectedTo(out IPin ppPin);
		int QueryDirection(out PinDirection pPinDir);
		int ConnectionMediaType(AMMediaType pmt);
	}

	public interface IEnumPins
	{
		int Next(int cPins, IntPtr[] ppPins, out int pcFetched);
	}

	public interface IEnumFilters
	{
	}

	public interface IAMStreamConfig
	{
		int GetNumberOfCapabilities(out int piCount, out int piSize);
		int SetFormat(AMMediaType pmt);
	}

	public interface IFileSinkFilter
	{
		int SetFileName(string pszFileName, AMMediaType pmt);
	}

	public interface IGraphBuilder
	{
		int AddFilter(IBaseFilter pFilter, string pName);
		int RemoveFilter(IBaseFilter pFilter);
		int EnumFilters(ref IEnumFilters ppEnum);
		int FindFilterByName(string pName, out IBaseFilter ppFilter);
		int Connect(IPin ppinOut, IPin ppinIn);
		int Disconnect(IPin ppin);
		int RenderFile(string lpcwstrFile, string lpcwstrPlayList);
		int SetDefaultSyncSource();
		int Abort();
	}

	public interface IMediaControl
	{
		int Run();
		int Pause();
		int Stop();
		int StopWhenReady();
		int GetState(int msTimeout, out int pfs);
	}

	public interface IMediaEventEx
	{
		int WaitForCompletion(int msTimeout, ref int pEvCode);
	}

	public interface IMediaPosition
	{
		int get_CurrentPosition(out double pllTime);
		int get_Rate(out double pdRate);
		int put_Rate(double dRate);
	}

	public interface IMediaSeeking
	{
		int SetPositions(DsOptInt64 pCurrent, SeekingFlags dwCurrentFlags, DsOptInt64 pStop, SeekingFlags dwStopFlags);
		int GetDuration(out long pDuration);
	}

	public interface IBasicAudio
	{
		int put_Volume(int lVolume);
	}

	/// <summary>The stream filter that hands a played file's data to a callback.</summary>
	public interface IStreamDataPridelio
	{
		int Initialize();
		int callback(DataCallback aCallback);
	}

	public static class MediaDurationInfo
	{
		/// <summary>A media position in milliseconds as the 100 ns units that IMediaSeeking takes.</summary>
		public static DsOptInt64 GetCorrectPosition(string aFilename, IMediaSeeking aSeeking, long aMilliseconds)
		{
			return new DsOptInt64(aMilliseconds * 10000);
		}

		/// <summary>The file's duration in 100 ns units as the shell reads it, 0 when it can't.</summary>
		public static long ShellReadDuration(string aFilename)
		{
			try
			{
				using (WIN32API.CORE.WinMM.WaveReader reader = new WIN32API.CORE.WinMM.WaveReader(aFilename, false))
				{
					return reader.Length * 10000000L / reader.BytesPerSecond;
				}
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}

	/// <summary>Creates the stand-in's objects for their class ids; other types go to System.Activator.</summary>
	public static class DsActivator
	{
		public static object CreateInstance(Type aType)
		{
			if (aType.GUID == Clsid.FilterGraph)
			{
				return new FilterGraph();
			}
			if (aType.GUID == Clsid.SystemDeviceEnum)
			{
				return new DevEnum();
			}
			return System.Activator.CreateInstance(aType);
		}
	}

	/// <summary>Marshal's members as the graph-building files call them: the stand-in's managed objects and the pin
	/// pointers its enumerators hand out are let go here, COM objects and everything else go to Marshal.</summary>
	public static class DsMarshal
	{
		private static readonly Hashtable handles = Hashtable.Synchronized(new Hashtable());

		internal static IntPtr Handle(object aObject)
		{
			IntPtr pointer = GCHandle.ToIntPtr(GCHandle.Alloc(aObject));
			handles[pointer] = true;
			return pointer;
		}

		public static int ReleaseComObject(object o)
		{
			return Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
		}

		public static int Release(IntPtr pUnk)
		{
			if (handles.ContainsKey(pUnk))
			{
				handles.Remove(pUnk);
				GCHandle.FromIntPtr(pUnk).Free();
				return 0;
			}
			return Marshal.Release(pUnk);
		}

		public static object GetObjectForIUnknown(IntPtr pUnk)
		{
			return handles.ContainsKey(pUnk) ? GCHandle.FromIntPtr(pUnk).Target : Marshal.GetObjectForIUnknown(pUnk);
		}

		public static object BindToMoniker(string monikerName)
		{
			object filter = Moniker.Bind(monikerName);
			return filter ?? Marshal.BindToMoniker(monikerName);
		}

		public static void ThrowExceptionForHR(int errorCode)
		{
			Marshal.ThrowExceptionForHR(errorCode);
		}

		public static IntPtr AllocHGlobal(int cb)
		{
			return Marshal.AllocHGlobal(cb);
		}

		public static void FreeHGlobal(IntPtr hglobal)
		{
			Marshal.FreeHGlobal(hglobal);
		}

		public static void FreeCoTaskMem(IntPtr ptr)
		{
			Marshal.FreeCoTaskMem(ptr);
		}

		public static int SizeOf(object structure)
		{
			return Marshal.SizeOf(structure);
		}

		public static void StructureToPtr(object structure, IntPtr ptr, bool fDeleteOld)
		{
			Marshal.StructureToPtr(structure, ptr, false);
		}

		public static object PtrToStructure(IntPtr ptr, Type structureType)
		{
			return Marshal.PtrToStructure(ptr, structureType);
		}
	}
}

namespace NDxNet.Device
{
	public interface ICreateDevEnum
	{
		int CreateClassEnumerator(ref Guid pType, out UCOMIEnumMoniker ppEnumMoniker, int dwFlags);
	}

	[Guid("55272A00-42CB-11CE-8135-00AA004BB851")]
	public interface IPropertyBag
	{
		int Read(string pszPropName, ref object pVar, IntPtr pErrorLog);
		int Write(string pszPropName, ref object pVar);
	}

	public class DsDevice
	{
		public string Name;
		public UCOMIMoniker Mon;
	}

	public static class DsDev
	{
		/// <summary>The devices of a filter category, named as the device enumerator names them.</summary>
		public static bool GetDevicesOfCat(Guid aCategory, out ArrayList aDevices)
		{
			aDevices = new ArrayList();
			foreach (Moniker moniker in Moniker.OfCategory(aCategory))
			{
				DsDevice device = new DsDevice();
				device.Name = moniker.Name;
				device.Mon = moniker;
				aDevices.Add(device);
			}
			return aDevices.Count > 0;
		}
	}
}
