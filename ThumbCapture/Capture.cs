using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace ThumbCapture
{
	/// <summary>A data packet to hand to the room (classroom, destination user or null, packet bytes).</summary>
	public delegate void ThumbCaptureDataCallback(object aClassroom, object aUser, object aData);
	/// <summary>A thumbnail of a member's screen has arrived (classroom, sender, picture).</summary>
	public delegate void ThumbnailReceivedCallback(object aClassroom, object aUser, Bitmap aThumb);
	/// <summary>A requested snapshot of a member's screen has arrived (classroom, sender, picture).</summary>
	public delegate void SnapshotReceivedCallback(object aClassroom, object aUser, Bitmap aSnap);

	/// <summary>
	/// Captures small pictures of the screen at an interval and hands them on as data packets;
	/// turns received packets back into thumbnails and snapshots, and answers snapshot requests.
	/// </summary>
	public class Capture
	{
		private const byte Thumbnail = 0;
		private const byte SnapshotRequest = 1;
		private const byte Snapshot = 2;

		public event ThumbCaptureDataCallback OnData;
		public event ThumbnailReceivedCallback OnThumbnail;
		public event SnapshotReceivedCallback OnSnapshot;

		public long ThumbnailWidth = 160;
		public long ThumbnailHeight = 120;
		/// <summary>Milliseconds between two thumbnails.</summary>
		public long Interval = 5000;

		private Timer mTimer;
		private object mClassroom;
		private object mUser;

		/// <summary>
		/// Starts sending thumbnails of this screen to the user (or to the room when null).
		/// </summary>
		public void Start(object aClassroom, object aUser)
		{
			Stop();
			mClassroom = aClassroom;
			mUser = aUser;
			mTimer = new Timer(SendThumbnail, null, 0, Timeout.Infinite);
		}

		public void Stop()
		{
			if (mTimer != null)
			{
				mTimer.Dispose();
			}
			mTimer = null;
		}

		/// <summary>
		/// Asks the user for a snapshot of its screen in the given size.
		/// </summary>
		public void GetSnapshot(object aClassroom, object aUser, int aWidth, int aHeight)
		{
			Send(aClassroom, aUser, Encode(SnapshotRequest, aWidth, aHeight, null));
		}

		/// <summary>
		/// Handles a packet received from the room.
		/// </summary>
		public void PassData(object aClassroom, object aDestination, object aSender, object aData)
		{
			byte[] data = aData as byte[];
			if (data == null || data.Length < 9)
			{
				return;
			}
			int width = BitConverter.ToInt32(data, 1);
			int height = BitConverter.ToInt32(data, 5);
			switch (data[0])
			{
				case SnapshotRequest:
					Send(aClassroom, aSender, Encode(Snapshot, width, height, CaptureScreen(width, height)));
					break;
				case Thumbnail:
				case Snapshot:
					Bitmap picture;
					using (MemoryStream ms = new MemoryStream(data, 9, data.Length - 9))
					using (Bitmap decoded = new Bitmap(ms))
					{
						picture = new Bitmap(decoded);
					}
					if (data[0] == Thumbnail && OnThumbnail != null)
						OnThumbnail(aClassroom, aSender, picture);
					else if (data[0] == Snapshot && OnSnapshot != null)
						OnSnapshot(aClassroom, aSender, picture);
					break;
			}
		}

		private void SendThumbnail(object aState)
		{
			try
			{
				Send(mClassroom, mUser, Encode(Thumbnail, (int)ThumbnailWidth, (int)ThumbnailHeight, CaptureScreen((int)ThumbnailWidth, (int)ThumbnailHeight)));
			}
			catch (Exception ex)
			{
				Logger.LoggerClient.Log.LogWarning("ThumbCapture", "Thumbnail capture failed: " + ex.Message);
			}
			// the next one an interval after this one was sent
			Timer timer = mTimer;
			if (timer != null)
			{
				try { timer.Change(Interval, Timeout.Infinite); } catch (ObjectDisposedException) { }
			}
		}

		private void Send(object aClassroom, object aUser, byte[] aPacket)
		{
			if (OnData != null)
			{
				OnData(aClassroom, aUser, aPacket);
			}
		}

		// Packet: kind, width, height, picture (JPEG)
		private static byte[] Encode(byte aKind, int aWidth, int aHeight, Bitmap aPicture)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(aKind);
			w.Write(aWidth);
			w.Write(aHeight);
			w.Flush();
			if (aPicture != null)
			{
				aPicture.Save(ms, ImageFormat.Jpeg);
				aPicture.Dispose();
			}
			return ms.ToArray();
		}

		// The primary screen scaled to the size
		private static Bitmap CaptureScreen(int aWidth, int aHeight)
		{
			Rectangle area = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			using (Bitmap screen = new Bitmap(area.Width, area.Height, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(screen))
				{
					g.CopyFromScreen(area.X, area.Y, 0, 0, area.Size, CopyPixelOperation.SourceCopy);
				}
				Bitmap result = new Bitmap(aWidth, aHeight, PixelFormat.Format24bppRgb);
				using (Graphics g = Graphics.FromImage(result))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBilinear;
					g.DrawImage(screen, new Rectangle(0, 0, aWidth, aHeight));
				}
				return result;
			}
		}
	}
}
