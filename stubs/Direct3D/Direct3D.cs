// Stand-in for Managed DirectX Direct3D (Microsoft.DirectX.Direct3D): only the members ScreenView calls.
// Surfaces are GDI+ bitmaps; Present draws the back buffer onto the device window with GDI+.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public enum Format { X8R8G8B8 }
	public enum SwapEffect { Discard, Flip, Copy }
	public enum PresentInterval { Default, One, Immediate }
	[Flags] public enum PresentFlag { None = 0, Video = 16 }
	[Flags] public enum CreateFlags { PureDevice = 16, SoftwareVertexProcessing = 32, HardwareVertexProcessing = 64, MultiThreaded = 4, DisableDriverManagement = 256 }
	public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }
	public enum Pool { Default, Managed, SystemMemory }
	[Flags] public enum LockFlags { None = 0, Discard = 8192 }
	[Flags] public enum ClearFlags { Target = 1 }
	public enum BackBufferType { Mono }
	public enum TextureFilter { None, Point, Linear }

	public class DeviceLostException : Exception { }
	public class DeviceNotResetException : Exception { }

	public class PresentParameters
	{
		public Format BackBufferFormat;
		public bool Windowed;
		public Control DeviceWindow;
		public SwapEffect SwapEffect;
		public int BackBufferWidth;
		public int BackBufferHeight;
		public PresentInterval PresentationInterval;
		public PresentFlag PresentFlag;
	}

	public struct SurfaceDescription
	{
		public int Width;
		public int Height;
	}

	public class Surface : IDisposable
	{
		internal Bitmap Bitmap;
		private BitmapData mLocked;
		private bool mShared;

		internal Surface(Bitmap aShared)
		{
			Bitmap = aShared;
			mShared = true;
		}

		internal Surface(int aWidth, int aHeight)
		{
			Bitmap = new Bitmap(Math.Max(aWidth, 1), Math.Max(aHeight, 1), PixelFormat.Format32bppRgb);
		}

		public SurfaceDescription Description
		{
			get { SurfaceDescription d; d.Width = Bitmap.Width; d.Height = Bitmap.Height; return d; }
		}

		public GraphicsStream LockRectangle(LockFlags aFlags, out int aPitch)
		{
			mLocked = Bitmap.LockBits(new Rectangle(Point.Empty, Bitmap.Size), ImageLockMode.ReadWrite, Bitmap.PixelFormat);
			aPitch = mLocked.Stride;
			return new GraphicsStream(mLocked.Scan0);
		}

		public void UnlockRectangle()
		{
			if (mLocked != null) Bitmap.UnlockBits(mLocked);
			mLocked = null;
		}

		public void Dispose()
		{
			UnlockRectangle();
			if (!mShared) Bitmap.Dispose();
		}
	}

	public class Device : IDisposable
	{
		private PresentParameters mParams;
		private Control mWindow;
		private Surface mBackBuffer;

		public event EventHandler DeviceLost;
		public event CancelEventHandler DeviceResizing;

		public Device(int aAdapter, DeviceType aType, Control aRenderWindow, CreateFlags aFlags, params PresentParameters[] aParams)
		{
			mWindow = aRenderWindow;
			Reset(aParams);
			mWindow.Resize += delegate
			{
				CancelEventArgs e = new CancelEventArgs();
				if (DeviceResizing != null) DeviceResizing(this, e);
				if (e.Cancel) return;
				mParams.BackBufferWidth = mWindow.ClientSize.Width;
				mParams.BackBufferHeight = mWindow.ClientSize.Height;
				Reset(mParams);
			};
		}

		public void Reset(params PresentParameters[] aParams)
		{
			mParams = aParams[0];
			if (mBackBuffer != null) mBackBuffer.Dispose();
			mBackBuffer = new Surface(mParams.BackBufferWidth, mParams.BackBufferHeight);
		}

		public bool CheckCooperativeLevel(out int aResult)
		{
			aResult = 0;
			return true;
		}

		public Surface CreateOffscreenPlainSurface(int aWidth, int aHeight, Format aFormat, Pool aPool)
		{
			return new Surface(aWidth, aHeight);
		}

		public Surface GetBackBuffer(int aSwapChain, int aIndex, BackBufferType aType)
		{
			// The caller disposes what it gets: hand out a surface sharing the back buffer's pixels.
			return new Surface(mBackBuffer.Bitmap);
		}

		public void BeginScene() { }
		public void EndScene() { }

		public void Clear(ClearFlags aFlags, Color aColor, float aZ, int aStencil)
		{
			using (Graphics g = Graphics.FromImage(mBackBuffer.Bitmap)) g.Clear(aColor);
		}

		// The destination rectangle holds left, top, right, bottom (the caller stores right and bottom in Width and Height).
		public void StretchRectangle(Surface aSource, Rectangle aSourceRect, Surface aDest, Rectangle aDestRect, TextureFilter aFilter)
		{
			using (Graphics g = Graphics.FromImage(aDest.Bitmap))
			{
				g.InterpolationMode = aFilter == TextureFilter.Linear ? InterpolationMode.Bilinear : InterpolationMode.NearestNeighbor;
				g.DrawImage(aSource.Bitmap, Rectangle.FromLTRB(aDestRect.X, aDestRect.Y, aDestRect.Width, aDestRect.Height), aSourceRect, GraphicsUnit.Pixel);
			}
		}

		public void Present()
		{
			if (mWindow == null || mWindow.IsDisposed || !mWindow.IsHandleCreated) return;
			Bitmap frame = (Bitmap)mBackBuffer.Bitmap.Clone();
			MethodInvoker paint = delegate
			{
				using (frame)
				using (Graphics g = mWindow.CreateGraphics())
				{
					g.DrawImage(frame, mWindow.ClientRectangle);
				}
			};
			if (mWindow.InvokeRequired) mWindow.BeginInvoke(paint);
			else paint();
		}

		public void Dispose()
		{
			if (mBackBuffer != null) mBackBuffer.Dispose();
			mBackBuffer = null;
		}
	}
}
