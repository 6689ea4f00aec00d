/*
 * Streams a file through a DirectSound secondary buffer used as a ring. The constructor picks an
 * output device by description prefix, copies the wave format from the parsed header, and then
 * opens the file as a raw FileStream. StartPlaying builds a buffer of 16 segments of notifySize
 * bytes; each segment end signals one shared AutoResetEvent. A worker thread plays the buffer
 * looping and, on each signal, copies the next file chunk into the next segment and passes it to
 * RipperDataChunk. At end of file or on error, the thread ends and calls SrtDone.
 */
namespace NDxsPlay
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Microsoft.DirectX.DirectSound;

	using NDxNet;

	/// <summary>
	/// Streams a wave file into a looping DirectSound buffer.
	/// </summary>
	public class StreamPlayer : IDisposable
	{
		/// <summary>
		/// The Notifications array has one extra slot, but only this many positions are registered.
		/// </summary>
		public const int NumberPlayNotifications = 16;
		
		public long STGM_READ = 0x00000000L;
		public long STGM_FAILIFTHERE = 0x00000000L;
		public long STGM_DIRECT = 0x00000000L;


		public long STGM_WRITE = 0x00000001L;
		public long STGM_READWRITE = 0x00000002L;
		public long STGM_SHARE_DENY_NONE = 0x00000040L;
		public long STGM_SHARE_DENY_READ = 0x00000030L;
		public long STGM_SHARE_DENY_WRITE = 0x00000020L;
		public long STGM_SHARE_EXCLUSIVE = 0x00000010L;
		public long STGM_PRIORITY = 0x00040000L;
		public long STGM_CREATE = 0x00001000L;
		public long STGM_CONVERT = 0x00020000L;
		public long STGM_TRANSACTED = 0x00010000L;
		public long STGM_NOSCRATCH = 0x00100000L;
		public long STGM_NOSNAPSHOT = 0x00200000L;
		public long STGM_SIMPLE = 0x08000000L;
		public long STGM_DIRECT_SWMR = 0x00400000L;
		public long STGM_DELETEONRELEASE = 0x04000000L;

		/// <summary>
		/// Both delegates are invoked without a null check, so they must be assigned before
		/// StartPlaying.
		/// </summary>
		public NDxNet.CdRipcallback RipperDataChunk;
		public NDxNet.StreamimgDone SrtDone;



		private SecondaryBuffer ApplicationBuffer;
		private WaveFormat RecordingFormat;
		private BufferDescription RecordingBufferDescription;

		private System.Threading.AutoResetEvent NotificationEvent;
		private System.Threading.Thread PlayNotificationThread;
		private Notify applicationNotify;
		private BufferPositionNotify[] Notifications;

		private int BufferSize;              // size of the playback buffer 
		/// <summary>
		/// Byte offset already read from m_fs, while WriteOffset is the offset within the ring
		/// buffer.
		/// </summary>
		private int m_nLastPlayPos;
		private int WriteOffset;
		private int notifySize;
		private int m_Volume;
		private Device applicationDevice;

		/// <summary>
		/// The sense is inverted: true while the fill thread should keep running, false to end it.
		/// </summary>
		private bool stop;
		private System.IO.FileStream m_fs;
		private WaveLib.WaveStream m_ws;

		/// <summary>
		/// Maps to DirectSound attenuation in hundredths of a decibel: 0 gives -10000, the quietest
		/// level, and 30 gives -3000. It takes effect at the next BeginPlay.
		/// </summary>
		public void SetVolume(int avol)
		{
			if(avol==0)
			{
				m_Volume = -10000;
			}
			else
			{
				m_Volume = avol * -100;
			}
		}
		/// <summary>
		/// Bytes per segment. It must be set before StartPlaying, because the buffer size is 16
		/// times this value.
		/// </summary>
		public void SetNotify(int anotify)
		{
			notifySize = anotify;
		}

		public StreamPlayer(Control owner, String path,string audioDevice) 
		{			
				Notifications = new BufferPositionNotify[NumberPlayNotifications  + 1];

				DevicesCollection devices = new DevicesCollection();
				m_ws = new WaveLib.WaveStream(path);

				// Create the player
				applicationDevice = new Device(devices[0].DriverGuid);

				//
				// build a player that uses the devive that matches audioDevice
				//
				for(int i =0;i <devices.Count; i++ )
				{
					// A device matches when either description is a prefix of the other, e.g.
					// "Speakers" and "Speakers (USB)". The first match wins, and devices[0]
					// remains the fallback.
					if((!devices[i].Description.StartsWith(audioDevice)) && (!audioDevice.StartsWith(devices[i].Description)))
						continue;
					else
					{
						//
						// found preferred audio device, break
						//
						applicationDevice = new Device(devices[i].DriverGuid);
						break;
					}
				}
				applicationDevice.SetCooperativeLevel(owner, CooperativeLevel.Normal);




			RecordingFormat = new WaveFormat();
			RecordingFormat.AverageBytesPerSecond = m_ws.Format.nAvgBytesPerSec;
			RecordingFormat.BitsPerSample = m_ws.Format.wBitsPerSample;
			RecordingFormat.BlockAlign = m_ws.Format.nBlockAlign;
			RecordingFormat.Channels = m_ws.Format.nChannels;
			RecordingFormat.FormatTag = (WaveFormatTag)m_ws.Format.wFormatTag;
			RecordingFormat.SamplesPerSecond = m_ws.Format.nSamplesPerSec;

			// The header reader is only needed for the format. The file is reopened raw below, and
			// reading starts at byte 0.
			m_ws.Close();
			m_ws.Dispose();
			m_ws = null;

			RecordingBufferDescription = new BufferDescription(RecordingFormat);
			m_fs = new System.IO.FileStream(path,System.IO.FileMode.Open,System.IO.FileAccess.Read);


		}

		/// <summary>
		/// Disposes any previous notifier and buffer, then builds a buffer of notifySize × 16 bytes
		/// (4410 gives 70560) with volume control, global focus and position notification.
		/// </summary>
		private void BeginPlay() 
		{
			if (applicationNotify != null) 
			{
				applicationNotify.Dispose();
				applicationNotify = null;
			}

			if (ApplicationBuffer != null) 
			{
				ApplicationBuffer.Dispose();
				ApplicationBuffer = null;
			}

				// Create a buffer 
				RecordingBufferDescription.BufferBytes = BufferSize = notifySize * NumberPlayNotifications;
				RecordingBufferDescription.ControlVolume = true;
				RecordingBufferDescription.GlobalFocus = true;
				RecordingBufferDescription.ControlPositionNotify = true;


				ApplicationBuffer = new SecondaryBuffer(RecordingBufferDescription, applicationDevice);
				ApplicationBuffer.Volume = m_Volume;

				


				WriteOffset = 0;
				m_nLastPlayPos = 0;

				CreateNotificationPositions ();

		} // end BeginPlay 


		// Fill after notification for written size 
		private void CreateNotificationPositions () 
		{
			// create events 
			NotificationEvent = new System.Threading.AutoResetEvent(false);
			for (int i = 0; i < NumberPlayNotifications ; i++) 
			{
				// Marks the last byte of each segment. With notifySize 4410, i = 0 gives 4409 and
				// i = 1 gives 8819. All marks share one event, so the thread fills segments in
				// order without knowing which one fired.
				Notifications[i].Offset = (notifySize * i) + notifySize - 1;
				Notifications[i].EventNotifyHandle = NotificationEvent.Handle;
			}

			applicationNotify = new Notify(ApplicationBuffer);

			applicationNotify.SetNotificationPositions(Notifications, NumberPlayNotifications);

			// create a thread to monitor position 
			if (PlayNotificationThread == null || !PlayNotificationThread.IsAlive)
			{
				PlayNotificationThread = new System.Threading.Thread(new System.Threading.ThreadStart(PlayThreadFun));
				// Set before Start so the new thread's loop condition holds. A thread that is
				// still alive is reused.
				stop = true;
				PlayNotificationThread.Start();
			}
			

		}



		/// <summary>
		/// Waits without timeout between fills. StopPlaying sets the event so this wait returns and
		/// the loop sees stop cleared.
		/// </summary>
		private void PlayThreadFun () 
		{
			ApplicationBuffer.Play(0,BufferPlayFlags.Looping);
			while (this.stop == true) 
			{
				NotificationEvent.WaitOne(-1,true);
				this.FillBuffer();
			}
			SrtDone();
		}

		private void FillBuffer () 
		{
			try{
				if(!stop)
					return;

				byte [] data = null;
				int fileLen = (int)m_fs.Length;

			int len	;
				//
				// reached the end of the file
				//
				if(m_nLastPlayPos >= fileLen)
				{
					lock(this)
					{
						stop = false;
					}
					return;
				}
				//
				// still in the middle of the file
				//
				if( m_nLastPlayPos + notifySize <= fileLen)
				{
					if(!stop)
						return;
					
					m_fs.Seek(m_nLastPlayPos,System.IO.SeekOrigin.Begin);
					data = new byte[notifySize];
					m_fs.Read(data,0,notifySize);
					// Re-checking stop inside the lock keeps this write from reaching a buffer
					// that StopPlaying disposes under the same lock.
					lock(this)
					{
						if(!stop)
							return;
						ApplicationBuffer.Write(WriteOffset, data, LockFlag.None);
					}
					m_nLastPlayPos = m_nLastPlayPos + data.Length;
					WriteOffset = WriteOffset + data.Length;

					RipperDataChunk(data,(uint)data.Length,RecordingFormat);

					

				}
				// last, partial chunk of the file
				else if( (m_nLastPlayPos + notifySize) > fileLen)
				{
					//	
					//  what remains of the data to be plaled  < notify Size
					// 
					if(!stop)
						return;
					
					m_fs.Seek(m_nLastPlayPos,System.IO.SeekOrigin.Begin);

					// The whole zero-padded array is written, but the offsets advance only by len.
					// With 1000 bytes left and notifySize 4410, 3410 zero bytes follow.
					data = new byte[notifySize];
					len = fileLen - m_nLastPlayPos;
					m_fs.Read(data,0,len);


					
					lock(this)
					{
						if(!stop)
							return;
						ApplicationBuffer.Write(WriteOffset, data, LockFlag.None);
					}
					m_nLastPlayPos = m_nLastPlayPos + len;
					WriteOffset = WriteOffset + len;


					RipperDataChunk(data,(uint)len,RecordingFormat);
					

				}



				// Wraps the ring offset. With BufferSize 70560, an offset of 70560 becomes 0.
				WriteOffset %= BufferSize;
			}
			catch(Exception ex)
			{
				Console.WriteLine("StreamPlayer : FillBuffer ("+ex.ToString()+")");
				// Any exception ends the fill loop, after which SrtDone still runs.
				stop = false;
			}
		}


		public void StartPlaying() 
		{
			BeginPlay();


		}

		/// <summary>
		/// Does not wait for the thread. It clears the flag, wakes the thread, and then stops and
		/// disposes the buffer under the lock that guards the writes.
		/// </summary>
		public void StopPlaying()
		{
			stop = false;
			if (NotificationEvent != null)
				NotificationEvent.Set(); //make the thread exit if its not out yet.


			lock(this)
			if (ApplicationBuffer != null) 
			{
				ApplicationBuffer.Stop();


				ApplicationBuffer.Dispose();
				ApplicationBuffer = null;
			}
		}
		#region IDisposable Member

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// A null m_fs marks the object as already disposed. The event is closed only when no fill
		/// thread is alive, because a running thread may still wait on it.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (m_fs == null)
				return;
			if( disposing)
			{
				StopPlaying();
				if (applicationNotify != null)
				{
					applicationNotify.Dispose();
					applicationNotify = null;
				}
				if (NotificationEvent != null && (PlayNotificationThread == null || !PlayNotificationThread.IsAlive))
				{
					NotificationEvent.Close();
					NotificationEvent = null;
				}
				applicationDevice.Dispose();
				applicationDevice=null;
				RecordingBufferDescription.Dispose();
				RecordingBufferDescription = null;                
				
			}
			m_fs.Close();
			m_fs = null;


		}

		#endregion
	}
}
