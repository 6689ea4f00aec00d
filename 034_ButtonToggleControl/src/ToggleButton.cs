/*
 * A Windows Forms user control that wraps one ButtonControl.Button and makes it a two-state
 * toggle. Each click from the inner button flips State between Up and Down, loads the matching set
 * of four images and tooltip, and raises EventButton with UpClicked or DownClicked. Callers pass
 * eight images through SetButtonImage, which also sizes the control and shows it unless
 * InvisibleTouched is set. If an animation image was given through SetProperty, entering Down by a
 * click starts a timer that swaps the Down image once a second, and the State setter stops it.
 * Status, Locked and Invisible forward to the inner button and then pick a tooltip.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ButtonControl;

namespace ButtonToggleControl
{
	/// <summary>
	/// Tells EventButton handlers which transition the click caused.
	/// </summary>
	public class MyEventArgs: EventArgs 
	{
		private EventTypeButton evtType;
		public MyEventArgs(EventTypeButton type) { evtType = type; }
		public EventTypeButton Event
		{
			get {return evtType;}
			set {evtType = value;}
		}
	}

	public enum EventTypeButton
	{
		None,
		UpClicked,
		DownClicked
	}
	public delegate void MyEventHandler(object sender, MyEventArgs e);

	public enum ToggleButtonPropertyType
	{		
		AnimationImageDE
	}
	public enum ToggleButtonStatusType
	{
		None,
		Disabled,
		Enabled,
		Locked
	}

	/// <summary>
	/// Summary description for ToggleButton.
	/// </summary>
	public class ToggleButton : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Timer interval in milliseconds, so each image stays shown for one second.
		/// </summary>
		const int TIMER_INTERVAL			=  1000;		// Duration inerval values to toggle images for animation

		private  Timer myTimer;
		private  bool	dbBlinkingFlag		= false;		// Flag to set up when animation property is used
		/// <summary>
		/// False means the next tick shows the animation image, and true means it shows the normal
		/// Down image.
		/// </summary>
		private  bool	blinkState			= false;		// When dbBlinkingFlag is Set, blinkState is used to toggle between 2 images for animation
		private  bool	invisibleTouched	= false;		// Is the Show has been set?
		/// <summary>
		/// Returned by Invisible only after invisibleTouched is true.
		/// </summary>
		private  bool	invisibleValue		= false;		// Last value given to Invisible

		public   event MyEventHandler EventButton;		// Event handler delegate

		// Tooltips
		private string tooltipTextNormal   = "";
		private string tooltipTextDown     = "";
		private string tooltipTextDisabled = "";

		// Image Table of the Button
		private Image	imgUpEnabled;
		private Image	imgUpDisabled;
		private Image	imgUpPressed;
		private Image	imgUpFocused;

		private Image  imgDownEnabled;
		private Image  imgDownDisabled;
		private Image  imgDownPressed;
		private Image  imgDownFocused;
		private Image  imgForAnimationDownEnabled;

		// Button State
		public enum ToggleState
		{
			None,
			Up,
			Down
		}

		public enum ImageStatusType
		{
			UpEnable
		}

		private ToggleState state;

		private ButtonControl.Button button;

		public void PerformClick()
		{
			button.PerformClick();
		}

		public bool InvisibleTouched
		{
			get {return invisibleTouched;}
			set {invisibleTouched = value;}
		}

		private System.ComponentModel.Container components = null;

		private bool	incrementalLoading		= false;

		/// <summary>
		/// The control starts hidden, and only SetButtonImage with a full table or the Invisible
		/// setter makes it visible.
		/// </summary>
		public ToggleButton()
		{
			InitializeComponent();

			// Initially Buttons are NOT Visible
			invisibleTouched = false;

			// Hide the Component during Load
			incrementalLoading = true;
			this.Visible = false;

			tooltipTextNormal	= "";
			tooltipTextDown		= "";
			tooltipTextDisabled	= "";

			button.Tooltip = tooltipTextNormal;

			// Set Initial State
			State = ToggleState.Up;

			// All Load Done
			incrementalLoading = false;

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (myTimer != null)
				{
					myTimer.Stop();
					myTimer.Dispose();
					myTimer = null;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Raise the MyEvent.
		/// </summary>	

		protected virtual void OnMyEvent(MyEventArgs e)
		{
			// The null check avoids a NullReferenceException when no handler is subscribed.
			if (EventButton != null)
				EventButton(this,e);
		}

		private void InitializeComponent()
		{
			this.button = new ButtonControl.Button();
			this.SuspendLayout();
			// 
			// button
			// 
			this.button.Location = new System.Drawing.Point(0, 0);
			this.button.Name = "button";
			this.button.Size = new System.Drawing.Size(10, 10);
			this.button.TabIndex = 0;
			this.button.EventButton += new ButtonControl.MyEventHandler(this.ButtonEvent);
			this.button.Invisible = false;
			// 
			// ToggleButton
			// 
			this.Controls.Add(this.button);
			this.Name = "ToggleButton";
			this.Size = new System.Drawing.Size(10, 10);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs for every event from the inner button. The new State is set before OnMyEvent, so
		/// handlers read the state the toggle has just entered.
		/// </summary>
		private void ButtonEvent(object obj, ButtonControl.MyEventArgs e)
		{
			switch (State)
			{
				case ToggleState.Up:

					Image[] iArray = new Image[4] {imgDownEnabled, imgDownDisabled, imgDownPressed, imgDownFocused};
					button.SetImages(iArray);

					button.Tooltip = tooltipTextDown;

					State = ToggleState.Down;

					// UpClicked means the toggle went from Up to Down.
					OnMyEvent(new MyEventArgs(EventTypeButton.UpClicked));

					// This must come after the State assignment, because the State setter calls
					// DisableAnimation and would stop the timer at once.
					EnableAnimation();

					break;
				case ToggleState.Down:

					// Disable the Animation, if it is going on
					DisableAnimation();

					Image[] iArrayNew = new Image[4] {imgUpEnabled, imgUpDisabled, imgUpPressed, imgUpFocused};
					button.SetImages(iArrayNew);

					button.Tooltip = tooltipTextNormal;

					State = ToggleState.Up;

					OnMyEvent(new MyEventArgs(EventTypeButton.DownClicked));

					break;
			}
		}

		private void TimerEventProcessor(Object obj, System.EventArgs args)
		{			
			// If locked, No point in animating
			if (Locked)
				return;

			// Alternates on each tick. For example, the first tick shows the animation image and
			// the second shows the Down enabled image again.
			if (!blinkState)
			{
				button.ButtonImage = imgForAnimationDownEnabled;
				blinkState = true;
			}
			else
			{
				button.ButtonImage = imgDownEnabled;
				blinkState = false;
			}
		}

		public ToggleButtonStatusType Status
		{
			get
			{
				// Any inner status other than these three is reported as None.
				switch (button.Status)
				{
					case ButtonStateType.Active:
						return ToggleButtonStatusType.Enabled;
					case ButtonStateType.Inactive: 
						return ToggleButtonStatusType.Disabled;
					case ButtonStateType.Locked:
						return ToggleButtonStatusType.Locked;
				}
				return ToggleButtonStatusType.None;
			}
		  
			set 
			{
				ToggleButtonStatusType status = value;

				switch (status)
				{
						
					case ToggleButtonStatusType.Enabled:
						button.Status = ButtonStateType.Active;
						break;
					case ToggleButtonStatusType.Disabled:
						button.Status = ButtonStateType.Inactive;
						break;
					case ToggleButtonStatusType.Locked:
						button.Status = ButtonStateType.Locked;
						break;

				}

				// ChangeTooltip acts only for Enabled and Disabled, so setting Locked or None
				// leaves the tooltip as it was.
				ChangeTooltip(value);
			}
		}

		public ToggleState State
		{
			get 
			{ 
				return state; 
			}
			set
			{
				// Set the State
				state = value;

				// Setting State directly never starts the animation, since DisableAnimation runs
				// next. Only a click into Down starts it.
				ChangeState();

				// Disable the Animation
				DisableAnimation();
			}
		}

		public bool Locked
		{
			get {return button.Locked;}
			set 
			{
				button.Locked = value;

				// While locked, the disabled tooltip is shown. On unlock, the tooltip follows the
				// current Status.
				ChangeTooltip(button.Locked ? ToggleButtonStatusType.Disabled : Status);
			}
		}

		// Default to be Invisible
		public bool Invisible
		{
			// Until Invisible has been assigned, the value comes from the inner button's
			// visibility. After that, it is the last value assigned.
			get {return invisibleTouched ? invisibleValue : !button.Visible;}
			set 
			{
				// The Invisible has been touched
				InvisibleTouched = true;
				invisibleValue = value;

				// Hides or shows the whole user control, not just the inner button.
				this.Visible = !value;

				ChangeTooltip(!value ? ToggleButtonStatusType.Enabled : ToggleButtonStatusType.Disabled);
			}
		}

		public void SetButtonImage(Image[] imageTable)
		{
			// The table is ignored unless it has exactly eight entries and the first one is not
			// null. Entries 0 to 3 are the Up set and 4 to 7 are the Down set, each ordered
			// enabled, disabled, pressed, focused.
			if (imageTable.Length != 8)
				return;

			if (imageTable[0] == null)
				return;

			imgUpEnabled   = imageTable[0];
			imgUpDisabled  = imageTable[1];
			imgUpPressed   = imageTable[2];
			imgUpFocused   = imageTable[3];

			imgDownEnabled  = imageTable[4];
			imgDownDisabled = imageTable[5];
			imgDownPressed  = imageTable[6];
			imgDownFocused  = imageTable[7];

			// The control takes the pixel size of the Up enabled image.
			this.Size = new Size(imgUpEnabled.Width, imgUpEnabled.Height);			

			button.SetImages(new Image[4] {imgUpEnabled,imgUpDisabled,imgUpPressed,imgUpFocused});

			if (!InvisibleTouched)
				this.Visible = true;
		}

		public void SetButtonImage(ImageStatusType  status, Image i1)
		{
			switch (status)
			{
				case ImageStatusType.UpEnable:
					imgUpEnabled = i1;
					// In Down state the new image is only stored, and it shows on the next switch
					// to Up.
					if (state == ToggleState.Up)
					{
						button.ButtonImage = imgUpEnabled;
					}
					break;
				default:
					break;
			}
		}

		// Now with Hardcoded Definition of Enabled, Disabled and Down state
		public void SetTooltipText(string textNormal, string textDown, string textDisabled)
		{
			tooltipTextNormal		= textNormal;
			tooltipTextDown			= textDown;
			tooltipTextDisabled		= textDisabled;
		
			button.Tooltip = textNormal;
		}

		public string ButtonText
		{
			set
			{
				button.ButtonText = value;
			}
			get
			{
				return button.ButtonText;
			}
		}

		// The Backcolor has to set to Transparent before this is called 
		public void SetTransparent()
		{
			// Required to specify this to show the transparency
			this.SetStyle(ControlStyles.UserPaint |
							ControlStyles.SupportsTransparentBackColor | 
							ControlStyles.AllPaintingInWmPaint |
							ControlStyles.DoubleBuffer, true);

			this.BackColor = Color.Transparent;

			// Required to have the Transparency
			button.SetProperty(ButtonProperty.IncrementalLoads, true);
		}

		public void SetProperty(ToggleButtonPropertyType property, object objParameter)
		{
			switch (property)
			{
				case ToggleButtonPropertyType.AnimationImageDE:
					// A non-Image argument makes this cast throw. Once the flag is set, no code
					// shown here clears it.
					imgForAnimationDownEnabled = (Image)objParameter;
					dbBlinkingFlag = true;
					break;
				default:
					break;
			}
		}


		private void ChangeState()
		{
			switch (State)
			{
				case ToggleState.Up:

                    button.ChangeImages(new Image[4] {imgUpEnabled,imgUpDisabled,imgUpPressed,imgUpFocused});
					button.Tooltip = tooltipTextNormal;

					break;
				case ToggleState.Down:

                    button.ChangeImages(new Image[4] {imgDownEnabled,imgDownDisabled,imgDownPressed,imgDownFocused});
					button.Tooltip = tooltipTextDown;

					break;
			}
		}

		private void ChangeTooltip(ToggleButtonStatusType status)
		{
			switch (status)
			{
				case ToggleButtonStatusType.Disabled:

					button.Tooltip = tooltipTextDisabled;
					
					break;
				case ToggleButtonStatusType.Enabled:

					// The enabled tooltip depends on State, with normal text for Up and down text
					// for Down.
					button.Tooltip = (State == ToggleState.Up) ? tooltipTextNormal : tooltipTextDown;
					
					break;
			}
		}

		// Delegate used for Creatation

		public delegate void CreateTimerCallback();
		void EnableAnimation()
		{
			if (!dbBlinkingFlag)    // If no call to dbBlinking flag, leave it
				return;

			// Re-queues the call on the control's UI thread with BeginInvoke, so it returns before
			// the timer exists. A Forms Timer ticks through the message loop of the thread that
			// created it.
			if (InvokeRequired)
			{
				this.BeginInvoke(new CreateTimerCallback(EnableAnimation));
				return;
			}

			// Enable Animation
			if (myTimer == null)
			{
				// blinkState is reset only when the timer is created. Since DisableAnimation
				// disposes the timer, each new animation starts on the animation image.
				myTimer = new Timer();
				myTimer.Interval = TIMER_INTERVAL;			// 1 second
				myTimer.Tick += new EventHandler(this.TimerEventProcessor);
				blinkState = false;		// Required to set the flag
			}
			myTimer.Start();
		}

		// Delegate used for Disposal

		public delegate void DisposeTimerCallback();
		void DisableAnimation()
		{
			if (!dbBlinkingFlag)    // If no call to dbBlinking flag, leave it
				return;

			if (InvokeRequired)
			{
				this.BeginInvoke(new DisposeTimerCallback(DisableAnimation));
				return;
			}

			// Disable the Animation
			if (myTimer != null)
			{
				myTimer.Stop();
				myTimer.Dispose();
				myTimer = null;
			}

		}
	}
}
