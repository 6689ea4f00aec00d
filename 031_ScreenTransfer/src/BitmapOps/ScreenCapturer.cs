/*
 * Captures a screen area, scales it into one of two alternating bitmaps and compares them in
 * square sections. Each section is stamped with the stopwatch time of its last change.
 * UpdateVideoMode uses the changed area to decide whether to enter a low-refresh mode.
 * EncodeVideoFrame sends only sections changed in the latest capture, while EncodeHighQualityFrame
 * sends sections whose last change is old enough. ClearStaleChanges then resets those same
 * sections to -1. Each encoded frame packs the chosen sections side by side into one strip and
 * writes it as JPEG images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;

using ScreenTransfer;
using Logger;
using Common = ScreenTransfer.Common;

namespace BitmapOps {
	// Low level capture client
	internal class ScreenCapturer : IDisposable {
		private Bitmap m_screenA;
		private Bitmap m_screenB;
		/// <summary>
		/// Holds m_screenB and m_copyBuffer; m_currentBuffer picks the one receiving the newest
		/// frame and flips on every Capture, so the other always holds the previous frame for
		/// comparison.
		/// </summary>
		private Bitmap[] m_buffer;
		private Graphics m_gfx;

		private Bitmap m_copyBuffer;

		private int m_currentBuffer;
		private int m_sectionSize;
		/// <summary>
		/// Per section, in row-major order (y * m_sectionsX + x), the stopwatch millisecond of its
		/// last detected change, or -1 once cleared; GetCopyMap selects sections by this value.
		/// </summary>
		private long[] m_sectionChange;
		/// <summary>
		/// Marks sections already compared during one change-rectangle scan, so overlapping
		/// rectangles test each section only once.
		/// </summary>
		private bool[] m_dirtySections;
		private int m_sectionsX;
		private int m_sectionsY;

		private long m_currentChange;
		private long m_lastChange;

		private Stopwatch m_sw;
		private CaptureMode m_mode;

		private bool m_refreshFull;
		private bool m_started;
		/// <summary>
		/// The buffer is pinned so its address stays fixed while FillMap, DecimateByTwo and
		/// m_bitmapSection work on it through raw pointers; m_started records that the handle is
		/// allocated and must be freed.
		/// </summary>
		private GCHandle m_handleSection;
		private byte[] m_memSharedBuffer;
		private int m_memSharedLength;
		private Bitmap m_bitmapSection;

		/// <summary>
		/// Counter kept between 0 and 3 that rises on captures with a large changed area and falls
		/// on the others; nonzero means video-like activity.
		/// </summary>
		private int m_videoMode;
		private DateTime m_lastMainChangeStart;
		/// <summary>
		/// Extra milliseconds added to the high-quality delay: 500 in low-refresh mode, otherwise
		/// 0.
		/// </summary>
		private int m_sendLowFps;

		/// <summary>
		/// True in low-refresh mode; while set, non-forced full-update requests are parked in
		/// m_pendingRefreshFull instead of applied.
		/// </summary>
		private bool m_lowRefreshFull;
		private bool m_pendingRefreshFull;
		private ImageCodecInfo m_jpegCodec;

		public ScreenCapturer(int blockSize) {
			m_sectionSize = blockSize;
			m_videoMode = 0;
			m_lowRefreshFull = false;
			m_sendLowFps = 0;
			m_screenA = null;
			m_screenB = null;
			m_copyBuffer = null;
			m_buffer = null;
			m_gfx = null;
			m_currentBuffer = 0;
			m_sectionChange = null;
			m_dirtySections = null;
			m_sectionsY = 0;
			m_sectionsX = 0;
			m_started = false;
			m_bitmapSection = null;
			m_refreshFull = false;
			m_pendingRefreshFull = false;
			m_currentChange = 0;
			m_lastChange = 0;
			m_mode = Common.CaptureMode;
			m_sw = new Stopwatch();
			m_sw.Start();
			// RefreshSettings throws NotSupportedException in MirrorDriver mode, so construction
			// fails in that mode.
			RefreshSettings();
		}

		/// <summary>
		/// Frees the pinned buffer first because m_bitmapSection points into it, then the graphics
		/// and the bitmaps. Each step nulls or unflags what it released, so a second call from the
		/// finalizer finds nothing left to free.
		/// </summary>
		public void Dispose() {
			FreeADataBuffers();
			if (m_gfx != null) {
				m_gfx.Dispose();
			}
			m_gfx = null;
			ReleaseScreens();
		}

		~ScreenCapturer() {
			Dispose();
		}


		private void RefreshSettings() {
			// MaxValue stands for no start time yet; UpdateVideoMode replaces it with the current
			// time on first use.
			m_lastMainChangeStart = DateTime.MaxValue;
			if (m_mode == CaptureMode.MirrorDriver) {
				throw new NotSupportedException("MirrorDriver is not supported in this build!");
			} else {
				m_jpegCodec = GetEncoderInfo("image/jpeg");
			}
		}

		/// <summary>
		/// Drops all screen bitmaps so the next Capture reallocates them at the new sizes; the
		/// section arrays and pinned buffer are rebuilt only when CreateSectionMap sees different
		/// section counts.
		/// </summary>
		public void Reset() {
			ReleaseScreens();
			RefreshSettings();
		}

		private void ReleaseScreens() {
			if (m_screenA != null) {
				m_screenA.Dispose();
			}
			if (m_screenB != null) {
				m_screenB.Dispose();
			}
			if (m_copyBuffer != null) {
				m_copyBuffer.Dispose();
			}
			m_copyBuffer = null;
			m_screenA = null;
			m_screenB = null;
		}

		/// <summary>
		/// Binds a fresh Graphics to the capture bitmap, disposing any previous one, with smoothing
		/// off and nearest-neighbour interpolation; returns false only when there is no bitmap.
		/// </summary>
		private bool CreateBitmap(Bitmap buffer, ref Graphics graphics) {
			if (buffer == null) {
				return false;
			}


			if (graphics != null) {
				graphics.Dispose();
				graphics = null;
			}
			graphics = Graphics.FromImage(buffer);
			graphics.SmoothingMode = SmoothingMode.None;
			graphics.PixelOffsetMode = PixelOffsetMode.None;
			graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			return true;
		}

		/// <summary>
		/// Returns false and keeps the bitmap when it already has the requested size. Otherwise it
		/// replaces the bitmap with a new 32-bit ARGB one, logging and rethrowing if allocation
		/// fails.
		/// </summary>
		private bool CreateBuffer(ref Bitmap buffer, Size screenSize) {
			if (buffer != null && buffer.Size == screenSize) {
				return false;
			}
			if (buffer != null && buffer.Size != screenSize) {
				buffer.Dispose();
				buffer = null;
			}
			
			try {
				buffer = new Bitmap(screenSize.Width, screenSize.Height, PixelFormat.Format32bppArgb);
			} catch (Exception) {
				LoggerClient.Log.LogError("ScreenTransfer_General", "Bitmap create failed. w=" + screenSize.Width + " h=" + screenSize.Height + " pix=" + PixelFormat.Format32bppArgb.ToString());
				throw;
			}

			return true;
		}

		private bool CreateSectionMap(Size screenSize) {
			// Partial sections at the right and bottom edges count: 1920×1080 with 64-pixel
			// sections gives sx = 30, sy = ceil(16.875) = 17, so 510 sections.
			int sx = (int)Math.Ceiling((double)screenSize.Width / m_sectionSize);
			int sy = (int)Math.Ceiling((double)screenSize.Height / m_sectionSize);

			if (m_sectionsY != sy || m_sectionsX != sx) {
				m_sectionsY = sy;
				m_sectionsX = sx;
				m_sectionChange = new long[sx * sy];
				m_dirtySections = new bool[sx * sy];
				// The new arrays start at 0; the forced full update stamps every section with the
				// next capture time.
				RequestFullUpdate(true);
				// Room for every section side by side as one strip sectionSize pixels high; for
				// 510 sections of 64 pixels that is 510*64*64*4 = 8,355,840 bytes.
				CreateADataSize(sx * sy * m_sectionSize * m_sectionSize * 4); // 4 bytes per pixel
				return true;
			}

			return false;
		}

		private void CreateADataSize(int size) {
			FreeADataBuffers();
			m_memSharedLength = size;
			m_memSharedBuffer = new byte[m_memSharedLength];
			m_handleSection = GCHandle.Alloc(m_memSharedBuffer, GCHandleType.Pinned);
			m_started = true;
		}

		private void FreeADataBuffers() {
			if (m_bitmapSection != null) {
				m_bitmapSection.Dispose();
			}
			m_bitmapSection = null;

			if (m_started) {
				m_handleSection.Free();
			}
			m_started = false;
			m_memSharedBuffer = null;
		}

		/// <summary>
		/// Converts the cursor to coordinates relative to the capture area: a screen cursor at
		/// (1500, 300) with area left 1280 and top 0 gives (220, 300).
		/// </summary>
		public void GetCursorLocation(ref Point aLocation, Rectangle captureArea) {
			int x = 0, y = 0;
			NativeMethods.ScreenGrabber.GetCursorPosition(ref x, ref y);
			aLocation = new Point(x - captureArea.Left, y - captureArea.Top);
		}

		/// <summary>
		/// A forced request always applies at once; a non-forced one during low-refresh mode is
		/// deferred until that mode ends.
		/// </summary>
		public void RequestFullUpdate(bool force) {
			if (m_lowRefreshFull && !force) {
				m_pendingRefreshFull = true;
				return;
			}
			m_refreshFull = true;
		}

		public void Capture(out Size finalSize, Size receiverSize, Rectangle captureArea) {
			// finalSize is the size of the frame that is compared and encoded, and all section and
			// buffer sizes follow it; m_screenA keeps the raw capture size.
			finalSize = BitmapProcessor.FitSize(receiverSize, captureArea.Size);

			if (m_screenA != null) {
				// Any change in capture size or fitted size discards all bitmaps through Reset, so
				// the block below rebuilds them together.
				if (!captureArea.Size.Equals(m_screenA.Size) || m_screenB == null || !finalSize.Equals(m_screenB.Size))
					Reset();
			}

			if (m_screenA == null) {
				// Allocate put screen buffer
				CreateBuffer(ref m_screenB, finalSize);
				CreateBuffer(ref m_copyBuffer, finalSize);

				// Allocate initial capture
				CreateBuffer(ref m_screenA, captureArea.Size);
				CreateBitmap(m_screenA, ref m_gfx);

				// Allocate scan map
				CreateSectionMap(finalSize);
				m_lastMainChangeStart = DateTime.MaxValue;
				m_buffer = new Bitmap[] { m_screenB, m_copyBuffer };
			}

			// Flipping before the copy makes the new frame overwrite the older of the two buffers,
			// leaving the previous frame in the other for CreateScanMap.
			m_currentBuffer = m_currentBuffer == 0 ? 1 : 0;
			List<Rectangle> changes = null;
			if (m_mode == CaptureMode.GDI) {
				try {
					m_gfx.CopyFromScreen(captureArea.X, captureArea.Y, 0, 0, captureArea.Size, CopyPixelOperation.SourceCopy);
				} catch (Exception) {
					// On a failed screen copy the capture bitmap is dropped and no frame is copied
					// this round; the next Capture rebuilds all buffers because m_screenA is null.
					if (m_screenA != null) {
						m_screenA.Dispose();
					}
					m_screenA = null;
				}
			}

			if (m_screenA != null) {
				if (finalSize.Equals(captureArea.Size)) {
					BitmapProcessor.CopyBitmapMemory(m_screenA, m_buffer[m_currentBuffer]);
				} else if (Common.ResizeInterpolation == InterpolationMode.NearestNeighbor) {
					BitmapProcessor.ResizeNearest(m_screenA, m_buffer[m_currentBuffer]);
				} else {
					BitmapProcessor.ResizeBilinear(m_screenA, m_buffer[m_currentBuffer]);
				}
			}
			// The time of this capture becomes the stamp for every section found changed.
			m_lastChange = m_currentChange;
			m_currentChange = m_sw.ElapsedMilliseconds;

			CreateScanMap(changes);
		}

		private void CreateScanMap(List<Rectangle> changes) {
			// A full update deferred during low-refresh mode takes effect on the first scan after
			// that mode ends.
			if (m_pendingRefreshFull && (!m_lowRefreshFull)) {
				m_pendingRefreshFull = false;
				m_refreshFull = true;
			}

			// Skips the comparison and stamps every section with the current time, so both
			// encoders select them all.
			if (m_refreshFull) {
				m_refreshFull = false;

				// Reset 
				for (int i = 0; i < m_sectionsX * m_sectionsY; i++) {
					m_sectionChange[i] = m_currentChange;
				}
				return;
			}

			unsafe {
				Rectangle comparRect = new Rectangle(new Point(0, 0), m_buffer[0].Size);
				BitmapData bitmapData0 = null, bitmapData1 = null;

				try {
					bitmapData0 = m_buffer[0].LockBits(comparRect, ImageLockMode.ReadOnly, m_buffer[0].PixelFormat);
					bitmapData1 = m_buffer[1].LockBits(comparRect, ImageLockMode.ReadOnly, m_buffer[1].PixelFormat);

					switch (m_mode) {
						case CaptureMode.GDI:
							for (int x = 0; x < m_sectionsX; x++) {
								for (int y = 0; y < m_sectionsY; y++) {
									// Compares one section of the two frames at 4 bytes per pixel;
									// a difference stamps it with this capture's time, and
									// unchanged sections keep their older stamp.
									if (BitmapProcessor.HasByteDifference(
										(byte*)bitmapData0.Scan0.ToPointer(),
										(byte*)bitmapData1.Scan0.ToPointer(),
										bitmapData0.Stride,
										m_buffer[0].Size,
										new Rectangle(x * m_sectionSize, y * m_sectionSize, m_sectionSize, m_sectionSize),
										4)) {
									
										m_sectionChange[y * m_sectionsX + x] = m_currentChange;
									}
								}
							}
							break;

						case CaptureMode.MirrorDriver:
							// We only scan changes from the mirrordriver!
							if (changes != null) {
								for (int i = 0; i < m_dirtySections.Length; i++) {
									m_dirtySections[i] = false;
								}
								foreach (Rectangle r in changes) {
									// Maps a rectangle to inclusive section ranges: with 64-pixel
									// sections, x 100 and width 50 cover sections 1 (100/64)
									// through 2 (150/64).
									int startY = r.Y / m_sectionSize;
									int endY = (r.Y + r.Height) / m_sectionSize;
									int startX = r.X / m_sectionSize;
									int endX = (r.X + r.Width) / m_sectionSize;

									for (int y = startY; y <= endY; y++) {
										int ys = y * m_sectionsX;
										for (int x = startX; x <= endX; x++) {
											int o = ys + x;
											// Section was already checked
											if (m_dirtySections[o]) {
												continue;
											}

											if (BitmapProcessor.HasByteDifference(
												(byte*)bitmapData0.Scan0.ToPointer(),
												(byte*)bitmapData1.Scan0.ToPointer(),
												bitmapData0.Stride,
												m_buffer[0].Size,
												new Rectangle(x * m_sectionSize, y * m_sectionSize, m_sectionSize, m_sectionSize),
												4)) {
												

												m_sectionChange[o] = m_currentChange;
											}
											m_dirtySections[o] = true;
										}
									}
								}
							}
							break;
					}
				} finally {
					// Only bitmaps that were actually locked are unlocked, so a failure in the
					// second LockBits still releases the first.
					if (bitmapData1 != null)
						m_buffer[1].UnlockBits(bitmapData1);
					if (bitmapData0 != null)
						m_buffer[0].UnlockBits(bitmapData0);
				}
			}
		}

		public long CurrentChange {
			get {
				return m_currentChange;
			}
		}

		/// <summary>
		/// Counts sections changed in the latest capture. A changed area of at least 64000 pixels
		/// counts as video: with 64-pixel sections, 16 sections (65536 pixels) qualify and 15
		/// (61440) do not.
		/// </summary>
		public void UpdateVideoMode(out bool enabled) {
			int[] copyMapS = new int[m_sectionsX * m_sectionsY];
			int copyCountS;
			GetCopyMap(m_currentChange, m_currentChange, ref copyMapS, out copyCountS);

			DateTime now = DateTime.Now;
			bool isVideo = copyCountS * m_sectionSize * m_sectionSize >= 64000;

			// Check if a video is running currently:
			if (isVideo) {
				m_videoMode += 1;
				if (m_videoMode > 3) {
					m_videoMode = 3;
				}

				// The start time is set when the counter first reaches 1, and again when it is at
				// 1 just before dropping to 0. The timer therefore measures both how long activity
				// has lasted and how long it has been quiet.
				if (m_videoMode == 1)
					m_lastMainChangeStart = now;
			} else {
				if (m_videoMode == 1)
					m_lastMainChangeStart = now;
				
				m_videoMode -= 1;
				if (m_videoMode < 0) {
					m_videoMode = 0;
				}
			}

			
			if (m_lastMainChangeStart.Equals(DateTime.MaxValue)) {
				m_lastMainChangeStart = now;
			}
			// The mode switches only once this exceeds TimeToVideoMode when entering, or
			// TimeToFallFromVideoMode when leaving, so short bursts or pauses leave it unchanged.
			double startMod = (now - m_lastMainChangeStart).TotalMilliseconds;

			if (m_videoMode == 0) {
				// Leave video mode
				if (startMod > Common.TimeToFallFromVideoMode) {
					m_lowRefreshFull = false;
				}
			} else {
				// Enter video mode
				if (startMod > Common.TimeToVideoMode) {
					m_lowRefreshFull = true;
				}
			}

			if (m_lowRefreshFull) {
				m_sendLowFps = 500;
			} else {
				m_sendLowFps = 0;
			}
			
			enabled = m_lowRefreshFull;
		}

		/// <summary>
		/// Encodes only sections stamped with the latest capture time; fullUpdate is true when
		/// every section is among them. It writes when a high-quality delay is set, or with no
		/// delay only in low-refresh mode, where the strip is halved in resolution. Otherwise used
		/// stays 0.
		/// </summary>
		public void EncodeVideoFrame(byte[] saveTo, int index, int length, out int used, out bool fullUpdate) {
			int[] copyMapLQ = new int[m_sectionsX * m_sectionsY];
			int copyCountLQ;

			used = 0;
			GetCopyMap(m_currentChange, m_currentChange, ref copyMapLQ, out copyCountLQ);
			fullUpdate = (copyCountLQ == copyMapLQ.Length);

			if (copyCountLQ != 0) {
				int quality = (m_lowRefreshFull ? Common.QualityVideo : Common.QualityLow);
				bool isEnabled = Common.HighQualityDelay != 0;
				bool isDisabled = (Common.HighQualityDelay == 0 && m_lowRefreshFull);
				if (isEnabled || isDisabled) {
					CopyBitmapPart(saveTo, index, length, out used, copyMapLQ, copyCountLQ, quality, true, m_lowRefreshFull);
				}
			}
		}

		/// <summary>
		/// Encodes at full resolution the sections stamped between 0 and the cutoff, which excludes
		/// -1. With now 10000, HighQualityDelay 1000 and 500 extra in low-refresh mode, the cutoff
		/// is 8500. ClearStaleChanges clears below the same cutoff, so calling it first would leave
		/// nothing to send.
		/// </summary>
		public void EncodeHighQualityFrame(byte[] saveTo, int index, int length, out int used, out bool fullUpdate) {
			int[] copyMap = new int[m_sectionsX * m_sectionsY];
			int copyCount;
			long fromChange = m_currentChange - Common.HighQualityDelay - m_sendLowFps;

			used = 0;
			GetCopyMap(0, fromChange, ref copyMap, out copyCount);
			fullUpdate = (copyCount == copyMap.Length);
			if (copyCount != 0) {
				int quality = (m_lowRefreshFull ? Common.QualityVideo : Common.QualityHigh);
				CopyBitmapPart(saveTo, index, length, out used, copyMap, copyCount, quality, false, false);
			}
		}

		/// <summary>
		/// Output layout at index: Int32 total bytes used, Int16 section size, Int16 encoded
		/// section side, a byte with the number of JPEG images, then the packed section map from
		/// index+9. After that come an Int32 length and the JPEG bytes for each image. The 9-byte
		/// header is written last because the total length is known only after encoding.
		/// </summary>
		private unsafe void CopyBitmapPart(byte[] saveTo, int index, int length, out int used, int[] copyMap, int changedCount, int imageQuality, bool lowQuality, bool videoMode) {
			Bitmap bitmap;
			bitmap = m_buffer[m_currentBuffer];
			Rectangle progArea = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			int copyBlockLen = 0;
			Int32 stride;
			int pixelSize = BitmapProcessor.GetBytesPerPixel(bitmap.PixelFormat);

			BitmapData data = bitmap.LockBits(progArea, ImageLockMode.ReadOnly, bitmap.PixelFormat);
			// Byte length of one strip row: changedCount sections side by side, each sectionSize
			// pixels at pixelSize bytes.
			copyBlockLen = changedCount * m_sectionSize * pixelSize;
			FillMap(
				(byte*)m_handleSection.AddrOfPinnedObject().ToPointer(),
				copyBlockLen,
				(byte*)data.Scan0.ToPointer(),
				data.Stride,
				data.Stride * data.Height,
				pixelSize,
				m_sectionSize,
				copyMap);

			// Section side in pixels after optional halving; it is both the strip height and each
			// section's encoded width.
			stride = m_sectionSize;
			int bitmapLen = copyBlockLen;

			if (lowQuality && videoMode) {
				// Smaller resolution
				stride /= 2;
				bitmapLen /= 2;

				// Halves both sides in place in the pinned buffer, so the new rows are bitmapLen
				// bytes, half the old row length.
				BitmapProcessor.DecimateByTwo(
					m_handleSection.AddrOfPinnedObject().ToPointer(),
					copyBlockLen,
					new Size(changedCount * m_sectionSize, m_sectionSize),
					m_handleSection.AddrOfPinnedObject().ToPointer(),
					bitmapLen,
					new Size(changedCount * stride, stride),
					bitmap.PixelFormat
					);
			}
			try {
				int imageCount = 0;
				int lastOffset = 0;
				int pos = 9;

				int imgLen;
				int imgRows;
				int finalsize;
				int maxImgW;

				imgLen = changedCount * stride;
				// Each JPEG is at most 65536 - 2*stride pixels wide, 65408 for stride 64. For
				// example, 1200 sections of 64 pixels (76800 wide) split into two images 65408 and
				// 11392 wide.
				maxImgW = 65536 - stride * 2;

				imgRows = (int)Math.Ceiling((double)imgLen / maxImgW);

				byte cols = 0;

				FillArray(copyMap, m_sectionsX, saveTo, index + pos, length, out finalsize);
				pos += finalsize;
				
				for (int i = 0; i < imgRows; i++) {
					int w = Math.Min(imgLen, maxImgW);

					// Each image views a window of the strip starting lastOffset pixels in; its
					// row stride bitmapLen is the full strip row, so its rows line up with the
					// strip's.
					IntPtr ptr = new IntPtr((byte*)m_handleSection.AddrOfPinnedObject().ToPointer() + lastOffset * pixelSize);
					if (m_bitmapSection != null) {
						m_bitmapSection.Dispose();
					}
					m_bitmapSection = new Bitmap(w, stride, bitmapLen, bitmap.PixelFormat, ptr);
					pos += 4;
					SaveJpeg(m_bitmapSection, m_jpegCodec, imageQuality, saveTo, index + pos, length, out imageCount);
					// Fills the 4-byte slot reserved before the JPEG with its length once encoding
					// has reported it.
					Buffer.BlockCopy(BitConverter.GetBytes(imageCount), 0, saveTo, pos + index - 4, 4);
					pos += imageCount;
					lastOffset += w;
					imgLen -= w;

					cols++;
				}
				
				Buffer.BlockCopy(BitConverter.GetBytes(pos), 0, saveTo, index, 4);
				Buffer.BlockCopy(BitConverter.GetBytes((Int16)m_sectionSize), 0, saveTo, index + 4, 2);
				Buffer.BlockCopy(BitConverter.GetBytes((Int16)stride), 0, saveTo, index + 6, 2);
				Buffer.BlockCopy(BitConverter.GetBytes(cols), 0, saveTo, index + 8, 1);

				used = pos;
			} catch (Exception) {
				LoggerClient.Log.LogError("ScreenTransfer_General", "Bitmap create failed. w=" + changedCount * stride + " h=" + stride + " stride=" + bitmapLen + " pix=" + (bitmap == null ? "null" : bitmap.PixelFormat.ToString()));
				bitmap.UnlockBits(data);
				used = 0;
				return;
			}
			

			bitmap.UnlockBits(data);
		}

		/// <summary>
		/// Marks sections whose stamp lies in the inclusive range [fromChange, toChange] with 1 and
		/// counts them; all other entries are reset to 0.
		/// </summary>
		private void GetCopyMap(long fromChange, long toChange, ref int[] copyMap, out int changeCount) {
			for (int i = 0; i < copyMap.Length; i++) {
				copyMap[i] = 0;
			}
			int counter = 0;
			for (int i = 0; i < m_sectionChange.Length; i++) {
				if (m_sectionChange[i] >= fromChange && m_sectionChange[i] <= toChange) {
					counter++;
					copyMap[i] = 1;
				}
			}
			changeCount = counter;
		}

		/// <summary>
		/// Sets sections stamped at or before the high-quality cutoff to -1, so
		/// EncodeHighQualityFrame skips them until they change again.
		/// </summary>
		public void ClearStaleChanges() {
			ClearChangesInRange(0, m_currentChange - Common.HighQualityDelay - m_sendLowFps);
		}

		public void ClearChangesInRange(long fromChange, long toChange) {
			for (int i = 0; i < m_sectionChange.Length; i++) {
				if (m_sectionChange[i] >= fromChange && m_sectionChange[i] <= toChange) {
					// 'No change' ist -1
					m_sectionChange[i] = -1;
				}
			}
		}

		/// <summary>
		/// Copies the selected sections into the pinned buffer as one strip blockSize rows high,
		/// placing them left to right in row-major section order; strideTo is the strip's row
		/// length. A run of adjacent selected sections within one section row is copied as a single
		/// span.
		/// </summary>
		private unsafe void FillMap(byte* ptrTo, int strideTo, byte* ptrFrom, int strideFrom, int lenFrom, int bpp, int blockSize, int[] copyMap) {
			int offset = 0;
			int pos = bpp;

			for (int y = 0; y < m_sectionsY; y++) {
				int yc = y * m_sectionsX;
				for (int x = 0; x < m_sectionsX; x++) {
					int count = 0;

					// Select sections
					for (int j = x; j < m_sectionsX; j++) {
						if (copyMap[yc + j] != 1) {
							break;
						}
						count++;
					}

					if (count > 0) {
						// Example: blockSize 64, 4 bytes per pixel and sections 2–4 of a row
						// selected give count 3 and w = 768 bytes. These are read from byte 512 of
						// each source row and written after the sections already placed. Near the
						// right edge, w is clipped to the source row.
						int w = blockSize * count * pos;
						int offFrom = y * blockSize * strideFrom;
						int offPosition = x * blockSize * pos;
						int offTo = offset * blockSize * pos;
						if (offPosition + w > strideFrom) {
							w = strideFrom - offPosition;
						}
						// Stops at lenFrom, so the bottom section row, which may be shorter than
						// blockSize, is not read past the bitmap.
						for (int i = 0, dst = 0; (i < blockSize * strideFrom) && (offFrom + i < lenFrom); i += strideFrom, dst += strideTo) {
							// Copy whole section
							Common.MemCpy(ptrTo + offTo + dst, ptrFrom + offFrom + i + offPosition, w);
						}
						// Skip ahead
						offset += count;
						// Together with the loop's own increment this also skips the section just
						// after the run, which is known to be unselected.
						x += count;
					}
				}
			}
		}

		/// <summary>
		/// Packs the 0/1 map eight entries per byte, entry j at bit j, so entries 1,0,1 give 5; 20
		/// entries make three bytes holding 8, 8 and 4 entries. An Int16 byte count and Int16
		/// section-column count come first, and used includes those 4 bytes.
		/// </summary>
		private unsafe void FillArray(int[] copyMap, int stride, byte[] saveTo, int index, int length, out int used) {
			int len = 0;
			fixed (int* intPointer = copyMap) {
				int* pMap = intPointer;
				for (int i = copyMap.Length; i >= 0; i -= 8) {
					int sum = 0;
					for (int j = 0, n = (i < 8) ? i : 8; j < n; ++j)
						sum = sum + ((*pMap++) << j);

					saveTo[index + len++ + 4] = (byte)sum;
				}
			}

			used = len + 4;
			
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)len), 0, saveTo, index, 2);
			Buffer.BlockCopy(BitConverter.GetBytes((Int16)stride), 0, saveTo, index + 2, 2);
		}

		/// <summary>
		/// Encodes into saveTo from index with room for length - index bytes; used is the number of
		/// JPEG bytes written.
		/// </summary>
		private void SaveJpeg(Bitmap bmp, ImageCodecInfo encoder, long quality, byte[] saveTo, int index, int length, out int used) {
			// Encoder parameters
			EncoderParameter pQuality = new EncoderParameter(global::System.Drawing.Imaging.Encoder.Quality, quality);
			MemoryStream m = new MemoryStream(saveTo, index, length - index);
			EncoderParameters encoderParameters = new EncoderParameters(1);
			encoderParameters.Param[0] = pQuality;

			long pos = m.Position;
			try {
				bmp.Save(m, encoder, encoderParameters);
				used = (int)(m.Position - pos);
			} finally {
				encoderParameters.Dispose();
				pQuality.Dispose();
			}
		}

		/// <summary>
		/// Returns null when no installed encoder has the given MIME type.
		/// </summary>
		private static ImageCodecInfo GetEncoderInfo(string mimeType) {
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();

			for (int j = 0; j < encoders.Length; j++) {
				if (encoders[j].MimeType == mimeType) {
					return encoders[j];
				}
			}
			return null;
		}
	}
}
