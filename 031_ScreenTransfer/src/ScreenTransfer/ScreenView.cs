using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ScreenTransfer
{
	/// <summary>
	/// Describes the screen view which shows a remote controlled computer's screen
	/// </summary>
	public class ScreenView : Panel
	{
		/// <summary>
		/// Gets wether this module can use the Invoke method on a InputControler
		/// object.
		/// </summary>
		public bool CanInvoke { get { return mCanInvoke; } }
		bool mCanInvoke = true;

		/// <summary>
		/// Initializes a new instance of ReceiverView class.
		/// </summary>
		public ScreenView()
		{
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Screen view object initializing");
			
			// Is empty?
			this.mEmpty = true;

			// Events can be called
			this.mCanInvoke = true;

			// Create collection
			this.mInput = new List<Input.INPUT>();
			
			// Hook input events
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Hook window events");
			this.LostFocus += new EventHandler(this.InputControler_LostFocus);
			this.KeyDown += new KeyEventHandler(this.ScreenView_KeyDown);
			this.KeyUp += new KeyEventHandler(this.ScreenView_KeyUp);
			this.MouseClick += new MouseEventHandler(this.ScreenView_MouseClick);
			this.MouseMove += new MouseEventHandler(this.ScreenView_MouseMove);
			this.MouseDown += new MouseEventHandler(this.ScreenView_MouseDown);
			this.MouseUp += new MouseEventHandler(this.ScreenView_MouseUp);
			this.MouseWheel += new MouseEventHandler(this.ScreenView_MouseWheel);

			// Device association sync
			this.mSurfaceSync = "ScreeView.Image.Sync";

			// Image and view sizes
			this.mImageSize = new Size(0, 0);
			this.mViewSize = new Size(0, 0);
			this.mScreenViewRect = new Rectangle(0, 0, 0, 0);

			// Lock for the D3D device
			this.mDeviceLock = "DirectX device LOCK";

			// No trace
			this.mDebugTrace = false;
			// Capturing for inputs
			this.mCaptureInputs = false;
			// Set input time-out time
			this.mInputTimeOut = DateTime.Now;
			// Mouse location
			this.mOldMouseLocation = new Point(0, 0);
			
			// Set black screen
			this.BackColor = Color.Black;
			
			// Initialize form
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Initialize form controls");
			this.InitializeComponent();

			// No Direct3D
			this.mSurfaces = null;
			this.mActiveSurface = 0;
			// Not failed
			this.mFail = false;
			// Device
			this.device = null;
			// Create device
			InitializeDirect3D();
			
			// Cursor
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Create bitmap for cursor");
			this.CursorBitmap = new Bitmap(this.imageList.Images[0]);
		}

		/// <summary>
		/// Initializes the Direct3D device
		/// </summary>
		private void InitializeDirect3D()
		{
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Initialize Direct3D");
			// No surface
			this.mSurfaces = null;
			// No widgets
			this.mPictureBoxFallback = null;
			this.mFallbackLabel = null;
			// Fill in presentation parameters
			this.params_ = new PresentParameters();
			this.params_.BackBufferFormat = Format.X8R8G8B8;
			this.params_.Windowed = true;
			this.params_.DeviceWindow = this;
			this.params_.SwapEffect = SwapEffect.Flip;
			this.params_.BackBufferWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
			this.params_.BackBufferHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
			this.params_.PresentationInterval = PresentInterval.One;
			this.params_.PresentFlag = PresentFlag.Video;
			// Do not reset device
			this.mDeviceWasReset = false;

			// Flags to try
			CreateFlags[] flags = new CreateFlags[]
			{ 
				CreateFlags.HardwareVertexProcessing | CreateFlags.PureDevice |
				CreateFlags.MultiThreaded,
				CreateFlags.HardwareVertexProcessing | CreateFlags.MultiThreaded,
				CreateFlags.HardwareVertexProcessing,
				CreateFlags.SoftwareVertexProcessing | CreateFlags.MultiThreaded,
				CreateFlags.SoftwareVertexProcessing,
				CreateFlags.SoftwareVertexProcessing | CreateFlags.MultiThreaded,
				CreateFlags.SoftwareVertexProcessing,
				CreateFlags.SoftwareVertexProcessing | CreateFlags.MultiThreaded,
				CreateFlags.SoftwareVertexProcessing,
				CreateFlags.DisableDriverManagement | CreateFlags.MultiThreaded,
				CreateFlags.DisableDriverManagement
			};

			// Types to try
			DeviceType[] types = new DeviceType[]
			{
				DeviceType.Hardware,
				DeviceType.Hardware,
				DeviceType.Hardware,
				DeviceType.Hardware,
				DeviceType.Hardware,
				DeviceType.Software,
				DeviceType.Software,
				DeviceType.Reference,
				DeviceType.Reference,
				DeviceType.Reference,
				DeviceType.Reference
			};

			// Create device
			this.mFail = true;
			for (int i=0 ; i<flags.Length ; i++)
			{
				try
				{
					// Open D3D device
					this.device = new Device
						(0, types[i], this, flags[i], this.params_);
					this.mFail = false;
				}
				catch (Exception)
				{
					continue;
				}
				break;
			}
			// Create fallback picture box?
			if (this.mFail)
			{
				Logger.LoggerClient.Log.LogInformation("Screen_Client", "Could not open D3D device!");
				// Set last update time
				this.mLastPictureBoxUpdate = DateTime.MinValue;
				// Fill in fallback picture box
				this.mPictureBoxFallback = new PictureBox();
				this.mPictureBoxFallback.Anchor =
					AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				this.mPictureBoxFallback.BackColor = Color.Black;
				this.mPictureBoxFallback.Location = new System.Drawing.Point(0, 0);
				this.mPictureBoxFallback.Name = "mPicBuffer";
				this.mPictureBoxFallback.Size = this.Size;
				this.mPictureBoxFallback.SizeMode = PictureBoxSizeMode.Zoom;
				this.mPictureBoxFallback.Paint +=
					new PaintEventHandler(FallbackPictureBox_Paint);
				// Fallback text label
				this.mFallbackLabel = new Label();
				this.mFallbackLabel.BackColor = Color.Black;
				this.mFallbackLabel.ForeColor = Color.Red;
				this.mFallbackLabel.Location = new System.Drawing.Point(10, 10);
				this.mFallbackLabel.AutoSize = true;
				this.mFallbackLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				this.mFallbackLabel.Font =
					new System.Drawing.Font(FontFamily.GenericSansSerif, 14.0F, FontStyle.Bold);
				this.mFallbackLabel.Text =
					"Direct3D problem! Please update your display drivers and DirectX.";
				this.mFallbackLabel.Visible = false;
				// Display label
				this.Controls.Add(this.mPictureBoxFallback);
				this.Controls.Add(this.mFallbackLabel);
				this.mFallbackLabel.BringToFront();
				return;
			}

			// Hook device events
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Hook D3D device events");
			this.device.DeviceLost += new EventHandler(this.device_DeviceLost);
			this.device.DeviceResizing += new CancelEventHandler(this.device_DeviceResizing);
		}

		private void fallbackPanel_Paint(Graphics graphics, string text, System.Drawing.Font font, Color color, Point position)
	    {
			graphics.DrawString(
				text,
				font,
				new SolidBrush(Color.Black),
				new Point(position.X + 1, position.Y + 1));
			graphics.DrawString(
				text,
				font,
				new SolidBrush(color),
				position);
		}

		private void FallbackPictureBox_Paint(object sender, PaintEventArgs e)
		{
			fallbackPanel_Paint(e.Graphics,
				"Direct3D problem! Please update your display drivers and DirectX.",
				this.mFallbackLabel.Font,
				Color.Red,
				new Point(10, 10));
		}

		private void device_DeviceResizing(object sender, CancelEventArgs e)
		{
			e.Cancel = true;
			this.params_.BackBufferWidth = this.Size.Width;
			this.params_.BackBufferHeight = this.Size.Height;
			this.mDeviceWasReset = true;
			this.Invalidate();
		}

		private void device_DeviceLost(object sender, EventArgs e)
		{
			lock (this.mSurfaceSync)
			{
				this.DeleteSurface();
			}
		}

		private void DeleteSurface()
		{
			if (this.mSurfaces != null)
			{
				for (int i=0 ; i<this.mSurfaces.Length ; i++)
				{
					try { this.mSurfaces[i].Dispose(); } catch (Exception) { }
				}
			}
			this.mSurfaces = null;
		}

		private void CreateSurface()
		{
			lock (this.mSurfaceSync)
			{
				Logger.LoggerClient.Log.LogInformation("Screen_Client", "Create offscreen plain surface");
				this.DeleteSurface();
				this.mSurfaces = new Surface[2];
				this.mSurfaces[0] = this.device.CreateOffscreenPlainSurface(
						  this.mImageSizeNow.Width,
						  this.mImageSizeNow.Height,
						  Format.X8R8G8B8,
						  Pool.Default);
				this.mSurfaces[1] = this.device.CreateOffscreenPlainSurface(
						  this.mImageSizeNow.Width,
						  this.mImageSizeNow.Height,
						  Format.X8R8G8B8,
						  Pool.Default);
			}
		}

		/// <summary>
		/// Gets or sets the bitmap size (width,height)
		/// </summary>
		public Size ImageSize
		{
			get { return this.mImageSizeNow; }
			set
			{
				lock(this.mDeviceLock)
				{
					lock (this.mSurfaceSync)
					{
						this.mImageSizeNow = value;
						this.DeleteSurface();
					}
				}
			}
		}

		private Rectangle CalculateScreenViewRect(Size aView, Size aImage)
		{
			if (aView == this.mViewSize && aImage == this.mImageSize)
			{
				return this.mScreenViewRect;
			}

			double viewAspect= ((double)aView.Width /(double)aView.Height);
			double imageAspect = ((double)aImage.Width / (double)aImage.Height);

			if (viewAspect > imageAspect)
			{
				this.mScreenViewRect .Y= 0;
				this.mScreenViewRect.Height = aView.Height;
				this.mScreenViewRect.Width = (int)((double)aView.Height * imageAspect);
				this.mScreenViewRect.X = (int)((double)aView.Width / 2.0 - (double)this.mScreenViewRect.Width / 2.0);
				this.mScreenViewRect.Width = this.mScreenViewRect.Width + (int)this.mScreenViewRect.X;
			}
			else
			{
				this.mScreenViewRect.X = 0;
				this.mScreenViewRect.Width = aView.Width;
				this.mScreenViewRect.Height = (int)((double)aView.Width * (1.0 / imageAspect));
				this.mScreenViewRect.Y = (int)((double)aView.Height / 2.0 - (double)this.mScreenViewRect.Height / 2.0);
				this.mScreenViewRect.Height = this.mScreenViewRect.Height + (int)this.mScreenViewRect.Y;
			}

			this.mViewSize = aView;
			this.mImageSize = aImage;

			return this.mScreenViewRect;
		}

		private void ResetDevice()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new ResetDeviceHandler(ResetDevice));
				return;
			}
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Reset device!");
			device_DeviceLost(null, null);
			this.device.Reset(this.params_);
			this.mDeviceWasReset = false;
		}

		private Surface GetSurface()
		{
			Surface surface = null;
			lock(this.mSurfaceSync)
			{
				// Re generate the surface if it has been lost
				if (this.mSurfaces == null)
				{
					if (this.mImageSizeNow.Height == 0
						&& this.mImageSizeNow.Width == 0)
					{
						return null;
					}
					try
					{
						this.CreateSurface();
					}
					catch (Exception)
					{
						Trace.WriteLine("ScreenView.Render(): Surface create failed");
						return null;
					}
				}
				if (this.mSurfaces != null)
				{
					surface = this.mSurfaces[this.mActiveSurface];
				}
			}
			return surface;
		}

		private void SwitchSurface()
		{
			lock(this.mSurfaceSync)
			{
				this.mActiveSurface = ((this.mActiveSurface + 1) % 2);
			}
		}

		private void VerifyDevice()
		{
			if (mFail)
			{
				return;
			}

			int code = 0;
			lock (this.mDeviceLock)
			{
				// Check cooperative level
				try
				{
					code = 0;
					if (!this.mDeviceWasReset)
					{
						this.device.CheckCooperativeLevel(out code);
						if (code == -2005530519)
						{
							this.mDeviceWasReset = true;
						}
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine("ScreenView.Render(): CheckCooperativeLevel failed.");
					Trace.WriteLine("ScreenView.Render(): " + ex.Message + ": " + ex.StackTrace);
				}

				// Reset device
				try
				{
					if (this.mDeviceWasReset)
					{
						this.ResetDevice();
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine("ScreenView.Render(): Device reset failed");
					Trace.WriteLine("ScreenView.Render(): " + ex.Message + ": " + ex.StackTrace);
					return;
				}
			}
		}

		/// <summary>
		/// Renders the given bitmap to the render area
		/// (does not reset the issued events so bitmap is always drawn with pictureBox)
		/// </summary>
		public unsafe void Render(Bitmap bmp)
		{
			// If the control is empty, just discard
			if (this.mEmpty)
				return;

			// Use the fallback rendering mechanisms and return?
			if (this.mFail)
			{
				RenderUsingIntermediary(bmp);
				return;
			}
			
			// Check if we need to reset the device
			VerifyDevice();

			// Get pointer to back buffer
			Surface s = null;
			lock (this.mSurfaceSync)
			{
				SwitchSurface();
				s = GetSurface();
			}
			try
			{
				lock (s)
				{
					// lock rectangle of Direct3D back buffer to get pointer
					GraphicsStream stream = null;
					int pitch = 0;
					try
					{
						stream = s.LockRectangle(LockFlags.Discard, out pitch);
					}
					catch (NullReferenceException)
					{
						Trace.WriteLine("ScreenView.Render(): Surface lock failed");
						return;
					}
					IntPtr data = stream.InternalData;

					// Check
					if (data == IntPtr.Zero)
					{
						Trace.WriteLine("ScreenView.Render(): Surface has been lost");
						this.CreateSurface();
						return;
					}

					// Lock
					System.Drawing.Imaging.BitmapData l = null;
					try
					{
						l = bmp.LockBits(new Rectangle(new Point(0, 0), bmp.Size),
							System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);
						IntPtr sourceData = l.Scan0;

						// Direct copy
						unsafe
						{
							byte* d = (byte*)((void*)data);
							byte* s_ = (byte*)((void*)sourceData);
							for (int i = 0; i < l.Height; ++i)
							{
								Common.MemCpy.Invoke((void*)(d + i * pitch), (void*)(s_ + i * l.Stride), l.Width * 4);
							}
						}

						// Unlock
						bmp.UnlockBits(l); l = null;
					}
					catch (Exception)
					{
						try
						{
							Trace.WriteLine("ScreenView.Render(): Render data copy failed");
							if (l != null)
							{
								bmp.UnlockBits(l);
							}
						}
						catch (Exception)
						{
							Trace.WriteLine("ScreenView.Render(): Screen bitmap unlock failed");
						}
						return;
					}

					// Unlock rectangle
					s.UnlockRectangle();
				}
				// Output to back buffer
				this.RenderViewport();
			}
			catch (Microsoft.DirectX.Direct3D.DeviceLostException)
			{
				Trace.WriteLine("ScreenView.Render(): Device lost at viewport update");
			}
			catch (Microsoft.DirectX.Direct3D.DeviceNotResetException)
			{
				Trace.WriteLine("ScreenView.Render(): Device is not reset");
			}
			catch (Exception ex)
			{
				Trace.WriteLine("ScreenView.Render(): " + ex.Message);
			}
		}

		/// <summary>
		/// Render active buffer surface to backbuffer
		/// </summary>
		private void RenderViewport()
		{
			// If the control is empty, just discard
			if (this.mEmpty)
				return;

			// Check if we need to reset the device
			VerifyDevice();

			Rectangle screenSize;
			Rectangle imageSize;
			lock(this.mDeviceLock)
			{
				try
				{
					// Get surface
					Surface sourceSurface = GetSurface();
					// No surface
					if (sourceSurface == null)
					{
						this.device.BeginScene();
						this.device.Clear(ClearFlags.Target, Color.Black, 0.0f, 0);
						this.device.EndScene();
						this.device.Present();
						return;
					}

					lock (sourceSurface)
					{
						imageSize = new Rectangle(0, 0,
							sourceSurface.Description.Width,
							sourceSurface.Description.Height);

						this.device.BeginScene();
						this.device.Clear(ClearFlags.Target, Color.Black, 0.0f, 0);
						Surface backbuffer = this.device.GetBackBuffer(0, 0, BackBufferType.Mono);
						screenSize = CalculateScreenViewRect(
							new Size(backbuffer.Description.Width,
								backbuffer.Description.Height),
							new Size(imageSize.Width, imageSize.Height));


						this.device.StretchRectangle(
						  sourceSurface,
						  imageSize,
						  backbuffer,
						  screenSize,
						  TextureFilter.Linear);

						this.device.EndScene();
						this.device.Present();
						backbuffer.Dispose();
					}
				}
				catch (Microsoft.DirectX.Direct3D.DeviceLostException)
				{
					Trace.WriteLine("ScreenView.Render(): Device lost at viewport update");
				}
				catch (Microsoft.DirectX.Direct3D.DeviceNotResetException)
				{
					Trace.WriteLine("ScreenView.Render(): Device is not reset");
				}
				catch (Exception ex)
				{
					Trace.WriteLine("ScreenView.Render(): " + ex.Message);
				}
			}
		}

		// For timing purposes
		private void RenderUsingIntermediary(Bitmap bmp)
		{
			if (this.mPictureBoxFallback == null)
			{
				return;
			}

			// Limit to 1 FPS
			DateTime timenow = DateTime.Now;
			if ((timenow - this.mLastPictureBoxUpdate).TotalMilliseconds < 1 * 1000)
			{
				return;
			}
			this.mLastPictureBoxUpdate = timenow;

			// Update image
			this.mPictureBoxFallback.Image = new Bitmap(bmp);
			this.mPictureBoxFallback.Refresh();
			this.mPictureBoxFallback.Invalidate();
		}

		/// <summary>
		/// Paints the screen view
		/// </summary>
		/// <param name="pe">Ignored</param>
		protected override void OnPaint(PaintEventArgs pe)
		{
			if (!Monitor.TryEnter(this.mDeviceLock))
				return;

			try {
				if (mFail)
				{
					base.OnPaint(pe);
					return;
				}

				if (device == null)
				{ return; }

				RenderViewport();
			}
			catch (Exception)
			{
			}
			finally
			{
				Monitor.Exit(this.mDeviceLock);
			}
		}

		/// <summary>
		/// Does nothing, we draw ourselves
		/// </summary>
		/// <param name="pevent"></param>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		/// <summary>
		/// Gets or sets the size mode for this control.
		/// </summary>
		public PictureBoxSizeMode SizeMode
		{
			get
			{
				return PictureBoxSizeMode.Zoom;
			}
			set { }
		}

		/// <summary>
		/// Invokes exit process
		/// </summary>
		public void GetOut()
		{
			// Make this window to stop accepting input
			this.mCanInvoke = false;

			// Invoke
			if (this.OnScreenViewDisposing != null)
			{ this.OnScreenViewDisposing(); }
		}

		/// <summary>
		/// Disposes this object
		/// </summary>
		/// <param name="disposing">Given from .Net framework</param>
		protected override void Dispose(bool disposing)
		{
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Disposing...");
			// Unhook controller events
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Unhook window events");
			this.LostFocus -= new EventHandler(this.InputControler_LostFocus);
			this.KeyDown -= new KeyEventHandler(this.ScreenView_KeyDown);
			this.KeyUp -= new KeyEventHandler(this.ScreenView_KeyUp);
			this.MouseClick -= new MouseEventHandler(this.ScreenView_MouseClick);
			this.MouseMove -= new MouseEventHandler(this.ScreenView_MouseMove);
			this.MouseDown -= new MouseEventHandler(this.ScreenView_MouseDown);
			this.MouseUp -= new MouseEventHandler(this.ScreenView_MouseUp);
			this.MouseWheel -= new MouseEventHandler(this.ScreenView_MouseWheel);
			// Inform client module of disposal
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Inform screentransfer client of disposal");
			this.GetOut();
			
			// Dispose form
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Dispose form components");
			this.mComponents.Dispose();
			this.mComponents = null;

			// Dispose cursor
			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Dispose cursor bitmap");
			this.CursorBitmap.Dispose();
			this.CursorBitmap = null;

			// Dispose device
			if (device != null)
			{
				// Unhook device events
				Logger.LoggerClient.Log.LogInformation("Screen_Client", "Unhook device events");
				device.DeviceLost -= new EventHandler(this.device_DeviceLost);
				device.DeviceResizing -= new CancelEventHandler(this.device_DeviceResizing);
				// Dispose
				Logger.LoggerClient.Log.LogInformation("Screen_Client", "Dispose D3D device");
				device.Dispose();
				device = null;
			}

			Logger.LoggerClient.Log.LogInformation("Screen_Client", "Call base.Dispose(" + disposing + ")");
			base.Dispose(disposing);
		}

		/// <summary>
		/// Treats every key as an input key.
		/// </summary>
		/// <param name="keyData">Data to be validated</param>
		/// <returns>Always true</returns>
		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}
		
		//Veri is empty?
		private bool mEmpty = false;

		/// <summary>
		/// If input by mouse and keyboard is captured to the host
		/// screen and emulated events are send instead
		/// </summary>
		/// <remarks>This sets as well if this view receives input events
		/// or doesn't (can be used to disable control when performing search
		/// over the net)</remarks>
		public bool CaptureInputs
		{
			get { return mCaptureInputs; }
			set
			{
				if (mCaptureInputs != value)
				{ GetInputs(); }
				mCaptureInputs = value;
			}
		}

		/// <summary>
		/// If debug trace is enabled
		/// </summary>
		public bool DebugTrace
		{
			get { return mDebugTrace; }
			set { mDebugTrace = value; }
		}

		/// <summary>
		/// Gets the captured input
		/// </summary>
		/// <returns>Original Windows.Forms.KeyEventArgs and MouseEventArgs objects
		/// wrapped in an object</returns>
		public Input.INPUT[] GetInputs()
		{
			Input.INPUT[] retobj;
			lock (mInput)
			{
				lock (mInput)
				{
					retobj = new Input.INPUT[mInput.Count];
					mInput.CopyTo(retobj);
					mInput.Clear();
				}
			}
			return retobj;
		}

		// Calculates the real control size
		private Point GetRealPoint(Point aPoint)
		{
			if (this.Width == 0 || this.Height == 0 ||
				this.mImageSizeNow.Width == 0 || this.mImageSizeNow.Height == 0)
			{
				return aPoint;
			}

			double imageAspect = ((double)this.mImageSizeNow.Width /(double)this.mImageSizeNow.Height);
			double viewAspect= ((double)this.Width /(double)this.Height);
			double realx = aPoint.X;
			double realy = aPoint.Y;

			if (imageAspect > viewAspect)
			{
				// Width is right, calculate y offsets

				// Adjust to window size
				double ratio = ((double)this.mImageSizeNow.Width / (double)this.Width);
				realx *= ratio;

				// Calculate margins
				double yMultiple = (double)this.Width / (double)this.mImageSizeNow.Width;
				double theHeight = yMultiple * this.mImageSizeNow.Height;
				double marginSpace = this.Height - theHeight;
				marginSpace = marginSpace / 2.0;
				realy -= marginSpace;

				// Calculate real position
				realy /= yMultiple;

			} else {
				// Width is left, calculate x offsets

				// Adjust to window size
				double ratio = ((double)this.mImageSizeNow.Height / (double)this.Height);
				realy *= ratio;

				// Calculate margins
				double xMultiple = (double)this.Height / (double)this.mImageSizeNow.Height;
				double theWidth = xMultiple * this.mImageSizeNow.Width;
				double marginSpace = this.Width - theWidth;
				marginSpace = marginSpace / 2.0;
				realx -= marginSpace;

				// Calculate real position
				realx /= xMultiple;
			}
			
			// Return real
			return new Point((int)realx, (int)realy);
		}

		private bool CheckMouseRejection(Point mouseLocation)
		{
			// Check
			if (!mCaptureInputs)
			{ return true; }

			Size mySize = this.Size;

			// Clip to our size
			if (mouseLocation.X < 0 || mouseLocation.X > mySize.Width ||
				mouseLocation.Y < 0 || mouseLocation.Y > mySize.Height)
			{ return true; }

			return false;
		}

		private void CaptureInput(int msg, MouseEventArgs e, int data)
		{
			// Capture input?
			if (!mCaptureInputs)
			{ return; }

			lock(mInput)
			{
				lock (mInput)
				{
					Input.INPUT inp = new Input.INPUT();
					Point xyp = GetRealPoint(e.Location);
					// Add mouse data
					inp.type = Input.INPUT_MOUSE;
					inp.mi.dx = xyp.X;
					inp.mi.dy = xyp.Y;
					inp.mi.dwExtraInfo = 0x52 << 8 | 0x4D;
					inp.mi.time = 0;
					inp.mi.mouseData = data;
					inp.mi.dwFlags = msg | Input.MOUSEEVENTF_ABSOLUTE;
					mInput.Add(inp);
				}
			}
		}

		private void CaptureInput(int msg)
		{
			try
			{
				// Capture input?
				if (!mCaptureInputs)
				{ return; }

				lock (mInput)
				{
					lock (mInput)
					{
						Input.INPUT inp = new Input.INPUT();
						// Add special event
						inp.type = 3 + msg;
						mInput.Add(inp);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		private void CaptureInput(int msg, KeyEventArgs e)
		{
			// Capture input?
			if (!mCaptureInputs)
			{ return; }

			lock (mInput)
			{
				lock (mInput)
				{
					Input.INPUT inp = new Input.INPUT();
					// Add key data
					inp.type = Input.INPUT_KEYBOARD;
					inp.ki.wVk = (ushort)e.KeyValue;
					inp.ki.wScan = 0;
					inp.ki.time = 0;
					inp.ki.dwExtraInfo = 0;
					inp.ki.dwFlags = msg;
					mInput.Add(inp);
				}
			}
		}

		private void ScreenView_MouseClick(object sender, MouseEventArgs e)
		{
			// Set focus to the control if it is not focused by mouse clicking
			if (!this.Focused)
			{
				this.Focus();
			}
		}

		private void ScreenView_MouseWheel(object sender, MouseEventArgs e)
		{
			int msg = Input.MOUSEEVENTF_WHEEL;
			this.CaptureInput(msg, e, e.Delta);
		}

		private void ScreenView_MouseUp(object sender, MouseEventArgs e)
		{
			int btn = 0;
			int msg;
			switch(e.Button)
			{
				case MouseButtons.Left: msg = Input.MOUSEEVENTF_LEFTUP; break;
				case MouseButtons.Right: msg = Input.MOUSEEVENTF_RIGHTUP; break;
				case MouseButtons.Middle: msg = Input.MOUSEEVENTF_MIDDLEUP; break;
				case MouseButtons.XButton1: btn = 1; msg = Input.MOUSEEVENTF_XUP; break;
				case MouseButtons.XButton2: btn = 2; msg = Input.MOUSEEVENTF_XUP; break;
				default: return;
			}
			this.CaptureInput(msg, e, btn);
		}

		private void ScreenView_MouseDown(object sender, MouseEventArgs e)
		{
			int btn =0;
			int msg;
			switch (e.Button)
			{
				case MouseButtons.Left: msg = Input.MOUSEEVENTF_LEFTDOWN; break;
				case MouseButtons.Right: msg = Input.MOUSEEVENTF_RIGHTDOWN; break;
				case MouseButtons.Middle: msg = Input.MOUSEEVENTF_MIDDLEDOWN; break;
				case MouseButtons.XButton1: btn = 1; msg = Input.MOUSEEVENTF_XDOWN; break;
				case MouseButtons.XButton2: btn = 2; msg = Input.MOUSEEVENTF_XDOWN; break;
				default: return;
			}
			this.CaptureInput(msg, e, btn);
		}

		private void ScreenView_MouseMove(object sender, MouseEventArgs e)
		{
			if (CheckMouseRejection(e.Location))
			{
				return;
			}

			DateTime timenow = DateTime.Now;

			// Avoid overlapped mouse events
			if (e.Location != this.mOldMouseLocation)
			{
				// Avoid too fast mouse events for accessing link
				if ((timenow - mInputTimeOut).TotalMilliseconds > 50)
				{
					this.mInputTimeOut = timenow;
					this.mOldMouseLocation = e.Location;
					this.CaptureInput(Input.MOUSEEVENTF_MOVE, e, 0);
				}
			}
		}

		private void ScreenView_KeyUp(object sender, KeyEventArgs e)
		{
			this.CaptureInput(Input.KEYEVENTF_KEYUP, e);
		}

		private void ScreenView_KeyDown(object sender, KeyEventArgs e)
		{
			if (mDebugTrace)
			{ Trace.WriteLine(e.KeyValue.ToString()); }
			this.CaptureInput(0, e);
		}

		private void InputControler_LostFocus(object sender, EventArgs e)
		{
			// Release all keys and buttons
			this.CaptureInput(1);
		}

		/// <summary>
		/// Initialize components
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager
				(typeof(ScreenView));
			
			this.mComponents = new System.ComponentModel.Container();
			this.imageList = new System.Windows.Forms.ImageList(this.mComponents);
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ImageStream =
				((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "mouse.png");
			// 
			// ScreenView
			// 
			this.SizeChanged += new EventHandler(this.ScreenView_ResizeEnd);
			this.ResumeLayout(false);
		}

		// Changeh when control has no size
		private void ScreenView_ResizeEnd(object sender, EventArgs e)
		{
			this.mEmpty = this.Size.IsEmpty;
		}

		// Drawable surface
		private Surface[] mSurfaces;
		// Active surface index
		private int mActiveSurface;
		//fail
		private bool mFail;
		/// <summary>
		/// Synchronization object for associating device
		/// </summary>
		private string mSurfaceSync;
		// Device lost handler state
		private bool mDeviceWasReset;
		// Direct3D device
		private Device device;

		// Renders using PictureBox control instead of D3D,
		// in this case image will be rendered with pictureBox
		private PictureBox mPictureBoxFallback;
		private Label mFallbackLabel;
		// For timing
		private DateTime mLastPictureBoxUpdate;
		// Input capture
		private bool mCaptureInputs;
		// Keep time-outs which don't create too much mouse events
		private DateTime mInputTimeOut;
		private Point mOldMouseLocation;

		// Shows the user the exact mouse location
		public Bitmap CursorBitmap = null;
		// Presentation parameters
		PresentParameters params_;

		// List events
		List<Input.INPUT> mInput = null;

		//Render size has change
		private Size mImageSizeNow;
		private Size mImageSize;
		private Size mViewSize;
		private Rectangle mScreenViewRect;

		// Debug
		private bool mDebugTrace = false;

		// Global bitmap rendering synchronization object
		string mDeviceLock = null;
		
		// Invoke method
		delegate void ResetDeviceHandler();

		/// <summary>
		/// Delegate for the OnScreenViewDisposing event.
		/// </summary>
		public delegate void delegateScreenViewDisposing();

		/// <summary>
		/// Delegate instance to implement the logic for the
		/// OnScreenViewDisposing event.
		/// </summary>
		public event delegateScreenViewDisposing OnScreenViewDisposing;

		private IContainer mComponents;
		private ImageList imageList;
	}
}
