/*
 * Builds a picture push button from a PictureBox with a transparent Label parented to it, and
 * routes mouse down, up, move and leave from both to the same four handlers. Those handlers choose
 * among four stored images (enabled, hover, pressed, off) from the Locked flag, the stored status
 * and whether the pointer is inside. Clicks are raised through EventButton and raw mouse actions
 * through EventMouse. The constructor leaves the control and picture box hidden, so SetImages must
 * be called to size and show them. A left press can start a Windows Forms timer, enabled through
 * SetProperty, that re-raises m_lastEvent each second until the release disposes it.
 */
namespace ButtonControl
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;

	using Timer = System.Windows.Forms.Timer;

	// ***********************************************************
	public enum ButtonStateType
	{
		None,						//!< Nothing
		Disabled,					//!< Disabled button
		Enabled,					//!< Enabled button
		/// <summary>
		/// Status treats Locked like Enabled when picking the image; actual locking goes through
		/// the Button.Locked property instead.
		/// </summary>
		Locked,						//!< Locked button
		Up			= Enabled,		//!< Names the callers use for the same states
		Disable		= Disabled,
		Active		= Enabled,
		Inactive	= Disabled
	}

	// ***********************************************************
	public enum EventTypeButton
	{
		None,						//!< No event (for public access only)
		ButtonClicked,				//!< A button was pressed
		MouseDown,					//!< The Mouse was clicked (left button)
		MouseMove,					//!< The Mouse was dragged/drag&dropped on the button
		MouseUp,					//!< The Mouse was leased
		MouseRight					//!< Right Mouse was clicked
	}

	// ***********************************************************
	public enum ButtonProperty
	{
		/// <summary>
		/// Takes a bool; when true, a left press starts the repeat timer in CreateTimer.
		/// </summary>
		RepeatTimer,				//!< Repeat Timer
		/// <summary>
		/// Takes a bool; true sets the transparency control styles and a transparent back color.
		/// </summary>
		Transparent,				//!< Transparent Property
		/// <summary>
		/// Takes a bool; true makes the mouse handlers switch the caption between ControlText and
		/// InactiveCaption.
		/// </summary>
		ColorChange,				//!< Letter color is changed in click
		/// <summary>
		/// Takes a bool; true shows the button, false hides it (the opposite of Invisible).
		/// </summary>
		Visible,
		IncrementalLoads	= Transparent,	//!< The toggle button asks for this to be transparent
		UseSpecific			= ColorChange,	//!< Specific letter colors on click
	}

	// ***********************************************************
	public class MyEventArgs : EventArgs
	{
		private EventTypeButton m_eventType;//!< Event type
		//==========================================================================
		/**
		 * 	Event Constructor
		 *	
		 *	@param 	type Event 
		 */
		public MyEventArgs (EventTypeButton type)
		{
			m_eventType = type;
		}
		public EventTypeButton Event
		{
			get { return m_eventType;  }
			set { m_eventType = value; }
		}
	}
	
	// ***********************************************************
	public class MyMouseEventArgs : EventArgs 
	{
		private EventTypeButton m_eventType;//!< Event type
		//==========================================================================
		/**
		 * 	Default Event Constructor
		 */
		public MyMouseEventArgs () 
		{
			// Button itself always passes an explicit type, so None comes only from this default
			// constructor.
			m_eventType = EventTypeButton.None;
		}
		//==========================================================================
		/**
		 * 	Event Constructor
		 *	
		 *	@param 	type Event 
		 */
		public MyMouseEventArgs (EventTypeButton type) 
		{
			m_eventType = type;
		}
		public EventTypeButton Event
		{
			get { return m_eventType;  }
			set { m_eventType = value; }
		}
	}

	// ***********************************************************
	public delegate void MyEventHandler (object sender, MyEventArgs e);
	
	// ***********************************************************
	public delegate void MyMouseEventHandler (object sender, MyMouseEventArgs e);
	
	///	<summary>
	///	Button API
	///	</summary>
	public class Button : UserControl
	{
		/// <summary>
		/// Repeat timer interval in milliseconds, so a held press re-raises the event once per
		/// second.
		/// </summary>
		private const int REPEAT_TIMER_COUNT_minISEC	= 1000;
		private const int LOCK_STATE_INTERVAL_sec		= 2;
		private System.Windows.Forms.Timer repeatTimer;			//!< Repeating timer 
		/// <summary>
		/// Event type re-raised on each timer tick; set to ButtonClicked in the constructor and not
		/// changed elsewhere in this class.
		/// </summary>
		private EventTypeButton m_lastEvent;					//!< Type of the last event
		//==================================================================
		/**
		 * 	Raise an event - OnEvent
		 * 		called when an internal state is changed
		 *	
		 *	@param 	e MyEventArgs 
		 */
		public event MyEventHandler EventButton;
		/// <summary>
		/// Used with BeginInvoke so CreateTimer and DisposeTimer can re-post themselves onto the UI
		/// thread.
		/// </summary>
		public delegate void CreateTimerCallback();
		public delegate void DisposeTimerCallback();
		//==================================================================
		/**
		 * 	Raise an event - OnMyMouseEvent
		 * 		call when mouse events are occurs
		 *	
		 *	@param 	e MyMouseEventArgs 
		 */
		public event MyMouseEventHandler EventMouse;  // Creates a new event.
		#region ButtonMethods

		/// <summary>
		/// Set only through SetProperty(RepeatTimer); while false, CreateTimer returns without
		/// starting a timer.
		/// </summary>
		private bool b_repeatTimerVisible   = false;			//!< Flag - the start of timer
		/// <summary>
		/// Static, so one flag is shared by every Button instance: while any instance is inside
		/// SetImage, image changes from the others are skipped.
		/// </summary>
		private static int synchroSetImageFlag  = 0;  
		private bool b_colorChange;
		/// <summary>
		/// True while locked; the mouse handlers then return at once and the off image is shown.
		/// </summary>
		private bool b_Locked = false;							//!< False - button is Locked
		private ButtonStateType buttonStatus;					//!< Button state - Enabled, Disable, Locked
		/// <summary>
		/// MouseUpAction raises a click only while this is true, and MouseMoveAction flips it as
		/// the pointer crosses the control's edges.
		/// </summary>
		private bool b_mouseOnButton = false;					//!< Flag, set when mous is moved over the button
		/// <summary>
		/// Set once Invisible is assigned, after which SetImages stops forcing the control visible.
		/// </summary>
		private bool b_invisibleTouched;						//!< Flag - invisible
		/// <summary>
		/// One-shot: after the next click, MouseUpAction restores the enabled image and clears this
		/// flag.
		/// </summary>
		private bool b_autoResetImage	    = false;
		/// <summary>
		/// Set by a left press and cleared by a left release; a release with no prior press raises
		/// nothing.
		/// </summary>
		private bool b_pressed			    = false;			//!< Flag - mouse pressed
		private  Image imgEnabled;
		private  Image imgMoving;
		private  Image imgPressed;
		private  Image imgOff;									//!< Image off
		private  string txtOnTooltip;							//!< Text On tooltip
		private  string txtOffTooltip;							//!< Text Off tooltip
		private IContainer components;
		private System.Windows.Forms.ToolTip toolTipButton;
		private System.Windows.Forms.PictureBox pictureBoxButton;
		private System.Windows.Forms.Label buttonText;
		/**
         * 	Constructor
         */
		public Button()
		{
			this.InitializeComponent();
			// Starts hidden; SetImages makes it visible later unless Invisible has been assigned
			// first.
			this.Visible			= false;				// Button is invisible
			b_invisibleTouched		= false;				// Invisible flag
			buttonStatus			= ButtonStateType.Enabled;	// Enable a button
			// With the label parented to the picture box, its transparent back color shows the
			// image rather than the user control behind it.
			buttonText.Parent		= this.pictureBoxButton;
			buttonText.BackColor	= Color.Transparent;
			SetProperty(ButtonProperty.ColorChange, false);
			m_lastEvent				= EventTypeButton.ButtonClicked;
			// Goes through the property, which calls SetStatusImage(Enabled); the images are still
			// null here, so the picture stays empty until SetImages.
			Locked					= false;
		}
		//==================================================================
		/**
		 * 	Dispose
		 *	
		 *	@param 	disposing The flag 
		 */
		protected override void Dispose( bool disposing )
		{
			// components owns only the tooltip; the picture box and label are disposed by
			// base.Dispose through the Controls collection.
			if( disposing )
			{
				if (repeatTimer != null) 
				{
					repeatTimer.Stop();
					repeatTimer.Dispose();
					repeatTimer = null;
				}
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Events
			//==================================================================
			/**
			 * 	Raise an event - OnEvent
			 * 		called when an internal state is changed
			 *	
			 *	@param 	e MyEventArgs 
			 */
			protected virtual void OnMyEvent (MyEventArgs e) 
			{
				// Null when no handler is attached; the check avoids invoking a null delegate.
				if (EventButton != null) 
				{
					// Invokes the delegates.
					EventButton(this, e);
				}
			}

			//==================================================================
			/**
			 * 	Raise an event - OnMyMouseEvent
			 * 		call when mouse events are occurs
			 *	
			 *	@param 	e MyMouseEventArgs 
			 */
			protected virtual void OnMyMouseEvent (MyMouseEventArgs e) 
			{
				// Null when no handler is attached; the check avoids invoking a null delegate.
				if (EventMouse != null) 
				{
					// Invokes the delegates.
					EventMouse(this, e);
				}
			}
		#endregion
		/**
         * 	InitializeComponent
         */
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTipButton = new System.Windows.Forms.ToolTip(this.components);
			this.pictureBoxButton = new System.Windows.Forms.PictureBox();
			this.buttonText = new System.Windows.Forms.Label();
			this.SuspendLayout();

			this.toolTipButton.Active = false;
			this.toolTipButton.AutoPopDelay = 5000;
			this.toolTipButton.InitialDelay = 100;
			this.toolTipButton.ReshowDelay = 100;
			// 
			// pictureBox1
			// 
			this.pictureBoxButton.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxButton.Name		= "pictureBox1";
			this.pictureBoxButton.Size		= new System.Drawing.Size(10, 10);
			this.pictureBoxButton.TabIndex	= 0;
			this.pictureBoxButton.TabStop	= false;
			this.pictureBoxButton.Visible	= false;
			this.pictureBoxButton.MouseUp		+= new System.Windows.Forms.MouseEventHandler(this.MouseUpAction);
			this.pictureBoxButton.MouseMove		+= new System.Windows.Forms.MouseEventHandler(this.MouseMoveAction);
			this.pictureBoxButton.MouseLeave	+= new System.EventHandler(this.MouseLeaveAction);
			this.pictureBoxButton.MouseDown		+= new System.Windows.Forms.MouseEventHandler(this.MouseDownAction);
			// 
			// label1
			// 
			this.buttonText.Location	= new System.Drawing.Point(0, 2);
			this.buttonText.Name		= "label1";
			this.buttonText.Size		= new System.Drawing.Size(6, 6);
			this.buttonText.TabIndex	= 1;
			this.buttonText.TextAlign	= System.Drawing.ContentAlignment.MiddleCenter;
			this.buttonText.Visible		= false;
			this.buttonText.MouseUp		+= new System.Windows.Forms.MouseEventHandler(this.MouseUpAction);
			this.buttonText.MouseMove	+= new System.Windows.Forms.MouseEventHandler(this.MouseMoveAction);
			this.buttonText.MouseLeave	+= new System.EventHandler(this.MouseLeaveAction);
			this.buttonText.MouseDown	+= new System.Windows.Forms.MouseEventHandler(this.MouseDownAction);
			// 
			// Button
			// 
			this.Controls.Add(this.buttonText);
			this.Controls.Add(this.pictureBoxButton);
			this.Name	= "Button";
			this.Size	= new System.Drawing.Size(10, 10);
			this.ResumeLayout(false);
		}

		//==================================================================
		/**
		 * 	SetImage
		 * 		is thread safe call
		 *	
		 *	@param 	img image 
		 */
		private void SetImage (Image img) 
		{ 
			// Exchange stores 1 and returns the old value, so only a caller that saw 0 assigns the
			// image; a caller that finds 1 returns with the image unchanged.
			int flag = Interlocked.Exchange(ref synchroSetImageFlag, 1);
			if (flag == 0) {
				pictureBoxButton.Image = img;
				// Resets the shared flag so the next SetImage call can assign.
				Interlocked.Exchange(ref synchroSetImageFlag, 0);
			}
		}
		//==================================================================
		/**
		 * 	Get button status
		 *	
		 *	@return Button status 
		 */
		public ButtonStateType Status
		{
			get
			{
				return buttonStatus;
			}
			set
			{
				// Stored even while locked, so unlocking later shows the image for this new
				// status.
				buttonStatus = value;
				if (!Locked) 
				{
					SetStatusImage (buttonStatus);
				}
			}
		}

		//==================================================================
		/**
		 * 	Lock/Unlock a button
		 *	
		 */
		public bool Locked
		{
			get
			{
				return b_Locked;
			}
			set
			{
				// Locking always shows the off image; unlocking restores the image of the stored
				// status, so unlocking while status is Disabled still shows imgOff.
				b_Locked = value;
				if (b_Locked) 
				{
					SetStatusImage (ButtonStateType.Disabled);
				}
				else
				{
					SetStatusImage (buttonStatus);
				}
			}
		}
		//==================================================================
		/**
		 * 	Flag - button pressed 
		 *	
		 *	@return b_invisibleTouched
		 */
		public bool InvisibleTouched
		{
			get
			{
				return b_invisibleTouched;
			}
			set
			{
				b_invisibleTouched = value;
			}
		}
		//==================================================================
		/**
		 * 	Invisible - set invisible/visible the button
		 *	
		 */
		public bool Invisible
		{
			get
			{
				return ! Visible;
			}
			set
			{
				// Marks visibility as chosen explicitly, so SetImages no longer overrides it.
				InvisibleTouched	= true;
				Visible = ! value;
				// The image is refreshed only when shown and unlocked; hiding keeps the current
				// image.
				if (!Locked && Visible) {
					SetStatusImage (buttonStatus);
				}
			}
		}
		//==================================================================
		/**
		 * 	Set button state
		 * 
		 * 	@param	state of the button 
		 */
		private void SetStatusImage (ButtonStateType state)
		{
			// Enabled and Locked share the enabled image, tooltip and caption color; any other
			// value, such as None, changes nothing.
			switch (state)
			{
				case ButtonStateType.Enabled:
				case ButtonStateType.Locked:
					SetImage (imgEnabled);
					if (txtOnTooltip != null) 
						Tooltip			= txtOnTooltip;
					buttonText.ForeColor = SystemColors.ControlText;
					// Clears the hover flag so the next move inside the bounds shows the hover
					// image again.
					b_mouseOnButton	= false;
					break;
				case ButtonStateType.Disabled:
					SetImage (imgOff);
					b_mouseOnButton	= false;
					if (txtOnTooltip != null) 
						Tooltip		= txtOffTooltip;
					// A grey caption marks the disabled look.
					buttonText.ForeColor = SystemColors.InactiveCaption;
					break;
			}
		}

		//==================================================================
		/**
		 * 	ChangeImages
		 * 
		 * 	@param	imageTable table of images 
		 */
		public void ChangeImages(Image[] imageTable) 
		{
			// Expects exactly four images in the order enabled, hover, pressed, off; any other
			// length is ignored and the old set stays.
			if (imageTable.Length != 4) 
			{
				return;
			}
			imgEnabled  = imageTable[0];
			imgMoving   = imageTable[1];
			imgPressed  = imageTable[2];
			imgOff      = imageTable[3];
			// With no enabled image, the new set is stored but nothing is shown; unlike SetImages,
			// this method keeps the current size and visibility.
			if (imgEnabled == null) 
			{  
				return;
			}
			// Set status button image
			SetImage (!Locked ? imgEnabled : imgOff);
		}

		//==================================================================
		/**
		 * 	SetImages
		 	Set the background image of the button. Transparency is NOT supported by this version!
		 *	
		 *	@param 	imageTable table of images 
		 */
		public void SetImages(Image[] imageTable) 
		{
			if (imageTable.Length != 4) 
			{
				return;
			}
			imgEnabled  = imageTable[0];
			imgMoving   = imageTable[1];
			imgPressed  = imageTable[2];
			imgOff      = imageTable[3];
			if (imgEnabled == null) 
			{  
				return;
			}
			// Control and picture box take the enabled image's size, so a 64x32 image gives a
			// 64x32 button; the label is sized later by ButtonText.
			this.Size				= new Size(imgEnabled.Width, imgEnabled.Height);
			pictureBoxButton.Size	= new Size(imgEnabled.Width, imgEnabled.Height);
			// Set status button image
			SetImage (!Locked ? imgEnabled : imgOff);
			// If invisible property is not called - it's make a button visible
			if (!InvisibleTouched) 
			{
				// Goes through Invisible, which also sets InvisibleTouched, so later SetImages
				// calls leave visibility alone.
				Invisible = false;
			}
			// Enable  picture box
			pictureBoxButton.Visible = true;
		}
		//==================================================================
		/**
		 * 	ButtonImage
		 *  get button image
		 *	
		 *	@return Set button image 
		 */
		public Image ButtonImage
		{
			get
			{
				return pictureBoxButton.Image;
			}
			set
			{
				// Replaces only the enabled image; the hover, pressed and off images stay as they
				// were.
				imgEnabled = value;
				SetImage (imgEnabled);
			}
		}
		//==================================================================
		/**
		 * 	SetTooltip
		 * 		The text can be changed dynamically.
		 *  
		 *	@param 	textE 
		 *	@param 	textD 
		 */
		public void SetTooltip (string textE, string textD) 
		{
			// SetStatusImage later shows textE when enabled and textD when disabled; the enabled
			// text is applied at once, whatever the current state.
			txtOnTooltip			= textE;
			txtOffTooltip			= textD;
			Tooltip					= txtOnTooltip;
		}
		//==================================================================
		/**
		 * 	SetProperty
	 	*   Set properties to the button.
	 	*
	 	*   @param 	property button property   
	 	*   @param 	objParameter parameters property  
		 */
		public void SetProperty (ButtonProperty property, object objParameter)
		{
			// Every case unboxes objParameter as bool, so a non-bool argument throws
			// InvalidCastException.
			switch(property)
			{
				case ButtonProperty.RepeatTimer:
					// Enable repeat timer
					b_repeatTimerVisible		= (bool) objParameter;
					break;
				case ButtonProperty.Transparent:
					// Transparant Background
					this.SetStyle(
						((bool) objParameter
							? ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer
							: ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint),
						true);  
					// Color.Transparent requires the SupportsTransparentBackColor style, which the
					// true branch sets just before.
					this.BackColor			= (bool) objParameter ?
						Color.Transparent : SystemColors.Control;
					break;
				case ButtonProperty.ColorChange:
					// Change letter color when button pressed and depresed
					b_colorChange	= (bool) objParameter;
					break;
				case ButtonProperty.Visible:
					Invisible		= ! (bool) objParameter;
					break;
			}
		}
		//==================================================================
		/**
		 * 	Tooltip
	 	*   The tooltip text.
		 */
		public string Tooltip
		{
			get
			{
				// Read from the picture box; the setter keeps the label's tooltip the same.
				return toolTipButton.GetToolTip(pictureBoxButton);
			}
			set
			{
				toolTipButton.SetToolTip(pictureBoxButton, value);
				toolTipButton.SetToolTip(buttonText, value);
				// The tooltip starts inactive in InitializeComponent and is switched on by the
				// first assignment.
				toolTipButton.Active = true;
			}
		}
		//==================================================================
		/**
		 * 	ButtonText
	 	*   The button text. 
		 */
		public string ButtonText
		{
			get
			{
				return buttonText.Text;
			}
			set
			{
				buttonText.Text = value;
				// The label spans the control's width and its height minus 2, matching its y
				// offset of 2, so MiddleCenter centres the caption; the size is read now, so set
				// the images first.
				buttonText.Size = new Size(this.Width, this.Height - 2);
				if (buttonText.Text.Length == 0) 
				{
					buttonText.Visible = false;
				}
				else
				{
					buttonText.Visible = true;
				}
			}
		}
		//==================================================================
		/**
		 * 	PerformClick
	 	*  Programmatically set a click for the button (for other invoking action).
		 */
		public void PerformClick () 
		{
			// Forcing the hover flag lets MouseUpAction raise a click, but only if b_pressed was
			// set by an earlier left press; otherwise nothing fires.
			b_mouseOnButton	= true;
			MouseUpAction (this, new MouseEventArgs (System.Windows.Forms.MouseButtons.Left, 1, 10, 10, 0));
			// Resets the image and caption color as if the pointer had left.
			MouseLeaveAction (this, new MouseEventArgs (System.Windows.Forms.MouseButtons.Left, 1, 10, 10, 0));
		}

		#region Event handling methods

		//==================================================================
		/**
		 * 	CreateTimer
	 	*  	Create new timer.
		 */
		private void CreateTimer ()
		{
			// The timer is created and started on the UI thread; from another thread the call is
			// re-posted with BeginInvoke and returns at once.
			if (this.InvokeRequired) 
			{
				this.BeginInvoke(new CreateTimerCallback(CreateTimer));
			} 
			else 
			{
				// No visible REPEAT_TIMER - exit
				if (! b_repeatTimerVisible) 
				{
					return;
				}
				// Initialize timer - The Repeat timer
				if (repeatTimer == null) 
				{
					// Created once and reused until DisposeTimer sets the field back to null.
					repeatTimer = new Timer ();
					// Timer intervale
					repeatTimer.Interval = REPEAT_TIMER_COUNT_minISEC;
					// Event - timer elapsed
					repeatTimer.Tick += new System.EventHandler(this.RepeatTimerTickEvent);
				}
				// The first tick comes one interval after the press: holding for 3.5 s raises
				// three extra events, at 1, 2 and 3 s.
				repeatTimer.Start();
			}
		}
		//==================================================================
		/**
		 * 	DisposeTimer
	 	*   Destroy timer.
		 */
		private void DisposeTimer ()
		{
			if (this.InvokeRequired) 
			{
				this.BeginInvoke(new DisposeTimerCallback(DisposeTimer));
			} 
			else 
			{
				// Releases with no running timer skip this block.
				if (repeatTimer != null) 
				{
					repeatTimer.Stop();
					repeatTimer.Dispose();
					repeatTimer = null;
				}
			}
		}
		//==================================================================
		/**
		 * 	RepeatTimerTickEvent
	 	*   Event handling - timer elapsed.
		 */
		private void RepeatTimerTickEvent (object obj, EventArgs args)
		{
			// Sends the same event type on every tick, wherever the pointer is.
			OnMyEvent (new MyEventArgs (m_lastEvent));
		}
		//==================================================================
		/**
		 * 	MouseLeaveAction
	 	*   Event handling - called by mouse leave the button.
	 	*  
	 	*   @param 	sender sender object, the sender object may be changed 
	 	*   @param 	args system arguments 
	 	*   @see 	MouseLeave 
		 */
		private void MouseLeaveAction (object sender, EventArgs e)
		{
			// Check locked
			if (Locked)
			{
				// While locked, leaving resets neither the image nor the color.
				return;
			}
			// Check enabled 
			if (buttonStatus == ButtonStateType.Enabled) 
			{
				b_mouseOnButton	= false;
				// Set png Normal picture
				SetImage (imgEnabled);
				// Back origianl color
				if (b_colorChange) 
				{
					buttonText.ForeColor = SystemColors.ControlText;
				}
			}
		}

		public bool ButtonImageAutoReset
		{
			set 
			{
				b_autoResetImage = value;
			}
		}
		public void ButtonUp () 
		{
			if (buttonStatus == ButtonStateType.Enabled)
			{
				// Blocks the calling thread for 100 ms before restoring the enabled image; on the
				// UI thread, input and painting pause for that time.
				Thread.Sleep(100);
				SetImage (imgEnabled);
			}
		}
		//==================================================================
		/**
		 * 	MouseDownAction
	 	*   Event handling - called by mouse down a button.
	 	*  
	 	*   @param 	sender sender object, the sender object may be changed 
	 	*   @param 	args MouseEventArgs args 
	 	*   @see 	MouseDown 
		 */
		private void MouseDownAction (object sender, MouseEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine ("!!! MOUSEODWN !!! " + DateTime.Now.ToString ());

			// Check locked
			if (Locked)
			{
				// Locked controls raise no mouse events, not even right-click.
				return;
			}

			// Check enabled 
			if (buttonStatus == ButtonStateType.Enabled)
			{
				// left button pressed
				if (e.Button == System.Windows.Forms.MouseButtons.Left) 
				{
					// Set flyg pressed
					b_pressed	= true;
					// Back images - pressed
					SetImage (imgPressed);
					// Change letter color
					if (b_colorChange) 
					{
						buttonText.ForeColor = SystemColors.InactiveCaption;
					}
					// Send mouse event
					OnMyMouseEvent (new MyMouseEventArgs (EventTypeButton.MouseDown));
					// Create timer
					CreateTimer ();
					System.Diagnostics.Trace.WriteLine ("!!! MOUSEODWN !!! " + DateTime.Now.ToString ());
				}
				// Right button pressed
				if (e.Button == System.Windows.Forms.MouseButtons.Right) 
				{
					// A right press raises only MouseRight: no image change, no pressed flag and
					// no timer.
					OnMyMouseEvent (new MyMouseEventArgs (EventTypeButton.MouseRight));
				}
			}
		}
		//==================================================================
		/**
		 * 	MouseUpAction
	 	*   Event handling - called by mouse up from a button.
	 	*  
	 	*   @param 	sender sender object, the sender object may be changed 
	 	*   @param 	args MouseEventArgs args 
	 	*   @see 	MouseUp 
		 */
		private void MouseUpAction (object sender, MouseEventArgs e) 
		{
			System.Diagnostics.Trace.WriteLine ("!!! MOUSEUP !!! " + DateTime.Now.ToString ());
			// Check locked
			if (Locked)
			{
				DisposeTimer ();
				return;
			}

			// Any release while unlocked stops the timer, even one that started elsewhere or with
			// another mouse button.
			DisposeTimer ();

			// Check enabled 
			if (b_pressed && buttonStatus == ButtonStateType.Enabled)
			{
				// left button pressed
				if (e.Button == System.Windows.Forms.MouseButtons.Left) 
				{
					// Cleared before the hover check, so a release outside the bounds cancels the
					// press without a click.
					b_pressed	= false;
					// Is mouse over the Button
					if (b_mouseOnButton) 
					{
						// Event button clicked
						OnMyEvent (new MyEventArgs (EventTypeButton.ButtonClicked));

						// Checked again because an EventButton handler can change the public
						// Status before this point.
						if (buttonStatus == ButtonStateType.Enabled) 
						{
							// Moving images
							SetImage (imgMoving);
							// Back original color
							if (b_colorChange) 
							{
								buttonText.ForeColor = SystemColors.ControlText;
							}
						}
						// Event mouse clicked
						OnMyMouseEvent (new MyMouseEventArgs (EventTypeButton.MouseUp));
						if (b_autoResetImage) 
						{
							// Passes null arguments, which MouseLeaveAction never reads.
							MouseLeaveAction (pictureBoxButton, null);
							b_autoResetImage = false;
						}
						System.Diagnostics.Trace.WriteLine ("!!! MOUSEUP !!! " + DateTime.Now.ToString ());
					}
				}
			}
		}
		//==================================================================
		/**
		 * 	MouseMoveAction
	 	*   Event handling - called by mouse move on a button.
	 	*  
	 	*   @param 	sender sender object, the sender object may be changed 
	 	*   @param 	args MouseEventArgs args 
	 	*   @see 	MouseMove 
		 */
		private void MouseMoveAction (object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Check locked
			if (Locked)
			{
				// When locked, no MouseMove event is raised; otherwise it is raised after this
				// block for every move, enabled or not.
				return;
			}

			// Check enabled 
			if (buttonStatus == ButtonStateType.Enabled) 
			{
				if (b_mouseOnButton) 
				{
					// Bounds are inclusive of Width and Height: with a 40x20 button, a move to
					// (41,5) counts as leaving, while (40,5) is still inside.
					if (e.X < 0 || e.Y < 0 || e.X > this.Width || e.Y > this.Height) 
					{
						b_mouseOnButton	= false;
						// Back original image
						SetImage (imgEnabled);
						// Back original color
						if (b_colorChange) 
						{
							buttonText.ForeColor = SystemColors.ControlText;
						}
					}
				}
				else 
				{
					if (e.X >= 0 && e.Y >= 0 && e.X <= this.Width && e.Y <= this.Height) 
					{
						b_mouseOnButton		= true;
						// A press still held when re-entering shows the pressed image again;
						// without a press, the hover image is shown.
						if (b_pressed) 
						{
							// Pressed image
							SetImage (imgPressed);
							// Change letter color
							if (b_colorChange) 
							{
								buttonText.ForeColor = SystemColors.InactiveCaption;
							}
						}
						else
						{
							// Moving image
							SetImage (imgMoving);
							// Change letter color
							if (b_colorChange) 
							{
								buttonText.ForeColor = SystemColors.InactiveCaption;
							}
						}
					}
				}
			}
			// Event mouse
			OnMyMouseEvent (new MyMouseEventArgs (EventTypeButton.MouseMove));
		}
		#endregion
		#endregion
	}
}
