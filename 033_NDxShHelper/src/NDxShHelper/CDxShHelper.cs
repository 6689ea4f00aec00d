/*
 * Converts, cuts and analyses recorded media by building DirectShow graphs. Each graph method
 * renders the input, detaches the default DirectSound renderer and splices its own chain onto the
 * decoded audio pin, then runs the graph, mostly blocking until it completes. Separate paths drive
 * a Windows Media Encoder screen capture, a codec wrapper for WMA, and a hand-written PCM WAV
 * writer used for silence, VoIP and joined files. Fields carry shared state: iFormat sets every
 * WAV layout, and audioSamples and theFileStream hold the open WAV between the opening and
 * finishing calls. iTempPath must be set before any file name is built from it.
 */
using System;
using System.IO;
using System.Threading;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using NDxNet;
using NDxNet.Device;

using NCommon;
using NCSharpFilters;
using System.Diagnostics;
using WMEncoderLib;
using NDxsPlay;
// DirectShow is the stand-in of stubs/DirectShow here: its objects come from DsActivator and are let go by DsMarshal.
using Activator = NDxNet.DsActivator;
using Marshal = NDxNet.DsMarshal;


namespace NDxShHelper
{
	/// <summary>
	/// Demanding FullTrust makes the runtime check every caller on the stack for full trust before
	/// any member runs. The class needs it because it creates COM objects, marshals raw pointers
	/// and writes files.
	/// </summary>
	[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
	public class CDxShHelper:IDisposable,ISampleGrabberCB
	{
		public struct argi
		{
			public char[] argu;
		}

		private struct TFilterEntry
		{
			private Guid iClsid;
			private ulong iData1;
			private ulong iData2;
			private ulong iData3;
			private ulong iData4;
			private ulong iData5;
			private ulong iData6;
			private ulong iData7;
			private ulong iData8;
			private ulong iData9;
		}

        /// <summary>
        /// Helper object disposed after each filter probe, in ThreadGraph and in Dispose. Every
        /// constructor creates it, so those calls never see null.
        /// </summary>
        private DisposalCleanup iLinkageCleaner;
        /// <summary>
        /// Encoder session created by encode and stopped by stopencode. It stays null until encode
        /// runs, and stopencode tests for that.
        /// </summary>
        private WMEncoderLib.WMEncoder iEncoder = null;
		/// <summary>
		/// Receives each decoded buffer from BufferCB while a StreamData graph runs, with a second
		/// argument of 1. Assign it before StreamData starts the graph, because BufferCB invokes it
		/// for every buffer.
		/// </summary>
		public dataIn dataincallb;
		private byte[] iBuffer;
		/// <summary>
		/// Target PCM layout shared by all WAV writing and format forcing. SetFormat fills rate,
		/// channels and bits, and SetOutFile, StreamData and the OutPutWav methods derive
		/// BlockAlign and AverageBytesPerSecond from them.
		/// </summary>
		private Microsoft.DirectX.DirectSound.WaveFormat iFormat;
		private int capturesamples;
		/// <summary>
		/// Last result code from COM calls and the lookup helpers. Check* methods read it right
		/// after GetBaseFilter, so any call in between would change what they report.
		/// </summary>
		private int hr;
		/// <summary>
		/// Opaque id stored by the graph-info constructor and handed back unchanged through
		/// iCallback.
		/// </summary>
		private short iBufferId;
		private char[] iInFileChars;
		private char[] iOutFileChars;
		/// <summary>
		/// Number of valid entries in iRecaps after GetWavHead; entries past this index stay zero.
		/// </summary>
		private int iRecapCount;
		/// <summary>
		/// Loop flag for the wait loops: set to 1 before waiting, and cleared once the graph has
		/// completed (in DoGraph, once data has also been copied).
		/// </summary>
		private int runthisloop;
		/// <summary>
		/// Total sample count last reported by the capture filter in DoGraph.
		/// </summary>
		private long iSamples;
		/// <summary>
		/// Decoded 16-bit samples copied out of the capture filter by DoGraph. GetWavHead scans
		/// them, and GetGraphData hands out this same array.
		/// </summary>
		public short[] m_pData;
		private ulong[] iJoindata;
		private IBaseFilter iCaptureV;
		private IBaseFilter iFileWriter;
		private IBaseFilter iSourceFilter;
		private IGraphData iGraphDataObject;
		/// <summary>
		/// Filter graph rebuilt by every graph method. DoGraph, GenerateMp3 and the OutPutWav
		/// variants release it completely at their end; the other methods leave it for Dispose.
		/// </summary>
		private IGraphBuilder iGraphBuilder;
		/// <summary>
		/// Output pin of the filter that fed the audio renderer. Once an ACM Wrapper is inserted it
		/// is re-pointed to the wrapper's output, so it always names the pin the next filter in the
		/// custom chain connects to.
		/// </summary>
		private IPin iSoundConnectedPin;
		private IBaseFilter iNullRenderer;
		private IPin iNullRendererInputPin;
		/// <summary>
		/// Tail of the custom chain: a Null Renderer in DoGraph and StreamData, a File writer in
		/// GenerateMp3 and the OutPutWav methods.
		/// </summary>
		private IBaseFilter iNullDSRenderer;
		/// <summary>
		/// Head of the custom chain, the first filter to receive the audio: the capture filter,
		/// SampleGrabber, WM ASF Writer, the MP3 encoder or WAV Dest, depending on the method.
		/// </summary>
		private IBaseFilter iDataGraph;
		private IMediaPosition iPos;
		private IMediaSeeking iSeek;
		private IPin iDataGraphInputPin;
		private IPin iDataGraphOutpin;
		private IPin iDsNullInpin;
		private IPin iRendererInputPin;
		private IPin iRendererOuputPin;
		private IMediaControl iControl;
		private IMediaEventEx iEvent;
		private string iFile;
		private IBaseFilter iDspFilter;
		/// <summary>
		/// Second reference to the capture object held in iGraphDataObject, set before Run so that
		/// Dispose also releases it through this field.
		/// </summary>
		private IGraphData iDataGraphObject;
		private IEnumFilters iEnum;
		/// <summary>
		/// Reused holder for whatever FindFilterByName returns: the video renderer, the other
		/// filter looked up by name, or the DirectSound renderer. After a graph method it holds the
		/// result of the last lookup.
		/// </summary>
		private IBaseFilter iVideoRenderer;
		private IBaseFilter iAcmWrapper;
		private IPin iWaveInputPin;
		private ISampleGrabber isampleGrabber;
		private IPin iWaveConnectedPin;
		private IBasicAudio iBasicAudio;
		private IBaseFilter iSound;
		private IBaseFilter iWavDest;
		/// <summary>
		/// Success code that every hr comparison uses. The constructors set it to zero, the value
		/// of S_OK.
		/// </summary>
		private int hrerr0;
		/// <summary>
		/// Suffix added to OutPutWav and OutPutWavStud output names and incremented on each call,
		/// so repeated cuts from one source file get distinct names.
		/// </summary>
		private int iCounter;
		/// <summary>
		/// Running VoIP byte count: PrepareVoip resets it, WriteVoip increases it, and
		/// WriteVoipFinnish turns it into the header sizes.
		/// </summary>
		private double ulBytesWritten;
		/// <summary>
		/// Pause positions in milliseconds from the start of the captured segment. GetWavHead fills
		/// them, and they are returned through the recaps property and iCallback.
		/// </summary>
		private double[] iRecaps;
		/// <summary>
		/// Segment description for DoGraph, whose iSeekPos and iPeriod set the play window. DoGraph
		/// stores the object back so iCallback receives it.
		/// </summary>
		private TAnnotationGraphInfo iGraphInfo;
		/// <summary>
		/// Working folder for generated WAV files. CreatePaths sets it, or OutPutWavb sets it to
		/// the system temp path. SilenceWavFile and OutPutWav build names from it and must not run
		/// before it is set.
		/// </summary>
		private string iTempPath;
		/// <summary>
		/// Base name of the current source file without folder or extension, set by SetFilterName.
		/// </summary>
		private string iVFilterName;
		private string iOutName;
		private bool iCreatedPath;
		/// <summary>
		/// Open WAV writer. Non-null means a header has been written and data may be appended.
		/// SilenceWavFile, WriteVoipFinnish and JoinFiles close it and set it back to null.
		/// </summary>
		private BinaryWriter audioSamples;
		/// <summary>
		/// Stream under audioSamples. SetOutFile opens a new one only while this is null, so every
		/// path that closes a WAV also nulls it.
		/// </summary>
		private FileStream theFileStream;
		/// <summary>
		/// Completion callback, used only by ThreadGraph.
		/// </summary>
		private GraphCallBack iCallback;
		/// <summary>
		/// Message reporting pair: a text is first set through iStCallback with TProperty.EMessage,
		/// then iECallback fires TEventCallback.EMessage. Only the two-delegate constructor sets
		/// them, and wmaconv and GenerateMp3 call them without checking.
		/// </summary>
		private eventcallbackdelegate iECallback;
		private setpropertystringdelegate iStCallback;
		private bool disposed;

        /// <summary>
        /// Ends a session started by encode: Flush pushes buffered data to the output before Stop.
        /// Nothing happens if encode was never called.
        /// </summary>
        public void stopencode()
        {
            if (iEncoder != null)
            {
                //// stop capture
                iEncoder.Flush();
                iEncoder.Stop();
            }
        }

        /// <summary>
        /// Captures the default audio device and a screen rectangle into filenamec through a
        /// Windows Media Encoder session. Start returns while capture runs, and the caller ends it
        /// with stopencode. Any failure stops the encoder and rethrows the exception.
        /// </summary>
        public void encode(int top, int left, int bottom, int right, int scrbot, int scrright, string filenamec)
        {
            try
            {
                iEncoder = new WMEncoderLib.WMEncoderClass();
                WMEncoderLib.IWMEncSourceGroupCollection iWmEncSourceGroupCollection = iEncoder.SourceGroupCollection;

                //// add a source group
                WMEncoderLib.IWMEncSourceGroup iWmEncSourceGroup = iWmEncSourceGroupCollection.Add("SG_1");

                //// add audio and video sources
                WMEncoderLib.IWMEncSource iAudioSource = iWmEncSourceGroup.AddSource(WMEncoderLib.WMENC_SOURCE_TYPE.WMENC_AUDIO);
                iAudioSource.SetInput("Device://Default_Audio_Device", "", "");

                // The video source is added next to the audio source. The same object is cast to a
                // property bag so screen capture settings can be written by name.
                WMEncoderLib.IWMEncVideoSource2 iVideoSource = (WMEncoderLib.IWMEncVideoSource2)iWmEncSourceGroup.AddSource(WMEncoderLib.WMENC_SOURCE_TYPE.WMENC_VIDEO);//ticket 6324  needs video source for avq to show in preview
                NDxNet.Device.IPropertyBag ipropbag = (NDxNet.Device.IPropertyBag)iVideoSource;
                iVideoSource.SetInput("ScreenCap://ScreenCapture1", "", "");

                
                object screenCaptureProperty = new object();
                //// set screen capture property
                screenCaptureProperty = false; //True is nothing is being captured (only a lip sync box), false if want to capture the actual screen
                ipropbag.Write("Screen", ref screenCaptureProperty);
                // Each edge is rounded up to the next even pixel before being written. For
                // example, left 101, top 50, right 801, bottom 601 become 102, 50, 802, 602.
                if (top % 2 != 0)
                    top = top + 1;
                if (right % 2 != 0)
                    right = right + 1;
                if (bottom % 2 != 0)
                    bottom = bottom + 1;
                if (left % 2 != 0)
                    left = left + 1;

                // One boxed object is reused for every property write. Each value is assigned
                // first and then passed by reference under its property name.
                screenCaptureProperty = left;
                ipropbag.Write("Left", ref screenCaptureProperty);
                screenCaptureProperty = right;
                ipropbag.Write("Right", ref screenCaptureProperty);
                screenCaptureProperty = top;
                ipropbag.Write("Top", ref screenCaptureProperty);
                screenCaptureProperty = bottom;
                ipropbag.Write("Bottom", ref screenCaptureProperty);

                //// set file propeties
                WMEncoderLib.IWMEncFile iFile = iEncoder.File;
                iFile.LocalFileName = filenamec;

                //// use the 'Windows Media Video 8 for Local Area Network' profile
                WMEncoderLib.IWMEncProfileCollection iWmEncProfileCollection = iEncoder.ProfileCollection;
                WMEncoderLib.IWMEncProfile iWmEncProfile;

                // Profiles are matched by exact display name. If none matches, this code assigns
                // no profile to the source group and PrepareToEncode runs without one set here.
                for (int i = 0; i < iWmEncProfileCollection.Count; i++)
                {
                    iWmEncProfile = iWmEncProfileCollection.Item(i);

                    //// Make sure we are capturing the screen properly!
                    if (iWmEncProfile.Name == "Windows Media Video 8 for Local Area Network (768 Kbps)")
                    {
                        iWmEncSourceGroup.Profile = iWmEncProfile;
                        break;
                    }
                }

                //// set Display info to some things for the wmv file
                WMEncoderLib.IWMEncDisplayInfo iWmEncDisplayInfo = iEncoder.DisplayInfo;

                // Fixed descriptive metadata strings stored in the output file's display
                // information.
                iWmEncDisplayInfo.Author = "Pridelio Corporation";
                iWmEncDisplayInfo.Copyright = "Copyright Pridelio Corporation";
                iWmEncDisplayInfo.Description = "Captured streaming content";
                iWmEncDisplayInfo.Rating = "Rating information";
                iWmEncDisplayInfo.Title = "Title of encoded content";

                //// prepare to encode
                iEncoder.PrepareToEncode(true);

                //// start encoding
                iEncoder.Start();
            }
            catch (OutOfMemoryException ex)
            {
                stopencode();
                throw ex;
            }
            catch (Exception ae)
            {
                stopencode();
                throw ae;
            }
        }
		/// <summary>
		/// Converts infile to WMA at outfile with the given profile, replacing any existing
		/// outfile. A missing infile returns EWmaFormatNotSupported without touching either file;
		/// otherwise infile is deleted afterward unless the codec threw.
		/// </summary>
		public TError wmaconv(int profile,string infile,string outfile)
		{
			// if filename is invalid  return....
			if(!File.Exists(infile))
				return TError.EWmaFormatNotSupported;
			// The codec takes paths as character arrays. ToCharArray supplies fresh arrays that
			// replace the ones just allocated.
			iInFileChars = new char[infile.Length];
			iInFileChars = infile.ToCharArray();
			iOutFileChars = new char[outfile.Length];
			iOutFileChars = outfile.ToCharArray();
			if(File.Exists(outfile))
				File.Delete(outfile);
			int result = 0;
			try
			{
				result = TransformCodec.ConvertToWma(profile, iInFileChars, iOutFileChars);
			}
			catch(Exception e)
			{
				// An exception is reported as two messages and keeps infile. Reporting needs the
				// two-delegate constructor.
				iStCallback(TProperty.EMessage, "WmaConv failed: ");
				iECallback(TEventCallback.EMessage);
				iStCallback(TProperty.EMessage, e.Message);
				iECallback(TEventCallback.EMessage);
				return TError.EWmaFormatNotSupported;
			}
			// A nonzero codec result still deletes the input before the error is returned.
			if(result != 0)
			{
				File.Delete(infile);
				return TError.EWmaFormatNotSupported;
			}
			File.Delete(infile);
			return TError.ENoError;
		}
		
		
			/// <summary>
			/// Asks the codec to list the available WMA profiles, passing aFilename as characters;
			/// what happens with the list is up to TransformCodec.
			/// </summary>
			public void listwmaprofiles(string aFilename)
			{
				TransformCodec.ListWMAProfiles(aFilename.ToCharArray());
			}
			/// <summary>
			/// Pause count; GetWavHead writes it through this property.
			/// </summary>
			public int recapcount
			{
				get{return iRecapCount;}
				set{iRecapCount=value;}
			}
			public ulong[] joindata
			{
				get{return iJoindata;}
				set{iJoindata=value;}
			}
			/// <summary>
			/// Wraps iRecaps; GetWavHead and Dispose assign through it.
			/// </summary>
			public double[] recaps
			{
				get{return iRecaps;}
				set{iRecaps=value;}
			}
		/// <summary>
		/// Thread entry for the graph-info constructor. It runs DoGraph on the stored segment and,
		/// if iCallback is set, passes it the error code, buffer id, samples, pause positions and
		/// segment. It then disposes this object, which cannot be reused after the thread ends.
		/// </summary>
		public void ThreadGraph()
		{
			TError err=DoGraph(this.iGraphInfo);
			if(this.iCallback!=null)
				this.iCallback(err,this.iBufferId,this.m_pData,this.iRecaps,this.iGraphInfo);
			this.iLinkageCleaner.Dispose();
			Dispose();
		}
		/// <summary>
		/// Sets the quiet run, in milliseconds, that GetWavHead must exceed to count a pause; the
		/// default is 400.
		/// </summary>
		public void SetSilenceinMs(double aSilence)
		{
			iSilence=aSilence;
		}
		/// <summary>
		/// Writes a WAV of aSilence milliseconds of silence into iTempPath and returns its path, so
		/// CreatePaths must have run. The name joins the duration and the process id: 500 and
		/// process 1234 give "5001234.wav". SetOutFile writes the header using iFormat.
		/// </summary>
		public string SilenceWavFile(double aSilence)
		{
			string outfile = Path.Combine(this.iTempPath,aSilence+System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id)+".wav");
			this.SetOutFile(outfile);

			//fill the wav file with silence

			float aBytesperms = iFormat.AverageBytesPerSecond/1000;
			float sampleLength = 0;

			//there are no negative audio samples in 8 bit or 24 bit
			//Because of the way 16 bit data is laid out with +/-
			//a 000 level signal is actually very noisy.
			ushort aSampleSize = 0;
			// AverageBytesPerSecond/1000 is integer division done before the float conversion. For
			// 44100 Hz 16-bit stereo, 176400/1000 gives 176 bytes per ms, so 500 ms gives lenbytes
			// 88000.
			double lenbytes = aSilence * aBytesperms ; 
			// Only 8 and 16 bit get a length. Other depths leave sampleLength at 0, so the file
			// holds only the extra padding values.
			if(iFormat.BitsPerSample==8)
			{
				// 8-bit PCM is unsigned with 128 as its midpoint, so each 2-byte write puts two
				// midpoint bytes (0x80, 0x80).
				aSampleSize= 32896; //0x8080
				sampleLength= (float)lenbytes;
			}
			else if(iFormat.BitsPerSample==16)
			{
				aSampleSize= 0;
				sampleLength= (float)lenbytes;
			}
			// One ushort (two bytes) is written per iteration, sampleLength plus Channels*2 times.
			// The 88000 stereo example writes 88004 values.
			for (int i = 0; i < sampleLength + iFormat.Channels*2; i++)
			{
				audioSamples.Write(aSampleSize);
			}

			//Finalize the wave file
			audioSamples.Seek(4, SeekOrigin.Begin);
			// Patches the RIFF size at offset 4 and the data size at offset 40, which SetOutFile
			// left at zero. In the example offset 4 gets 88004 + 36 = 88040.
			audioSamples.Write((int)(sampleLength + iFormat.Channels*2 + 36));
			audioSamples.Seek(40, SeekOrigin.Begin);
			audioSamples.Write((int)sampleLength + iFormat.Channels*2);
			// Close also closes the underlying stream. Nulling both fields lets the next
			// SetOutFile open a new file.
			audioSamples.Close();
			audioSamples=null;
			theFileStream = null;
			return outfile;
		}
		/// <summary>
		/// Probe that looks up the Null Renderer and its input pin, then releases both to zero
		/// references; nothing is kept.
		/// </summary>
		public void testgetbasefilter()
		{
			IBaseFilter filter;
			hr = GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out filter);

			IPin outpin;
			hr = GetPin(filter,PinDirection.Input, out outpin);
			int z;
			do 
            {
                z=Marshal.ReleaseComObject(filter);
            }while(z>0);
			do 
            {
                z=Marshal.ReleaseComObject(outpin);
            }while(z>0);
			filter=null;
			outpin=null;
		}
		
		/// <summary>
		/// Plays one segment of iFile through a graph whose audio renderer is replaced by the
		/// capture filter and a Null Renderer, and waits for completion. It then copies the
		/// captured samples into m_pData and finds pauses with GetWavHead. With no DirectSound
		/// renderer in the graph it returns ENoError and leaves m_pData untouched.
		/// </summary>
		private TError DoGraph(TAnnotationGraphInfo aGraphInfo)
		{
			Type comtype=null;
			object comobj=null;

			// The filter graph class is created from its CLSID. A missing registration throws
			// instead of returning an error code.
			comtype=Type.GetTypeFromCLSID(Clsid.FilterGraph);
			if( comtype == null )
				throw new NotImplementedException("System Device Enumerator");
			
			comobj=Activator.CreateInstance(comtype);
			if (comobj==null)
				throw new NotImplementedException("System Device Enumerator");
			

			iGraphBuilder = (IGraphBuilder) comobj;
			comobj = null;

			// .sdp sessions are not rendered; the TError value 0 is returned before any filter
			// work.
			if( this.iFile.ToLower().EndsWith(".sdp"))
				return 0;

			// RenderFile builds the full default playback graph, including the audio renderer this
			// method later replaces.
			hr=iGraphBuilder.RenderFile(this.iFile,null);
			if(hr < 0 )
				return TError.ECouldNotFormatWav;
			
			hr=iGraphBuilder.EnumFilters(ref iEnum);
			if(hr < 0)
				return TError.ECouldNotFormatWav;
			//get rid of the renderer
			//if the renderer is active
			hr = iGraphBuilder.FindFilterByName("Video Renderer", out iVideoRenderer);

			// A video renderer, if present, is removed and its upstream pin reconnected to a Null
			// Renderer. Video is then consumed without a window while the audio is handled below.
			if (hr == 0)
			{	
				hr = GetPin(iVideoRenderer,PinDirection.Input,out iRendererInputPin);
				hr = iRendererInputPin.ConnectedTo(out iRendererOuputPin);
				if (hr==hrerr0)
				{
					hr = iGraphBuilder.RemoveFilter(iVideoRenderer);
					if (hr == hrerr0) //need to connect a null renderer
					{
						// If the filter found by this second name is present and connected,
						// iRendererOuputPin is overwritten with the pin feeding it and that filter
						// is removed. The Null Renderer therefore attaches upstream of it.
						hr = iGraphBuilder.FindFilterByName("DirectVobSub (auto-loading version)", out iVideoRenderer);

						if (hr == 0)
						{	
							hr = GetPin(iVideoRenderer,PinDirection.Input,out iRendererInputPin);
							hr = iRendererInputPin.ConnectedTo(out iRendererOuputPin);
							if (hr==hrerr0)
								hr = iGraphBuilder.RemoveFilter(iVideoRenderer);
						}

						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out iNullRenderer);
						if (hr==hrerr0)
						{
							hr=iGraphBuilder.AddFilter(iNullRenderer,null);
                            if (hr == hrerr0)
                            {
                                hr = GetPin(iNullRenderer, PinDirection.Input, out iNullRendererInputPin);
                                if (hr == hrerr0)
                                {
                                    hr = iGraphBuilder.Connect(iRendererOuputPin, iNullRendererInputPin);
                                    if (hr < 0) Marshal.ThrowExceptionForHR(hr);
                                }
                            }
						}
					}
				}
			}
			//filters must be cut back to DirectSound Device
			hr=iGraphBuilder.FindFilterByName("Default DirectSound Device",out iVideoRenderer);
			// The DirectSound renderer marks the end of the decoded audio path. Without it nothing
			// below runs and the method ends with ENoError.
			if(hr==hrerr0 && iVideoRenderer!=null)
			{
				this.iSound=iVideoRenderer;
				IPin soundInpin;
				hr=GetPin(this.iSound,PinDirection.Input,out soundInpin);
				if (hr==hrerr0)
				{

					// The pin that fed the renderer is saved before the renderer is removed; it
					// becomes the source for the capture chain.
					hr=soundInpin.ConnectedTo(out iSoundConnectedPin);

					if (hr==hrerr0)
					{
						hr=iGraphBuilder.RemoveFilter(this.iSound);
						Marshal.ReleaseComObject(this.iSound);
						// The capture filter is found by friendly name in the legacy DirectShow
						// category. If it is not found, the method returns
						// ECouldNotCreateAnnotationFilter.
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"PRIDELIO GraphDataPridelio",out iDataGraph);
						if(hr != hrerr0)
						{
							//filter was not created, very bad
							return TError.ECouldNotCreateAnnotationFilter;
						}

						//add our own directsound filter
						hr = iGraphBuilder.AddFilter(iDataGraph,null);
						this.iGraphDataObject=null;
						Type opa = Type.GetTypeFromCLSID(typeof(IGraphData).GUID);
						// The filter object itself implements IGraphData. Initialize is called
						// before any pin is connected.
						this.iGraphDataObject=(IGraphData)iDataGraph;
						this.iGraphDataObject.Initialize();
						hr=GetPin(iDataGraph,PinDirection.Input,out iDataGraphInputPin);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						hr = iGraphBuilder.Connect(iSoundConnectedPin,iDataGraphInputPin);	
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						hr=GetPin(iDataGraph,PinDirection.Output,out iDataGraphOutpin);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);

						//add our own Null renderer
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out iNullDSRenderer);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						hr = iGraphBuilder.AddFilter(iNullDSRenderer,null);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						
						hr=GetPin(iNullDSRenderer,PinDirection.Input,out iDsNullInpin);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						hr = iGraphBuilder.Connect(iDataGraphOutpin,iDsNullInpin);	
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						//get control interface
						this.iControl = (IMediaControl) iGraphBuilder;
						this.iEvent = (IMediaEventEx) iGraphBuilder;
						this.iPos = (IMediaPosition) iGraphBuilder;
						this.iSeek = (IMediaSeeking) iGraphBuilder;
						

						// GetCorrectPosition turns the segment start, and start plus period, into
						// positions for this file. A stop before the start is raised to the start,
						// so the window is empty rather than reversed.
						DsOptInt64 pStart = MediaDurationInfo.GetCorrectPosition(iFile,iSeek,aGraphInfo.iSeekPos);
						DsOptInt64 pStop= MediaDurationInfo.GetCorrectPosition(iFile,iSeek,aGraphInfo.iSeekPos + aGraphInfo.iPeriod);
						if(pStop.Value < pStart.Value)
							pStop.Value = pStart.Value;

					
						// Both positions are absolute. A failure throws, so the graph never runs
						// with a partly set window.
						hr = iSeek.SetPositions(pStart,SeekingFlags.NoFlush |SeekingFlags.AbsolutePositioning,pStop,SeekingFlags.AbsolutePositioning);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
			

						// The graph gets its default clock, then each renderer that exists gets no
						// clock. Samples are then consumed as fast as they arrive rather than in
						// real time.
						iGraphBuilder.SetDefaultSyncSource();
						if (iNullRenderer != null)
						{
							iNullRenderer.SetSyncSource(null);
						}
						if(iNullDSRenderer !=null)
						{
							iNullDSRenderer.SetSyncSource(null);
						}
						if(this.iControl!=null)
						{
							// Keeps the capture object in iDataGraphObject as well, so Dispose
							// releases it.
							if(this.iDataGraphObject==null)
								this.iDataGraphObject=this.iGraphDataObject;
							// Any Run result other than S_OK, such as a pending state change, is
							// replaced by GetState with a zero timeout. Only a negative result
							// skips the wait.
							hr=iControl.Run();
							runthisloop=1;
							if(hr!=hrerr0)
							{
								int ptsState;
								hr=iControl.GetState(0,out ptsState);
							}
							if(hr>=hrerr0)
							{
								ulong len=0;
								long curLen=0;
								long writLen=0;
								long readLen;
								int eventcode=0;

								// WaitForCompletion with -1 blocks until the graph finishes; a
								// nonzero result stops and aborts the graph and leaves the loop.
								// After completion the filter's total size is read and, since
								// writLen stays 0, the whole buffer is copied: curLen 48000 yields
								// 48000 shorts. An empty buffer copies nothing; either way the
								// loop waits only once.
								while(runthisloop!=0 && len==0)
								{
									hr =this.iEvent.WaitForCompletion(-1,ref eventcode);
									if(hr!=0)
									{
										iControl.Stop();
										iGraphBuilder.Abort();
										break;
			
									}
					
						
									this.iGraphDataObject.GetSize(ref curLen);
									readLen= curLen - writLen;
					
									iSamples = curLen ;
			
									if(readLen>0)
									{
										this.m_pData=new short[readLen];
										IntPtr result=IntPtr.Zero;
										// ReadData fills the array, then GetData returns a pointer
										// whose first readLen shorts are copied over that same
										// array. m_pData ends up holding the data at that pointer.
										this.iGraphDataObject.ReadData(ref this.m_pData,readLen);
										this.iGraphDataObject.GetData(ref result);
										System.Runtime.InteropServices.Marshal.Copy(result,this.m_pData,0,(int)readLen);

									}
									runthisloop=0;
								}
								// Runs even when the wait loop broke early; GetWavHead returns at
								// once when m_pData is null.
								GetWavHead(aGraphInfo.iSeekPos,aGraphInfo.iPeriod); //finds the pauses
							}
						}
					}
				}
			}
			//release control, connection to audio card..... etc.



			if (iControl!=null)
			{
				// StopWhenReady lets pending state changes finish before the graph stops.
				// iControl, iEvent, iPos and iSeek are casts of the same wrapper as iGraphBuilder,
				// so none of them may be used after the release loop below.
				iControl.StopWhenReady();
				iControl=null;
			}
			if (iEvent!=null)
			{
				iEvent=null;
			}
			iPos=null;
			int ref3;
			do 
            {
                // ReleaseComObject returns the remaining count; looping until zero drops every
                // reference the wrapper holds.
                ref3=Marshal.ReleaseComObject(iGraphBuilder);
            }while(ref3>0);
			iGraphBuilder=null;

			// The segment is stored so ThreadGraph can pass it to iCallback.
			this.iGraphInfo=aGraphInfo; //save so call backs can be met.
			return TError.ENoError;
		}

		/// <summary>
		///  SampleCB sampleGrabber callback (not used but must be implemented).
		/// </summary>
		int ISampleGrabberCB.SampleCB( double SampleTime, IMediaSample pSample )
		{
			return 0;
		}
		
		/// <summary>
		///  BufferCB sampleGrabber callback.
		/// </summary>
		int ISampleGrabberCB.BufferCB( double SampleTime, IntPtr pBuffer, int BufferLen )
		{
			// Called on the graph's streaming thread for each buffer while a StreamData graph
			// runs. A null pointer returns without calling dataincallb. Otherwise BufferLen bytes
			// are copied into a new array, so the receiver owns the data after the callback
			// returns.
			if (pBuffer == System.IntPtr.Zero)
				// end of file reached...
				return 0;

			// copy the buffer into a local byte array
			int nSamples = (iFormat.BitsPerSample * iFormat.Channels * capturesamples) / 8;
			byte[] aSamples = new byte[BufferLen];
			System.Runtime.InteropServices.Marshal.Copy(pBuffer, aSamples, 0, BufferLen);

			this.dataincallb(aSamples,1);
			return 0; // done here
		}

		/// <summary>
		/// Builds a graph for aFilename whose audio runs from the upstream decoder to an ACM
		/// Wrapper, a SampleGrabber and a Null Renderer. The wrapper output is forced to PCM in
		/// iFormat. The graph is started and the method returns without waiting; data then arrives
		/// through BufferCB and dataincallb. iFormat must already hold rate, channels and bits.
		/// </summary>
		public TError StreamData(string aFilename)
		{
			iFile = aFilename;
			Type comtype=null;
			object comobj=null;

			comtype=Type.GetTypeFromCLSID(Clsid.FilterGraph);
			
			comobj=Activator.CreateInstance(comtype);
			

			iGraphBuilder = (IGraphBuilder) comobj;
			comobj = null;

			

			if( this.iFile.ToLower().EndsWith(".sdp"))
				return 0;


			hr=iGraphBuilder.RenderFile(this.iFile,null);
			if(hr < 0 )
				return TError.ECouldNotFormatWav;
			
			hr=iGraphBuilder.EnumFilters(ref iEnum);
			if(hr < 0)
				return TError.ECouldNotFormatWav;
			//get rid of the renderer
			//if the renderer is active
			hr = iGraphBuilder.FindFilterByName("Video Renderer", out iVideoRenderer);

			// Video handling and the detaching of the audio renderer follow the same steps as
			// DoGraph.
			if (hr == 0)
			{	
				hr = GetPin(iVideoRenderer,PinDirection.Input,out iRendererInputPin);
				hr = iRendererInputPin.ConnectedTo(out iRendererOuputPin);
				if (hr==hrerr0)
				{
					hr = iGraphBuilder.RemoveFilter(iVideoRenderer);
					if (hr == hrerr0) //need to connect a null renderer
					{
						hr = iGraphBuilder.FindFilterByName("DirectVobSub (auto-loading version)", out iVideoRenderer);

						if (hr == 0)
						{	
							hr = GetPin(iVideoRenderer,PinDirection.Input,out iRendererInputPin);
							hr = iRendererInputPin.ConnectedTo(out iRendererOuputPin);
							if (hr==hrerr0)
								hr = iGraphBuilder.RemoveFilter(iVideoRenderer);
						}

						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out iNullRenderer);
						if (hr==hrerr0)
						{
							hr=iGraphBuilder.AddFilter(iNullRenderer,null);
							if(hr==hrerr0)
    						{
    							hr=GetPin(iNullRenderer,PinDirection.Input,out iNullRendererInputPin);
    							if (hr==hrerr0)	
    							{
    								hr = iGraphBuilder.Connect(iRendererOuputPin,iNullRendererInputPin);
    								if(hr<0 )
    									Marshal.ThrowExceptionForHR(hr);
    							}
    						}
    					}
					}
				}
			}

			//filters must be cut back to DirectSound Device
			hr=iGraphBuilder.FindFilterByName("Default DirectSound Device",out iVideoRenderer);
			if(hr==hrerr0 && iVideoRenderer!=null)
			{				
				this.iSound=iVideoRenderer;
				IPin soundInpin;
				hr=GetPin(this.iSound,PinDirection.Input,out soundInpin);
				if (hr==hrerr0)
				{

					hr=soundInpin.ConnectedTo(out iSoundConnectedPin);

					if (hr==hrerr0)
					{
						hr=iGraphBuilder.RemoveFilter(this.iSound);
						Marshal.ReleaseComObject(this.iSound);

						//add the audio format filter
						
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"ACM Wrapper",out iAcmWrapper);
						if(hr != hrerr0)
						{
							//filter was not created, very bad
							return TError.ECouldNotCreateAudioFormatFilter;
						}
						// Only the input pin lookup is checked. The output pin is kept for the
						// next connection and for the format setup.
						hr=GetPin(iAcmWrapper,PinDirection.Output,out iWaveConnectedPin);
						hr=GetPin(iAcmWrapper,PinDirection.Input,out iWaveInputPin);
						if(hr != hrerr0)
						{
							//filter was not created, very bad
							return TError.ECouldNotCreateAudioFormatFilter;
						}
						hr = iGraphBuilder.AddFilter(iAcmWrapper,"ACM Wrapper");
						if(hr != hrerr0)
						{
							//filter was not created, very bad
							return TError.ECouldNotCreateAudioFormatFilter;
						}
						// After the decoder is connected to the wrapper, iSoundConnectedPin is
						// re-pointed to the wrapper output, so the grabber attaches after the
						// conversion.
						hr = iGraphBuilder.Connect(iSoundConnectedPin,iWaveInputPin);	
						iSoundConnectedPin=iWaveConnectedPin;
						
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"SampleGrabber",out iDataGraph);
						if(hr != hrerr0)
						{
							//filter was not created, very bad
							return TError.ECouldNotCreateAnnotationFilter;
						}
						isampleGrabber = (ISampleGrabber)iDataGraph;
						iGraphBuilder.AddFilter(iDataGraph,"SampleGrabber");

						this.iGraphDataObject=null;
						isampleGrabber = (ISampleGrabber)iDataGraph;
						//connect it to the head
						isampleGrabber.SetBufferSamples( false );
						isampleGrabber.SetCallback( this, 1 );
						hr=GetPin(iDataGraph,PinDirection.Input,out iDataGraphInputPin);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						hr = iGraphBuilder.Connect(iSoundConnectedPin,iDataGraphInputPin);	
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						
						//now get the stream data for the audio capture


						IAMStreamConfig sconfig = (IAMStreamConfig)iWaveConnectedPin;
						int iCount=0,iSize=0;
						sconfig.GetNumberOfCapabilities(out iCount,out iSize);
						AMMediaType amt=new AMMediaType();
						AMMediaType aMediaType=new AMMediaType();
						// amt and aMediaType name the same object. The connected media type is
						// read, then its format block is replaced with a new unmanaged
						// WAVEFORMATEX built from iFormat.
						hr=iSoundConnectedPin.ConnectionMediaType(aMediaType);
						amt=aMediaType;
						short sndwavformatTag=1;
						WAVEFORMATEX soundwaveformat=new WAVEFORMATEX();
						// The derived fields come from iFormat: SetFormat(22050, 1, 16) gives
						// BlockAlign 1 × 2 = 2 and 44100 bytes per second. Zero fields are not
						// defaulted here the way SetOutFile does.
						iFormat.BlockAlign=(short)(iFormat.Channels*(iFormat.BitsPerSample/8));
						iFormat.AverageBytesPerSecond=iFormat.BlockAlign*iFormat.SamplesPerSecond;
						soundwaveformat.nAvgBytesPerSec=iFormat.AverageBytesPerSecond; //max for these settings
						soundwaveformat.nBlockAlign=iFormat.BlockAlign;
						soundwaveformat.nChannels=iFormat.Channels;
						soundwaveformat.nSamplesPerSec=iFormat.SamplesPerSecond;
						soundwaveformat.wBitsPerSample=iFormat.BitsPerSample;
						// Format tag 1 is PCM.
						soundwaveformat.wFormatTag=sndwavformatTag;
						amt.formatPtr = Marshal.AllocHGlobal(Marshal.SizeOf(soundwaveformat));            
						Marshal.StructureToPtr(soundwaveformat, amt.formatPtr, true);           
						amt.majorType=MediaType.Audio;           
						amt.subType=MediaSubType.PCM;           
						amt.fixedSizeSamples=true;        
						amt.formatType=FormatType.WaveEx;    
						// A rejected format returns ECouldNotFormatWav, with the graph built but
						// not running.
						hr=sconfig.SetFormat(amt);
						if(hr != hrerr0)
							return TError.ECouldNotFormatWav;
						hr=GetPin(iDataGraph,PinDirection.Output,out iDataGraphOutpin);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);

						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out iNullDSRenderer);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						hr = iGraphBuilder.AddFilter(iNullDSRenderer,null);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						
						hr=GetPin(iNullDSRenderer,PinDirection.Input,out iDsNullInpin);
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);
						hr = iGraphBuilder.Connect(iDataGraphOutpin,iDsNullInpin);	
						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);


						//get control interface
						this.iControl = (IMediaControl) iGraphBuilder;
						this.iEvent = (IMediaEventEx) iGraphBuilder;
						this.iPos = (IMediaPosition) iGraphBuilder;
						this.iSeek = (IMediaSeeking) iGraphBuilder;

						if(hr!=hrerr0)
							Marshal.ThrowExceptionForHR(hr);

						iGraphBuilder.SetDefaultSyncSource();

						if(this.iControl!=null)
						{
							// Nothing waits for completion here; data keeps arriving through
							// BufferCB after the method returns.
							hr=iControl.Run();
							runthisloop=1;
							if(hr!=hrerr0)
							{
								int ptsState;
								hr=iControl.GetState(0,out ptsState);
							}
						}
					}
				}
			}

			return TError.ENoError;
		}

		/// <summary>
		/// Marks pauses in m_pData. A sample at or below 1000, including every negative value,
		/// counts as quiet and adds one sample's duration to the current quiet run. A louder sample
		/// ends the run and, if the run exceeded iSilence, records its own position in ms. aLen is
		/// the segment length in ms.
		/// </summary>
		private void GetWavHead(long astart,long aLen)
		{
			// A new 1000-slot array replaces the previous results through the recaps property; r
			// indexes it, and it grows by another 1000 slots when it is full.
			recaps=new double[1000];
			double ms=0;
			double aMS;
			//return if there is no annotation or streaming data for this item

			aMS=(aLen);

			// If nothing was captured, recapcount is left unchanged and the fresh array stays
			// empty.
			if (this.m_pData ==null)
				return;
			int noOfsamples = this.m_pData.Length;
			double samplesperms= noOfsamples/(aMS/1000);// Per Millisecond or 0.001s; 

			// Duration of one sample in ms: 2000 ms over 32000 samples gives 0.0625 ms.
			double mspersample = aMS / noOfsamples;
			int r=0;
			for(int i=0;i<noOfsamples;i++)
			{
				if (m_pData[i] <= 1000)
				{
					ms+= mspersample;
					continue;
				}
                // With iSilence 400 and 0.0625 ms per sample, a quiet run of 6401 samples
                // (400.0625 ms) ended by a loud sample at i = 10000 records 625 ms. A run of 6400
                // samples is exactly 400 and is not recorded.
                if (ms > iSilence)
                {
					if (r == iRecaps.Length)
						Array.Resize(ref iRecaps, r + 1000);
					iRecaps[r] = i * mspersample;
					r++;
					ms = 0;
				}
				else
				{
					ms=0;

				}
			}
			// A quiet run that lasts to the last sample is never recorded, because positions are
			// stored only when a loud sample ends a run.
			recapcount=r;
		} 
		
		/// <summary>
		/// Returns the first pin of aFilter in direction aDir with EcOk, or null with
		/// EcFilderNotFound. Pins are fetched in one batch of up to fetchAtMax (32), so a filter
		/// with more pins is searched only in its first 32.
		/// </summary>
		private int GetPin(IBaseFilter aFilter,PinDirection aDir, out IPin aPin)
		{
			aPin=null;
			int aFetched=fetchAtMax;
			IntPtr[] aPins=null;
			int abosFetched = 0;

			IPin [] apin = null;
			PinDirection direction;
			IEnumPins apEnum=null;
            try
            {
                aPins = new IntPtr[aFetched];
                aFilter.EnumPins(out apEnum);
                apEnum.Next(aFetched, aPins, out abosFetched);

                apin = new IPin[abosFetched];
                // We found it, return now.
                for (int i = 0; i < abosFetched; i++)
                {
                    // Each raw pointer is wrapped in a runtime callable wrapper that holds its own
                    // reference. The returned pin therefore stays valid after the finally block
                    // releases the raw pointers from Next.
                    apin[i] = (IPin)Marshal.GetObjectForIUnknown(aPins[i]);
                    apin[i].QueryDirection(out direction);
                    if (direction == aDir)
                    {
                        aPin = apin[i];
                        return EcOk;
                    }
                }
                aPin = null;
                return EcFilderNotFound;
            }
            finally
            {
                // Releases one reference for each pointer Next returned, then releases the
                // enumerator to zero. This runs on both the found and the not-found path.
                if (apEnum != null)
                {
                    for (int i = 0; i < abosFetched; i++)
                    {
                        Marshal.Release(aPins[i]);
                    }
                    apin[0] = null;
                    aPins = null;
                    apin = null;
                    int z;
                    do
                    {
                        z = Marshal.ReleaseComObject(apEnum);
                    } while (z > 0);
                    apEnum = null;
                }
            }
		}
		
		/// <summary>
		/// Looks up a filter by exact, case-sensitive friendly name in the device category clsid
		/// and binds the first match to IBaseFilter. It returns EcOk with afilter set; when the
		/// category runs out, Next's own nonzero code is returned from inside the loop. A category
		/// that yields no enumerator, or a device without a name, throws NotImplementedException.
		/// </summary>
		private int GetBaseFilter(System.Guid clsid,string filtername,out IBaseFilter afilter)
		{
			clsid.ToString();
			Type comtype=null;
			object comobj=null;
			afilter=null;
			UCOMIEnumMoniker filterenum=null;

			comtype=Type.GetTypeFromCLSID(Clsid.SystemDeviceEnum);
			if( comtype == null )
				throw new NotImplementedException("System Device Enumerator");
			
			comobj=Activator.CreateInstance(comtype);
			if (comobj==null)
				throw new NotImplementedException("System Device Enumerator");		
			
			ICreateDevEnum devenum=(ICreateDevEnum)comobj;

			Guid nclsid=clsid;

			// CreateClassEnumerator leaves filterenum null when the category is empty or
			// unavailable, and that case throws.
			hr=devenum.CreateClassEnumerator(ref nclsid,out filterenum,0);
			if(filterenum==null)
				throw new NotImplementedException("System Device Enumerator");
			filterenum.Reset();

			hr=0;
			
			UCOMIMoniker[] aMoniker=new UCOMIMoniker[1];

			// hr was reset to zero, so the loop runs until a match breaks out or Next reports the
			// end.
			while(hr==EcOk)
			{
				int fetched=0;

				hr=filterenum.Next(1,aMoniker,out fetched);
				if(hr!=EcOk)
					return hr;

				NDxNet.Device.IPropertyBag bag=null;
				Object cFilter=null;
				Guid nbag=typeof(NDxNet.Device.IPropertyBag).GUID;

				// The moniker's property bag holds FriendlyName without creating the filter; only
				// the matching entry is bound to an object below.
				aMoniker[0].BindToStorage(null,null,ref nbag,out cFilter);
				if (cFilter==null)
					throw new NotImplementedException("System Device Enumerator");
				bag=(NDxNet.Device.IPropertyBag)cFilter;
				Object dName = null;
				hr = bag.Read("FriendlyName", ref dName, IntPtr.Zero);
				if (dName==null)
					throw new NotImplementedException("System Device Enumerator");
				if (hr != EcOk)
					Marshal.ThrowExceptionForHR(hr);

				String NewDeviceName = dName as string ;

				if (NewDeviceName == null || NewDeviceName.Length < 1)
					throw new NotImplementedException("Device FriendlyName");


				if (NewDeviceName==filtername)
				{
					Guid basef=typeof(IBaseFilter).GUID;
					Object cObj=null;
					// The filter is created only for the match. The bag object is released before
					// the filter is handed out.
					aMoniker[0].BindToObject(null,null,ref basef,out cObj);
					int z;
					do 
                    {
                        z=Marshal.ReleaseComObject(cFilter);
                    }while(z>0);
					do 
                    {
                        z=Marshal.ReleaseComObject(bag);
                    }while(z>0);
					if (cObj!=null)
					{
						afilter=(IBaseFilter)cObj;
						cObj=null;
						break;
					}
					do 
                    {
                        z=Marshal.ReleaseComObject(cObj);
                    }while(z>0);

				}



				// For entries that do not match, the property bag is released each round before
				// the next moniker is fetched.
				int z1;
				do 
                {
                    z1=Marshal.ReleaseComObject(cFilter);
                }while(z1>0);
				dName=null;
				NewDeviceName=null;
				
			}
			// Reached only after a match breaks the loop. The device enumerator, the class
			// enumerator and the moniker are released to zero references.
			int z2;
			do 
            {
                z2=Marshal.ReleaseComObject(devenum);
            }while(z2>0);
			devenum=null;
			comtype=null;
			do 
            {
                z2=Marshal.ReleaseComObject(comobj);
            }while(z2>0);
			comobj=null;
			do 
            {
                z2=Marshal.ReleaseComObject(filterenum);
            }while(z2>0);
			filterenum=null;
			if (aMoniker[0]!=null)
			{
				do 
                {
                    z2=Marshal.ReleaseComObject(aMoniker[0]);
                }while(z2>0);
			}
			aMoniker[0] = null;

			if (afilter!=null)
				return EcOk;
			else
				return EcFilderNotFound;

		}
		#region CDxShHelper Properties
		/// <summary>
		/// Hands out the m_pData array itself, not a copy. A later capture replaces the field, not
		/// the array already handed out.
		/// </summary>
		public void GetGraphData(out short[] aGraphdata)
		{
			aGraphdata=this.m_pData;
		}

		#endregion


        private double iRadius = Math.PI;
		
		/// <summary>
		/// Success code returned by GetPin and GetBaseFilter.
		/// </summary>
		private const int EcOk = 0x00000000;
		/// <summary>
		/// Nonzero result from GetPin and GetBaseFilter when nothing matches; callers only compare
		/// results with zero.
		/// </summary>
		private int EcFilderNotFound = 1;
		/// <summary>
		/// Batch size for the single pin enumeration call in GetPin.
		/// </summary>
		private const int fetchAtMax = 32;
		/// <summary>
		/// Default pause threshold in milliseconds used by GetWavHead.
		/// </summary>
		private double iSilence=400.0d;

		
		/// <summary>
		///  Constructor: initializes important stuff!
		/// </summary>
		public CDxShHelper(ref TAnnotationGraphInfo aGraphInfo,string aFileName,short aId,GraphCallBack aCallback)
		{
			// Constructor for the threaded pause search: it stores the segment, file, id and
			// completion callback for ThreadGraph. The message callbacks stay null, so wmaconv and
			// GenerateMp3 must not be used with this instance.
			iLinkageCleaner = new DisposalCleanup();
			iGraphInfo=aGraphInfo;
			iFile=aFileName;
			iBufferId=aId;
			iCallback=aCallback;
		}
        /// <summary>
        /// Constructor for conversions that report messages: both delegates are kept for wmaconv
        /// and GenerateMp3. No file or completion callback is set.
        /// </summary>
        public CDxShHelper(eventcallbackdelegate aECallaback, setpropertystringdelegate aStCall)
        {
            iLinkageCleaner = new DisposalCleanup();
            iFile = null;
            iBufferId = 0;
            iCallback = null;
            iECallback = aECallaback;
            iStCallback = aStCall;
            hrerr0 = 0;// dont change !!!
        }
        /// <summary>
        /// Constructor with no callbacks, for probing filters, writing WAV files and capturing.
        /// </summary>
        public CDxShHelper()
		{
			iLinkageCleaner = new DisposalCleanup();
			iFile=null;
			iBufferId=0;
			iCallback=null;
            iECallback=null;
            iStCallback=null;
            hrerr0 = 0;// dont change !!!
		}

		/// <summary>
		/// Dispose(true) releases the COM interfaces and disposes iLinkageCleaner, which is then
		/// disposed again here. SuppressFinalize keeps the finalizer from repeating the release.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			iLinkageCleaner.Dispose();
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// On the finalizer path, Dispose(false) skips iLinkageCleaner but still releases the COM
		/// references.
		/// </summary>
		~CDxShHelper() 
		{
			Dispose(false);
		}


		protected virtual void Dispose(bool disposing)
		{
			// The disposed flag makes every later call return without doing anything, so the
			// Dispose already run by ThreadGraph is not repeated.
			if(!disposed) 
			{
				if(disposing)
				{
				//Dispose, then finalize.
					iLinkageCleaner.Dispose();
				}
                // release directshow filters etc.
                #region release directshow
                if (iGraphBuilder != null)
                {
                    // Each held interface is released once and its field nulled. Fields that a
                    // graph method already released and nulled are skipped here.
                    Marshal.ReleaseComObject(iGraphBuilder);
                    iGraphBuilder = null;
                }
                if (iSoundConnectedPin != null)
                {
                    Marshal.ReleaseComObject(iSoundConnectedPin);
                    iSoundConnectedPin = null;
                }
                if (iNullRenderer != null)
                {
                    Marshal.ReleaseComObject(iNullRenderer);
                    iNullRenderer = null;
                }
                if (iNullRendererInputPin != null)
                {
                    Marshal.ReleaseComObject(iNullRendererInputPin);
                    iNullRendererInputPin = null;
                }
                if (iNullDSRenderer != null)
                {
                    Marshal.ReleaseComObject(iNullDSRenderer);
                    iNullDSRenderer = null;
                }
                if (iDataGraph != null)
                {
                    Marshal.ReleaseComObject(iDataGraph);
                    iDataGraph = null;
                }
                if (iPos != null)
                {
                    Marshal.ReleaseComObject(iPos);
                    iPos = null;
                }
                if (iSeek != null)
                {
                    Marshal.ReleaseComObject(iSeek);
                    iSeek = null;
                }
                if (iDataGraphInputPin != null)
                {
                    Marshal.ReleaseComObject(iDataGraphInputPin);
                    iDataGraphInputPin = null;
                }
                if (iDataGraphOutpin != null)
                {
                    Marshal.ReleaseComObject(iDataGraphOutpin);
                    iDataGraphOutpin = null;
                }
                if (iDsNullInpin != null)
                {
                    Marshal.ReleaseComObject(iDsNullInpin);
                    iDsNullInpin = null;
                }
                if (iRendererInputPin != null)
                {
                    Marshal.ReleaseComObject(iRendererInputPin);
                    iRendererInputPin = null;
                }
                if (iRendererOuputPin != null)
                {
                    Marshal.ReleaseComObject(iRendererOuputPin);
                    iRendererOuputPin = null;
                }
                if (iControl != null)
                {
                    Marshal.ReleaseComObject(iControl);
                    iControl = null;
                }
                if (iEvent != null)
                {
                    Marshal.ReleaseComObject(iEvent);
                    iEvent = null;
                }
                if (iDspFilter != null)
                {
                    Marshal.ReleaseComObject(iDspFilter);
                    iDspFilter = null;
                }
                if (iGraphDataObject != null)
                {
                    Marshal.ReleaseComObject(iGraphDataObject);
                    iGraphDataObject = null;
                }
                if (iDataGraphObject != null)
                {
                    Marshal.ReleaseComObject(iDataGraphObject);
                    iDataGraphObject = null;
                }
                if (iEnum != null)
                {
                    Marshal.ReleaseComObject(iEnum);
                    iEnum = null;
                }
                if (iVideoRenderer != null)
                {
                    Marshal.ReleaseComObject(iVideoRenderer);
                    iVideoRenderer = null;
                }
                if (iAcmWrapper != null)
                {
                    Marshal.ReleaseComObject(iAcmWrapper);
                    iAcmWrapper = null;
                }
                if (iWaveInputPin != null)
                {
                    Marshal.ReleaseComObject(iWaveInputPin);
                    iWaveInputPin = null;
                }
                if (iWaveConnectedPin != null)
                {
                    Marshal.ReleaseComObject(iWaveConnectedPin);
                    iWaveConnectedPin = null;
                }
                if (iSound != null)
                {
                    Marshal.ReleaseComObject(iSound);
                    iSound = null;
                }
                if (iWavDest != null)
                {
                    Marshal.ReleaseComObject(iWavDest);
                    iWavDest = null;
                }
                #endregion
                #region misc objects
                // Managed references are dropped so the arrays and delegates can be collected.
                iECallback = null;
                iStCallback = null;
                iRecaps = null;
                iFile = null;
                m_pData = null;
                recaps = null;
#endregion
            }
            disposed = true;
		}
        /// <summary>
        /// Opens outfile and writes a 44-byte PCM WAV header with both size fields at 0, leaving
        /// audioSamples positioned at the start of the data. Zero format fields default to 44100
        /// Hz, 16 bits and 2 channels, so an unset iFormat gives BlockAlign 4 and 176400 bytes per
        /// second.
        /// </summary>
        private void SetOutFile(string outfile)
        {
            if (iFormat.SamplesPerSecond == 0)
                iFormat.SamplesPerSecond = 44100;
            if (iFormat.BitsPerSample == 0)
                iFormat.BitsPerSample = 16;
            if (iFormat.Channels == 0)
                iFormat.Channels = 2;
            iFormat.BlockAlign = (short)(iFormat.Channels * (iFormat.BitsPerSample / 8));
            iFormat.AverageBytesPerSecond = iFormat.BlockAlign * iFormat.SamplesPerSecond;

            #region Create File
            // Create the file
            try
            {
                // Any existing file is deleted first. IO errors reach the caller; PrepareVoip and
                // JoinFiles turn them into error codes.
                if (File.Exists(outfile))
                    File.Delete(outfile);
            }
            catch (IOException)
            {
                throw;
            }
            // A new stream is opened only while theFileStream is null, and every path that closes
            // a WAV nulls it.
            while (theFileStream == null)
                try
                {
                    theFileStream = new FileStream(outfile, FileMode.Create);
                }
                catch (IOException)
                {
                    throw;
                }
            //Create the audio data chunk
            try
            {
                audioSamples = new BinaryWriter(theFileStream);
            }
            catch (IOException)
            {
                throw;
            }
            // Write the Riff descriptor chunk
            char[] riffid = new char[4] { 'R', 'I', 'F', 'F' };
            char[] waveid = new char[4] { 'W', 'A', 'V', 'E' };
            char[] fmtid = new char[4] { 'f', 'm', 't', ' ' };
            char[] dataid = new char[4] { 'd', 'a', 't', 'a' };

            // Header layout, little-endian: "RIFF", RIFF size (offset 4), "WAVE", "fmt ", 16,
            // format 1 (PCM), channels, rate, byte rate, block align, bits, "data", data size
            // (offset 40). Each four-letter id is written as single bytes.
            short pcm = 1;
            int fmtchunksize = 16;
            int datasize = 0;

            short bytesPerSample = 0;
            // Bytes per frame are bits/8 times channels; 16-bit stereo gives 4.
            bytesPerSample = (short)(iFormat.BitsPerSample / 8 * iFormat.Channels);

            audioSamples.Write(riffid);
            audioSamples.Write(datasize);
            audioSamples.Write(waveid);
            audioSamples.Write(fmtid);
            audioSamples.Write(fmtchunksize);
            audioSamples.Write(pcm);
            audioSamples.Write(iFormat.Channels);
            audioSamples.Write(iFormat.SamplesPerSecond);
            audioSamples.Write(iFormat.AverageBytesPerSecond);
            audioSamples.Write(bytesPerSample);
            audioSamples.Write(iFormat.BitsPerSample);
            audioSamples.Write(dataid);
            audioSamples.Write((int)(0));

            #endregion init wav
        }
		/// <summary>
		/// Appends raw bytes to the WAV opened by PrepareVoip, and write errors are swallowed.
		/// ulBytesWritten grows by ulBytes whether or not any data was written, so the header sizes
		/// follow the byte counts callers report.
		/// </summary>
		public void WriteVoip(byte[] a_pData,ulong ulBytes)
		{
			if (audioSamples!=null)
			{
				try
				{
					if(a_pData!=null) //a_pData may be null in samples size is less than 360= (player buffer=88 * (2 channel*2bytes int)) = 8 samples
						audioSamples.Write(a_pData); 
				}
				catch(Exception){}
			}
			ulBytesWritten=ulBytesWritten + (long) ulBytes;
		}
		/// <summary>
		/// Patches both size fields of the VoIP WAV from ulBytesWritten and closes the file. The
		/// count is turned into frames and back: for 16-bit stereo, 10000 bytes / 4 = 2500 frames ×
		/// 2 × 2 = 10000. Offset 4 then gets 10036 and offset 40 gets 10000. Nothing happens if no
		/// file is open.
		/// </summary>
		public void WriteVoipFinnish()
		{
			short bytesPerSample=0;
			bytesPerSample = (short)(iFormat.BitsPerSample / 8 * iFormat.Channels);
			if(audioSamples!=null)
			{
				double aSampleB=(double)ulBytesWritten/bytesPerSample;
				aSampleB=aSampleB*iFormat.Channels*(iFormat.BitsPerSample/8);
				ulBytesWritten=aSampleB;
				audioSamples.Seek(4, SeekOrigin.Begin);
				audioSamples.Write((int)(ulBytesWritten + 36));
				audioSamples.Seek(40, SeekOrigin.Begin);
				audioSamples.Write((int)(ulBytesWritten));
				audioSamples.Close();
				audioSamples=null;
				theFileStream.Close();
				theFileStream = null;
			}
		}
		/// <summary>
		/// Stores only rate, channels and bits. Block align and byte rate are derived by the
		/// methods that write headers or set formats.
		/// </summary>
		public void SetFormat(int aSamples,short aChannel,short aBits)
		{
			iFormat.SamplesPerSecond=aSamples;
			iFormat.BitsPerSample=aBits;
			iFormat.Channels=aChannel;
		}
		public void SetCaptureSamples(int aSamples)
		{
			capturesamples=aSamples;
		}
		/// <summary>
		/// Opens a VoIP WAV in the temp folder and returns its name through aOutFileName. The name
		/// joins "Voip", the process id and aVoipCount: process 1234 with count 3 gives
		/// Voip12343.wav. An empty temp variable returns ETempDirNotFound.
		/// </summary>
		public TError PrepareVoip(ref string aOutFileName,int aVoipCount)
		{
			ulBytesWritten=0;
			string tmp= System.Environment.GetEnvironmentVariable("temp") ?? Path.GetTempPath();
			if(tmp.Length<=0)
			{
				tmp = System.Environment.GetEnvironmentVariable("TMP");
				if(tmp.Length<=0)
					return TError.ETempDirNotFound;
				else
					return TError.ETempDirNotFound;
			}
			
			string outfile=Path.Combine(tmp,"Voip");
			outfile=outfile+System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id);
			outfile=outfile+aVoipCount;
			outfile=outfile+".wav";
			// The lock on this pairs with JoinFiles. The loop calls SetOutFile until a writer
			// exists, and a writer still open from an earlier call is kept as it is. Any
			// IOException returns ETempDirNotFound.
			lock(this)
			{
				while(audioSamples==null)
				{
					try
					{
						this.SetOutFile(outfile);
					}
					catch (IOException)
					{
						return TError.ETempDirNotFound;
					}
				}

			}
			aOutFileName=outfile;
			return TError.ENoError;
		}
		/// <summary>
		/// Appends every 16-bit sample of infile2 to outfile, with samplecount carrying the byte
		/// count between calls. A samplecount of 0 opens outfile and writes the header; final
		/// patches the sizes and closes it. Inputs of 8000 and 12000 samples give 16000, then
		/// 40000, so offset 4 gets 40036. The header uses iFormat and samples are copied unchanged,
		/// so the inputs must match it.
		/// </summary>
		public TError JoinFiles(string infile2,string outfile,bool final,ref long samplecount)
		{
			// The calling thread keeps Highest priority after the method returns.
			Thread.CurrentThread.Priority=ThreadPriority.Highest;
			lock(this)
			{
				if(samplecount==0)
				{
					while(audioSamples==null)
					{
						try
						{
							this.SetOutFile(outfile);
						}
						catch (IOException)
						{
							return TError.EFileErrorTempDir;
						}
					}
				}
			}
			WaveFile wavinput=new WaveFile(infile2);
			wavinput.Read();
			try
			{
				for (int i=0;i<wavinput.m_Data.NumSamples;i++)
				{
					short insample=wavinput.m_Data[i];
					this.audioSamples.Write(insample);
				}
			}
			catch(Exception){return TError.EFileErrorTempDir;}
			long newsamplecount=0;
			// Two bytes per 16-bit sample are added to the running count.
			newsamplecount=samplecount + (wavinput.m_Data.NumSamples *2);
			if (final)
			{
				this.audioSamples.Seek(4, SeekOrigin.Begin);
				this.audioSamples.Write((int)(newsamplecount + 36));
				this.audioSamples.Seek(40, SeekOrigin.Begin);
				this.audioSamples.Write((int)(newsamplecount));
				this.audioSamples.Close();
				this.audioSamples=null;
				this.theFileStream = null;
			}
			samplecount=newsamplecount;
			wavinput.Dispose();
			return TError.ENoError;
		}
		//create the temp folder
		public string CreatePaths(bool aRemoveExisting)
		{
            // Creates a per-process working folder under TEMP, or under TMP when TEMP is empty,
            // named with a fixed prefix plus the process id. It stores the folder in iTempPath and
            // returns it. A trailing backslash on the variable is handled, so no double separator
            // appears. If both variables are empty it returns "".
            try
            {
                this.iCreatedPath = true;
                this.iTempPath = System.Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath();
                if (iTempPath.Length <= 0)
                {
                    this.iTempPath = System.Environment.GetEnvironmentVariable("TMP");
                    if (iTempPath.Length <= 0)
                    {
                        return "";
                    }
                    if (iTempPath.EndsWith(@"\"))
                    {
                        this.iTempPath = iTempPath + @"PridelioTmp" + System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id);
                    }
                    else
                    {
                        this.iTempPath = Path.Combine(this.iTempPath, @"PridelioTmp" + System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id));
                    }
                }
                else
                {
                    if (iTempPath.EndsWith(@"\"))
                    {
                        this.iTempPath = iTempPath + @"PridelioTmp" + System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id);
                    }
                    else
                    {
                        this.iTempPath = Path.Combine(this.iTempPath, @"PridelioTmp" + System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id));
                    }

                }
                // Directory.Delete is not recursive, so a non-empty folder throws. That failure,
                // and any other exception, returns the system temp path, while iTempPath keeps
                // whatever was assigned before the failure; a missing TEMP variable also ends up
                // here.
                if (aRemoveExisting)
                    if (Directory.Exists(iTempPath))
                        Directory.Delete(iTempPath);

                if (!Directory.Exists(iTempPath))
                    Directory.CreateDirectory(iTempPath);
                return iTempPath;
            }
            catch (Exception)
            {
				return Path.GetTempPath();
            }
		}
		/// <summary>
		/// Stores the text between the last backslash or slash and the last dot. In
		/// "C:\media\lesson1.wmv" the slash is at 8 and the dot at 16, so Substring(9, 7) gives "lesson1".
		/// </summary>
		private void SetFilterName(string aFilename)
		{
			int lastslashpos=0;
			int lastdotpos=0;
			for(int i=0;i<aFilename.Length;i++)
			{
				if(aFilename.Substring(i,1)=="\\" || aFilename.Substring(i,1)=="/")
				{lastslashpos=i;}
				else if(aFilename.Substring(i,1)==".")
				{lastdotpos=i;}			
			}	
			iVFilterName=aFilename.Substring(lastslashpos+1,(lastdotpos-(lastslashpos+1)));
		}

        public TAVQTrackType DetectType(string infile)
        {
            if (CCommon.IsAudio(infile))
                return TAVQTrackType.EAudio;
            if (CCommon.IsVideo(infile))
                return TAVQTrackType.EVideo;
            if (CCommon.IsQuickTime(infile))
            {
                if (infile.ToLowerInvariant().EndsWith(".sdp"))
                    return TAVQTrackType.ESdpType;
                return TAVQTrackType.EVideoTrack;
            }

            if (infile.ToLowerInvariant().StartsWith("mms://"))
                return TAVQTrackType.EVideo;
            if (infile.ToLowerInvariant().StartsWith("http://"))
                return TAVQTrackType.EVideo;
            else
                return TAVQTrackType.EUnknown;
        }

        /// <summary>
        /// Always returns EDspFilterNotFound.
        /// </summary>
        public TError CheckDsp()
        {
            return TError.EDspFilterNotFound;
        }

        /// <summary>
        /// Probes whether the capture filter used by DoGraph is registered; the result comes from
        /// GetBaseFilter's code in hr. iLinkageCleaner is disposed after the probe, and the filter
        /// found is not kept.
        /// </summary>
        public TError CheckGraph()
        {
            IBaseFilter filter;
            this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "PRIDELIO GraphDataPridelio", out filter);
            iLinkageCleaner.Dispose();

            if (this.hr != 0)
                return TError.ECouldNotCreateAnnotationFilter;
            return TError.ENoError;
        }

        /// <summary>
        /// On OS major versions below 6, only the MPEG Layer-3 codec in the audio compressor
        /// category is tried. Newer systems try the LAME Audio Encoder filter name first and fall
        /// back to MPEG Layer-3, the same choice GenerateMp3 makes.
        /// </summary>
        public TError CheckMp3()
        {
            IBaseFilter soundFilter;
            if (Environment.OSVersion.Version.Major < 6)
            {
                this.hr = this.GetBaseFilter(FilterCategory.LegacyAudioCompressors, "MPEG Layer-3", out soundFilter);
            }
            else
            {
                this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "LAME Audio Encoder", out soundFilter);

                if (this.hr != 0)
                    this.hr = this.GetBaseFilter(FilterCategory.LegacyAudioCompressors, "MPEG Layer-3", out soundFilter);
            }
            iLinkageCleaner.Dispose();


            if (this.hr != 0)
                return TError.EMp3FilterNotFound;
            else
                return TError.ENoError;
        }

        /// <summary>
        /// Same probe pattern for WM ASF Writer, which GenerateWma needs.
        /// </summary>
        public TError CheckAsf()
        {
            IBaseFilter soundFilter;
            this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "WM ASF Writer", out soundFilter);
            iLinkageCleaner.Dispose();

            if (this.hr != 0)
                return TError.EAsfFilterNotFound;
            return TError.ENoError;
        }

        /// <summary>
        /// Same probe for WAV Dest, which GenerateMp3 and the OutPutWav methods need.
        /// </summary>
        public TError CheckWavDest()
        {
            IBaseFilter soundFilter;
            this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "WAV Dest", out soundFilter);
            iLinkageCleaner.Dispose();


            if (this.hr != 0)
                return TError.EWavDestNotFound;
            return TError.ENoError;
        }

        /// <summary>
        /// Same probe for the File writer used as the tail of the file-producing chains.
        /// </summary>
        public TError CheckFileWriter()
        {
            IBaseFilter soundFilter;
            this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "File writer", out soundFilter);
            iLinkageCleaner.Dispose();


            if (this.hr != 0)
                return TError.EFileWriterNotFound;
            return TError.ENoError;
        }

        /// <summary>
        /// Same probe for the ACM Wrapper used by StreamData and the OutPutWav methods.
        /// </summary>
        public TError CheckAcmWrapper()
        {
            IBaseFilter soundFilter;
            this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "ACM Wrapper", out soundFilter);
            iLinkageCleaner.Dispose();


            if (this.hr != 0)
                return TError.EAcmFilterNotFound;
            return TError.ENoError;
        }

        /// <summary>
        /// Renders infile, sends video to a Null Renderer, and detaches the audio renderer plus a
        /// DC-DSP Filter if one is present. It then attaches WM ASF Writer, writing outfile, to the decoded audio,
        /// runs to completion and deletes infile. Early error returns keep infile and leave the
        /// graph for Dispose.
        /// </summary>
        public TError GenerateWma(string infile, string outfile)
        {
            Type comtype=null;
			object comobj=null;

			comtype=Type.GetTypeFromCLSID(Clsid.FilterGraph);
			if( comtype == null )
				throw new NotImplementedException("System Device Enumerator");
			
			comobj=Activator.CreateInstance(comtype);
			if (comobj==null)
				throw new NotImplementedException("System Device Enumerator");
			

			iGraphBuilder = (IGraphBuilder) comobj;
			comobj = null;

			hr=iGraphBuilder.RenderFile(infile,null);
			if(hr < 0 )
				return TError.EUnsupportedFileFormat;
			
			hr=iGraphBuilder.EnumFilters(ref iEnum);
			if(hr < 0)
				return TError.EUnsupportedFileFormat;
			//get rid of the renderer
			//if the renderer is active
			hr = iGraphBuilder.FindFilterByName("Video Renderer", out iVideoRenderer);

			if (hr == 0)
			{	
				hr = GetPin(iVideoRenderer,PinDirection.Input,out iRendererInputPin);
				hr = iRendererInputPin.ConnectedTo(out iRendererOuputPin);
				if (hr==hrerr0)
				{
					hr = iGraphBuilder.RemoveFilter(iVideoRenderer);
					if (hr == hrerr0) //need to connect a null renderer
					{
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out iNullRenderer);
						if (hr==hrerr0)
						{
							hr=iGraphBuilder.AddFilter(iNullRenderer,null);
							if(hr==hrerr0)
							{
								hr=GetPin(iNullRenderer,PinDirection.Input,out iNullRendererInputPin);
								if (hr==hrerr0)	
								{
									hr = iGraphBuilder.Connect(iRendererOuputPin,iNullRendererInputPin);
									if(hr<0 )
										Marshal.ThrowExceptionForHR(hr);
								}
							}
						}
					}
				}
			}
			//filters must be cut back to DirectSound Device
			hr=iGraphBuilder.FindFilterByName("Default DirectSound Device",out iVideoRenderer);
			if(hr==hrerr0 && iVideoRenderer!=null)
			{
				if(hr!=hrerr0)
					Marshal.ThrowExceptionForHR(hr);
				this.iSound=iVideoRenderer;
				IPin soundInpin;
				hr=GetPin(this.iSound,PinDirection.Input,out soundInpin);
				if (hr==hrerr0)
				{

					hr=soundInpin.ConnectedTo(out iSoundConnectedPin);

					if (hr==hrerr0)
					{
						hr=iGraphBuilder.RemoveFilter(this.iSound);
//filters must be cut back to not Directsound Device
						hr=iGraphBuilder.FindFilterByName("DC-DSP Filter",out iDspFilter);
						if(hr==hrerr0)
						{
							hr=GetPin(iDspFilter,PinDirection.Input,out soundInpin);
							hr=soundInpin.ConnectedTo(out iSoundConnectedPin);
							hr=iGraphBuilder.RemoveFilter(iDspFilter);

						}
						
						// Failing to find the writer, get its pin or connect it returns
						// ECouldNotCreateWmaFilter. A failed connect means the writer does not
						// accept the decoded format.
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"WM ASF Writer",out iDataGraph);
						if(hr != hrerr0)
						{

							return TError.ECouldNotCreateWmaFilter;
						}
						((IFileSinkFilter)iDataGraph).SetFileName(outfile,null);
						iGraphBuilder.AddFilter(iDataGraph,null);

						this.iGraphDataObject=null;
						hr=GetPin(iDataGraph,PinDirection.Input,out iDataGraphInputPin);

						if(hr!=hrerr0)
							return TError.ECouldNotCreateWmaFilter;

						hr = iGraphBuilder.Connect(iSoundConnectedPin,iDataGraphInputPin);	

						if(hr!=hrerr0)
						{
							return TError.ECouldNotCreateWmaFilter; //input format not supported
						}


						this.iControl = (IMediaControl) iGraphBuilder;
						this.iEvent = (IMediaEventEx) iGraphBuilder;

						iGraphBuilder.SetDefaultSyncSource();

						if (iNullRenderer != null)
						{
							iNullRenderer.SetSyncSource(null);
						}
						if(iNullDSRenderer !=null)
						{
							iNullDSRenderer.SetSyncSource(null);
						}
						if(this.iControl!=null)
						{
							if(this.iDataGraphObject==null)
								this.iDataGraphObject=this.iGraphDataObject;
							hr=iControl.Run();
							runthisloop=1;
							if(hr!=hrerr0)
							{
								int ptsState;
								hr=iControl.GetState(0,out ptsState);
							}
							ulong len=0;
							int eventcode=0;

							// The loop waits only once. Completion ends it by clearing
							// runthisloop, and a failure ends it with break.
							while(runthisloop!=0 && len==0)
							{
								hr =this.iEvent.WaitForCompletion(-1,ref eventcode);
								if(hr!=0)
								{
									break;			
								}
								runthisloop=0;
							}
						}
					}
				}
			}
			//release control, connection to audio card..... etc.

			if (iControl!=null)
			{
				iControl.StopWhenReady();
			}

			// Also reached when no audio renderer was found, so infile is deleted and ENoError
			// returned even if nothing was encoded.
			File.Delete(infile);
			return TError.ENoError;
        }

        /// <summary>
        /// Encodes infile to MP3 at outfile. The graph writes to a temporary file in infile's
        /// folder named after outfile plus "t": C:\rec\a.wav and D:\out\b.mp3 use C:\rec\b.mp3t.
        /// That file is copied over outfile after the graph completes, and the finally block
        /// deletes infile and the temporary file on every path, early error returns included.
        /// </summary>
        public TError GenerateMp3(string infile, string outfile)
        {
            string origpath = "";
            string origFileName = "";
            string tmpfilename = "";
            origpath = Path.GetDirectoryName(infile);
            origFileName = Path.GetFileName(outfile);
            origFileName = origFileName + "t";
            tmpfilename = Path.Combine(origpath, origFileName);
            try
            {
                // The three paths are first reported as messages, which requires the two-delegate
                // constructor.
                this.iStCallback(TProperty.EMessage, origpath);
                this.iECallback(TEventCallback.EMessage);
                this.iStCallback(TProperty.EMessage, origFileName);
                this.iECallback(TEventCallback.EMessage);
                this.iStCallback(TProperty.EMessage, tmpfilename);
                this.iECallback(TEventCallback.EMessage);
                Type comtype = Type.GetTypeFromCLSID(Clsid.FilterGraph);
                object comobj = Activator.CreateInstance(comtype);


                iGraphBuilder = (IGraphBuilder)comobj;
                comobj = null;

                this.hr = this.iGraphBuilder.RenderFile(infile, null);
                if (this.hr < 0)
                {

                    iStCallback(TProperty.EMessage, "UnSupported FileFormat");
                    iECallback(TEventCallback.EMessage);
                    return TError.EUnsupportedFileFormat;
                }

                this.hr = this.iGraphBuilder.EnumFilters(ref this.iEnum);
                if (this.hr < 0)
                {

                    this.iStCallback(TProperty.EMessage, "UnSupported FileFormat");
                    this.iECallback(TEventCallback.EMessage);
                    return TError.EUnsupportedFileFormat;
                }
                this.hr = this.iGraphBuilder.FindFilterByName("Video Renderer", out this.iVideoRenderer);
                if (this.hr == 0)
                {
                    this.hr = this.GetPin(this.iVideoRenderer, PinDirection.Input, out this.iRendererInputPin);
                    this.hr = this.iRendererInputPin.ConnectedTo(out this.iRendererOuputPin);
                    if (this.hr == 0)
                    {
                        this.hr = this.iGraphBuilder.RemoveFilter(this.iVideoRenderer);
                        if (this.hr == 0)
                        {
                            this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "Null Renderer", out this.iNullRenderer);
                            if (this.hr == 0)
                            {
                                this.hr = this.iGraphBuilder.AddFilter(this.iNullRenderer, null);
                                if (this.hr == 0)
                                {
                                    this.hr = this.GetPin(this.iNullRenderer, PinDirection.Input, out this.iNullRendererInputPin);
                                    if (this.hr == 0)
                                    {
                                        this.hr = this.iGraphBuilder.Connect(this.iRendererOuputPin, this.iNullRendererInputPin);
                                        if (this.hr < 0)
                                        {
                                            Marshal.ThrowExceptionForHR(this.hr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Only a zero result from this lookup lets the encoder chain be built. Otherwise
                // the method goes straight to cleanup and the copy step.
                this.hr = this.iGraphBuilder.FindFilterByName("Default DirectSound Device", out this.iVideoRenderer);
                if (this.hr == 0)
                {
                    this.iSound = this.iVideoRenderer;
                    IPin pin;
                    this.hr = this.GetPin(this.iSound, PinDirection.Input, out pin);
                    if (this.hr == 0)
                    {
                        this.hr = pin.ConnectedTo(out this.iSoundConnectedPin);
                        if (this.hr == 0)
                        {
                            this.hr = this.iGraphBuilder.RemoveFilter(this.iSound);
                            Marshal.ReleaseComObject(this.iSound);
                            // Same DC-DSP bypass as GenerateWma, except that the removed filter is
                            // also released here.
                            this.hr = this.iGraphBuilder.FindFilterByName("DC-DSP Filter", out this.iDspFilter);
                            if (this.hr == 0)
                            {
                                this.hr = this.GetPin(this.iDspFilter, PinDirection.Input, out pin);
                                this.hr = pin.ConnectedTo(out this.iSoundConnectedPin);
                                this.hr = this.iGraphBuilder.RemoveFilter(this.iDspFilter);
                                Marshal.ReleaseComObject(this.iDspFilter);
                            }
                            // The encoder is chosen by OS version, as in CheckMp3; if none is
                            // found, EMp3FilterNotFound is returned.
                            if (Environment.OSVersion.Version.Major < 6)
                            {
                                this.hr = this.GetBaseFilter(FilterCategory.LegacyAudioCompressors, "MPEG Layer-3", out this.iDataGraph);
                            }
                            else
                            {
                                this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "LAME Audio Encoder", out this.iDataGraph);

                                if (this.hr != 0)
                                    this.hr = this.GetBaseFilter(FilterCategory.LegacyAudioCompressors, "MPEG Layer-3", out this.iDataGraph);
                            }
                            if (this.hr != 0)
                            {

                                return TError.EMp3FilterNotFound;
                            }
                            this.iGraphBuilder.AddFilter(this.iDataGraph, null);
                            this.iGraphDataObject = null;
                            this.hr = this.GetPin(this.iDataGraph, PinDirection.Input, out this.iDataGraphInputPin);
                            if (this.hr != 0)
                            {
                                return TError.EMp3FilterNotFound;
                            }
                            this.hr = this.iGraphBuilder.Connect(this.iSoundConnectedPin, this.iDataGraphInputPin);
                            if (this.hr != 0)
                            {
                                return TError.EMp3FilterNotFound;
                            }
                            this.hr = this.GetPin(this.iDataGraph, PinDirection.Output, out this.iDataGraphOutpin);
                            if (this.hr != 0)
                            {
                                return TError.EMp3FilterNotFound;
                            }

                            // Encoder output goes into WAV Dest, whose output pin then feeds the
                            // File writer. Each missing step returns its own error code.
                            this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "WAV Dest", out this.iWavDest);
                            if (this.hr != 0)
                            {
                                return TError.EWavDestNotFound;
                            }
                            this.iGraphBuilder.AddFilter(this.iWavDest, null);
                            this.hr = this.GetPin(this.iWavDest, PinDirection.Input, out this.iDataGraphInputPin);
                            if (this.hr != 0)
                            {
                                return TError.EWavDestNotFound;
                            }
                            this.hr = this.iGraphBuilder.Connect(this.iDataGraphOutpin, this.iDataGraphInputPin);
                            this.hr = this.GetPin(this.iWavDest, PinDirection.Output, out this.iDataGraphOutpin);
                            if (this.hr != 0)
                            {
                                return TError.EWavDestNotFound;
                            }

                            this.hr = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "File writer", out this.iNullDSRenderer);
                            if (this.hr != 0)
                            {
                                return TError.EFileWriterNotFound;
                            }
                            // The File writer is given its target before it joins the graph. An
                            // old temporary file is deleted first, so the writer starts from an
                            // empty file.
                            IFileSinkFilter filter1 = (IFileSinkFilter)this.iNullDSRenderer;
                            if (File.Exists(tmpfilename))
                                File.Delete(tmpfilename);
                            filter1.SetFileName(tmpfilename, null);
                            this.hr = this.iGraphBuilder.AddFilter(this.iNullDSRenderer, null);
                            if (this.hr != 0)
                            {
                                return TError.EFileWriterNotFound;
                            }
                            this.hr = this.GetPin(this.iNullDSRenderer, PinDirection.Input, out this.iDsNullInpin);
                            if (this.hr != 0)
                            {
                                return TError.EFileWriterNotFound;
                            }
                            this.hr = this.iGraphBuilder.Connect(this.iDataGraphOutpin, this.iDsNullInpin);
                            if (this.hr != 0)
                            {
                                return TError.EFileWriterNotFound;
                            }
                            this.iControl = (IMediaControl)this.iGraphBuilder;
                            this.iEvent = (IMediaEventEx)this.iGraphBuilder;
                            // As in DoGraph, only the graph clock is set and the renderers run
                            // without one, so encoding is not held to real time.
                            this.iGraphBuilder.SetDefaultSyncSource();
                            if (this.iNullRenderer != null)
                            {
                                this.iNullRenderer.SetSyncSource(null);
                            }
                            if (this.iNullDSRenderer != null)
                            {
                                this.iNullDSRenderer.SetSyncSource(null);
                            }
                            if (this.iControl != null)
                            {
                                if (this.iDataGraphObject == null)
                                {
                                    this.iDataGraphObject = this.iGraphDataObject;
                                }
                                this.hr = this.iControl.Run();
                                this.runthisloop = 1;
                                if (this.hr != 0)
                                {
                                    int pfs;
                                    this.hr = this.iControl.GetState(0, out pfs);
                                }
                                ulong num = 0L;
                                int eventcode = 0;
                                while ((this.runthisloop != 0) && (num == 0L))
                                {
                                    this.hr = this.iEvent.WaitForCompletion(-1, ref eventcode);
                                    if (this.hr != 0)
                                    {
                                        break;
                                    }
                                    this.runthisloop = 0;
                                }
                            }
                        }
                    }
                }
                //release control, connection to audio card..... etc.



                if (iControl != null)
                {
                    iControl.StopWhenReady();
                    iControl = null;
                }
                if (iEvent != null)
                {
                    iEvent = null;
                }
                iPos = null;
                int i;
                do
                {
                    // iControl and iEvent were casts of this wrapper and were nulled first.
                    // Releasing to zero frees the graph before the temporary file is copied.
                    i = Marshal.ReleaseComObject(iGraphBuilder);
                } while (i > 0);
                iGraphBuilder = null;
                try
                {
                    // A failed copy is reported and returns EFileErrorTempDir; the finally block
                    // still deletes the temporary file.
                    File.Copy(tmpfilename, outfile, true);
                }
                catch (Exception e)
                {
                    iStCallback(TProperty.EMessage, "Generate Mp3 Copy to dest failed: ");
                    iECallback(TEventCallback.EMessage);
                    iStCallback(TProperty.EMessage, e.Message);
                    iECallback(TEventCallback.EMessage);
                    return TError.EFileErrorTempDir;
                }
                return TError.ENoError;
            }
            finally
            {
                try
                {
                    File.Delete(infile);
                }
                catch (Exception)
                {
                    iStCallback(TProperty.EMessage, "Error deleting temp file");
                    iECallback(TEventCallback.EMessage);
                }
                try
                {
                    File.Delete(tmpfilename);
                }
                catch (Exception)
                {
                    iStCallback(TProperty.EMessage, "Error deleting temp file");
                    iECallback(TEventCallback.EMessage);
                }
            }
        }
		// outputs to a temp path and returns filename of file taken from aAnnotation
		public string OutPutWavb(ref TAnnotation aAnnotation, ref TError aError)
		{

			// Cuts aAnnotation's window out of its file into PCM WAV and returns the path, setting
			// aError on failure. The chain runs from the decoder to an ACM Wrapper forced to
			// iFormat, then WAV Dest and File writer. The output name is "co", the process id and
			// the input's file title with its extension kept, so lesson.wmv and process 42 give
			// co42lesson.wmv. iTempPath is set to the system temp folder.
			this.SetFilterName(aAnnotation.iFilename);
			string filesTitle= System.IO.Path.GetFileName(aAnnotation.iFilename);
            this.iTempPath = System.IO.Path.GetTempPath();
			string outfile=this.iTempPath+"co"+System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id)+filesTitle;
			Type comtype=null;
			object comobj=null;

			comtype=Type.GetTypeFromCLSID(Clsid.FilterGraph);
			if( comtype == null )
				throw new NotImplementedException("System Device Enumerator");
			
			comobj=Activator.CreateInstance(comtype);
			if (comobj==null)
				throw new NotImplementedException("System Device Enumerator");
			

			iGraphBuilder = (IGraphBuilder) comobj;
			comobj = null;

			// A render failure sets aError but still returns the computed path; later failures
			// return "".
			hr=iGraphBuilder.RenderFile(aAnnotation.iFilename,null);
			if(hr < 0 )
            {
				aError=TError.EUnsupportedFileFormat;
			}
			else
			{
			hr=iGraphBuilder.EnumFilters(ref iEnum);
			if(hr < 0)
			{
				aError=TError.EUnsupportedFileFormat;
				return "";
			}
			//get rid of the renderer
			//if the renderer is active
			hr = iGraphBuilder.FindFilterByName("Video Renderer", out iVideoRenderer);

			if (hr == 0)
			{	
				hr = GetPin(iVideoRenderer,PinDirection.Input,out iRendererInputPin);
				hr = iRendererInputPin.ConnectedTo(out iRendererOuputPin);
				if (hr==hrerr0)
				{
					hr = iGraphBuilder.RemoveFilter(iVideoRenderer);
					if (hr == hrerr0) //need to connect a null renderer
					{
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out iNullRenderer);
						if (hr==hrerr0)
						{
							hr=iGraphBuilder.AddFilter(iNullRenderer,null);
							if(hr==hrerr0)
							{
								hr=GetPin(iNullRenderer,PinDirection.Input,out iNullRendererInputPin);
								if (hr==hrerr0)	
								{
									hr = iGraphBuilder.Connect(iRendererOuputPin,iNullRendererInputPin);
									if(hr!=hrerr0)
                                    {
										aError=TError.EUnsupportedFileFormat;
										return "";
									}
								}
							}
						}
					}
				}
			}
			//filters must be cut back to DirectSound Device
			hr=iGraphBuilder.FindFilterByName("Default DirectSound Device",out iVideoRenderer);
			if(hr==hrerr0)
			{
				this.iSound=iVideoRenderer;
				IPin soundInpin;
				hr=GetPin(this.iSound,PinDirection.Input,out soundInpin);
				if (hr==hrerr0)
				{

					hr=soundInpin.ConnectedTo(out iSoundConnectedPin);

					if (hr==hrerr0)
					{
						hr=iGraphBuilder.RemoveFilter(this.iSound);
						Marshal.ReleaseComObject(this.iSound);
						//filters must be cut back to not Directsound Device
						hr=iGraphBuilder.FindFilterByName("DC-DSP Filter",out iDspFilter);
						if(hr==hrerr0)
						{
							hr=GetPin(iDspFilter,PinDirection.Input,out soundInpin);
							hr=soundInpin.ConnectedTo(out iSoundConnectedPin);
							hr=iGraphBuilder.RemoveFilter(iDspFilter);
							Marshal.ReleaseComObject(iDspFilter);

						}
					
						// A missing ACM Wrapper, or a missing pin on it, is reported as
						// EWavDestNotFound. Only a failed AddFilter gives
						// ECouldNotCreateAudioFormatFilter.
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"ACM Wrapper",out iAcmWrapper);
						if(hr != hrerr0)
						{
							aError=TError.EWavDestNotFound;
							return "";
						}
						hr=GetPin(iAcmWrapper,PinDirection.Output,out iWaveConnectedPin);
						hr=GetPin(iAcmWrapper,PinDirection.Input,out iWaveInputPin);
						if(hr != hrerr0)
						{
							aError=TError.EWavDestNotFound;
							return "";
						}
						hr = iGraphBuilder.AddFilter(iAcmWrapper,"ACM Wrapper");
						if(hr != hrerr0)
						{
							aError=TError.ECouldNotCreateAudioFormatFilter;
							return "";
						}
						hr = iGraphBuilder.Connect(iSoundConnectedPin,iWaveInputPin);	
						iSoundConnectedPin=null;

						// After the decoder is connected to the wrapper, iSoundConnectedPin points
						// to the wrapper's output, so WAV Dest attaches after the conversion.
						iSoundConnectedPin=iWaveConnectedPin;
						iWaveConnectedPin=null;
						
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"WAV Dest",out iDataGraph);
						if(hr != hrerr0)
						{
							aError=TError.EWavDestNotFound;
							return "";
						}
						iGraphBuilder.AddFilter(iDataGraph,"WAV Dest");

						this.iGraphDataObject=null;					
						hr=GetPin(iDataGraph,PinDirection.Input,out iDataGraphInputPin);
						if(hr != hrerr0)
						{
							aError=TError.EWavDestNotFound;
							return "";
						}
						hr = iGraphBuilder.Connect(iSoundConnectedPin,iDataGraphInputPin);	
						if(hr != hrerr0)
						{
							aError=TError.EWavDestNotFound;
							return "";
						}

						//set the correct format stream
						IAMStreamConfig sconfig = (IAMStreamConfig)iSoundConnectedPin;
						int iCount=0,iSize=0;
						sconfig.GetNumberOfCapabilities(out iCount,out iSize);
						AMMediaType amt=new AMMediaType();
						AMMediaType amt1=new AMMediaType();
						hr=iSoundConnectedPin.ConnectionMediaType(amt1);
						amt=amt1;
						short sndwavformatTag=1;
						WAVEFORMATEX soundwaveformat=new WAVEFORMATEX();
						soundwaveformat = (WAVEFORMATEX)Marshal.PtrToStructure(amt1.formatPtr, typeof(WAVEFORMATEX));
						iFormat.BlockAlign=(short)(iFormat.Channels*(iFormat.BitsPerSample/8));
						iFormat.AverageBytesPerSecond=iFormat.BlockAlign*iFormat.SamplesPerSecond;
						soundwaveformat.nAvgBytesPerSec=iFormat.AverageBytesPerSecond; //max for these settings
						soundwaveformat.nBlockAlign=iFormat.BlockAlign;
						soundwaveformat.nChannels=iFormat.Channels;
						soundwaveformat.nSamplesPerSec=iFormat.SamplesPerSecond;
						soundwaveformat.wBitsPerSample=iFormat.BitsPerSample;
						soundwaveformat.wFormatTag=sndwavformatTag;
						Marshal.StructureToPtr(soundwaveformat, amt.formatPtr, true);           
						hr=sconfig.SetFormat(amt);
						if(hr!=hrerr0)
						{
							aError=TError.ECouldNotFormatWav;
							return "";
						}   
						hr=GetPin(iDataGraph,PinDirection.Output,out iDataGraphOutpin);
						if(hr!=hrerr0)
                        {
							aError=TError.EWavDestNotFound;
							return "";
						}
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"File writer",out iNullDSRenderer);
						if(hr != hrerr0)
						{
							aError=TError.EWavDestNotFound;
							return "";
						}
						IFileSinkFilter pfs=(IFileSinkFilter)iNullDSRenderer;
						pfs.SetFileName(outfile,null);
						hr = iGraphBuilder.AddFilter(iNullDSRenderer,"File writer");
						if(hr != hrerr0)
                        {
                            aError = TError.EFileWriterNotFound;
                            return "";
						}
						hr = GetPin(iNullDSRenderer,PinDirection.Input,out iDsNullInpin);
						if(hr != hrerr0)
                        {
                            aError = TError.EFileWriterNotFound;
                            return "";
						}
						hr = iGraphBuilder.Connect(iDataGraphOutpin,iDsNullInpin);
						if(hr != hrerr0)
                        {
                            aError = TError.EFileWriterNotFound;
                            return "";
						}




						//get control interface
						this.iControl = (IMediaControl) iGraphBuilder;
						this.iEvent = (IMediaEventEx) iGraphBuilder;
						this.iPos = (IMediaPosition) iGraphBuilder;
						this.iSeek = (IMediaSeeking) iGraphBuilder;
						// The window positions are computed as in DoGraph, with the stop raised to
						// the start when it falls before it.
						DsOptInt64 pStart = MediaDurationInfo.GetCorrectPosition(aAnnotation.iFilename,iSeek,(long)aAnnotation.iSeekPosition);
						DsOptInt64 pStop= MediaDurationInfo.GetCorrectPosition(aAnnotation.iFilename,iSeek,(long)(aAnnotation.iSeekPosition + aAnnotation.iPeriod));

						if(pStop.Value < pStart.Value)
							pStop.Value = pStart.Value;
						hr = iSeek.SetPositions(pStart,SeekingFlags.NoFlush |SeekingFlags.AbsolutePositioning,pStop,SeekingFlags.AbsolutePositioning);

						iGraphBuilder.SetDefaultSyncSource();

						if (iNullRenderer != null)
						{
							iNullRenderer.SetSyncSource(null);
						}
						if(iNullDSRenderer !=null)
						{
							iNullDSRenderer.SetSyncSource(null);
						}
						// The wait loop runs once, as in GenerateWma, so the File writer has
						// received the whole window before cleanup starts.
						if(this.iControl!=null)
						{
							if(this.iDataGraphObject==null)
								this.iDataGraphObject=this.iGraphDataObject;
							hr=iControl.Run();
							runthisloop=1;
							if(hr!=hrerr0)
							{
								int ptsState;
								hr=iControl.GetState(0,out ptsState);
							}
							ulong len=0;
							int eventcode=0;

							while(runthisloop!=0 && len==0)
							{
								hr =this.iEvent.WaitForCompletion(-1,ref eventcode);
								if(hr!=0)
								{
									break;			
								}
								runthisloop=0;
							}
						}
					}
				}
			}
			else
			{
				aError=TError.EUnsupportedFileFormat;
				outfile="";
			}
			}
			//release control, connection to audio card..... etc.


			if (iControl!=null)
			{
				iControl.StopWhenReady();
				iControl=null;
			}
			if (iEvent!=null)
			{
				iEvent=null;
			}
			iPos=null;
			int refCount;
			// Each interface is released to zero references inside its own try, so a null field,
			// on which ReleaseComObject throws, is skipped. The finally block nulls the field
			// whatever happened.
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iWaveInputPin);
                }while(refCount>0);
			}catch(Exception){}
			finally{iWaveInputPin=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iEnum);
                }while(refCount>0);
			}catch(Exception){}
			finally{iEnum=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iVideoRenderer);
                }while(refCount>0);
			}catch(Exception){}
			finally{iVideoRenderer=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iSound);
                }while(refCount>0);
			}catch(Exception){}
			finally{iSound=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iSeek);
                }while(refCount>0);
			}catch(Exception){}
			finally{iSeek=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iAcmWrapper);
                }while(refCount>0);
			}catch(Exception){}
			finally{iAcmWrapper=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iDataGraph);
                }while(refCount>0);
			}catch(Exception){}
			finally{iDataGraph=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iDataGraphInputPin);
                }while(refCount>0);
			}catch(Exception){}
			finally{iDataGraphInputPin=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iDataGraphOutpin);
                }while(refCount>0);
			}catch(Exception){}
			finally{iDataGraphOutpin=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iNullDSRenderer);
                }while(refCount>0);
			}catch(Exception){}
			finally{iNullDSRenderer=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iDsNullInpin);
                }while(refCount>0);
			}catch(Exception){}
			finally{iDsNullInpin=null;}
			try{
				do 
				{
					refCount=Marshal.ReleaseComObject(iSoundConnectedPin);
				}while(refCount>0);
			}catch(Exception){}
			finally{iSoundConnectedPin=null;}
			try{
				do 
                {
                    refCount=Marshal.ReleaseComObject(iGraphBuilder);
                }while(refCount>0);
			}catch(Exception){}
			finally{iGraphBuilder=null;}
			return outfile;
		}
		public string OutPutWav(ref TAnnotation aAnnotation, ref TError aError)
		{

			// Produces a PCM WAV of aAnnotation's window in iTempPath and returns its path,
			// setting aError on failure. The name joins the base name, process id and iCounter:
			// folder C:\T\w, lesson1, process 42 and counter 0 give C:\T\w\lesson1420.wav. It uses
			// the same chain as OutPutWavb but seeks before detaching the renderer.
			this.SetFilterName(aAnnotation.iFilename);
			string outfile=Path.Combine(this.iTempPath,this.iVFilterName+System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id)+iCounter+".wav");
			iCounter++;
			// A .wav input whose header matches iFormat in channels, rate and bits is copied
			// whole when the window is the whole file (a period of 0 or -1). Offsets 22, 24 and 34
			// assume the fmt chunk starts right after the 12-byte RIFF header. A mismatch falls
			// through to the graph, and a read failure returns EWavFormatNotSupported.
			if(aAnnotation.iFilename.ToLower().EndsWith(".wav"))
            {
				FileStream fs;
				BinaryReader br;
				try
				{
					fs = new FileStream(aAnnotation.iFilename,FileMode.Open,FileAccess.Read);
					br = new BinaryReader (fs);
					fs.Position=22;
					int channels=br.ReadInt16();
					fs.Position=34;
					int aBitsPerSample=br.ReadInt16();
					fs.Position=24;
					int aSamplesPerSec=br.ReadInt32(); //for WaveFormatEx
					br.Close();
					fs.Close();
					if(aSamplesPerSec==iFormat.SamplesPerSecond && aBitsPerSample==iFormat.BitsPerSample && channels==iFormat.Channels && (aAnnotation.iPeriod==0 || aAnnotation.iPeriod==-1))
					{
						File.Copy(aAnnotation.iFilename,outfile,true);
						return outfile;
					}

				}
				catch
				{
					aError=TError.EWavFormatNotSupported;
					return "";
				}
			}
            Type comtype=null;
			object comobj=null;

			comtype=Type.GetTypeFromCLSID(Clsid.FilterGraph);
			if( comtype == null )
				throw new NotImplementedException("System Device Enumerator");
			
			comobj=Activator.CreateInstance(comtype);
			if (comobj==null)
				throw new NotImplementedException("System Device Enumerator");
			

			iGraphBuilder = (IGraphBuilder) comobj;
			comobj = null;

			hr=iGraphBuilder.RenderFile(aAnnotation.iFilename,null);
			if(hr < 0 )
            {
				aError=TError.EUnsupportedFileFormat;
			}
			else
            { 			
			hr=iGraphBuilder.EnumFilters(ref iEnum);
			if(hr < 0)
			{
				aError=TError.EUnsupportedFileFormat;
				return "";
			}
			//get rid of the renderer
			//if the renderer is active
			hr = iGraphBuilder.FindFilterByName("Video Renderer", out iVideoRenderer);

			if (hr == 0)
			{	
				hr = GetPin(iVideoRenderer,PinDirection.Input,out iRendererInputPin);
				hr = iRendererInputPin.ConnectedTo(out iRendererOuputPin);
				if (hr==hrerr0)
				{
					hr = iGraphBuilder.RemoveFilter(iVideoRenderer);
					if (hr == hrerr0) //need to connect a null renderer
					{
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out iNullRenderer);
						if (hr==hrerr0)
						{
							hr=iGraphBuilder.AddFilter(iNullRenderer,null);
							if(hr==hrerr0)
							{
								hr=GetPin(iNullRenderer,PinDirection.Input,out iNullRendererInputPin);
								if (hr==hrerr0)	
								{
									hr = iGraphBuilder.Connect(iRendererOuputPin,iNullRendererInputPin);
									if(hr!=hrerr0)
                                    {
                                        aError = TError.EUnsupportedFileFormat;
                                        return "";
									}
								}
							}
						}
					}
				}
			}
			//filters must be cut back to DirectSound Device
			hr=iGraphBuilder.FindFilterByName("Default DirectSound Device",out iVideoRenderer);
			// The position interfaces are taken from the graph before the renderer is removed, so
			// seeking uses the full playback graph.
			if(hr==hrerr0)
			{
				this.iPos = (IMediaPosition) iGraphBuilder;
				this.iSeek = (IMediaSeeking) iGraphBuilder;
				// A period of 0 means the whole file: the period becomes iLength and the start
				// becomes 0.
				if(aAnnotation.iPeriod==0)
				{
					aAnnotation.iPeriod=aAnnotation.iLength;
					aAnnotation.iSeekPosition=0;
				}
				DsOptInt64 pStart = MediaDurationInfo.GetCorrectPosition(aAnnotation.iFilename,iSeek,aAnnotation.iSeekPosition);
				DsOptInt64 pStop= MediaDurationInfo.GetCorrectPosition(aAnnotation.iFilename,iSeek,(aAnnotation.iSeekPosition + aAnnotation.iPeriod));

				if(pStop.Value < pStart.Value)
					pStop.Value = pStart.Value;
					
					
				// A period of -1 skips SetPositions, so hr still holds the successful renderer
				// lookup and the graph plays from its current position to the end.
				if(aAnnotation.iPeriod!=-1)
				{
					hr = iSeek.SetPositions(pStart,SeekingFlags.NoFlush |SeekingFlags.AbsolutePositioning,pStop,SeekingFlags.AbsolutePositioning);
				}
				if( hr!=hrerr0)
				{
                    aError = TError.EUnsupportedFileFormat; //something wrong with the file for these parameters
                    return "";
				}
				this.iSound=iVideoRenderer;
				IPin soundInpin;
				hr=GetPin(this.iSound,PinDirection.Input,out soundInpin);
				if (hr==hrerr0)
				{

					hr=soundInpin.ConnectedTo(out iSoundConnectedPin);

					if (hr==hrerr0)
					{
						hr=iGraphBuilder.RemoveFilter(this.iSound);
						Marshal.ReleaseComObject(this.iSound);
						//filters must be cut back to not Directsound Device
						hr=iGraphBuilder.FindFilterByName("DC-DSP Filter",out iDspFilter);
						if(hr==hrerr0)
						{
							hr=GetPin(iDspFilter,PinDirection.Input,out soundInpin);
							hr=soundInpin.ConnectedTo(out iSoundConnectedPin);
							hr=iGraphBuilder.RemoveFilter(iDspFilter);
							Marshal.ReleaseComObject(iDspFilter);

						}
                        //add the audio format filter
                        hr = GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "ACM Wrapper", out iAcmWrapper);
					if(hr != hrerr0)
					{
						//filter was not created, very bad
                        aError = TError.EWavDestNotFound;
                        return "";
					}
						hr=GetPin(iAcmWrapper,PinDirection.Output,out iWaveConnectedPin);
						hr=GetPin(iAcmWrapper,PinDirection.Input,out iWaveInputPin);
						if(hr != hrerr0)
					{
						//filter was not created, very bad
                        aError = TError.EWavDestNotFound;
                        return "";
					}
					hr = iGraphBuilder.AddFilter(iAcmWrapper,null);
						if(hr != hrerr0)
					{
						//filter was not created, very bad
                        aError = TError.ECouldNotCreateAudioFormatFilter;
                        return "";
					}
						hr = iGraphBuilder.Connect(iSoundConnectedPin,iWaveInputPin);	
						iSoundConnectedPin=null;

						iSoundConnectedPin=iWaveConnectedPin;
						iWaveConnectedPin=null;

					hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"WAV Dest",out iDataGraph);
					if(hr != hrerr0)
					{
						//filter was not created, very bad
                        aError = TError.EWavDestNotFound;
                        return "";
					}
						iGraphBuilder.AddFilter(iDataGraph,null);

						this.iGraphDataObject=null;

						hr=GetPin(iDataGraph,PinDirection.Input,out iDataGraphInputPin);
						if(hr!=hrerr0)
                        {
                            aError = TError.EWavDestNotFound;
                            return "";
						}
						hr = iGraphBuilder.Connect(iSoundConnectedPin,iDataGraphInputPin);	
						if(hr!=hrerr0)
							//cant decode this type of audio
                        {
                            aError = TError.EWavDestNotFound;
                            return "";
                        }

						//set the correct format stream
						IAMStreamConfig sconfig = (IAMStreamConfig)iSoundConnectedPin;
						AMMediaType amt=new AMMediaType();
						AMMediaType amt1=new AMMediaType();
						hr=iSoundConnectedPin.ConnectionMediaType(amt1);
						amt=amt1;
						short sndwavformatTag=1;
						WAVEFORMATEX soundwaveformat=new WAVEFORMATEX();
						soundwaveformat = (WAVEFORMATEX)Marshal.PtrToStructure(amt1.formatPtr, typeof(WAVEFORMATEX));
						iFormat.BlockAlign=(short)(iFormat.Channels*(iFormat.BitsPerSample/8));
						iFormat.AverageBytesPerSecond=iFormat.BlockAlign*iFormat.SamplesPerSecond;
						soundwaveformat.nAvgBytesPerSec=iFormat.AverageBytesPerSecond; //max for these settings
						soundwaveformat.nBlockAlign=iFormat.BlockAlign;
						soundwaveformat.nChannels=iFormat.Channels;
						soundwaveformat.nSamplesPerSec=iFormat.SamplesPerSecond;
						soundwaveformat.wBitsPerSample=iFormat.BitsPerSample;
						soundwaveformat.wFormatTag=sndwavformatTag;
						Marshal.StructureToPtr(soundwaveformat, amt.formatPtr, true);           
						hr=sconfig.SetFormat(amt);

						hr=GetPin(iDataGraph,PinDirection.Output,out iDataGraphOutpin);
						if(hr!=hrerr0)
                        {
                            aError = TError.EWavDestNotFound;
                            return "";
						}
						hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"File writer",out iNullDSRenderer);
						if(hr != hrerr0)
                        {
                            aError = TError.EWavDestNotFound;
                            return "";
						}
						IFileSinkFilter pfs=(IFileSinkFilter)iNullDSRenderer;
						pfs.SetFileName(outfile,null);
						hr = iGraphBuilder.AddFilter(iNullDSRenderer,null);
						if(hr != hrerr0)
                        {
                            aError = TError.EFileWriterNotFound;
                            return "";
						}
						hr = GetPin(iNullDSRenderer,PinDirection.Input,out iDsNullInpin);
						if(hr != hrerr0)
                        {
                            aError = TError.EFileWriterNotFound;
                            return "";
						}
						hr = iGraphBuilder.Connect(iDataGraphOutpin,iDsNullInpin);
						if(hr != hrerr0)
                        {
                            aError = TError.EFileWriterNotFound;
                            return "";
						}


						//get control interface
						this.iControl = (IMediaControl) iGraphBuilder;
						this.iEvent = (IMediaEventEx) iGraphBuilder;

						iGraphBuilder.SetDefaultSyncSource();

						if (iNullRenderer != null)
						{
							iNullRenderer.SetSyncSource(null);
						}
						if(iNullDSRenderer !=null)
						{
							iNullDSRenderer.SetSyncSource(null);
						}
						if(this.iControl!=null)
						{
							if(this.iDataGraphObject==null)
								this.iDataGraphObject=this.iGraphDataObject;
							hr=iControl.Run();
							runthisloop=1;
							if(hr!=hrerr0)
							{
								int ptsState;
								hr=iControl.GetState(0,out ptsState);
							}
							ulong len=0;
							int eventcode=0;

							while(runthisloop!=0 && len==0)
							{
								hr =this.iEvent.WaitForCompletion(-1,ref eventcode);
								if(hr!=0)
								{
									break;			
								}
								runthisloop=0;
							}
						}
					}
				}
			}
            else
            {
                aError = TError.EUnsupportedFileFormat;
                outfile = "";
            }
			}
			//release control, connection to audio card..... etc.


			if (iControl!=null)
			{
				iControl.StopWhenReady();
				iControl=null;
			}
			if (iEvent!=null)
			{
				iEvent=null;
			}
			iPos=null;
			// Only the graph builder is released here; the other interfaces stay in their fields
			// until Dispose.
			int refCount;
			do 
            {
                refCount=Marshal.ReleaseComObject(iGraphBuilder);
            }while(refCount>0);
			iGraphBuilder=null;
			return outfile;
		}
			public string OutPutWavStud(ref Studentfiles aStudent, ref TError aError)
			{

				// Same conversion as OutPutWav, for a student recording: the path, seekposition
				// and period come from aStudent. There is no WAV copy shortcut and no special case
				// for a period of 0, but a period of -1 still skips seeking.
				this.SetFilterName(aStudent.iPath);
				// The name is built as in OutPutWav, from iTempPath, the base name, the process id
				// and iCounter.
				string outfile=Path.Combine(this.iTempPath,this.iVFilterName+System.Convert.ToString(System.Diagnostics.Process.GetCurrentProcess().Id)+iCounter+".wav");

				iCounter++;

				Type comtype=null;
				object comobj=null;

				comtype=Type.GetTypeFromCLSID(Clsid.FilterGraph);
				if( comtype == null )
					throw new NotImplementedException("System Device Enumerator");
			
				comobj=Activator.CreateInstance(comtype);
				if (comobj==null)
					throw new NotImplementedException("System Device Enumerator");
			

				iGraphBuilder = (IGraphBuilder) comobj;
				comobj = null;

				hr=iGraphBuilder.RenderFile(aStudent.iPath,null);
				if(hr < 0 )
				{
					aError=TError.EUnsupportedFileFormat;
				}
				else
				{ 			
					hr=iGraphBuilder.EnumFilters(ref iEnum);
					if(hr < 0)
					{
						aError=TError.EUnsupportedFileFormat;
						return "";
					}
					//get rid of the renderer
					//if the renderer is active
					hr = iGraphBuilder.FindFilterByName("Video Renderer", out iVideoRenderer);

					if (hr == 0)
					{	
						hr = GetPin(iVideoRenderer,PinDirection.Input,out iRendererInputPin);
						hr = iRendererInputPin.ConnectedTo(out iRendererOuputPin);
						if (hr==hrerr0)
						{
							hr = iGraphBuilder.RemoveFilter(iVideoRenderer);
							if (hr == hrerr0) //need to connect a null renderer
							{
								hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"Null Renderer",out iNullRenderer);
								if (hr==hrerr0)
								{
									hr=iGraphBuilder.AddFilter(iNullRenderer,null);
									if(hr==hrerr0)
									{
										hr=GetPin(iNullRenderer,PinDirection.Input,out iNullRendererInputPin);
										if (hr==hrerr0)	
										{
											hr = iGraphBuilder.Connect(iRendererOuputPin,iNullRendererInputPin);
											if(hr!=hrerr0)
                                            {
                                                aError = TError.EUnsupportedFileFormat;
                                                return "";
											}
										}
									}
								}
							}
						}
					}
					//filters must be cut back to DirectSound Device
					hr=iGraphBuilder.FindFilterByName("Default DirectSound Device",out iVideoRenderer);
					if(hr==hrerr0)
					{
						this.iPos = (IMediaPosition) iGraphBuilder;
						this.iSeek = (IMediaSeeking) iGraphBuilder;
						// The window comes from aStudent's seekposition and period, cast to long,
						// with the stop raised to the start when it falls before it.
						DsOptInt64 pStart = MediaDurationInfo.GetCorrectPosition(aStudent.iPath,iSeek,(long)aStudent.seekposition);
						DsOptInt64 pStop= MediaDurationInfo.GetCorrectPosition(aStudent.iPath,iSeek,(long)(aStudent.seekposition + aStudent.period));

						if(pStop.Value < pStart.Value)
							pStop.Value = pStart.Value;
					
					
						if(aStudent.period!=-1)
						{
							hr = iSeek.SetPositions(pStart,SeekingFlags.NoFlush |SeekingFlags.AbsolutePositioning,pStop,SeekingFlags.AbsolutePositioning);
						}
						if( hr!=hrerr0)
						{
                            aError = TError.EUnsupportedFileFormat; //something wrong with the file for these parameters
                            return "";
						}
						this.iSound=iVideoRenderer;
						IPin soundInpin;
						hr=GetPin(this.iSound,PinDirection.Input,out soundInpin);
						if (hr==hrerr0)
						{

							hr=soundInpin.ConnectedTo(out iSoundConnectedPin);

							if (hr==hrerr0)
							{
								hr=iGraphBuilder.RemoveFilter(this.iSound);
								Marshal.ReleaseComObject(this.iSound);
								//filters must be cut back to not Directsound Device
								hr=iGraphBuilder.FindFilterByName("DC-DSP Filter",out iDspFilter);
								if(hr==hrerr0)
								{
									hr=GetPin(iDspFilter,PinDirection.Input,out soundInpin);
									hr=soundInpin.ConnectedTo(out iSoundConnectedPin);
									hr=iGraphBuilder.RemoveFilter(iDspFilter);
									Marshal.ReleaseComObject(iDspFilter);

								}
                                //add the audio format filter
                                hr = GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "ACM Wrapper", out iAcmWrapper);
							if(hr != hrerr0)
							{
								//filter was not created, very bad
                                aError = TError.EWavDestNotFound;
                                return "";
							}
								hr=GetPin(iAcmWrapper,PinDirection.Output,out iWaveConnectedPin);
								hr=GetPin(iAcmWrapper,PinDirection.Input,out iWaveInputPin);
								if(hr != hrerr0)
							{
								//filter was not created, very bad
                                aError = TError.EWavDestNotFound;
                                return "";
							}
							hr = iGraphBuilder.AddFilter(iAcmWrapper,null);
								if(hr != hrerr0)
							{
								//filter was not created, very bad
                                aError = TError.ECouldNotCreateAudioFormatFilter;
                                return "";
							}
								hr = iGraphBuilder.Connect(iSoundConnectedPin,iWaveInputPin);	
								iSoundConnectedPin=null;

								iSoundConnectedPin=iWaveConnectedPin;
								iWaveConnectedPin=null;
								hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"WAV Dest",out iDataGraph);
					if(hr != hrerr0)
					{
						//filter was not created, very bad
                        aError = TError.EWavDestNotFound;
                        return "";
					}
								iGraphBuilder.AddFilter(iDataGraph,null);

								this.iGraphDataObject=null;

								hr=GetPin(iDataGraph,PinDirection.Input,out iDataGraphInputPin);
								if(hr!=hrerr0)
                                {
                                    aError = TError.EWavDestNotFound;
                                    return "";
                                }
								hr = iGraphBuilder.Connect(iSoundConnectedPin,iDataGraphInputPin);	
								if(hr!=hrerr0)
                                {
                                    aError = TError.EWavDestNotFound;
                                    return "";
                                }

								//set the correct format stream
								IAMStreamConfig sconfig = (IAMStreamConfig)iSoundConnectedPin;
								AMMediaType amt=new AMMediaType();
								AMMediaType amt1=new AMMediaType();
								hr=iSoundConnectedPin.ConnectionMediaType(amt1);
								amt=amt1;
								short sndwavformatTag=1;
								WAVEFORMATEX soundwaveformat=new WAVEFORMATEX();
								soundwaveformat = (WAVEFORMATEX)Marshal.PtrToStructure(amt1.formatPtr, typeof(WAVEFORMATEX));
								iFormat.BlockAlign=(short)(iFormat.Channels*(iFormat.BitsPerSample/8));
								iFormat.AverageBytesPerSecond=iFormat.BlockAlign*iFormat.SamplesPerSecond;
								soundwaveformat.nAvgBytesPerSec=iFormat.AverageBytesPerSecond; //max for these settings
								soundwaveformat.nBlockAlign=iFormat.BlockAlign;
								soundwaveformat.nChannels=iFormat.Channels;
								soundwaveformat.nSamplesPerSec=iFormat.SamplesPerSecond;
								soundwaveformat.wBitsPerSample=iFormat.BitsPerSample;
								soundwaveformat.wFormatTag=sndwavformatTag;
								Marshal.StructureToPtr(soundwaveformat, amt.formatPtr, true);           
								hr=sconfig.SetFormat(amt);
								hr=GetPin(iDataGraph,PinDirection.Output,out iDataGraphOutpin);
								if(hr!=hrerr0)
                                {
                                    aError = TError.EWavDestNotFound;
                                    return "";
                                }
								hr=GetBaseFilter(FilterCategory.LegacyAmFilterCategory,"File writer",out iNullDSRenderer);
								if(hr != hrerr0)
                                {
                                    aError = TError.EWavDestNotFound;
                                    return "";
                                }
								IFileSinkFilter pfs=(IFileSinkFilter)iNullDSRenderer;
								pfs.SetFileName(outfile,null);
								hr = iGraphBuilder.AddFilter(iNullDSRenderer,null);
								if(hr != hrerr0)
                                {
                                    aError = TError.EFileWriterNotFound;
                                    return "";
                                }
								hr = GetPin(iNullDSRenderer,PinDirection.Input,out iDsNullInpin);
								if(hr != hrerr0)
                                {
                                    aError = TError.EFileWriterNotFound;
                                    return "";
                                }
								hr = iGraphBuilder.Connect(iDataGraphOutpin,iDsNullInpin);
								if(hr != hrerr0)
                                {
                                    aError = TError.EFileWriterNotFound;
                                    return "";
                                }



								//get control interface
								this.iControl = (IMediaControl) iGraphBuilder;
								this.iEvent = (IMediaEventEx) iGraphBuilder;

								iGraphBuilder.SetDefaultSyncSource();

								if (iNullRenderer != null)
								{
									iNullRenderer.SetSyncSource(null);
								}
								if(iNullDSRenderer !=null)
								{
									iNullDSRenderer.SetSyncSource(null);
								}
								if(this.iControl!=null)
								{
									if(this.iDataGraphObject==null)
										this.iDataGraphObject=this.iGraphDataObject;
									hr=iControl.Run();
									runthisloop=1;
									if(hr!=hrerr0)
									{
										int ptsState;
										hr=iControl.GetState(0,out ptsState);
									}
									ulong len=0;
									int eventcode=0;

									while(runthisloop!=0 && len==0)
									{
										hr =this.iEvent.WaitForCompletion(-1,ref eventcode);
										if(hr!=0)
										{
											break;			
										}
										runthisloop=0;
									}
								}
							}
						}
					}
					else
					{
                        aError = TError.EUnsupportedFileFormat;
                        outfile = "";
					}
				}
				//release control, connection to audio card..... etc.


				if (iControl!=null)
				{
					// As in OutPutWav, only the graph builder is released to zero references; the
					// remaining interface fields wait for Dispose.
					iControl.StopWhenReady();
					iControl=null;
				}
				if (iEvent!=null)
				{
					iEvent=null;
				}
				iPos=null;
				int refCount;
				do 
				{
					refCount=Marshal.ReleaseComObject(iGraphBuilder);
				}while(refCount>0);
				iGraphBuilder=null;
				return outfile;
			}
	}
}
