/*
 * Draws two waveform-style volume graphs, one for a program track and one for a student track,
 * into picture boxes, and lets the user scrub a position with a draggable label and two linked
 * SliderButton controls. Callers push in graph data, time texts, images and positions through the
 * SetProperty overloads and read positions back through GetProperty. Positions cross that boundary
 * scaled so that 100000 spans the whole range. Mouse and slider activity is reported through
 * EventDisplayGraph as MyEventArgs. Invalidate flags are set by time updates, slider moves and
 * slider repaints, cleared one per paint in OnPaint, and decide whether a paint redraws the
 * tracks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SliderControl;
using NCommon;

namespace GraphDisplayControl
{
	/// <summary>
	/// Summary description for UserControl.
	/// </summary>
	public class CtrlDisplayGraph : System.Windows.Forms.UserControl
	{
		#region Local Members

		private System.Drawing.Color	backgroundColor	= System.Drawing.Color.FromArgb(229, 233, 239);
		private System.Drawing.Color	titleColor		= System.Drawing.Color.FromArgb(122, 122, 122);
		private System.Drawing.Color	sliderColor     = System.Drawing.Color.FromArgb(40, 90, 160);

		private System.Windows.Forms.Label currentTimeLabel;
		private System.Windows.Forms.Label speakTimeLabel;
		private System.Windows.Forms.Label sliderLabel;
		private System.Windows.Forms.PictureBox programtrackPictureBox;
		private System.Windows.Forms.PictureBox studenttrackPictureBox;
		private System.Windows.Forms.Label personalActivityLabel;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True from a mouse-down on the label or on either SliderButton until the matching
		/// mouse-up; while set, OnPaint skips the track redraw.
		/// </summary>
		private bool lMouseMoved	= false;
		/// <summary>
		/// Set when a time label text changes, so the repaint this triggers does not redraw both
		/// graphs.
		/// </summary>
		private bool invalidateByTimer				= false;
		private bool invalidateProgramTracker			= false;
		private bool invalidateStudentTracker			= false;
		private bool invalidateSlider						= false;
		private bool currentPositionSliderMouseDown = false;

		/// <summary>
		/// Label-relative X of the left-button press; sliderMove measures every later move against
		/// this fixed grab point.
		/// </summary>
		private int sliderPreviousPointX									= 0;

		private SliderButton currentPositionSliderUpper	= null;
		private SliderButton currentPositionSliderLower	= null;

		private TGraphData programGraphData;
		private TGraphData studentGraphData;

		/// <summary>
		/// Layout of the two picture boxes, applied in the constructor over the designer values.
		/// </summary>
		private const int startProgramGraph				= 12;
		private const int startStudentGraph				= 12;
		private const int sliderHeight					= 21;
		private const int programGraphWidth				= 300;
		private const int programGraphHeight			= 36;
		private const int startProgramGraphX			= 12;
		private const int startStudentGraphX			= 12;
		private const int startProgramGraphY			= 34;
		private const int startStudentGraphY			= 73;

		/* Current position slider border */
		private const int c_sliderMinBorder				= 8;
		private const int c_sliderUpperLabelY			= c_sliderMinBorder;
		private const int c_graphStartX                 = 8;
		private const int c_sliderUpperY                = c_sliderUpperLabelY + 13;
		private const int c_sliderLowerY                = 111;
		private const int c_sliderMaxBorder				= 277;

		/* Current position slider move boundaries */
		private const int c_sliderWidth                 = c_sliderMaxBorder - c_sliderMinBorder;

		#endregion
		/// <summary>
		/// Backing delegate for EventDisplayGraph; OnMyEvent invokes it.
		/// </summary>
		private DisplayGraphEventHandler myEvent;

		public event DisplayGraphEventHandler EventDisplayGraph
		{
			// EventDisplayGraph is the event name and the type of the event is the delegate type DisplayGraphEventHandle
			add	   { myEvent += value		; }
			remove { myEvent -= value ; }
		}

		#region Construction and Destruction
		public CtrlDisplayGraph()
		{
			/* This call is only for designer support */
			InitializeComponent();

			// Start with empty graph data, so drawGraph returns early until real data with iData
			// is supplied.
			programGraphData = new TGraphData();
			studentGraphData = new TGraphData();

			programtrackPictureBox.Paint				+= new PaintEventHandler(this.programtrackPictureBox_Paint);
			studenttrackPictureBox.Paint				+= new PaintEventHandler(this.studenttrackPictureBox_Paint);
			sliderLabel.BackColor						= sliderColor;
			sliderLabel.MouseDown						+= new MouseEventHandler(this.sliderLabel_MouseDown);
			sliderLabel.MouseUp							+= new MouseEventHandler(this.sliderLabel_MouseUp);
			sliderLabel.MouseMove						+= new MouseEventHandler(this.sliderLabel_MouseMove);

			// Both slider buttons start hidden and unconfigured; SetProperty with CursorUpper or
			// CursorLower later initializes them from images.
			currentPositionSliderUpper		= new SliderControl.SliderButton();

			this.currentPositionSliderUpper.Name	= "Current position upper";
			this.currentPositionSliderUpper.TabIndex	= 3;
			this.currentPositionSliderUpper.EventSlider	+= new SliderControl.MyEventHandler(this.sliderControlEventUpper);
			this.Controls.Add(this.currentPositionSliderUpper);
			this.currentPositionSliderUpper.Visible		= false;
			this.currentPositionSliderUpper.Parent		= this;

			currentPositionSliderLower		= new SliderControl.SliderButton();

			this.currentPositionSliderLower.Name	= "Current position lower";
			this.currentPositionSliderLower.TabIndex	= 3;
			this.currentPositionSliderLower.EventSlider	+= new SliderControl.MyEventHandler(this.sliderControlEventLower);
			this.Controls.Add(this.currentPositionSliderLower);
			this.currentPositionSliderLower.Visible		= false;
			this.currentPositionSliderLower.Parent		= this;

			// 
			// CtrlDisplayGraph           
			// 
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint					, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint		, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer				, true);

			this.BackColor								= System.Drawing.Color.Transparent;

			// Any label move, from a drag or from moveSlider, marks the next paint as a slider
			// repaint.
			sliderLabel.LocationChanged					+= new System.EventHandler(this.sliderLocationChanged);
			
			this.currentPositionSliderUpper.Paint						+= new System.Windows.Forms.PaintEventHandler(this.upPositionSliderManage);
			this.currentPositionSliderLower.Paint						+= new System.Windows.Forms.PaintEventHandler(this.lowPositionSliderManage);

			// These overrides replace the designer locations and sizes; drawGraph depends on the
			// 36-pixel height, which gives halfHeight (36-2)/2 = 17.
			programtrackPictureBox.Location					= new System.Drawing.Point(startProgramGraphX, startProgramGraphY);
			studenttrackPictureBox.Location					= new System.Drawing.Point(startStudentGraphX, startStudentGraphY);

			programtrackPictureBox.Size						= new Size(programGraphWidth, programGraphHeight);
			studenttrackPictureBox.Size						= new Size(programGraphWidth, programGraphHeight);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
 			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#endregion

		#region Virtual member definitions
		// The base form class calls this virtual method when it receives a WM_PAINT message
		protected override void OnPaint(PaintEventArgs e)
		{
			// A paint caused by none of the flagged sources, such as a resize or uncovering,
			// redraws both tracks.
			if(!invalidateByTimer &&
			   !invalidateProgramTracker &&
			   !invalidateStudentTracker &&
			   !invalidateSlider &&
			   !lMouseMoved)
			{
				this.refresher(typeDrawGraph.bothTracks);
			}

			// Only the first set flag, in this order, is cleared per paint, so several flags set
			// together take several paints to clear before a plain repaint redraws the tracks
			// again.
			if(invalidateByTimer)
				invalidateByTimer				= false;
			else if(invalidateSlider)
				invalidateSlider				= false;
			else if(invalidateStudentTracker)
				invalidateStudentTracker		= false;
			else if(invalidateProgramTracker)
				invalidateProgramTracker		= false;

			base.OnPaint(e);
		}
		#endregion

		#region Auxiliary Methods - Private Members
		private void InitializeComponent()
		{ 
			this.currentTimeLabel                       = new System.Windows.Forms.Label();
			this.speakTimeLabel                         = new System.Windows.Forms.Label();
			this.sliderLabel				            = new System.Windows.Forms.Label();
			this.programtrackPictureBox					= new System.Windows.Forms.PictureBox();
			this.studenttrackPictureBox					= new System.Windows.Forms.PictureBox();
			this.personalActivityLabel					= new System.Windows.Forms.Label();

			this.SuspendLayout();
            // 
            // currentTime label
            // 
            this.currentTimeLabel.BackColor				= System.Drawing.Color.Transparent;
            this.currentTimeLabel.Location				= new System.Drawing.Point(280, 7);
            this.currentTimeLabel.Name					= "currentTimeLabel";
            this.currentTimeLabel.Size					= new System.Drawing.Size(45, 11);
            this.currentTimeLabel.TabIndex				= 1;
            this.currentTimeLabel.TextAlign				= System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// personalActivityLabel
			// 
			this.personalActivityLabel.AutoSize			= true;
			this.personalActivityLabel.BackColor		= System.Drawing.Color.Transparent;
			this.personalActivityLabel.Location			= new System.Drawing.Point(120, 60);
			this.personalActivityLabel.Name				= "personalActivityLabel";
			this.personalActivityLabel.Size				= new System.Drawing.Size(0, 16);
			this.personalActivityLabel.TabIndex			= 1;
			this.personalActivityLabel.TextAlign		= System.Drawing.ContentAlignment.MiddleRight;
			this.personalActivityLabel.Visible			= false;
			this.personalActivityLabel.ForeColor		= Color.Red;
			this.personalActivityLabel.Font				= new Font(personalActivityLabel.Font,
                                                            System.Drawing.FontStyle.Bold);

            // 
            // speakTime label
            // 
            this.speakTimeLabel.BackColor				= System.Drawing.Color.Transparent;
            this.speakTimeLabel.Location				= new System.Drawing.Point(160, 99);
            this.speakTimeLabel.Name					= "speakTimeLabel";
            this.speakTimeLabel.Size					= new System.Drawing.Size(152, 16);
            this.speakTimeLabel.TabIndex				= 3;
            this.speakTimeLabel.TextAlign				= System.Drawing.ContentAlignment.MiddleRight;
			this.speakTimeLabel.Visible					= false;
			this.speakTimeLabel.BringToFront();
            // 
            // sliderLabel
			//
            this.sliderLabel.BackColor					= System.Drawing.Color.Transparent;
			this.sliderLabel.Location					= new System.Drawing.Point(c_graphStartX, 8);
            this.sliderLabel.Name						= "sliderLabel";
            this.sliderLabel.Size						= new System.Drawing.Size(15, 9);
            this.sliderLabel.TabIndex					= 3;
			this.sliderLabel.TextAlign					= System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// programtrackPictureBox
			// 
			this.programtrackPictureBox.Location		= new System.Drawing.Point(4, 36);
			this.programtrackPictureBox.Name			= "programtrackPictureBox";
			this.programtrackPictureBox.Size			= new System.Drawing.Size(318, 33);
			this.programtrackPictureBox.TabIndex		= 4;
			this.programtrackPictureBox.TabStop			= false;
			// 
			// studenttrackPictureBox
			// 
			this.studenttrackPictureBox.Location		= new System.Drawing.Point(3, 75);
			this.studenttrackPictureBox.Name			= "studenttrackPictureBox";
			this.studenttrackPictureBox.Size			= new System.Drawing.Size(318, 33);
			this.studenttrackPictureBox.TabIndex		= 5;
			this.studenttrackPictureBox.TabStop			= false;
			// 
			// ctrlPlayer
			//
			this.Controls.Add(this.studenttrackPictureBox);
			this.Controls.Add(this.programtrackPictureBox);
			this.Controls.Add(this.sliderLabel);
			this.Controls.Add(this.currentTimeLabel);
			this.Controls.Add(this.speakTimeLabel);
			this.Controls.Add(this.personalActivityLabel);
			this.Name									= "CtrlDisplayGraph";
			this.Size									= new System.Drawing.Size(325, 123);
			this.ResumeLayout(false);
			this.personalActivityLabel.BringToFront();
		}

		#region Manage invalidation
		/// <summary>
		/// These handlers only set flags; the next OnPaint consumes them.
		/// </summary>
		private void sliderLocationChanged(object obj, EventArgs args)
		{
			invalidateSlider = true;
		}
		private void lowPositionSliderManage(object obj, PaintEventArgs args)
		{
			// The lower slider's repaint sets the program-track flag, and the upper's sets the
			// student-track flag.
			invalidateProgramTracker = true;
		}
		private void upPositionSliderManage(object obj, PaintEventArgs args)
		{
			invalidateStudentTracker = true;
		}
		private void programtrackPictureBox_Paint(object obj, PaintEventArgs args)
		{
		}
		private void studenttrackPictureBox_Paint(object obj, PaintEventArgs args)
		{
		}
		#endregion
		#region Sliders

		/// <summary>
		/// Raises the event only when at least one handler is attached.
		/// </summary>
		protected virtual void OnMyEvent(MyEventArgs e)
		{
			if (myEvent != null)
				// Calling the delegate method. Subscribers respond!
				myEvent(this, e);
		}
		private void sliderLabel_MouseDown(object obj, MouseEventArgs args)
		{
			// Set for any button, though only a left press on a visible, enabled label starts a
			// drag.
			lMouseMoved = true;
            if (sliderLabel.Visible && sliderLabel.Enabled
                 && args.Button == MouseButtons.Left )
            {
                currentPositionSliderMouseDown = true;
                sliderPreviousPointX = args.X;
                OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.Clicked, DGControlType.CurrentPositionSlider));
            }
		}
		private void sliderLabel_MouseUp(object obj, MouseEventArgs args)
		{
			lMouseMoved = false;

			if(args.Button == MouseButtons.Left )
			{
				currentPositionSliderMouseDown = false;
				OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.Changed, DGControlType.CurrentPositionSlider));
			}		
		}

		/// <summary>
		/// Moves happen only between a left mouse-down and mouse-up on the label.
		/// </summary>
		private void sliderLabel_MouseMove(object obj, MouseEventArgs args)
		{
			if( currentPositionSliderMouseDown )
			{				
				sliderMove(  args.X  );
				OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.Moving, DGControlType.CurrentPositionSlider));
			}
		}

		/// <summary>
		/// Shifts the label by the cursor's offset from the grab point and clamps it. Example:
		/// label at X 100 grabbed at 5, cursor now at 9, gives 104. The result is kept within 8 and
		/// 277-15 = 262.
		/// </summary>
		private void sliderMove( int cursorX )
		{
			int result;
			Point position							=  sliderLabel.Location;
			result									= position.X + (  cursorX - sliderPreviousPointX );			

            if (result < c_graphStartX)
                result								= c_graphStartX;

			if( result > c_sliderMaxBorder-sliderLabel.Width)
				result								= c_sliderMaxBorder-sliderLabel.Width;

			sliderLabel.Location						= new Point(result , sliderLabel.Location.Y );
		}
		
		
		/// <summary>
		/// Maps a 0 to 100000 fraction onto the label's travel. Example: 50000 gives 8 +
		/// 254*50000/100000 = 135, and 100000 gives 262, the same right limit sliderMove uses.
		/// </summary>
		private void moveSlider(long persentage)
		{
			/* Make sure we have leftmost coordinate in the player (8) */
			long result									= c_graphStartX +  ((c_sliderWidth - sliderLabel.Width) *persentage / 1000 / 100);
			sliderLabel.Location						= new Point((int)result, sliderLabel.Location.Y );
		}

		/// <summary>
		/// Pushes one fraction to both buttons so they stay in step.
		/// </summary>
		private void updateDelta(long data )
		{
            currentPositionSliderUpper.SetProperty(PropertySetSlider.DELTA_UPDATE, data);
            currentPositionSliderLower.SetProperty(PropertySetSlider.DELTA_UPDATE, data);
		}
		
		#endregion

		#region IPlayerControl Implementation
		#region Manage controls
		/// <summary>
		/// Only the personal activity label accepts text; other controls and properties are
		/// ignored.
		/// </summary>
		public void SetControlProperty( DGControlType control, DGControlProperty property, string text )
		{
			switch(control)
			{
				case DGControlType.PersonalActivityLabel:
					if(property == DGControlProperty.Text)
						personalActivityLabel.Text				= text;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Show and Hide toggle the personal activity label; anything else leaves it unchanged.
		/// </summary>
		public void SetControlProperty( DGControlType control, DGControlProperty property )
		{
			switch(control)
			{
				case DGControlType.PersonalActivityLabel:
					if(property == DGControlProperty.Show)
						personalActivityLabel.Visible			= true;
					if(property == DGControlProperty.Hide)
						personalActivityLabel.Visible			= false;
					break;
				default:
					break;
			}
		}
		#endregion
		#region Set methods
		public void SetProperty(DGControlProperty property, Image image1, Image image2, Image image3, Image image4)
		{
			// A null first image ignores the call for every property.
			if(image1 == null)
				return;

			switch(property)
			{
				case DGControlProperty.BackgroundImage:
					this.BackgroundImage						= image1;
					break;
				case DGControlProperty.CursorUpper:
					// Both cursors span programGraphWidth and use the first image's height; they
					// differ only in their Y, 21 for the upper and 111 for the lower.
					currentPositionSliderUpper.Initialize(TypeSlider.HorizontalInherited, c_sliderMinBorder, c_sliderUpperY, programGraphWidth, image1.Height, image1, image2, image3, image4);
					break;
				case DGControlProperty.CursorLower:
					currentPositionSliderLower.Initialize(TypeSlider.HorizontalInherited, c_sliderMinBorder, c_sliderLowerY, programGraphWidth, image1.Height, image1, image2, image3, image4);
					break;
				default:
					break;
			}
		}

		public void SetProperty(DGControlProperty property, string text)
		{
			switch(property)
			{
				// Flagging the timer first keeps the repaint caused by the text change from
				// redrawing the graphs.
				case DGControlProperty.CurrentTime:
					invalidateByTimer							= true;
					currentTimeLabel.Text						= text;
					break;
				case DGControlProperty.SpeakTime:
					invalidateByTimer							= true;
					speakTimeLabel.Text							= text;
					break;
				default:
					break;
			}
		}

		public void SetProperty(DGControlType type, DGControlProperty property)
		{
			switch(type)
			{
				case DGControlType.SpeakTimeLabel:
					// Any property other than SpeakTimeVisible hides the label.
					speakTimeLabel.Visible						= (DGControlProperty.SpeakTimeVisible == property)?true:false;
					speakTimeLabel.BringToFront();
					break;
				default:
					break;
			}
		}

		public void SetProperty(DGControlProperty property, long valueParameter)
		{
			// Without a period no position can be scaled, so both long-valued properties are
			// ignored until program data with a nonzero iPeriod is set.
			if (programGraphData.iPeriod == 0)
				return;

			switch(property)
			{
				case DGControlProperty.CurrentPosition:
					moveSlider(valueParameter);
				break;
				case DGControlProperty.CurrentPositionGraph:
					// Converts an absolute position to a fraction of the program period. Example:
					// start 1000, period 4000, value 3000 gives 2000*100000/4000 = 50000.
					updateDelta(( valueParameter - programGraphData.iStartPos )* 100 * 1000 / programGraphData.iPeriod );
					break;			
				default:
					break;
			}
		}

		public void SetProperty(DGControlProperty property)
		{
			switch(property)
			{
				case DGControlProperty.StoppedEvent:
					// A stop resets both buttons to a zero fraction.
					updateDelta(0);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// New data replaces the stored data and is drawn at once on its own track.
		/// </summary>
		public void SetProperty(DGControlProperty property, TGraphData gd)
		{
			switch(property)
			{
				case DGControlProperty.GraphDataProgram:
					programGraphData							= gd;
					refresher(typeDrawGraph.program);
					break;
				case DGControlProperty.GraphDataStudent:
					studentGraphData							= gd;
					refresher(typeDrawGraph.student);
					break;
				default:
					break;
			}
		}
		#endregion
		#region Gets methods
		public long GetProperty(DGControlType type, DGControlProperty property ) 
		{
			long result = 0;

			switch(type)
			{
				case DGControlType.CurrentPositionSlider:
					if( property == DGControlProperty.LocationX )
						result				= ( sliderLabel.Location.X - c_graphStartX ) * 100 * 1000 / ( c_sliderWidth - sliderLabel.Width );
					break;
				default:
					break;
			}

			return result;
		}

		public long GetProperty(DGControlType type ) 
		{
			long result = 0;

			switch(type)
			{	
				case DGControlType.CurrentPositionSliderMouseMovedBoth:
                    // While dragging, adds the upper button's DeltaValue, scaled by 100000 over
                    // programGraphWidth, to its stored fraction, then maps the total into the
                    // program range. Example: fraction 20000 and DeltaValue 30 give 20000 +
                    // 30*100000/300 = 30000, so start plus 30% of the period.
                    result = currentPositionSliderUpper.GetPropertyLong(PropertyGetSlider.DELTA_VALUE)
                                                      + currentPositionSliderUpper.DeltaValue * 100000 / programGraphWidth;
                    result = programGraphData.iStartPos + programGraphData.iPeriod * result / 100000;
                    break;
				case DGControlType.CurrentPositionSliderMouseUpBoth:
					{
                        // After release, only the stored fraction of the upper button is mapped,
                        // with the same start and period mapping as above.
                        result = currentPositionSliderUpper.GetPropertyLong(PropertyGetSlider.DELTA_VALUE);
                        result = programGraphData.iStartPos + programGraphData.iPeriod * result / 100000;
					}
					break;
				default:
					break;
			}
			return result;
		}
		#endregion
		#region ManageEventLister
		/// <summary>
		/// Keeps the lower button following the upper one through a drag and reports SeekStart,
		/// CurrentPositionMoving and NewPosition with the upper button as source.
		/// </summary>
		private void sliderControlEventUpper(object sender, SliderControl.MyEventArgs e)
		{
			switch(e.Event)
			{
				case EventTypeSlider.MouseDown:
					lMouseMoved							= true;
					upPositionSliderMouseDown(ref currentPositionSliderLower);
                    OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.SeekStart, DGControlType.CurrentPositionSliderUpper));
                    break;
				case EventTypeSlider.MouseMove:
					upPositionSliderMouseMove(ref currentPositionSliderUpper, ref currentPositionSliderLower);
					OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.CurrentPositionMoving, DGControlType.CurrentPositionSliderUpper));
					break;
				case EventTypeSlider.MouseUp:
					lMouseMoved							= false;
                    upPositionSliderMouseUp(ref currentPositionSliderUpper, ref currentPositionSliderLower);
					OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.NewPosition, DGControlType.CurrentPositionSliderUpper));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Mirror of the upper handler with the roles swapped.
		/// </summary>
		private void sliderControlEventLower(object sender, SliderControl.MyEventArgs e)
		{
			switch(e.Event)
			{
				case EventTypeSlider.MouseDown:
					lMouseMoved							= true;
					upPositionSliderMouseDown( ref currentPositionSliderUpper );
					OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.SeekStart, DGControlType.CurrentPositionSliderLower));
					break;
				case EventTypeSlider.MouseMove:
					upPositionSliderMouseMove(ref currentPositionSliderLower, ref currentPositionSliderUpper);
					OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.CurrentPositionMoving, DGControlType.CurrentPositionSliderLower));
					break;
				case EventTypeSlider.MouseUp:
					lMouseMoved							= false;
					upPositionSliderMouseUp(ref currentPositionSliderLower, ref currentPositionSliderUpper);
					OnMyEvent(new MyEventArgs(EventTypeDisplayGraph.NewPosition, DGControlType.CurrentPositionSliderLower));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Despite the name, both handlers use these helpers, with the dragged button as master and
		/// the other as slave.
		/// </summary>
		private static void upPositionSliderMouseDown(ref SliderButton slave)
		{
            slave.SetProperty(PropertySetSlider.Y_DELTA);
            slave.SetProperty(PropertySetSlider.ALIGN);
		}

		private static void upPositionSliderMouseMove(ref SliderButton master, ref SliderButton slave)
		{
			// Copies the dragged offset so the slave moves with the master on every mouse move.
			slave.DeltaValue							= master.DeltaValue;
		}									

		private static void upPositionSliderMouseUp(ref SliderButton master, ref SliderButton slave)
		{
			// At release the slave takes the master's progress data and maximum, then updates
			// itself from them.
			slave.SetProperty(PropertySetSlider.PROGRESS_DATA								, master.GetProperty(PropertyGetSlider.PROGRESS_DATA), 
																							  master.GetProperty(PropertyGetSlider.PROGRESS_MAX_DATA ));
            slave.SetProperty(PropertySetSlider.PROGRESS_UPDATE);
            slave.SetProperty(PropertySetSlider.SET_DRAGGIN);

		}
		#endregion
		#endregion
		#endregion
		#region Track Painter
		/// <summary>
		/// Tests each bit of the flag value, so bothTracks draws the program track first and then
		/// the student track.
		/// </summary>
		private void refresher(typeDrawGraph type)
		{
			if((type & typeDrawGraph.program) == typeDrawGraph.program)
				drawGraph( ref programGraphData , ref programtrackPictureBox );

			if((type & typeDrawGraph.student) == typeDrawGraph.student)
				drawGraph( ref studentGraphData , ref studenttrackPictureBox );
		}

		/// <summary>
		/// Draws straight onto the picture box surface: a gray center line, then one vertical bar
		/// per sample mirrored above and below it, with height scaled to the largest sample.
		/// </summary>
		private void drawGraph(ref TGraphData data, ref PictureBox pBox)
		{
			Graphics g								= pBox.CreateGraphics();
			long l									= 0;

			int graphWidth							= 0;
			int widthNow							= pBox.Size.Width;

			int startX								= 0;
			int halfHeight							= (pBox.Height-2)/2;

			double numPix;
			int volumeMax							= 0;

			// Without samples the box is left as it is.
			if( data.iData == null )
			{
				g.Dispose();
				return;
			}

			l										= data.iData.Length;
			// Horizontal pixels per sample; bar X is the truncated i*numPix, so with more samples
			// than pixels several bars land on one column.
			numPix									= (double)widthNow/l;
			g.Clear(backgroundColor);

			Pen p1= new Pen(titleColor);
			g.DrawLine(p1, startX, halfHeight, (float)(l*numPix + startX), halfHeight );
			p1.Dispose();
			p1										= new Pen(this.ForeColor);
			
			/* Find maximum volume indicator */
			for(int q = 0; q < l; q++)
			{
				if(data.iData[q] > volumeMax)
					volumeMax						= data.iData[q];
			}

			// An all-zero track falls back to 20000 as the scale.
			if(volumeMax == 0) volumeMax = 20000;

			for(int i = 0; i < l; i++)
			{
				graphWidth							= (int)(i * numPix );
				// Scales the sample to at most halfHeight-1. Example: halfHeight 17 and a sample
				// half the maximum give 50*16/100 = 8 pixels each way.
				int j								= ((data.iData[i])*100*(halfHeight-1)/volumeMax)/100;

				if(j > halfHeight-1)
					j = halfHeight-1;

				g.DrawLine(p1, 	graphWidth + startX	, halfHeight - j, 	
								graphWidth + startX	, halfHeight  );

				g.DrawLine(p1, 	graphWidth  + startX, halfHeight  + j, 	
								graphWidth  + startX, halfHeight  );
			}
			p1.Dispose();
			g.Dispose();
		}

		#endregion

		/// <summary>
		/// Bit flags for refresher, so bothTracks contains both bits.
		/// </summary>
		private enum typeDrawGraph
		{
			program					= 0x0001,
			student					= 0x0002,
			bothTracks				= (program | student )
		}
	}

	#region Events
	/// <summary>
	/// Event data that carries what happened and which control raised it.
	/// </summary>
	public class MyEventArgs : System.EventArgs
	{
		private EventTypeDisplayGraph	MyEvent;
		private DGControlType			control;

		public MyEventArgs(EventTypeDisplayGraph type, DGControlType localControl )
		{
			MyEvent							= type;
			control							= localControl;
		}

		public EventTypeDisplayGraph Event
		{
			get
			{
				return this.MyEvent;
			}
			set
			{
				this.MyEvent				= value;
			}
		}

		public DGControlType Control
		{
			get
			{
				return this.control;
			}
			set
			{
				this.control				= value;
			}
		}
	}
	#endregion
}
