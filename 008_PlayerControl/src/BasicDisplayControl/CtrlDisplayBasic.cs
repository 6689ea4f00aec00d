/*
 * Turns mouse events from four SliderButton sliders into one outgoing EventDisplayBasic event, and
 * takes commands from a host to set images, text, tooltips, visibility and positions. The four
 * sliders are two tabulators on one track and an upper and a lower position indicator, and the
 * control also holds four labels. The host must call SetControlImage for each slider, because
 * Initialize is only called from there, with the layout constants and the image height. The two
 * indicators mirror each other: dragging one hides the other, and when it stops the other is moved
 * to the same limits and position. While Recording is true, all four sliders have their actions
 * turned off and the indicator handlers drop every event.
 */
namespace BasicDisplayControl
{
    #region  Using Directives

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    using SliderControl;

    #endregion  Using Directives

    public class CtrlDisplayBasic : System.Windows.Forms.UserControl
    {
        #region  Constants and Fields

        /// <summary>
        /// Sent as the event parameter when an event carries no value.
        /// </summary>
        private const long NoParameter = -1L;
        /// <summary>
        /// Pixel width of the tabulator track, used as the divisor when slider offsets are scaled
        /// to values. GetControlProperty also returns it for Display/Width.
        /// </summary>
        private const int TrackWidth = 302;
        /// <summary>
        /// Used only to scale indicator drag deltas, and equal to the indicator ranges below.
        /// </summary>
        private const int TrackLength = 303;
        /// <summary>
        /// Spacing used when the two tabulators' boundaries are worked out from each other in
        /// OnRightTabSlider.
        /// </summary>
        private const int TabulatorGap = 6;
        private const int LeftTabulatorX = 4;
        private const int LeftTabulatorY = 55;
        private const int LeftTabulatorRange = 302;
        private const int LeftTabulatorHeight = 16;
        /// <summary>
        /// The right tabulator is initialized with a range of 0, and its boundaries are set from
        /// the left tabulator's right boundary when it raises PositionReset.
        /// </summary>
        private const int RightTabulatorX = 312;
        private const int RightTabulatorY = 55;
        private const int RightTabulatorRange = 0;
        private const int RightTabulatorHeight = 16;
        private const int UpperIndicatorX = 5;
        private const int UpperIndicatorY = 41;
        private const int UpperIndicatorRange = 303;
        private const int UpperIndicatorHeight = 10;
        private const int LowerIndicatorX = 5;
        private const int LowerIndicatorY = 75;
        private const int LowerIndicatorRange = 303;
        private const int LowerIndicatorHeight = 10;
        private Label personalActivityStateLabel;
        private Label personalActivityLabel;
        private Label currentTimeLabel;
        private Label speakTimeLabel;
        private ToolTip toolTip;
        private SliderButton sliderLeftTab;
        private SliderButton sliderRightTab;
        private SliderButton sliderUpperIndicator;
        private SliderButton sliderLowerIndicator;
        private IContainer components;
        /// <summary>
        /// Taken from the tabulator image width in SetControlImage and subtracted from the slider
        /// position before scaling. It stays 0 until an image is set.
        /// </summary>
        private int leftTabulatorWidth;
        private int rightTabulatorWidth;
        /// <summary>
        /// Backing field for Recording; the indicator handlers read it through the property.
        /// </summary>
        private bool recording;
        /// <summary>
        /// Holds the subscriber list; it is written only by the lock-free add and remove accessors
        /// below.
        /// </summary>
        private DisplayBasicEventHandler eventDisplayBasic;

        #endregion  Constants and Fields

        #region  Constructors and Destructors

        /// <summary>
        /// InitializeComponent must run first because it creates currentTimeLabel, which the next
        /// line clears. The sliders are then built in code, each created hidden and wired to its
        /// own handler.
        /// </summary>
        public CtrlDisplayBasic()
        {
            this.InitializeComponent();

            // The time label starts empty until the string overload of SetControlProperty sets
            // CurrentTime.
            this.currentTimeLabel.Text = null;

            // Left tab slider
            this.sliderLeftTab = new SliderButton();
            this.sliderLeftTab.Name = "Left tab slider";
            this.sliderLeftTab.TabIndex = 2;

            // The handler is attached before the slider joins Controls, so no slider event can be
            // missed.
            this.sliderLeftTab.EventSlider += this.OnLeftTabSlider;

            this.Controls.Add(this.sliderLeftTab);
            // The slider starts hidden; it becomes visible only through a SliderShow command, sent
            // by SetControlProperty or SynchronizeSlave.
            this.sliderLeftTab.Visible = false;
            this.sliderLeftTab.Parent = this;

            // Only the left tabulator gets SliderReset here; the other three sliders are left as
            // Initialize sets them.
            this.sliderLeftTab.SetProperty(PropertySetSlider.SliderReset);

            // Right tab slider
            this.sliderRightTab = new SliderButton();
            this.sliderRightTab.Name = "Right tab slider";
            this.sliderRightTab.TabIndex = 3;

            this.sliderRightTab.EventSlider += this.OnRightTabSlider;

            this.Controls.Add(this.sliderRightTab);
            this.sliderRightTab.Visible = false;
            this.sliderRightTab.Parent = this;

            // Upper current position
            this.sliderUpperIndicator = new SliderButton();
            this.sliderUpperIndicator.Name = "Current position upper";
            this.sliderUpperIndicator.TabIndex = 3;

            this.sliderUpperIndicator.EventSlider += this.OnUpperIndicatorSlider;

            this.Controls.Add(this.sliderUpperIndicator);
            this.sliderUpperIndicator.Visible = false;
            this.sliderUpperIndicator.Parent = this;

            // Lower Current Position
            this.sliderLowerIndicator = new SliderButton();
            this.sliderLowerIndicator.Name = "Current position lower";
            this.sliderLowerIndicator.TabIndex = 4;

            this.sliderLowerIndicator.EventSlider += this.OnLowerIndicatorSlider;

            this.Controls.Add(this.sliderLowerIndicator);
            this.sliderLowerIndicator.Visible = false;
            this.sliderLowerIndicator.Parent = this;

            // SupportsTransparentBackColor has to be set before BackColor is set to Transparent,
            // because WinForms throws on a transparent BackColor otherwise. UserPaint,
            // AllPaintingInWmPaint and DoubleBuffer together give flicker-free double-buffered
            // painting.
            this.SetStyle(
                (ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor)
                | (ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer),
                true);
            this.BackColor = Color.Transparent;
        }

        #endregion  Constructors and Destructors

        #region  Events

        /// <summary>The event mechanism for Media control.</summary>
        public event DisplayBasicEventHandler EventDisplayBasic
        {
            // Lock-free subscribe: build the combined delegate from a snapshot, then swap it in
            // with CompareExchange. If another thread changed the field in the meantime, the
            // returned value differs from the snapshot and the loop retries with the new list.
            add
            {
                DisplayBasicEventHandler handler = this.eventDisplayBasic;
                DisplayBasicEventHandler comparand;
                do
                {
                    comparand = handler;
                    var handler2 = (DisplayBasicEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange(ref this.eventDisplayBasic, handler2, comparand);
                }
                while (!ReferenceEquals(handler, comparand));
            }

            // Same retry loop as add. Removing a handler that is not subscribed leaves the list as
            // it was.
            remove
            {
                DisplayBasicEventHandler handler = this.eventDisplayBasic;
                DisplayBasicEventHandler comparand;
                do
                {
                    comparand = handler;
                    var handler2 = (DisplayBasicEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange(ref this.eventDisplayBasic, handler2, comparand);
                }
                while (!ReferenceEquals(handler, comparand));
            }
        }

        #endregion  Events

        #region  Properties

        /// <summary>Defines whether the record is proceding or not.</summary>
        public bool Recording
        {
            get
            {
                return this.recording;
            }

            // Setting true turns off the actions of all four sliders, and false turns them back
            // on. The indicator handlers also check this flag, so late indicator events are
            // ignored too.
            set
            {
                this.recording = value;

                // When recording buttons are unaccessible
                this.sliderLowerIndicator.ActionEnabled = this.sliderUpperIndicator.ActionEnabled = !value;
                this.sliderLeftTab.ActionEnabled = this.sliderRightTab.ActionEnabled = !value;
            }
        }

        /// <summary>Defines if the student's indicator has the simulated timer</summary>
        public bool StudentTrackAnimateTimer
        {
            // Passes straight through to the lower indicator; the upper indicator is not affected.
            get
            {
                return this.sliderLowerIndicator.AnimateTimer;
            }

            set
            {
                this.sliderLowerIndicator.AnimateTimer = value;
            }
        }

        #endregion  Properties

        #region  Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises EventDisplayBasic with this control as sender. When there are no subscribers,
        /// nothing happens.
        /// </summary>
        protected virtual void OnMyEvent(MyEventArgs e)
        {
            if (this.eventDisplayBasic != null)
            {
                this.eventDisplayBasic(this, e);
            }
        }

        /// <summary>
        /// Only the pair Display/Width gives a nonzero result, which is TrackWidth. Any other
        /// control or property returns 0.
        /// </summary>
        public static long GetControlProperty(DBControlType control, DBControlProperty property)
        {
            Int64 temp = 0;

            switch (control)
            {
                case DBControlType.Display:
                    switch (property)
                    {
                        case DBControlProperty.Width:
                            temp = TrackWidth;
                            break;
                    }

                    break;
            }

            return temp;
        }

        /// <summary>
        /// Hides the other indicator while one is being dragged and sends it to the background.
        /// </summary>
        private static void HideSlave(ref SliderButton slave)
        {
            slave.SetProperty(PropertySetSlider.SliderHide);
            slave.SetProperty(PropertySetSlider.RepositionToBackground);
        }

        private static void CopyDelta(ref SliderButton master, ref SliderButton slave)
        {
            // New delta value as result of the master
            slave.DeltaValue = master.DeltaValue;
        }

        /// <summary>
        /// Gives the slave the master's left and right limits, then its PreviousPositionX, then
        /// repositions it. It is shown last, so it appears already at the master's place.
        /// </summary>
        private static void SynchronizeSlave(ref SliderButton master, ref SliderButton slave)
        {
            slave.SetProperty(
                PropertySetSlider.RepositionToBoundaries, master.GetProperty(PropertyGetSlider.LeftLimit), master.GetProperty(PropertyGetSlider.RightLimit));
            slave.PreviousPositionX = master.PreviousPositionX;
            slave.SetProperty(PropertySetSlider.SliderReposition);
            slave.SetProperty(PropertySetSlider.SliderShow);
        }

        /// <summary>
        /// Creates the labels and the ToolTip, all placed by fixed pixel coordinates in a 325x123
        /// control. The ToolTip is given to components, so Dispose releases it. The sliders are not
        /// created here; the constructor adds them afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.currentTimeLabel = new Label();
            this.toolTip = new ToolTip(this.components);
            this.personalActivityLabel = new Label();
            this.personalActivityStateLabel = new Label();
            this.speakTimeLabel = new Label();
            this.SuspendLayout();

            // CurrentTimeLabel
            this.currentTimeLabel.BackColor = Color.Transparent;
            this.currentTimeLabel.Location = new Point(264, 8);
            this.currentTimeLabel.Name = "currentTimeLabel";
            this.currentTimeLabel.Size = new Size(48, 16);
            this.currentTimeLabel.TabIndex = 0;
            this.currentTimeLabel.TextAlign = ContentAlignment.MiddleRight;

            // PersonalActivityLabel
            this.personalActivityLabel.AutoSize = true;
            this.personalActivityLabel.BackColor = Color.Transparent;
            this.personalActivityLabel.Location = new Point(5, 8);
            this.personalActivityLabel.Name = "personalActivityLabel";
            this.personalActivityLabel.Size = new Size(0, 16);
            this.personalActivityLabel.TabIndex = 1;
            this.personalActivityLabel.TextAlign = ContentAlignment.MiddleRight;
            this.personalActivityLabel.Visible = false;

            // PersonalActivityStateLabel
            this.personalActivityStateLabel.AutoSize = true;
            this.personalActivityStateLabel.BackColor = Color.Transparent;
            this.personalActivityStateLabel.Location = new Point(25, 8);
            this.personalActivityStateLabel.Name = "personalActivityStateLabel";
            this.personalActivityStateLabel.Size = new Size(0, 16);
            this.personalActivityStateLabel.TabIndex = 2;
            this.personalActivityStateLabel.TextAlign = ContentAlignment.MiddleRight;
            this.personalActivityStateLabel.Visible = false;

            // SpeakTimeLabel
            this.speakTimeLabel.BackColor = Color.Transparent;
            this.speakTimeLabel.Location = new Point(160, 99);
            this.speakTimeLabel.Name = "speakTimeLabel";
            this.speakTimeLabel.Size = new Size(152, 16);
            this.speakTimeLabel.TabIndex = 3;
            this.speakTimeLabel.TextAlign = ContentAlignment.MiddleRight;
            this.speakTimeLabel.Visible = false;

            this.Controls.Add(this.speakTimeLabel);
            this.Controls.Add(this.personalActivityStateLabel);
            this.Controls.Add(this.personalActivityLabel);
            this.Controls.Add(this.currentTimeLabel);

            this.Name = "CtrlDisplayBasic";
            this.Size = new Size(325, 123);

            this.ResumeLayout(false);
        }

        /// <summary>
        ///     Proceed event triggered by the left tab slider.
        /// </summary>
        private void OnLeftTabSlider(object obj, SliderControl.MyEventArgs e)
        {
            // Handles only NewPosition; every other left-tabulator event is ignored.
            long temp;

            switch (e.Event)
            {
                case EventTypeSlider.NewPosition:
                    // Scales the pixel offset to a value in the slider's range. Multiplying before
                    // dividing keeps the truncation to one step. For example, Range 60000,
                    // Position 155 and image width 4 give 60000*151/302 = 30000.
                    temp = this.sliderLeftTab.GetPropertyLong(PropertyGetSlider.Range)
                        * (this.sliderLeftTab.GetProperty(PropertyGetSlider.Position) - this.leftTabulatorWidth) / TrackWidth;

                    this.OnMyEvent(
                        new MyEventArgs(DBControlType.TabulatorLeft, EventTypeDisplayBasic.LeftTabMoved, temp));
                    break;
            }
        }

        /// <summary>
        ///     Proceed event triggered by the right tab slider.
        /// </summary>
        private void OnRightTabSlider(object obj, SliderControl.MyEventArgs e)
        {
            // The right tabulator's boundaries depend on the left tabulator, so both reset and
            // background adjustment read the left slider's state.
            switch (e.Event)
            {
                case EventTypeSlider.PositionReset:
                    // With the left tabulator's right boundary B, the arguments are B, 312-B+6 and
                    // 312-B. For example, B=100 gives 100, 218 and 212.
                    this.sliderRightTab.SetProperty(
                        PropertySetSlider.AdjustBoundaries, this.sliderLeftTab.GetProperty(PropertyGetSlider.RightBoundary), RightTabulatorX - this.sliderLeftTab.GetProperty(PropertyGetSlider.RightBoundary) + TabulatorGap, RightTabulatorX - this.sliderLeftTab.GetProperty(PropertyGetSlider.RightBoundary));

                    break;
                case EventTypeSlider.AdjustBackground:
                    // Sum of each tabulator's offset from its default position: the left one's
                    // right boundary minus its default, plus the right one's left boundary minus
                    // its default. The left tabulator is then bounded by LeftTabulatorX, num and
                    // num-6.
                    var num =
                        this.sliderLeftTab.GetProperty(PropertyGetSlider.RightBoundary)
                        - this.sliderLeftTab.GetProperty(PropertyGetSlider.DefaultPosition) + this.sliderRightTab.GetProperty(PropertyGetSlider.LeftBoundary)
                        - this.sliderRightTab.GetProperty(PropertyGetSlider.DefaultPosition);

                    // SLIDER LEFT
                    this.sliderLeftTab.SetProperty(PropertySetSlider.AdjustBoundaries, LeftTabulatorX, num, num - TabulatorGap);

                    break;
                case EventTypeSlider.NewPosition:

                    // Slider moves, regular event
                    var passedRange = this.sliderRightTab.GetProperty(PropertyGetSlider.Position) - this.rightTabulatorWidth;
                    var rangeToEnd = TrackWidth - passedRange;
                    var durationPassed = this.sliderRightTab.GetPropertyLong(PropertyGetSlider.Range) * passedRange / TrackWidth;
                    var timeToEnd = (100000L * rangeToEnd / TrackWidth) + durationPassed;

                    this.OnMyEvent(
                        new MyEventArgs(
                            DBControlType.TabulatorRight, EventTypeDisplayBasic.RightTabMoved, timeToEnd));

                    break;
            }
        }

        /// <summary>
        ///     Proceed event triggered by the upper slider
        /// </summary>
        private void OnUpperIndicatorSlider(object obj, SliderControl.MyEventArgs e)
        {
            // While recording, the indicators ignore all input, not only actions the slider blocks
            // itself.
            if (this.Recording)
            {
                return;
            }

            switch (e.Event)
            {
                // The slider's CurrentPositionMoving goes out as SeekStart, and the slider's
                // SeekStart goes out as CurrentPositionMoving below; the names cross on purpose in
                // this mapping. Dragging hides the lower indicator so that only the dragged one
                // shows.
                case EventTypeSlider.CurrentPositionMoving:

                    HideSlave(ref this.sliderLowerIndicator);

                    this.OnMyEvent(new MyEventArgs(DBControlType.CurPosUpper, EventTypeDisplayBasic.SeekStart, NoParameter));

                    break;
                case EventTypeSlider.SeekStart:

                    // The lower indicator gets the same delta so that it is ready when it is
                    // resynchronized later.
                    CopyDelta(ref this.sliderUpperIndicator, ref this.sliderLowerIndicator);
                    // The parameter is Range plus the delta scaled so that 303 pixels equal
                    // 100000. For example, a delta of 30 adds 30*100000/303 = 9900 after
                    // truncation.
                    this.OnMyEvent(
                        new MyEventArgs(
                            DBControlType.CurPosUpper, 
                            EventTypeDisplayBasic.CurrentPositionMoving, 
                            this.sliderUpperIndicator.GetPropertyLong(PropertyGetSlider.Range) + (this.sliderUpperIndicator.DeltaValue * 100000 / TrackLength)));

                    break;
                case EventTypeSlider.NewPosition:

                    // When the drag ends, the hidden lower indicator is moved back to the upper
                    // one's place and shown, and then the new Range is reported.
                    SynchronizeSlave(ref this.sliderUpperIndicator, ref this.sliderLowerIndicator);
                    this.OnMyEvent(
                        new MyEventArgs(DBControlType.CurPosUpper, EventTypeDisplayBasic.NewPosition, this.sliderUpperIndicator.GetPropertyLong(PropertyGetSlider.Range)));

                    break;

                // Occurs when mouse button is clicked
                case EventTypeSlider.RightMouseUp:
                    // A right-button release also resynchronizes the other indicator before the
                    // host is told.
                    SynchronizeSlave(ref this.sliderUpperIndicator, ref this.sliderLowerIndicator);
                    this.OnMyEvent(
                        new MyEventArgs(DBControlType.CurPosUpper, EventTypeDisplayBasic.CurrentPositionUpperRightMouseUp, NoParameter));

                    break;
                // Sends SeekStart, then pushes the upper slider's Result into both indicators so
                // they agree. Result is read again after AdjustResult, so the NewPosition value is
                // the one after the adjustment.
                case EventTypeSlider.CurrentPositionReset:
                    this.OnMyEvent(
                        new MyEventArgs(DBControlType.CurPosUpper, EventTypeDisplayBasic.SeekStart, NoParameter));
                    var temp = this.sliderUpperIndicator.GetPropertyLong(PropertyGetSlider.Result);
                    this.sliderUpperIndicator.SetProperty(PropertySetSlider.AdjustResult, temp);
                    this.sliderLowerIndicator.SetProperty(PropertySetSlider.AdjustResult, temp);
                    this.OnMyEvent(
                        new MyEventArgs(
                            DBControlType.CurPosUpper, 
                            EventTypeDisplayBasic.NewPosition, 
                            this.sliderUpperIndicator.GetPropertyLong(PropertyGetSlider.Result)));

                    break;
            }
        }

        /// <summary>
        ///     Proceed event triggered by the lower slider
        /// </summary>
        private void OnLowerIndicatorSlider(object obj, SliderControl.MyEventArgs e)
        {
            // Same recording guard as for the upper indicator.
            if (this.Recording)
            {
                return;
            }

            switch (e.Event)
            {
                // Mirror of the upper handler: dragging the lower indicator hides the upper one.
                case EventTypeSlider.CurrentPositionMoving:

                    HideSlave(ref this.sliderUpperIndicator);

                    this.OnMyEvent(new MyEventArgs(DBControlType.CurPosLower, EventTypeDisplayBasic.SeekStart, NoParameter));
                    break;

                case EventTypeSlider.SeekStart:
                    // The upper indicator gets the lower one's delta, and the parameter uses the
                    // same 303-pixel-to-100000 scaling.
                    CopyDelta(ref this.sliderLowerIndicator, ref this.sliderUpperIndicator);
                    this.OnMyEvent(
                        new MyEventArgs(
                            DBControlType.CurPosLower, 
                            EventTypeDisplayBasic.CurrentPositionMoving, 
                            this.sliderLowerIndicator.GetPropertyLong(PropertyGetSlider.Range) + (this.sliderLowerIndicator.DeltaValue * 100000 / TrackLength)));

                    break;
                case EventTypeSlider.NewPosition:

                    // The hidden upper indicator is placed and shown again before the value is
                    // reported.
                    SynchronizeSlave(ref this.sliderLowerIndicator, ref this.sliderUpperIndicator);
                    this.OnMyEvent(
                        new MyEventArgs(DBControlType.CurPosLower, EventTypeDisplayBasic.NewPosition, this.sliderUpperIndicator.GetPropertyLong(PropertyGetSlider.Range)));
                    break;

                // Occurs when mouse button is clicked
                case EventTypeSlider.RightMouseUp:

                    // A right-button release resynchronizes the upper indicator, then reports
                    // CurrentPositionLowerRightMouseUp.
                    SynchronizeSlave(ref this.sliderLowerIndicator, ref this.sliderUpperIndicator);
                    this.OnMyEvent(
                        new MyEventArgs(DBControlType.CurPosLower, EventTypeDisplayBasic.CurrentPositionLowerRightMouseUp, NoParameter));

                    break;
                case EventTypeSlider.CurrentPositionReset:

                    // SLIDER BOTH CUR POS
                    this.OnMyEvent(new MyEventArgs(DBControlType.CurPosLower, EventTypeDisplayBasic.SeekStart, NoParameter));

                    // The lower slider's Result becomes the shared value for both indicators, and
                    // it is reported after the adjustment.
                    var temp = this.sliderLowerIndicator.GetPropertyLong(PropertyGetSlider.Result);
                    this.sliderUpperIndicator.SetProperty(PropertySetSlider.AdjustResult, temp);
                    this.sliderLowerIndicator.SetProperty(PropertySetSlider.AdjustResult, temp);
                    this.OnMyEvent(
                        new MyEventArgs(
                            DBControlType.CurPosLower, 
                            EventTypeDisplayBasic.NewPosition, 
                            this.sliderLowerIndicator.GetPropertyLong(PropertyGetSlider.Result)));

                    break;
            }
        }

        #endregion  Methods

        /// <summary>
        /// The four images are handed to the slider unchanged. Only image1 is checked: a null
        /// image1 makes the call do nothing. Control types not listed here are ignored.
        /// </summary>
        public void SetControlImage(DBControlType control, Image image1, Image image2, Image image3, Image image4)
        {
            if (image1 == null)
            {
                return;
            }

            switch (control)
            {
                case DBControlType.TabulatorLeft:
                    // Stored before Initialize, because later position scaling subtracts this
                    // width.
                    this.leftTabulatorWidth = image1.Width;
                    // The slider's height comes from the image, while its position and range come
                    // from the constants.
                    this.sliderLeftTab.Initialize(TypeSlider.Horizontal, LeftTabulatorX, LeftTabulatorY, LeftTabulatorRange, image1.Height, image1, image2, image3,
                        image4);
                    break;
                case DBControlType.TabulatorRight:
                    this.rightTabulatorWidth = image1.Width;
                    this.sliderRightTab.Initialize(TypeSlider.Horizontal, RightTabulatorX, RightTabulatorY, RightTabulatorRange, image1.Height, image1, image2, image3, image4);
                    break;
                case DBControlType.CurPosUpper:
                    this.sliderUpperIndicator.Initialize(TypeSlider.Horizontal, UpperIndicatorX, UpperIndicatorY, UpperIndicatorRange, image1.Height, image1, image2, image3, image4);
                    break;
                case DBControlType.CurPosLower:

                    this.sliderLowerIndicator.Initialize(TypeSlider.Horizontal, LowerIndicatorX, LowerIndicatorY, LowerIndicatorRange, image1.Height, image1, image2, image3,
                        image4);
                    // The lower indicator also gets image2 as a highlight image; the upper
                    // indicator does not.
                    this.sliderLowerIndicator.SetProperty(PropertySetSlider.HighlightImage, image2);

                    break;
                case DBControlType.BackgroundImage:
                    // For BackgroundImage, only image1 is used.
                    this.BackgroundImage = image1;
                    break;
            }
        }

        /// <summary>Sends a command to the basic display control.</summary>
        /// <param name="control">
        /// One of the <see cref="DBControlType">DBControlType</see> constants.
        /// </param>
        /// <param name="property">
        /// One of the <see cref="DBControlProperty">DBControlProperty</see> constants.
        /// </param>
        public void SetControlProperty(DBControlType control, DBControlProperty property)
        {
            // Commands with no value. Each case compares the property one by one, so a property
            // that does not match does nothing. This overload does not move the call to the UI
            // thread, unlike the string overload.
            switch (control)
            {
                case DBControlType.TabulatorLeft:
                    if (property == DBControlProperty.ResetLeftTabulator)
                    {
                        // Puts the left tabulator at result 0.
                        this.sliderLeftTab.SetProperty(PropertySetSlider.AdjustResult, 0L);
                    }

                    if (property == DBControlProperty.Hide)
                    {
                        this.sliderLeftTab.SetProperty(PropertySetSlider.SliderHide);
                    }

                    if (property == DBControlProperty.Show)
                    {
                        this.sliderLeftTab.SetProperty(PropertySetSlider.SliderShow);
                    }

                    break;
                case DBControlType.TabulatorRight:
                    if (property == DBControlProperty.ResetRightTabulator)
                    {
                        // Puts the right tabulator at result 100000, the same full-scale value
                        // used in the tabulator and indicator scaling.
                        this.sliderRightTab.SetProperty(PropertySetSlider.AdjustResult, 100000L);
                    }

                    if (property == DBControlProperty.Hide)
                    {
                        this.sliderRightTab.SetProperty(PropertySetSlider.SliderHide);
                    }

                    if (property == DBControlProperty.Show)
                    {
                        this.sliderRightTab.SetProperty(PropertySetSlider.SliderShow);
                    }

                    break;
                case DBControlType.PersonalActivityLabel:
                    if (property == DBControlProperty.Show)
                    {
                        this.personalActivityLabel.Visible = true;
                    }

                    if (property == DBControlProperty.Hide)
                    {
                        this.personalActivityLabel.Visible = false;
                    }

                    break;
                case DBControlType.PersonalActivityStateLabel:

                    if (property == DBControlProperty.Show)
                    {
                        this.personalActivityStateLabel.Visible = true;
                    }

                    if (property == DBControlProperty.Hide)
                    {
                        this.personalActivityStateLabel.Visible = false;
                    }

                    break;
                case DBControlType.BothCurPos:
                    if (property == DBControlProperty.ResetBothCurPos)
                    {
                        // Both indicators are set to 0, lower first and then upper.
                        this.sliderLowerIndicator.SetProperty(PropertySetSlider.AdjustResult, 0L);
                        this.sliderUpperIndicator.SetProperty(PropertySetSlider.AdjustResult, 0L);
                    }

                    break;
                case DBControlType.SpeakTimeLabel:
                    if (property == DBControlProperty.SpeakTimeVisible)
                    {
                        this.speakTimeLabel.Visible = true;
                    }

                    if (property == DBControlProperty.SpeakTimeInVisible)
                    {
                        this.speakTimeLabel.Visible = false;
                    }

                    break;
            }
        }

        /// <summary>
        /// Calls from another thread are passed to the UI thread with a blocking Invoke of this
        /// same method, then return. The real work runs only on the UI thread, as WinForms controls
        /// require.
        /// </summary>
        public void SetControlProperty(DBControlType control, DBControlProperty property, string text)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetControlPropertyCallBack(this.SetControlProperty), new object[] { control, property, text });

                return;
            }

            // Text updates apply only when the property matches the control; for example,
            // CurrentTimeLabel needs CurrentTime.
            switch (control)
            {
                case DBControlType.CurrentTimeLabel:
                    if (property == DBControlProperty.CurrentTime)
                    {
                        this.currentTimeLabel.Text = text;
                    }

                    break;
                case DBControlType.SpeakTimeLabel:
                    if (property == DBControlProperty.SpeakTime)
                    {
                        this.speakTimeLabel.Text = text;
                    }

                    break;
                case DBControlType.PersonalActivityLabel:
                    if (property == DBControlProperty.Text)
                    {
                        this.personalActivityLabel.Text = text;
                    }

                    break;
                case DBControlType.PersonalActivityStateLabel:
                    if (property == DBControlProperty.Text)
                    {
                        this.personalActivityStateLabel.Text = text;
                    }

                    break;
            }

            // Tooltips are handled in a separate step after the text switch, so a Tooltip property
            // goes here whatever the first switch did. Sliders keep their own Tooltip text, while
            // the time label uses the shared ToolTip component. BothCurPos and types not listed
            // are ignored.
            if (property == DBControlProperty.Tooltip)
            {
                switch (control)
                {
                    case DBControlType.BothCurPos:
                        break;
                    case DBControlType.CurPosUpper:
                        this.sliderUpperIndicator.Tooltip = text;
                        break;
                    case DBControlType.CurPosLower:
                        this.sliderLowerIndicator.Tooltip = text;
                        break;
                    case DBControlType.TabulatorLeft:
                        this.sliderLeftTab.Tooltip = text;
                        break;
                    case DBControlType.TabulatorRight:
                        this.sliderRightTab.Tooltip = text;
                        break;
                    case DBControlType.CurrentTimeLabel:
                        this.toolTip.SetToolTip(this.currentTimeLabel, text);
                        break;
                }
            }
        }

        /// <summary>
        /// Only Position is acted on. For BothCurPos, the same value is given to both indicators,
        /// lower first and then upper.
        /// </summary>
        public void SetControlProperty(DBControlType control, DBControlProperty property, long data)
        {
            switch (control)
            {
                case DBControlType.BothCurPos:
                    if (property == DBControlProperty.Position)
                    {
                        this.sliderLowerIndicator.SetProperty(PropertySetSlider.AdjustResult, data);
                        this.sliderUpperIndicator.SetProperty(PropertySetSlider.AdjustResult, data);
                        return;
                    }

                    break;
                case DBControlType.TabulatorLeft:
                    if (property == DBControlProperty.Position)
                    {
                        this.sliderLeftTab.SetProperty(PropertySetSlider.AdjustResult, data);
                    }

                    break;
                case DBControlType.TabulatorRight:
                    if (property == DBControlProperty.Position)
                    {
                        this.sliderRightTab.SetProperty(PropertySetSlider.AdjustResult, data);
                    }

                    break;
            }
        }

        #region Delegates

        /// <summary>Delegates used to call SetControlProperty</summary>
        private delegate void SetControlPropertyCallBack(DBControlType control, DBControlProperty property, string text);

        #endregion Delegates
    }
}
