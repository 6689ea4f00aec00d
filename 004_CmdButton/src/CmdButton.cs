using Microsoft.VisualBasic;

namespace CmdButton
{
	public class CmdButton : System.Windows.Forms.UserControl
	{

		#region Constants and Enums

		private const int ButtonCornersThree = 6;

		private const int ButtonCornersRadiusOffset = 4;

		private const int ButtonHighlightEdge = 1;

		private bool bButtonAutoWidth;

		private bool bBorderLeft;

		private bool bBorderRight;

		private bool bBorderTop;

		private bool bBorderBottom;

		private bool bRegionSet;

		public enum ButtonImageIndex
		{
			UpEnabled = 0,
			UpHighlighted = 1,
			UpDisabled = 2,
			DownEnabled = 3,
			DownHighlighted = 4,
			DownDisabled = 5
		}

		public enum ButtonClickBehaveType
		{
			Normal,
			Toggle
		}

		public enum ButtonStateType
		{
			ButtonUp,
			ButtonDown
		}

		public enum ButtonCornersRoundingStyle
		{
			AllCornersRounded,
			LeftCornersRounded,
			RightCornersRounded,
			NoCornersRounded
		}

		#endregion Constants and Enums

		#region Global Variables

		private int iButtonIconIndex;
		private int iButtonWidth;
		private int iButtonTops;
		private string sButtonText = "";

		private string sButtonToolTip;
		private System.Windows.Forms.ImageList ImgButtonList;
		private System.Windows.Forms.ImageList ImgIconList;
		//Icon Images offset
		private System.Drawing.Point IconOffsetPoint;
		private ButtonClickBehaveType iButtonClickBehave;
		private ButtonStateType iButtonState;
		private ButtonStateType iButtonCon;
		private ButtonCornersRoundingStyle iButtonCornerStyle;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.BorderStyle iBorderStyle;
		private System.Drawing.ContentAlignment iButtonTextAlign;

		// As the name of the event suggests, this event is raised whenever the CmdButton is clicked
		public delegate void ButtonMouseClickEventHandler(object sender);
		public event ButtonMouseClickEventHandler ButtonMouseClick;

		private ButtonStateType bLastButtonState;

		private System.Windows.Forms.Panel BorderLeft;
		private System.Windows.Forms.Panel BorderRight;
		private System.Windows.Forms.Panel BorderTop;
		private System.Windows.Forms.Panel BorderBottom;

		#endregion Global Variables

		public CmdButton()
		{
			// The handlers' VB Handles clauses on MyBase, wired before InitializeComponent as VB does
			this.Resize += CmdButton_OnResize;
			this.EnabledChanged += CmdButton_OnEnabledChanged;
			this.Load += CmdButton_OnCreateControl;
			this.Paint += CmdButton_OnPaint;
			InitializeComponent();
		}

		#region Dispose Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				lblText.Dispose();
				txtFocus.Dispose();

				// Get rid fo the ToolTip
				if ((toolTip != null)) {
					toolTip.RemoveAll();
					toolTip.Dispose();
					toolTip = null;
				}

				picCanvas.Image = null;
				picCanvas.Dispose();
				picIcon.Image = null;
				picIcon.Dispose();

				ImgButtonList = null;
				ImgIconList = null;

				// Required by the Component Designer
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion Dispose Code

		#region Windows Form Designer Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(CmdButton));
			this.picCanvas = new System.Windows.Forms.PictureBox();
			this.lblText = new System.Windows.Forms.Label();
			this.txtFocus = new System.Windows.Forms.TextBox();
			this.picIcon = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)this.picCanvas).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.picIcon).BeginInit();
			base.SuspendLayout();
			//
			//picCanvas
			//
			this.picCanvas.BackColor = System.Drawing.Color.WhiteSmoke;
			this.picCanvas.Image = (System.Drawing.Image)(resources.GetObject("picCanvas.Image"));
			this.picCanvas.Location = new System.Drawing.Point(0, 0);
			this.picCanvas.Name = "picCanvas";
			this.picCanvas.Size = new System.Drawing.Size(83, 21);
			this.picCanvas.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picCanvas.TabIndex = 0;
			this.picCanvas.TabStop = false;
			//
			//lblText
			//
			this.lblText.AutoSize = true;
			this.lblText.BackColor = System.Drawing.Color.Transparent;
			this.lblText.Font = new System.Drawing.Font("Microsoft Sans Serif",
				8.25f,
				System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point,
				((byte)
				(0)));
			this.lblText.ForeColor = System.Drawing.Color.Black;
			this.lblText.Location = new System.Drawing.Point(152, 80);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(59, 13);
			this.lblText.TabIndex = 1;
			this.lblText.Text = "ButtonText";
			this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			//txtFocus
			//
			this.txtFocus.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtFocus.Location = new System.Drawing.Point(320, 224);
			this.txtFocus.Name = "txtFocus";
			this.txtFocus.Size = new System.Drawing.Size(24, 13);
			this.txtFocus.TabIndex = 0;
			this.txtFocus.Text = "TextBox1";
			//
			//picIcon
			//
			this.picIcon.BackColor = System.Drawing.Color.Transparent;
			this.picIcon.Location = new System.Drawing.Point(200, 208);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(48, 40);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picIcon.TabIndex = 2;
			this.picIcon.TabStop = false;
			//
			//CmdButton
			//
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.picIcon);
			this.Controls.Add(this.txtFocus);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.picCanvas);
			this.Name = "CmdButton";
			this.Size = new System.Drawing.Size(672, 416);
			((System.ComponentModel.ISupportInitialize)this.picCanvas).EndInit();
			((System.ComponentModel.ISupportInitialize)this.picIcon).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.PictureBox _picCanvas;

		internal virtual System.Windows.Forms.PictureBox picCanvas {
			get { return _picCanvas; }
			set {
				System.EventHandler MouseLeaveEventHandler = new System.EventHandler(picCanvas_MouseLeave);
				System.Windows.Forms.MouseEventHandler MouseMoveEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseMove);
				System.Windows.Forms.MouseEventHandler MouseUpEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseUp);
				System.Windows.Forms.MouseEventHandler MouseDownEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseDown);
				if (_picCanvas != null) {
					_picCanvas.MouseLeave -= MouseLeaveEventHandler;
					_picCanvas.MouseMove -= MouseMoveEventHandler;
					_picCanvas.MouseUp -= MouseUpEventHandler;
					_picCanvas.MouseDown -= MouseDownEventHandler;
				}
				_picCanvas = value;
				if (_picCanvas != null) {
					_picCanvas.MouseLeave += MouseLeaveEventHandler;
					_picCanvas.MouseMove += MouseMoveEventHandler;
					_picCanvas.MouseUp += MouseUpEventHandler;
					_picCanvas.MouseDown += MouseDownEventHandler;
				}
			}
		}
		private System.Windows.Forms.Label _lblText;

		internal virtual System.Windows.Forms.Label lblText {
			get { return _lblText; }
			set {
				System.EventHandler MouseLeaveEventHandler = new System.EventHandler(picCanvas_MouseLeave);
				System.Windows.Forms.MouseEventHandler MouseMoveEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseMove);
				System.Windows.Forms.MouseEventHandler MouseUpEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseUp);
				System.Windows.Forms.MouseEventHandler MouseDownEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseDown);
				if (_lblText != null) {
					_lblText.MouseLeave -= MouseLeaveEventHandler;
					_lblText.MouseMove -= MouseMoveEventHandler;
					_lblText.MouseUp -= MouseUpEventHandler;
					_lblText.MouseDown -= MouseDownEventHandler;
				}
				_lblText = value;
				if (_lblText != null) {
					_lblText.MouseLeave += MouseLeaveEventHandler;
					_lblText.MouseMove += MouseMoveEventHandler;
					_lblText.MouseUp += MouseUpEventHandler;
					_lblText.MouseDown += MouseDownEventHandler;
				}
			}
		}
		private System.Windows.Forms.TextBox _txtFocus;

		internal virtual System.Windows.Forms.TextBox txtFocus {
			get { return _txtFocus; }
			set {
				System.Windows.Forms.KeyEventHandler KeyDownEventHandler = new System.Windows.Forms.KeyEventHandler(txtFocus_KeyDown);
				System.EventHandler LostFocusEventHandler = new System.EventHandler(txtFocus_LostFocus);
				System.EventHandler GotFocusEventHandler = new System.EventHandler(txtFocus_GotFocus);
				if (_txtFocus != null) {
					_txtFocus.KeyDown -= KeyDownEventHandler;
					_txtFocus.LostFocus -= LostFocusEventHandler;
					_txtFocus.GotFocus -= GotFocusEventHandler;
				}
				_txtFocus = value;
				if (_txtFocus != null) {
					_txtFocus.KeyDown += KeyDownEventHandler;
					_txtFocus.LostFocus += LostFocusEventHandler;
					_txtFocus.GotFocus += GotFocusEventHandler;
				}
			}
		}
		private System.Windows.Forms.PictureBox _picIcon;

		internal virtual System.Windows.Forms.PictureBox picIcon {
			get { return _picIcon; }
			set {
				System.EventHandler MouseLeaveEventHandler = new System.EventHandler(picCanvas_MouseLeave);
				System.Windows.Forms.MouseEventHandler MouseMoveEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseMove);
				System.Windows.Forms.MouseEventHandler MouseUpEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseUp);
				System.Windows.Forms.MouseEventHandler MouseDownEventHandler = new System.Windows.Forms.MouseEventHandler(picCanvas_MouseDown);
				if (_picIcon != null) {
					_picIcon.MouseLeave -= MouseLeaveEventHandler;
					_picIcon.MouseMove -= MouseMoveEventHandler;
					_picIcon.MouseUp -= MouseUpEventHandler;
					_picIcon.MouseDown -= MouseDownEventHandler;
				}
				_picIcon = value;
				if (_picIcon != null) {
					_picIcon.MouseLeave += MouseLeaveEventHandler;
					_picIcon.MouseMove += MouseMoveEventHandler;
					_picIcon.MouseUp += MouseUpEventHandler;
					_picIcon.MouseDown += MouseDownEventHandler;
				}
			}
		}

		#endregion Windows Form Designer Code

		#region Custom Declarations

		public bool ButtonAutoWidth {
			get { return bButtonAutoWidth; }
			set {
				bButtonAutoWidth = value;
				if (bButtonAutoWidth == true) {
					picCanvas.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
				} else {
					picCanvas.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
				}
			}
		}

		public ButtonCornersRoundingStyle ButtonCornerStyle {
			get { return iButtonCornerStyle; }
			set { iButtonCornerStyle = value; }
		}

		public int ButtonCornerRadius {
			get { return iButtonTops; }
			set { iButtonTops = value; }
		}

		/// <summary>
		/// Border style used by PictureBox. The one used by CmdButton is a custom border
		/// and is manipulated as you would any other user control, using the BackColor, etc.
		/// But someone might want to use a picturebox with flat style or 3D look
		/// </summary>
		public System.Windows.Forms.BorderStyle ButtonBorderStyle {
			get { return iBorderStyle; }
			set {
				iBorderStyle = value;
				picCanvas.BorderStyle = iBorderStyle;
			}
		}

		public bool ButtonBorderLeft {
			get { return bBorderLeft; }
			set {
				bBorderLeft = value;
				if (bBorderLeft) {
					if ((BorderLeft == null)) {
						BorderLeft = new System.Windows.Forms.Panel();
						//Size control to the picture box
						BorderLeft.Width = 1;
						BorderLeft.Height = picCanvas.Height;
						//Make picturebox look like command
						//button(rather than the default)
						BorderLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
						//Position control on the picture box.
						BorderLeft.Location = new System.Drawing.Point(0, 0);
						//Add this puppy to the collection for the picture boxes
						picCanvas.Controls.Add(BorderLeft);
						//make it a child of the picture box(good idea to
						//unparent it before disposing
						BorderLeft.Parent = picCanvas;
						//Make these sure border is at the front of command button.
						BorderLeft.BringToFront();
					}
				} else {
					if ((BorderLeft != null)) {
						BorderLeft.Dispose();
						BorderLeft = null;
					}
				}
			}
		}

		public bool ButtonBorderRight {
			get { return bBorderRight; }
			set {
				bBorderRight = value;
				if (bBorderRight) {
					if ((BorderRight == null)) {
						BorderRight = new System.Windows.Forms.Panel();
						//Size control to the picture box
						BorderRight.Width = 1;
						BorderRight.Height = picCanvas.Height;
						BorderRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
						//Position control on the picture box.
						BorderRight.Location = new System.Drawing.Point(picCanvas.Width - BorderRight.Width, 0);
						picCanvas.Controls.Add(BorderRight);
						BorderRight.Parent = picCanvas;
						BorderRight.BringToFront();
					}
				} else {
					if ((BorderRight != null)) {
						BorderRight.Dispose();
						BorderRight = null;
					}
				}
			}
		}

		public bool ButtonBorderTop {
			get { return bBorderTop; }
			set {
				bBorderTop = value;
				if (bBorderTop) {
					if ((BorderTop == null)) {
						BorderTop = new System.Windows.Forms.Panel();
						//Size control to the picture box
						BorderTop.Width = picCanvas.Width;
						BorderTop.Height = 1;
						BorderTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
						//Position control on the picture box.
						BorderTop.Location = new System.Drawing.Point(0, 0);
						picCanvas.Controls.Add(BorderTop);
						BorderTop.Parent = picCanvas;
						BorderTop.BringToFront();
					}
				} else {
					if ((BorderTop != null)) {
						BorderTop.Dispose();
						BorderTop = null;
					}
				}
			}
		}

		public bool ButtonBorderBottom {
			get { return bBorderBottom; }
			set {
				bBorderBottom = value;
				if (bBorderBottom) {
					if ((BorderBottom == null)) {
						BorderBottom = new System.Windows.Forms.Panel();
						//Size control to the picture box
						BorderBottom.Width = picCanvas.Width;
						BorderBottom.Height = 1;
						BorderBottom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
						//Position control on the picture box.
						BorderBottom.Location = new System.Drawing.Point(0, picCanvas.Height - BorderBottom.Height);
						picCanvas.Controls.Add(BorderBottom);
						BorderBottom.Parent = picCanvas;
						BorderBottom.BringToFront();
					}
				} else {
					if ((BorderBottom != null)) {
						BorderBottom.Dispose();
						BorderBottom = null;
					}
				}
			}
		}

		public int ButtonIconIndex {
			get { return iButtonIconIndex; }
			set {
				if (ImgIconList != null) {
					if ((value <= ImgIconList.Images.Count - 1) && (value >= 0)) {
						iButtonIconIndex = value;
						picIcon.Image = ImgIconList.Images[iButtonIconIndex];
						picIcon.Refresh();
					}
				}
			}
		}

		public System.Drawing.Point ButtonIconLocation {
			get { return IconOffsetPoint; }
			set {
				IconOffsetPoint = value;
				if (ImgIconList != null) {
					picIcon.Location = IconOffsetPoint;
				}
			}
		}

		public System.Drawing.Color ButtonTextForeColor {
			get { return lblText.ForeColor; }
			set { lblText.ForeColor = value; }
		}

		public System.Drawing.Font ButtonTextFont {
			get { return lblText.Font; }
			set { lblText.Font = value; }
		}

		public string ButtonText {
			get { return sButtonText; }
			set {
				sButtonText = value;
				lblText.Text = sButtonText;
				lblText.Location = GetLabelLocation;
				lblText.Refresh();
			}
		}

		public System.Drawing.ContentAlignment ButtonTextAlign {
			get { return iButtonTextAlign; }
			set { iButtonTextAlign = value; }
		}

		public string ButtonToolTip {
			get { return sButtonToolTip; }
			set {
				if (value == null)
					value = "";
				if ((toolTip == null)) {
					toolTip = new System.Windows.Forms.ToolTip();
					toolTip.ShowAlways = true;
				}
				sButtonToolTip = value;
				toolTip.SetToolTip(this, sButtonToolTip);
				toolTip.SetToolTip(picIcon, sButtonToolTip);
				toolTip.SetToolTip(picCanvas, sButtonToolTip);
				toolTip.SetToolTip(lblText, sButtonToolTip);
			}
		}

		public ButtonClickBehaveType ButtonClickBehavior {
			get { return iButtonClickBehave; }
			set { iButtonClickBehave = value; }
		}

		public ButtonStateType ButtonState {
			get { return iButtonState; }
			set {
				if (iButtonClickBehave == ButtonClickBehaveType.Toggle) {
					ButtonState_Set(value);
				}
			}
		}

		public System.Windows.Forms.ImageList ButtonIconList {
			get { return ImgIconList; }
			set {
				picIcon.Parent = picCanvas;
				picIcon.Location = ButtonIconLocation;
				picIcon.BringToFront();
				ImgIconList = value;
				ButtonIconIndex = iButtonIconIndex;
			}
		}

		public System.Windows.Forms.ImageList ButtonImageList {
			get { return ImgButtonList; }
			set {
				ImgButtonList = value;
				//The autowidth overrides width
				if (!(ButtonAutoWidth)) {
					picCanvas.Width = ButtonWidth;
				}
				picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.UpEnabled))];
				UpdateSize();
			}
		}

		public int ButtonWidth {
			get { return iButtonWidth; }
			set {
				iButtonWidth = System.Math.Abs(value);
				//Autowidth overrides width
				if (!(ButtonAutoWidth)) {
					picCanvas.Width = ButtonWidth;
					UpdateSize();
				}
			}
		}

		public override string Text {
			get { return sButtonText; }
			set {
				sButtonText = value;
				lblText.Text = sButtonText;
				lblText.Location = GetLabelLocation;
				lblText.Refresh();
			}
		}

		//This handles if someone changes this control
		//size to be smaller than the inner controls
		private void CmdButton_OnResize(object sender, System.EventArgs e)
		{
			//Resize this UserControl every time a panel is resized
			//so the entire button will be clickable :
			this.Size = picCanvas.Size;
			//Reposition the text here in case the user resizes this control.
			lblText.Text = sButtonText;
			lblText.Parent = picCanvas;
			//Relocate the Label on the PictureBox
			lblText.Location = GetLabelLocation;
			lblText.Refresh();
		}

		private void picCanvas_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left) {
				//record the last state before the click
				bLastButtonState = iButtonState;
				MouseDownActions();
			}
		}

		private void MouseDownActions()
		{
			if ((ImgButtonList == null))
				return;
			iButtonCon = ButtonStateType.ButtonDown;

			// Define some offset values to use on the icon and text
			int NudgeOffset;

			if (iButtonClickBehave == ButtonClickBehaveType.Toggle) {
				if ((iButtonState == ButtonStateType.ButtonUp)) {
					iButtonState = ButtonStateType.ButtonDown;
					picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.DownEnabled))];
					//if the image is down then do this
					NudgeOffset = 1;
				} else {
					iButtonState = ButtonStateType.ButtonUp;
					picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.UpEnabled))];
					//if the image is up then do this
					NudgeOffset = 0;
				}
			} else {
				iButtonState = ButtonStateType.ButtonDown;
				picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.DownEnabled))];
				//if the image is down then do this
				NudgeOffset = 1;
			}
			System.Drawing.Point pLabel = GetLabelLocation;
			//And move the lable
			lblText.Location = new System.Drawing.Point(pLabel.X, pLabel.Y + NudgeOffset);
			//And refresh it maybe or not
			lblText.Refresh();
			if (ImgIconList != null) {
				//And move the icon
				picIcon.Top = IconOffsetPoint.Y + NudgeOffset;
			}
			picCanvas.Refresh();
		}

		private void ButtonState_Set(ButtonStateType State)
		{
			if ((ImgButtonList == null)) {
				iButtonState = State;
				return;
			}
			int NudgeOffset;
			if (State == ButtonStateType.ButtonDown) {
				picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.DownEnabled))];
				NudgeOffset = 1;
			} else {
				picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.UpEnabled))];
				NudgeOffset = 0;
			}
			System.Drawing.Point pLabel = GetLabelLocation;
			lblText.Location = new System.Drawing.Point(pLabel.X, pLabel.Y + NudgeOffset);
			lblText.Refresh();
			if (ImgIconList != null) {
				picIcon.Top = IconOffsetPoint.Y + NudgeOffset;
			}
			iButtonState = State;
			iButtonCon = ButtonStateType.ButtonUp;
			ButtonRefresh();
		}

		private void picCanvas_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left) {
				MouseUpActions();
				System.Windows.Forms.Control parent = new System.Windows.Forms.Control();
				if (sender == picCanvas) {
					parent = (System.Windows.Forms.PictureBox)sender;
				}
				if (sender == lblText) {
					parent = (System.Windows.Forms.Label)sender;
				}
				if ((parent == null)) {
					parent = this;
				}
				if ((e.X > 0 - parent.Left) && (e.X <= picCanvas.Width) && (e.Y > 0 - parent.Top) && (e.Y <= picCanvas.Height)) {
					if (ButtonMouseClick != null) {
						ButtonMouseClick(this);
					}
				} else {
					if (ImgButtonList != null) {
						if (bLastButtonState == ButtonStateType.ButtonDown) {
							picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.DownEnabled))];
						} else {
							picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.UpEnabled))];
						}
					}
					picCanvas.Refresh();
					picIcon.Refresh();
					iButtonState = bLastButtonState;
					iButtonCon = ButtonStateType.ButtonUp;
					if (ImgIconList != null) {
						picIcon.Top = IconOffsetPoint.Y;
					}
				}
			}
		}

		private void MouseUpActions()
		{
			if ((ImgButtonList == null))
				return;
			if (iButtonClickBehave == ButtonClickBehaveType.Normal) {
				iButtonState = ButtonStateType.ButtonUp;
				picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.UpEnabled))];
				//Backtrack the control to original location
				lblText.Location = GetLabelLocation;
				lblText.Refresh();
				picCanvas.Refresh();
				if (ImgIconList != null) {
					//Backtrack the control to original location
					picIcon.Top = IconOffsetPoint.Y;
				}
			}
			iButtonCon = ButtonStateType.ButtonUp;
		}

		private void picCanvas_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//alternate th picCanvas when the user rolls his mouse over it
			if ((ImgButtonList == null))
				return;
			if (iButtonCon == ButtonStateType.ButtonDown)
				return;
			if (iButtonState == ButtonStateType.ButtonUp) {
				picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.UpHighlighted))];
			} else {
				picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.DownHighlighted))];
			}
			picCanvas.Refresh();
			lblText.Refresh();
			picIcon.Refresh();
		}

		private void picCanvas_MouseLeave(object sender, System.EventArgs e)
		{
			ButtonRefreshDisabled();
		}

		private void CmdButton_OnEnabledChanged(object sender, System.EventArgs e)
		{
			picCanvas.Enabled = this.Enabled;
			lblText.Enabled = this.Enabled;
			//Text label doesn't seem to disable itself like a normal label
			lblText.Refresh();
		}

		private void CmdButton_OnCreateControl(object sender, System.EventArgs e)
		{
			//So the region doesn't change shape on Enter :
			bRegionSet = true;
		}

		private void CmdButton_OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (!bRegionSet)
				return;

			int TopMargin = iButtonTops;
			if (TopMargin < 0.1) {
				TopMargin = 1;
			}

			float X = 0;
			float Y = 0;
			// Start point..

			int Width = this.Size.Width;
			int Height = this.Size.Height;

			System.Drawing.Drawing2D.GraphicsPath BuildPath = new System.Drawing.Drawing2D.GraphicsPath();

			switch (iButtonCornerStyle)
			{
				case ButtonCornersRoundingStyle.AllCornersRounded:
					//Path
					BuildPath.AddLine(X + (TopMargin), Y, X + Width - (TopMargin * 2), Y);
					//===================
					//corner 1 : top right
					BuildPath.AddArc(X + Width - (TopMargin * 2), Y, TopMargin * 2, TopMargin * 2, 270, 90);
					//===================
					BuildPath.AddLine(X + Width, Y + (TopMargin), X + Width, Y + Height - (TopMargin * 2));
					//Corner 2 : the lower right corner
					BuildPath.AddArc(X + Width - (TopMargin * 2), Y + Height - (TopMargin * 2), TopMargin * 2, TopMargin * 2, 0, 90);
					//===================
					BuildPath.AddLine(X + Width - (TopMargin * 2), Y + Height, X + (TopMargin), Y + Height);
					//This is the corner 3
					BuildPath.AddArc(X, Y + Height - (TopMargin * 2), TopMargin * 2, TopMargin * 2, 90, 90);
					//Corner 4 : the upper left corner
					BuildPath.AddLine(X, Y + Height - (TopMargin * 2), X, Y + (TopMargin));
					BuildPath.AddArc(X, Y, TopMargin * 2, TopMargin * 2, 180, 90);
					BuildPath.CloseFigure();
					break;
				case ButtonCornersRoundingStyle.LeftCornersRounded:
					//Path
					BuildPath.AddLine(X + (TopMargin), Y, X + Width - (TopMargin), Y);
					//===================
					//Top edge
					BuildPath.AddLine(X + Width, Y, X + Width, Y + Height);
					//Right Edge
					BuildPath.AddLine(X + (TopMargin), Y + Height, X + Width, Y + Height);
					//corner 3 and Bottom edge combined together
					BuildPath.AddArc(X, Y + Height - (TopMargin * 2), TopMargin * 2, TopMargin * 2, 90, 90);
					//===================
					BuildPath.AddLine(X, Y + Height - (TopMargin * 2), X, Y + (TopMargin));
					//Corner 4 and Left edge Combined together
					BuildPath.AddArc(X, Y, TopMargin * 2, TopMargin * 2, 180, 90);
					BuildPath.CloseFigure();
					break;
				case ButtonCornersRoundingStyle.RightCornersRounded:
					//Path
					BuildPath.AddLine(X, Y, X + Width - (TopMargin), Y);
					//Right LEft combine
					BuildPath.AddArc(X + Width - (TopMargin * 2), Y, TopMargin * 2, TopMargin * 2, 270, 90);
					//===================
					BuildPath.AddLine(X + Width, Y + (TopMargin), X + Width, Y + Height - (TopMargin * 2));
					BuildPath.AddArc(X + Width - (TopMargin * 2), Y + Height - (TopMargin * 2), TopMargin * 2, TopMargin * 2, 0, 90);
					//===================
					BuildPath.AddLine(X + Width - TopMargin, Y + Height, X, Y + Height);
					//Corner 3,Lower left,
					BuildPath.AddLine(X, Y, X, Y + Height);
					//Closed by left corner.
					BuildPath.CloseFigure();
					break;
				case ButtonCornersRoundingStyle.NoCornersRounded:
					//Path
					BuildPath.AddLine(X, Y, X + Width, Y);
					//Top
					BuildPath.AddLine(X + Width, Y, X + Width, Y + Height);
					//Right
					BuildPath.AddLine(X + Width, Y + Height, X, Y + Height);
					//Bottom
					BuildPath.AddLine(X, Y, X, Y + Height);
					//Left
					BuildPath.CloseFigure();
					break;
			}
			//Build the final path :)
			this.Region = new System.Drawing.Region(BuildPath);
		}

		private void ButtonRefreshDisabled()
		{
			if ((ImgButtonList == null))
				return;
			if (this.Enabled) {
				if (iButtonState == ButtonStateType.ButtonUp) {
					picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.UpEnabled))];
				} else {
					picCanvas.Image = ImgButtonList.Images[((int)(ButtonImageIndex.DownEnabled))];
				}
				picCanvas.Refresh();
				lblText.Refresh();
			}
		}

		private void txtFocus_GotFocus(object sender, System.EventArgs e)
		{
			FocusRect_Set(true);
		}

		private void txtFocus_LostFocus(object sender, System.EventArgs e)
		{
			FocusRect_Set(false);
		}

		private void txtFocus_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			//Support for pressing ENTER instead of Click event
			if (e.KeyCode == System.Windows.Forms.Keys.Return) {
				if (iButtonClickBehave == ButtonClickBehaveType.Toggle) {
					MouseDownActions();
				} else {
					MouseUpActions();
				}
				if (ButtonMouseClick != null) {
					ButtonMouseClick(this);
				}
			}
		}

		/// <summary>
		/// set font underline
		/// </summary>
		/// <param name="bSet"></param>
		private void FocusRect_Set(bool bSet)
		{
			if (bSet) {
				lblText.Font = new System.Drawing.Font(lblText.Font, System.Drawing.FontStyle.Underline);
				lblText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			} else {
				lblText.Font = new System.Drawing.Font(lblText.Font, System.Drawing.FontStyle.Regular);
				lblText.TextAlign = iButtonTextAlign;
				//user defined align reset
			}
      }

      public void ButtonRefresh()
      {
          picCanvas.Refresh();
          picIcon.Refresh();
          ButtonRefreshDisabled();
      }

      public void UpdateSize()
      {
          // Apply pull location
          lblText.Location = GetLabelLocation;
          lblText.Refresh();
          picCanvas.Refresh();
          this.Size = picCanvas.Size;
      }

      private System.Drawing.Point GetLabelLocation
      {
          get
          {
              bool bRight=false;
              System.Drawing.Point pTemp=default(System.Drawing.Point);
              switch (ButtonTextAlign)
              {
                  case System.Drawing.ContentAlignment.MiddleCenter:
                      pTemp = new System.Drawing.Point(picCanvas.Width / 2 - lblText.Width / 2, picCanvas.Height / 2 - lblText.Height / 2);
                      break;
                  case System.Drawing.ContentAlignment.MiddleLeft:
                      pTemp = new System.Drawing.Point(0, picCanvas.Height / 2 - lblText.Height / 2);
                      break;
                  case System.Drawing.ContentAlignment.MiddleRight:
                      pTemp = new System.Drawing.Point(picCanvas.Width - lblText.Width, picCanvas.Height / 2 - lblText.Height / 2);
                      bRight = true;
                      break;
                  case System.Drawing.ContentAlignment.BottomCenter:
                      pTemp = new System.Drawing.Point(picCanvas.Width / 2 - lblText.Width / 2, picCanvas.Height - lblText.Height);
                      break;
                  case System.Drawing.ContentAlignment.BottomLeft:
                      pTemp = new System.Drawing.Point(0, picCanvas.Height - lblText.Height);
                      break;
                  case System.Drawing.ContentAlignment.BottomRight:
                      pTemp = new System.Drawing.Point(picCanvas.Width - lblText.Width, picCanvas.Height - lblText.Height);
                      bRight = true;
                      break;
                  case System.Drawing.ContentAlignment.TopCenter:
                      pTemp = new System.Drawing.Point(picCanvas.Width / 2 - lblText.Width / 2, 0);
                      break;
                  case System.Drawing.ContentAlignment.TopLeft:
                      pTemp = new System.Drawing.Point(0, 0);
                      break;
                  case System.Drawing.ContentAlignment.TopRight:
                      pTemp = new System.Drawing.Point(picCanvas.Width - lblText.Width, 0);
                      bRight = true;
                      break;
              }

              if (((ImgIconList != null) && (!bRight)))
              {
                  if ((pTemp.X < (picIcon.Left + picIcon.Width)))
                  {
                      pTemp.X = picIcon.Left + picIcon.Width;
                  }
                  else
                  {
                      pTemp.X += picIcon.Width / 2;
                  }
              }

              return pTemp;
          }
      }
        #endregion Custom Declarations

    }
}
