/*
 * Draws a slider thumb inside a UserControl. A picture box holds the thumb image, but while the
 * left button is held that box is hidden and the control paints the image itself at its settled
 * spot plus a drag offset. Mouse handlers on the picture box update deltaValue or deltaValueY,
 * clamp them to low/high or yLow/yHigh, and raise EventSlider with a position on a 0 to 100000
 * scale; release folds the offset into the picture box location. Initialize must run first to set
 * orientation, size, limits and the up, hover and pushed images. Two Windows Forms timers, managed
 * on the UI thread, repeat the position during a press and alternate the animation image.
 */
namespace SliderControl
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Threading;
	using System.Windows.Forms;
	
	// Args for EventSlider
	public class MyEventArgs : EventArgs
	{
		#region - constructors -
		public MyEventArgs(EventTypeSlider type)
		{
			this.type = type;
			this.parameter = 0;
		}
		
		/// <summary>
		/// The parameter carries a thumb position on the 0 to 100000 scale; the one-argument
		/// constructor leaves it at 0.
		/// </summary>
		public MyEventArgs(EventTypeSlider type, long parameter)
		{
			this.type = type;
			this.parameter = parameter;
		}
		#endregion

		#region - properties -
		public EventTypeSlider Event
		{
			get { return type; }
			set	{ type = value;	}
		}

		public long Persentage
		{
			get { return parameter; }
			set	{ parameter = value; }
		}
		#endregion

		#region - fields -
		private EventTypeSlider type;
		private long parameter;
		#endregion
	}
	
	// class for SliderButton UserControl
	public class SliderButton : UserControl
	{
		#region - events for Slider class -
		/// <summary>
		/// Every mouse, drag and timer notification goes out through OnMyEvent; handlers receive
		/// this control and a MyEventArgs.
		/// </summary>
		public event MyEventHandler EventSlider;
		#endregion

		#region - constructors -
		public SliderButton()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// None keeps Initialized false, so the first Initialize call is the one that lays out
			// size and limits.
			Type = TypeSlider.None;
			prevLocation.X = pictureBox1.Location.X;
			prevLocation.Y = pictureBox1.Location.Y;
			// These cover clicks on the control's own track area; the thumb picture box gets its
			// own handlers in InitializeComponent.
			MouseDown += new MouseEventHandler (OnMouseDown);	
			MouseUp += new MouseEventHandler(OnMouseUp);	
			DoubleClick += new EventHandler(OnMouseDoubleClick);
			ActionEnabled = true;
			// Paint3 draws the thumb only during a left drag or in slave mode.
			Paint += new PaintEventHandler(Paint3);
			animImage = null;
		}
		
		protected override void Dispose( bool disposing )
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (animationTimer != null)
				{
					animationTimer.Stop();
					animationTimer.Dispose();
					animationTimer = null;
				}
				if (moveEventTimer != null)
				{
					moveEventTimer.Stop();
					moveEventTimer.Dispose();
					moveEventTimer = null;
				}
			}
			base.Dispose (disposing);
		}
		#endregion
		
		#region - properties -
		private bool leftMouseDown 
		{
			get { return _leftMouseDown; }
			set { _leftMouseDown = value; }
		}
		#endregion
		
		#region - controled UI. Mouse support (support all events + EventSlider) -
		// Mouse support

		private Point imageMovingAreaMouseDown = new Point(0,0); 

		// Mouse "down" event for Slider Moving Area
		void OnMouseDown(Object obj, MouseEventArgs args)
		{
			// The press point lets OnMouseUp tell a click from a drag, and MouseDownPositionX
			// converts its X to the 0 to 100000 scale.
			imageMovingAreaMouseDown = new Point(args.X, args.Y);
			OnMyEvent(new MyEventArgs(EventTypeSlider.SliderMovingAreaMouseDown));
		}

		// Mouse "up" event for Slider Moving Area
		void OnMouseUp(Object obj, MouseEventArgs args)
		{
			//if mouse one-click assume as double-click it makes problem. so i make this
			if (imageMovingAreaMouseDown.X == args.X && imageMovingAreaMouseDown.Y == args.Y)
				OnMyEvent(new MyEventArgs(EventTypeSlider.SliderMovingAreaMouseUp));
		}
		// Mouse "Double click" event for Slider Moving Area
		void OnMouseDoubleClick(Object obj, EventArgs args)
		{
			OnMyEvent(new MyEventArgs(EventTypeSlider.SliderMovingAreaDoubleClick));
		}
			
		// Event raiser
		protected virtual void OnMyEvent(MyEventArgs e)
		{
			// Copying the delegate means an unsubscribe during the loop cannot null it between the
			// check and the calls.
			MyEventHandler handler = EventSlider;
			if (handler != null)
			{
				// Each handler runs on its own: one whose target is a control needing a thread
				// switch is marshalled with Invoke, and an exception from any handler is swallowed
				// so the rest still run.
				foreach (Delegate del in handler.GetInvocationList())
				{
					MyEventHandler handle = (MyEventHandler)del;
					ISynchronizeInvoke syn = handle.Target as ISynchronizeInvoke;
					try
					{
						if (syn != null && syn.InvokeRequired)
							syn.Invoke(handle, new object[]{this, e});
						else
							handle(this, e);
					}
					catch
					{
					}
				}
			}
		}
		
		/// <summary>
		/// Move timer tick: every 400 ms during a thumb press it raises eventType, which the
		/// MoveTimer setter sets to TimerMove, with the position including the uncommitted drag
		/// offset.
		/// </summary>
		private void OnMoveTimerTick(Object obj, EventArgs args)
		{
			OnMyEvent(new MyEventArgs(
				eventType,
				(Type == TypeSlider.Horizontal)? 
				GetPropertyLong(PropertyGetSlider.SliderCurrentPositionX):
				GetPropertyLong(PropertyGetSlider.SliderCurrentPositionY)));
		}

		#region - about timer for AnimateTimer -
		System.Windows.Forms.Timer animationTimer;
		/// <summary>
		/// True while animImage is shown; CreateAnimationTimer resets it to false whenever it builds a new
		/// timer.
		/// </summary>
		bool imageChange;
		/// <summary>
		/// Animation timer tick: every 600 ms it alternates between animImage and imageUp, and does
		/// nothing once AnimateTimer is false.
		/// </summary>
		private void OnAnimationTimerTick(Object obj, EventArgs args)
		{
			if (!AnimateTimer) return;
			if (imageChange == false)
			{
				SetPictureBox1Image(animImage);
				imageChange = true;
			}
			else
			{
				SetPictureBox1Image(imageUp);
				imageChange = false;
			}
		}
		#endregion
		/// <summary>
		/// When false, the thumb mouse handlers return at once, except that pictureBox1_MouseUp
		/// still stops the move timer first.
		/// </summary>
		private bool _ActionEnabled;
		// Mouse Action On/Off
		public bool ActionEnabled 
		{
			get { return _ActionEnabled; }
			set { _ActionEnabled = value; }
		}

		private bool _MoveTimer;
		// Timer for moving
		public bool MoveTimer 
		{
			get	{ return _MoveTimer; }
			// MoveTimer is read when a press starts, so changing it during a press affects only
			// the next one.
			set { _MoveTimer = value; eventType = EventTypeSlider.TimerMove; }
		} 

		private bool _AnimateTimer;
		// Timer for animate
		public bool AnimateTimer 
		{
			get	{ return _AnimateTimer; }
			set 
			{
				_AnimateTimer = value; 
				// Animation cannot start before an image is given through SetProperty
				// AnimationImageUE; the flag falls back to false and DisposeAnimationTimer restores
				// imageUp.
				if (animImage == null) _AnimateTimer = false;
				if (_AnimateTimer)
					CreateAnimationTimer();
				else
					DisposeAnimationTimer();
			}
		} 
		#endregion
		
		#region - properties -
		/// <summary>
		/// Holds the last value passed to SliderPositionX, used there to skip repeats;
		/// UpdatePictureBox1 writes the clamped pixel X here after a drag.
		/// </summary>
		private long previousPositionX = 0;
		public long PreviousPositionX {
			get { return previousPositionX; }
			set { previousPositionX = value; }
		}
		#endregion
		
		#region - customized Initialization & properties -
		// Initilize after creation button
		public void Initialize(TypeSlider type, int locationX, int locationY, int width, int height,
			Image image1, Image image2, Image image3, Image image4)
		{
			// Without the up image nothing is set, since its size defines both the thumb and the
			// control.
			if (image1 == null ) return;
			// Layout runs only on the first call; later calls just replace the images.
			if (!Initialized)
			{
				Type =  type;
				SetProperty (PropertySetSlider.Location, locationX, locationY);
				// The control is one thumb longer than the travel so the thumb fits at either end;
				// e.g. horizontal width 200 with a 20x16 image gives a 220x16 control and X limits
				// 0 to 200.
				SetProperty (PropertySetSlider.Size,
					(Type == TypeSlider.Horizontal)? width+image1.Width:image1.Width,
					(Type == TypeSlider.Horizontal)? image1.Height:height+image1.Height);
				SetProperty ((Type == TypeSlider.Horizontal)? PropertySetSlider.XLimits:PropertySetSlider.YLimits,
					0,
					(Type == TypeSlider.Horizontal)? width:height);
				SetProperty (PropertySetSlider.Visible);
				// This control is transparent
				this.Visible = true;
				SetProperty (PropertySetSlider.Transparent);
			}
			// CreateObject takes image1 as the up image, image2 as hover and image3 as pressed,
			// and sizes the picture box to image1.
			Image[] imageTable = {image1, image2, image3, image4};
			CreateObject (imageTable);
		}
		
		// sets and gets tooltip
		public string Tooltip
		{
			// The tooltip is attached to the picture box, so it appears only over the thumb.
			get { return toolTip1.GetToolTip (pictureBox1); }
			set { toolTip1.SetToolTip (pictureBox1, value); }
		}

		//Slider for SetProperty(PropertySliderButton, ...)
		public void SetProperty (PropertySetSlider property)
		{
			switch (property)
			{
				case PropertySetSlider.Visible:
					pictureBox1.Visible = true;
					break;
				case PropertySetSlider.Invisible:
					pictureBox1.Visible = false;
					break;
				case PropertySetSlider.Transparent:
					// A transparent back color requires SupportsTransparentBackColor together with
					// UserPaint; double buffering keeps Paint3's drag redraws from flickering.
					this.SetStyle (ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
						ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,true);
					this.BackColor = System.Drawing.Color.Transparent;
					break;
				case PropertySetSlider.NotTransparent:
					this.SetStyle (ControlStyles.UserPaint, true);
					this.BackColor = System.Drawing.SystemColors.Control;
					break;
				// Slave mode lets Paint3 draw the thumb on every repaint, not only while the left
				// button is held.
				case PropertySetSlider.SlaveModeOn:
					enableSliderMove = true;
					break;
				case PropertySetSlider.SlaveModeOff:
					enableSliderMove = false;
					break;
				case PropertySetSlider.SliderReset:
					previousPositionX = 0;
					SetProperty (PropertySetSlider.SliderLocation, low, yLow);
					goto case PropertySetSlider.RepositionToBackground;
				case PropertySetSlider.SliderReposition:
					SetProperty (PropertySetSlider.SliderLocation, (int)previousPositionX, GetProperty (PropertyGetSlider.SliderLocationY));
					goto case PropertySetSlider.RepositionToBackground;
				case PropertySetSlider.RepositionToBackground:
					deltaValue = 0;
					deltaValueY = 0;
					this.Invalidate();
					break;
			}
		}
		
		//Slider for SetProperty(PropertySliderButton, long)
		public void SetProperty (PropertySetSlider property, long p1)
		{
			long buf;
			switch (property)
			{
				case PropertySetSlider.SliderPositionX:
					// Values outside 0 to 100000 and a value equal to the previous one are
					// ignored.
					if (p1 < 0 || p1 > 100000L) return;
					if (p1 != previousPositionX)
						previousPositionX = p1;
					else
						return;
					// Maps the scale to pixels in long arithmetic because p1 is long; e.g. low 0,
					// high 200 and p1 50000 give 200*50000/100000 = 100.
					buf = (high - low)*p1/100000L;
					SetProperty (PropertySetSlider.SliderLocation,
						(int)buf, 
						GetProperty (PropertyGetSlider.SliderLocationY));
					break;
				// The vertical case does not skip repeats, and it invalidates the control after
				// moving.
				case PropertySetSlider.SliderPositionY:
					if (p1 < 0 || p1 > 100000L) return;
					buf = (yHigh - yLow)*p1/100000L;
					SetProperty (PropertySetSlider.SliderLocation,
						GetProperty (PropertyGetSlider.SliderLocationX), 
						(int)buf);
					this.Invalidate();
					break;
			}
		}
		
		//Slider for SetProperty(PropertySliderButton, int, int)
		public void SetProperty (PropertySetSlider property, int p1, int p2)
		{
			switch (property)
			{
				case PropertySetSlider.Location:
					this.Location = new Point (p1, p2);
					// BringToFront keeps the control above its siblings after a move.
					this.BringToFront();
					this.Invalidate();
					break;
				case PropertySetSlider.Size:
					this.Size = new Size (p1, p2);
					break;
				case PropertySetSlider.XLimits:
					low = p1;
					high = p2;
					break;
				case PropertySetSlider.YLimits:
					yLow = p1;
					yHigh = p2;
					break;
				case PropertySetSlider.SliderLocation:
					// prevLocation must follow the picture box, because DrawSlider paints from it
					// and EdgeLeft and EdgeRight measure from it.
					SetPictureBox1Location (p1, p2);
					prevLocation.X = this.pictureBox1.Location.X;
					prevLocation.Y = this.pictureBox1.Location.Y;
					break;
				case PropertySetSlider.PROGRESS_DATA:
					// Pixel p1 of a travel of p2 becomes the same share of this slider's travel.
					SetProperty (PropertySetSlider.SliderLocation,
						(p2 == 0)? low : low + (high - low)*p1/p2,
						GetProperty (PropertyGetSlider.SliderLocationY));
					break;
				// Style-only properties may also be set through this overload; p1 and p2 are
				// ignored.
				case PropertySetSlider.Visible:
				case PropertySetSlider.Invisible:
				case PropertySetSlider.Transparent:
				case PropertySetSlider.NotTransparent:
					SetProperty (property);
					break;
			}
		}
		
		//Slider for SetProperty(PropertySliderButton, int, int, int)
		public void SetProperty (PropertySetSlider property, int p1, int p2, int p3)
		{
			switch (property)
			{
				case PropertySetSlider.LocationSizeLimits:
					// dx is the thumb's left edge in parent coordinates minus the new control X,
					// read before the move so the thumb keeps its place on screen; e.g. control
					// 50, thumb 30, new X 40 gives dx 80 - 40 = 40.
					int dx = GetProperty (PropertyGetSlider.EdgeLeft)-p1;
					SetProperty (PropertySetSlider.Location, p1, GetProperty (PropertyGetSlider.LocationY));
					SetProperty (PropertySetSlider.Size, p2, GetProperty (PropertyGetSlider.Height));
					// Travel is reset to 0 through p3, and the width becomes p2 with the height
					// unchanged.
					SetProperty ((Type == TypeSlider.Horizontal)? PropertySetSlider.XLimits:PropertySetSlider.YLimits, 0, p3);
					SetProperty (PropertySetSlider.SliderLocation, dx, this.pictureBox1.Location.Y);
					break;
			}
		}
		
		//Slider for SetProperty(PropertySliderButton, object)
		public void SetProperty (PropertySetSlider property, object objParameter)
		{
			switch (property)
			{
				case PropertySetSlider.AnimationImageUE:
					// The image is only stored; AnimateTimer must be set afterward, since its
					// setter refuses to start while animImage is null.
					animImage = (Image)objParameter;
					break;
			}
		}
		
		//Slider for GetProperty(PropertySliderButton)
		public int GetProperty (PropertyGetSlider property)
		{
			switch (property)
			{
				case PropertyGetSlider.LocationX:
					return this.Location.X;
				case PropertyGetSlider.LocationY:
					return this.Location.Y;
				case PropertyGetSlider.Width:
					return this.Size.Width;
				case PropertyGetSlider.Height:
					return this.Size.Height;
				case PropertyGetSlider.LowLimit:
					return low;
				case PropertyGetSlider.HighLimit:
					return high;
				// Edges are in parent coordinates: control X plus the thumb's settled X, plus the
				// up image width for the right edge.
				case PropertyGetSlider.EdgeRight:
					return this.Location.X + prevLocation.X + this.implicitWidth;
				case PropertyGetSlider.EdgeLeft:
					return this.Location.X + prevLocation.X;
				case PropertyGetSlider.SliderLocationX:
					return this.pictureBox1.Location.X;
				case PropertyGetSlider.SliderLocationY:
					return this.pictureBox1.Location.Y;
				// Position kinds return 0 here; GetPropertyLong handles them.
				default:
					return 0;
			}
		}
		
		//Slider for GetPropertyLong(PropertySliderButton)
		public long GetPropertyLong (PropertyGetSlider property)
		{
			// Returns 0 before Initialize sets a type and when the travel is zero, which keeps the
			// divisions below from dividing by zero.
			switch (Type)
			{
				case TypeSlider.Horizontal:
					if ((high-low)==0) return 0;
					break;
				case TypeSlider.Vertical:
					if ((yHigh-yLow) == 0) return 0;
					break;
				default:
					return 0;
			}
			switch (property)
			{
				case PropertyGetSlider.SliderPositionX:
					// Pixels scale as x*100000/(high-low) measured from 0, matching the low limit
					// of 0 set by Initialize and LocationSizeLimits; e.g. thumb X 100 on 0 to 200
					// gives 50000.
					return this.pictureBox1.Location.X*100000/(high-low);
				case PropertyGetSlider.SliderPositionY:
					return this.pictureBox1.Location.Y*100000/(yHigh-yLow);
				case PropertyGetSlider.SliderCurrentPositionX:
					// Adding the uncommitted offset tracks the drawn thumb during a drag, before
					// release folds the offset into the picture box.
					return (this.pictureBox1.Location.X + deltaValue)*100000/(high-low);
				case PropertyGetSlider.SliderCurrentPositionY:
					return (this.pictureBox1.Location.Y + deltaValueY)*100000/(yHigh-yLow);
				case PropertyGetSlider.MouseDownPositionX:
					// Shifts the track press X left by half the thumb width before scaling it.
					return (imageMovingAreaMouseDown.X - this.implicitWidth/2)*100000/(high-low);
				default:
					return 0;
			}
		}
		public int DeltaValue
		{
			get {return deltaValue;}
			// Repaints, so with slave mode on an outside caller can shift the drawn thumb.
			set {deltaValue = value; this.Invalidate();}
		}
		#endregion
		
		#region - Mouse action -
		// Mouse UP
		private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
		{
			// Any release stops the move timer, even with actions disabled.
			DisposeMoveTimer();
			if (!ActionEnabled) return;
			// correct operation for pictureBox1
			if ((e.Button == MouseButtons.Left) || (e.Button == MouseButtons.Middle) || (e.Button == MouseButtons.Right))
			{
				leftMouseDown = false;
				// Only a release while the pointer still counts as over the thumb commits the
				// drag.
				if (mouseIsOnPictureBox)
				{
					// The offset is committed before being zeroed, so the reported position equals
					// the settled location; a right-button release is reported as MouseDownRight.
					UpdatePictureBox1();
					deltaValue = 0;
					deltaValueY = 0;
					OnMyEvent(new MyEventArgs(
						(e.Button == MouseButtons.Right)? EventTypeSlider.MouseDownRight:EventTypeSlider.MouseUp,
						(Type == TypeSlider.Horizontal)? 
						GetPropertyLong(PropertyGetSlider.SliderCurrentPositionX):
						GetPropertyLong(PropertyGetSlider.SliderCurrentPositionY)));
					OnMyEvent(new MyEventArgs(EventTypeSlider.AdjustBackground));
					this.Invalidate();
				}
			}
		}
		// Mouse DOWN
		private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
		{
			// During a left drag, presses of other buttons are ignored.
			if ((e.Button != MouseButtons.Left) && leftMouseDown) return;
			if (!ActionEnabled) return;
			// Starts the repeating move timer when MoveTimer is on, for any button.
			CreateMoveTimer();
			// correct operation for pictureBox1
			if (e.Button == MouseButtons.Left)                                                                    
			{
				leftMouseDown = true;
				// The press point in picture box coordinates is the origin for the drag offset.
				imagePushPoint = new Point(e.X, e.Y);
				deltaValue = 0;
				deltaValueY = 0;
				OnMyEvent(new MyEventArgs(EventTypeSlider.MouseDown));
				SetPictureBox1Image(imagePush);
				// The box is hidden so that Paint3, now enabled by leftMouseDown, draws the pushed
				// image at prevLocation plus the offset.
				pictureBox1.Visible = false;
				this.Invalidate();
			}
		}

		// Mouse Move
		private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
		{
			if (!ActionEnabled) return;
			if (mouseIsOnPictureBox)
			{
				if (leftMouseDown)
				{
					switch (Type)
					{
						case TypeSlider.Horizontal:
							// public property this.deltaValue is control too
							this.deltaValue = e.X - imagePushPoint.X;
							if ((this.pictureBox1.Location.X + this.deltaValue >= low) &
								(this.pictureBox1.Location.X + this.deltaValue <= high))
							{
								OnMyEvent(new MyEventArgs(
									EventTypeSlider.MouseMoved, 
									GetPropertyLong(PropertyGetSlider.SliderCurrentPositionX)));
								this.Invalidate();
							}
							else
							{
								// Past a limit the offset is clamped so the thumb stops there;
								// e.g. box at 190, high 200, offset 25 becomes 10.
								ProtectXOfPushedPoint();
								OnMyEvent(new MyEventArgs(
									EventTypeSlider.MouseMoved, 
									GetPropertyLong(PropertyGetSlider.SliderCurrentPositionX)));
								this.Invalidate();
							} 
							break;
						default:
							// Vertical and any other type take this branch; its range test is
							// strict, so an offset landing exactly on a limit goes through the
							// clamp, which leaves it unchanged.
							this.deltaValueY = e.Y - imagePushPoint.Y;
							if ((this.pictureBox1.Location.Y + this.deltaValueY > yLow) &
								(this.pictureBox1.Location.Y + this.deltaValueY < yHigh))
							{
								OnMyEvent(new MyEventArgs(
									EventTypeSlider.MouseMoved, 
									GetPropertyLong(PropertyGetSlider.SliderCurrentPositionY)));
								this.Invalidate();
							}
							else
							{
								ProtectYOfPushedPoint();
								OnMyEvent(new MyEventArgs(
									EventTypeSlider.MouseMoved, 
									GetPropertyLong(PropertyGetSlider.SliderCurrentPositionY)));
								this.Invalidate();
							}
							break;
					}
				}
			}
			else
			{
				// Until the pointer counts as on the thumb, moves outside its bounds are ignored;
				// the first move inside sets the flag and shows the pushed or hover image.
				if ((e.X < 0) || (e.Y < 0) ||
					(e.X > this.pictureBox1.Width) ||
					(e.Y > this.pictureBox1.Height))
				{	
					return;
				}
				mouseIsOnPictureBox = true;
				if (leftMouseDown)
					SetPictureBox1Image(imagePush);
				else
					SetPictureBox1Image(imagePushEnter);
			}
		}
		//Mouse enter in Monitor client's area, up
		private void pictureBox1_MouseEnter(object sender, EventArgs e)
		{
			if (!ActionEnabled) return;
			OnMyEvent(new MyEventArgs(EventTypeSlider.MouseEnter));
		}
		//Mouse leavs Monitor client's area, up
		private void pictureBox1_MouseLeave(object sender, EventArgs e)
		{
			if (!ActionEnabled) return;
			// Clearing the flag means a release after leaving does not commit the drag.
			mouseIsOnPictureBox = false;
			SetPictureBox1Image(imageUp);
			OnMyEvent(new MyEventArgs(EventTypeSlider.MouseLeave));
		}
		#endregion

		#region - implicit Paint event, hiden from user. Can't draw without it. Is called in pictureBox1_MouseMove -
        /// <summary>
        /// Draws only while the left button is held or slave mode is on, since at other times the
        /// visible picture box shows the thumb.
        /// </summary>
        private void Paint3(object sender, PaintEventArgs e) 
		{
			if (leftMouseDown || enableSliderMove)
				DrawSlider(e.Graphics);
		}
		#endregion

		#region - drawing Slider picture and signal -
		// draw Slider
		private void DrawSlider (Graphics g)           
		{
			// Paints the current picture box image at the settled spot plus both offsets, with a
			// source rectangle of the picture box size set by CreateObject.
			Rectangle destRect = new Rectangle (prevLocation.X + deltaValue, prevLocation.Y + deltaValueY,
				pictureBox1.Width, pictureBox1.Height);
			Rectangle srcRect = new Rectangle (0, 0, pictureBox1.Width, pictureBox1.Height);
			g.DrawImage (pictureBox1.Image, destRect, srcRect, GraphicsUnit.Pixel);
		}
		#endregion
		
		#region - additional component's functions -
		// Create object 
		private void CreateObject (Image[] imageTable)
		{
			// Exactly four images are required and the first must exist, since its size sets
			// implicitWidth, used by EdgeRight and MouseDownPositionX.
			if (imageTable.Length != 4) return;
			if (imageTable [0] == null)	return;
			implicitWidth = imageTable[0].Width;
			implicitHeight = imageTable[0].Height;
			imageUp = imageTable[0];
			imagePush = imageTable[2];
			imagePushEnter = imageTable[1];
			SetPictureBox1Image(imageUp);
			pictureBox1.Size = new Size (implicitWidth, implicitHeight);
		}
		
		private TypeSlider Type
		{
			get {return _Type;}
			set {_Type = value;}
		}
		private bool Initialized
		{
			get {return (Type == TypeSlider.None) ? false : true;}
		}

		// Change image in pictureBox1
		private void SetPictureBox1Image(Image ima)	
		{
			// Interlocked.Exchange serves as a try-lock: if it is already held, the call returns
			// without changing the image. The lock fields are static, so every SliderButton shares
			// them.
			if (Interlocked.Exchange (ref locker, 1) == 0)
			{
				pictureBox1.Image = ima;
				Interlocked.Exchange (ref locker, 0);
			}
		}
		
		// Change Location of pictureBox1
		private void SetPictureBox1Location (int x, int y)
		{
			if (Interlocked.Exchange (ref locker2, 1) == 0)
			{
				pictureBox1.Location = new Point (x, y);
				Interlocked.Exchange (ref locker2, 0);
			}
		}
		// Synchronizer vars
		private static int locker = 0;
		private static int locker2 = 0;
	
		#endregion

		#region - Call procedure for callBacks -
		/// <summary>
		/// Folds the drag offset into the picture box location, clamped to the limits (e.g. box
		/// 100, offset 120, high 200 gives 200), and matches prevLocation to it before showing the
		/// hover image and the hidden box.
		/// </summary>
		private void UpdatePictureBox1()
		{
			switch (Type)
			{
				case TypeSlider.Horizontal:
					int xPict;
					xPict = pictureBox1.Location.X + deltaValue;
					if (xPict < low) xPict = low;
					if (xPict > high) xPict = high;
					prevLocation.X = xPict;
					previousPositionX = xPict;
					SetPictureBox1Location (xPict, pictureBox1.Location.Y);
					break;
				default:
					int yPict;
					yPict = pictureBox1.Location.Y + deltaValueY;
					if (yPict < yLow) yPict = yLow;
					if (yPict > yHigh) yPict = yHigh;
					prevLocation.Y = yPict;
					SetPictureBox1Location (pictureBox1.Location.X, yPict);
					break;
			}
			SetPictureBox1Image(imagePushEnter);
			pictureBox1.Visible = true;
		}

		// Protect (1)
		private void ProtectXOfPushedPoint()
		{
			// Sets the offset so that location plus offset lands exactly on the crossed limit.
			if (pictureBox1.Location.X + deltaValue < low) 
				deltaValue = low - pictureBox1.Location.X;
			if (pictureBox1.Location.X + deltaValue > high) 
				deltaValue = high - pictureBox1.Location.X;
		}
		// Protect (2)
		private void ProtectYOfPushedPoint()
		{
			if (pictureBox1.Location.Y + deltaValueY < yLow) 
				deltaValueY = yLow - pictureBox1.Location.Y;
			if (pictureBox1.Location.Y + deltaValueY > yHigh) 
				deltaValueY = yHigh - pictureBox1.Location.Y;
		}
		#endregion

		#region - Timer Delegates Create and Dispose for multithread purposes -
		#region - about Move timer -
		// Timer for Move events sender. condition - slider action in picter box
		private void CreateMoveTimer()
		{
			// Timers are created and disposed only on the UI thread; a call from another thread is
			// queued with BeginInvoke and returns at once.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new CreateTimerCallback(CreateMoveTimer));
				return;
			}
			if (!MoveTimer) return;
			// One timer serves the whole press; DisposeMoveTimer drops it on release, so the next
			// press builds a new one.
			if (moveEventTimer == null)
			{
				moveEventTimer = new System.Windows.Forms.Timer();
				moveEventTimer.Interval = MoveTimerInterval;
				moveEventTimer.Tick += new EventHandler(OnMoveTimerTick);
			}
			moveEventTimer.Start();
		}
		private void DisposeMoveTimer()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new DisposeTimerCallback(DisposeMoveTimer));
				return;
			}
			// Terminate the timer and Dispose of it.
			if (moveEventTimer != null)
			{
				moveEventTimer.Stop();
				moveEventTimer.Dispose();
				moveEventTimer = null;
			}
		}
		#endregion
		#region - about Animate timer -
		// Timer for Animation. condition - slider action in picter box
		public delegate void CreateTimerCallback();
		private void CreateAnimationTimer()
		{
			// Checked before the thread hop, and again when the queued call runs.
			if (!AnimateTimer) return;
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new CreateTimerCallback(CreateAnimationTimer));
				return;
			}
			if (animationTimer == null)
			{
				animationTimer = new System.Windows.Forms.Timer();
				animationTimer.Interval = AnimateTimerInterval;
				animationTimer.Tick += new EventHandler(OnAnimationTimerTick);
				// A new timer shows animImage on its first tick.
				imageChange = false; //property set init value
			}
			animationTimer.Start();
		}
		//Timer dispose delegate
		public delegate void DisposeTimerCallback();
		private void DisposeAnimationTimer()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new DisposeTimerCallback(DisposeAnimationTimer));
				return;
			}
			// Terminate the timer and Dispose of it.
			if (animationTimer != null)
			{
				animationTimer.Stop();
				animationTimer.Dispose();
				animationTimer = null;
			}
			// The up image is restored even when no timer existed.
			SetPictureBox1Image(imageUp);
		}
		#endregion
		
		#endregion

		#region - fields -
		// Animation timer period, msec
		private const int AnimateTimerInterval = 600;
		// Move timer period, msec
		private const int MoveTimerInterval = 400;

		private System.Windows.Forms.Timer moveEventTimer;
		private EventTypeSlider eventType;
		private TypeSlider _Type;
		/// <summary>
		/// Settled thumb location inside the control.
		/// </summary>
		private Point prevLocation = new Point(0,0);
		/// <summary>
		/// Pixel travel limits for the thumb's X; yLow and yHigh do the same for Y.
		/// </summary>
		private int low;
		private int high;
		private int yLow;
		private int yHigh;
		/// <summary>
		/// Uncommitted drag offsets from the picture box location, zeroed on press and after a
		/// committed release.
		/// </summary>
		private int deltaValue;
		private int deltaValueY;
		private Point imagePushPoint;
		private int implicitWidth;
		private int implicitHeight;
		/// <summary>
		/// Set by the first move over the thumb and cleared on leave; gates both dragging and the
		/// commit on release.
		/// </summary>
		private bool mouseIsOnPictureBox;
		private bool enableSliderMove;
		private bool _leftMouseDown;
		private Image imageUp;
		private Image imagePushEnter;
		private Image imagePush;
		private Image animImage;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.ComponentModel.IContainer components;
		#endregion

		#region - Component Designer generated code -
		/// <summary>
		/// Creates the tooltip and a hidden 10 by 10 picture box wired to the thumb handlers;
		/// Initialize later resizes and shows both.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 5000;
			this.toolTip1.InitialDelay = 100;
			this.toolTip1.ReshowDelay = 100;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(10, 10);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			this.pictureBox1.MouseEnter += new System.EventHandler(this.pictureBox1_MouseEnter);
			this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
			this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
			this.pictureBox1.MouseLeave += new System.EventHandler(this.pictureBox1_MouseLeave);
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			// 
			// SliderButton
			// 
			this.Controls.Add(this.pictureBox1);
			this.Name = "SliderButton";
			this.Size = new System.Drawing.Size(10, 10);
			this.ResumeLayout(false);
		}
		#endregion
    }
}
