/*
 * Builds a borderless form whose frame, title bar and rounded outline are drawn by child panels
 * and paint handlers. The constructor only creates the controls and lets the top panel, caption
 * and logo drag the window through ControlDragger. A subclass must call ApplyLayout to size, wire
 * and add them, and that call reads ClientSize, MaximizeBox, MinimizeBox and SizeGripStyle at that
 * moment. Mouse events on the bottom, right and corner grips run a BeginResize, ResizeDrag,
 * EndResize cycle that shares DragStart and the Resizing flag and reports each change through
 * eventResizingChanged. Caption button handlers swap images from lists indexed 0 normal, 1 hover,
 * 2 pressed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace BorderedWindows
{
	public class SkinnedForm : Form
	{
		/// <summary>
		/// Message id that WndProc watches so MaximizedBounds can be recomputed when system
		/// settings change.
		/// </summary>
		private const int WM_SETTINGCHANGE = 0x001A;

		/// <summary>
		/// Receives the new resizing state; RaiseResizingChanged hands back the return value of the
		/// last handler in the chain, and the ResizeWindow setter ignores it.
		/// </summary>
		public delegate int ResizingHandler(bool a_Resizing);
		protected Panel BottomGrip;

		protected Panel CornerGrip;

		protected Panel RightGrip;

		protected Panel LeftGrip;

		protected Panel TopPanel;

		protected PictureBox MaximizeButton;

		protected PictureBox CloseButton;

		protected PictureBox MinimizeButton;

		protected PictureBox LogoBox;

		protected ImageList MinimizeImages;

		protected ImageList RestoreImages;

		protected ImageList MaximizeImages;

		protected ImageList CloseImages;

		protected Label CaptionLabel;

		protected System.ComponentModel.IContainer Components;
		/// <summary>
		/// Backing field for ResizeWindow; true from a left press on a grip until the mouse-up that
		/// ends it.
		/// </summary>
		protected bool Resizing;
		/// <summary>
		/// Press point in the grip's own coordinates, which ResizeDrag subtracts from each later
		/// mouse position.
		/// </summary>
		protected Point DragStart;
		protected Size DragSize;
		/// <summary>
		/// Left at default(DateTime) until the first resize step, which lets that first step
		/// through the throttle in ResizeDrag.
		/// </summary>
		protected DateTime LastMoveTime;
		protected System.Timers.Timer MoveTimer;
		protected System.Collections.ArrayList Items;
		/// <summary>
		/// Backs the ControlBox property; assigning the field alone does not change button
		/// visibility.
		/// </summary>
		protected bool ControlBoxState;
		protected ControlDragger Mover;

		private ResizingHandler resizingChangedHandlers;

		/// <summary>
		/// Nothing is laid out or added to Controls here; until a subclass calls ApplyLayout the
		/// form has no title bar or grips, only the drag hooks attached below.
		/// </summary>
		public SkinnedForm()
		{
			this.resizingChangedHandlers = null;
			InitializeComponents();

			ControlBoxState = false;

			Mover = new ControlDragger(this);
			Mover.AttachDrag(TopPanel);
			Mover.AttachDrag(CaptionLabel);
			Mover.AttachDrag(LogoBox);

			// Limits maximizing to the working area of the screen holding the form, because with
			// no system border a maximized form would otherwise cover the whole screen.
			System.Drawing.Rectangle MaximizedBounds = Screen.GetWorkingArea(this);
			MaximizedBounds = System.Windows.Forms.Screen.GetWorkingArea(this);
			this.MaximizedBounds = MaximizedBounds;
		}

		/// <summary>
		/// Custom accessors lock on the instance, so adds and removes from several threads cannot
		/// lose a handler while combining the multicast delegate.
		/// </summary>
		public event ResizingHandler eventResizingChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.resizingChangedHandlers = (ResizingHandler)System.Delegate.Combine(this.resizingChangedHandlers, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.resizingChangedHandlers = (ResizingHandler)System.Delegate.Remove(this.resizingChangedHandlers, value);
			}
		}

		/// <summary>
		/// Reads the field into a local first, so a concurrent remove cannot null it between the
		/// check and the call; returns 0 when nobody is subscribed.
		/// </summary>
		protected int RaiseResizingChanged(bool resizing)
		{
			ResizingHandler handler = this.resizingChangedHandlers;
			if (handler != null)
				return handler(resizing);
			return 0;
		}
		/// <summary>
		/// Shows or hides all three drawn caption buttons together; it keeps its own state rather
		/// than the base form's ControlBox.
		/// </summary>
		public bool ControlBox
		{
			get { return ControlBoxState; }
			set
			{
				ControlBoxState = value;

				this.CloseButton.Visible = value;
				this.MaximizeButton.Visible = value;
				this.MinimizeButton.Visible = value;
			}
		}

		/// <summary>
		/// Only the setter is overridden, so reading Text still returns the base value while every
		/// assignment also updates the drawn caption.
		/// </summary>
		public override string Text
		{
			set
			{
				this.CaptionLabel.Text = value;
				base.Text = value;
			}
		}

		/// <summary>
		/// The message is always passed on to the base after the optional bounds refresh, so normal
		/// setting handling still runs.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_SETTINGCHANGE)
			{
                IntPtr ptrW = m.WParam;
				// Only this WParam value triggers the refresh; every other setting change goes
				// straight to the base.
				if (ptrW.ToInt32() == 47)
				{
					System.Drawing.Rectangle MaximizedBounds = Screen.GetWorkingArea(this);
					MaximizedBounds = System.Windows.Forms.Screen.GetWorkingArea(this);
					this.MaximizedBounds = MaximizedBounds;
				}
			
			}

			base.WndProc(ref m);
		}
		/// <summary>
		/// Components owns the four image lists, so disposing it releases them; the child controls
		/// are released by the base once they are in Controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Components != null)
					Components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates objects only, without sizes or handlers; the image lists are registered with
		/// Components so Dispose frees them.
		/// </summary>
		protected void InitializeComponents()
		{
			this.Components = new System.ComponentModel.Container();
			BottomGrip = new System.Windows.Forms.Panel();
			CornerGrip = new System.Windows.Forms.Panel();
			RightGrip = new System.Windows.Forms.Panel();
			LeftGrip = new System.Windows.Forms.Panel();
			TopPanel = new System.Windows.Forms.Panel();
			CaptionLabel = new System.Windows.Forms.Label();
			MaximizeButton = new System.Windows.Forms.PictureBox();
			CloseButton = new System.Windows.Forms.PictureBox();
			MinimizeButton = new System.Windows.Forms.PictureBox();
			LogoBox = new System.Windows.Forms.PictureBox();
			MinimizeImages = new System.Windows.Forms.ImageList(this.Components);
			RestoreImages = new System.Windows.Forms.ImageList(this.Components);
			MaximizeImages = new System.Windows.Forms.ImageList(this.Components);
			CloseImages = new System.Windows.Forms.ImageList(this.Components);
		}

		/// <summary>
		/// Every position is computed from the current ClientSize, so call it after the final size
		/// is set; anchors then keep the pieces in place. Each call attaches all handlers again, so
		/// a second call makes each event fire twice.
		/// </summary>
		protected void ApplyLayout()
		{
			bool loadImage = true;
			// Looks up images and image streams by key in the resources of SkinnedForm, such as
			// pictureBoxClose.Image.
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SkinnedForm));
			this.TopPanel.SuspendLayout();
			// Layout stays suspended until the two ResumeLayout calls at the end, so setting
			// anchors and locations here does not trigger a layout pass for each control.
			this.SuspendLayout();
			BottomGrip.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Color colorf1 = Color.FromArgb(247, 196, 59);
			BottomGrip.BackColor = colorf1;
			// With SizeGripStyle.Hide the grips keep the default cursor, and BeginResize,
			// ResizeDrag and EndResize check the same flag, so edges then cannot resize.
			if (SizeGripStyle != SizeGripStyle.Hide)
			{
				BottomGrip.Cursor = Cursors.SizeNS;
			}
			// A 4-pixel strip along the bottom that stops 16 short of the right edge, leaving room
			// for the corner grip; for a 400 x 300 client it sits at (0,296) and is 384 x 4.
			BottomGrip.Location = new System.Drawing.Point(0, ClientSize.Height - 4);
			BottomGrip.Name = "panelBottom";
			BottomGrip.Size = new System.Drawing.Size(ClientSize.Width - 16, 4);
			BottomGrip.TabIndex = 13;
			BottomGrip.Paint += this.PaintBottomGrip;
			BottomGrip.MouseUp += this.EndResize;
			BottomGrip.MouseMove += this.ResizeDrag;
			BottomGrip.MouseDown += this.BeginResize;

			CornerGrip.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Color colord1 = Color.FromArgb(247, 196, 59);
			CornerGrip.BackColor = colord1;
			if (SizeGripStyle != SizeGripStyle.Hide)
			{
				CornerGrip.Cursor = Cursors.SizeNWSE;
			}
			// For a 400 x 300 client this 16 x 16 square sits at (384,284), directly after the
			// bottom strip's end.
			CornerGrip.Location = new System.Drawing.Point(ClientSize.Width - 16, ClientSize.Height - 16);
			CornerGrip.Name = "panelCorner";
			CornerGrip.Size = new System.Drawing.Size(16, 16);
			CornerGrip.TabIndex = 12;
			CornerGrip.MouseUp += this.EndResize;
			CornerGrip.Paint += this.PaintCornerGrip;
			CornerGrip.MouseMove += this.ResizeDrag;
			CornerGrip.MouseDown += this.BeginResize;

			RightGrip.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			Color colord0 = Color.FromArgb(247, 196, 59);
			RightGrip.BackColor = colord0;
			if (SizeGripStyle != SizeGripStyle.Hide)
			{
				RightGrip.Cursor = Cursors.SizeWE;
			}
			// Starts below the 40-pixel top panel; the height subtracts 40 for the top and 16 for
			// the corner, so for a 300-high client it is 244 tall and ends at y 284 where the
			// corner grip starts.
			RightGrip.Location = new System.Drawing.Point(ClientSize.Width - 4, 40);
			RightGrip.Name = "panelRight";
			RightGrip.Size = new System.Drawing.Size(4, ClientSize.Height - 56);
			RightGrip.TabIndex = 11;
			RightGrip.Paint += this.PaintRightGrip;
			RightGrip.MouseUp += this.EndResize;
			RightGrip.MouseMove += this.ResizeDrag;
			RightGrip.MouseDown += this.BeginResize;

			// The left edge is painted only and gets no mouse handlers, so it never resizes; it
			// spans from y 40 to 4 above the bottom, where the bottom strip begins.
			LeftGrip.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			Color colorc1 = Color.FromArgb(229, 240, 250);
			LeftGrip.BackColor = colorc1;
			LeftGrip.Location = new System.Drawing.Point(0, 40);
			LeftGrip.Name = "panelLeft";
			LeftGrip.Size = new System.Drawing.Size(4, ClientSize.Height - 44) ;
			LeftGrip.TabIndex = 0;
			LeftGrip.Paint += this.PaintLeftGrip;

			TopPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			Color color2 = Color.FromArgb(247, 196, 59);
			TopPanel.BackColor = color2;
			TopPanel.Controls.Add(this.CaptionLabel);
			// loadImage is always true here, so this simply tests MaximizeBox; with it off the
			// button is still configured below but never shown, while the close button is always
			// added.
			if (this.MaximizeBox == loadImage)
				TopPanel.Controls.Add(this.MaximizeButton);
			TopPanel.Controls.Add(this.CloseButton);
			if (this.MinimizeBox == loadImage)
				TopPanel.Controls.Add(this.MinimizeButton);
			TopPanel.Controls.Add(this.LogoBox);
			TopPanel.Location = new System.Drawing.Point(0, 0);
			TopPanel.Name = "panelTop";
			TopPanel.Size = new System.Drawing.Size(ClientSize.Width, 40);
			TopPanel.TabIndex = 10;
			TopPanel.Paint += this.PaintTopEdge;
			// Double-clicking the title bar toggles maximize just like the maximize button.
			TopPanel.DoubleClick += this.ToggleMaximize;

			CaptionLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			CaptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold);
			CaptionLabel.ImeMode = ImeMode.NoControl;
			// Resolves to x 156 (188 minus 32) and y 14, placing the caption to the right of the
			// logo area.
			CaptionLabel.Location = new System.Drawing.Point(new System.Drawing.Size(188, 38).Width - 32, new System.Drawing.Point(0, 0).Y + 14);
			CaptionLabel.Name = "labelCaption";
			// The size terms cancel to ClientSize.Width minus 257, so for a 400-wide client the
			// caption is 143 wide and ends at x 299, clear of the minimize button at 331.
			CaptionLabel.Size = new System.Drawing.Size((ClientSize.Width - 69) + (new System.Drawing.Size(ClientSize.Width, ClientSize.Height).Width - new System.Drawing.Size(188, 38).Width - new System.Drawing.Size(ClientSize.Width, ClientSize.Height).Width), 16);
			CaptionLabel.TabIndex = 13;
			CaptionLabel.DoubleClick += this.ToggleMaximize;

			MaximizeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			MaximizeButton.Image = ((Image)(resources.GetObject("pictureBoxMaximize.Image")));
			MaximizeButton.ImeMode = ImeMode.NoControl;
			// Buttons are spaced 22 pixels apart from the right: close at width minus 25, maximize
			// minus 47, minimize minus 69, all at y 13 and anchored top-right so they follow the
			// width.
			MaximizeButton.Location = new System.Drawing.Point(ClientSize.Width - 47, new System.Drawing.Point(0, 0).Y + 13);
			MaximizeButton.Name = "pictureBoxMaximize";
			MaximizeButton.Size = new System.Drawing.Size(19, 16);
			MaximizeButton.SizeMode = PictureBoxSizeMode.AutoSize;
			MaximizeButton.TabIndex = 12;
			MaximizeButton.TabStop = false;
			MaximizeButton.Click += this.ToggleMaximize;
			MaximizeButton.MouseEnter += this.MaximizeHovered;
			MaximizeButton.MouseLeave += this.MaximizeNormal;
			MaximizeButton.MouseDown += this.MaximizePressed;

			CloseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			CloseButton.Image = ((Image)(resources.GetObject("pictureBoxClose.Image")));
			CloseButton.ImeMode = ImeMode.NoControl;
			CloseButton.Location = new System.Drawing.Point(ClientSize.Width - 25, new System.Drawing.Point(0, 0).Y + 13);
			CloseButton.Name = "pictureBoxClose";
			CloseButton.Size = new System.Drawing.Size(19, 16);
			CloseButton.SizeMode = PictureBoxSizeMode.AutoSize;
			CloseButton.TabIndex = 11;
			CloseButton.TabStop = false;
			CloseButton.Click += this.OnCloseClick;
			CloseButton.MouseEnter += this.CloseHovered;
			CloseButton.MouseLeave += this.CloseNormal;
			CloseButton.MouseDown += this.ClosePressed;

			MinimizeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			MinimizeButton.Image = ((Image)(resources.GetObject("pictureBoxMinimize.Image")));
			MinimizeButton.ImeMode = ImeMode.NoControl;
			MinimizeButton.Location = new System.Drawing.Point(ClientSize.Width - 69, new System.Drawing.Point(0, 0).Y + 13);
			MinimizeButton.Name = "pictureBoxMinimize";
			MinimizeButton.Size = new System.Drawing.Size(19, 16);
			MinimizeButton.SizeMode = PictureBoxSizeMode.AutoSize;
			MinimizeButton.TabIndex = 9;
			MinimizeButton.TabStop = false;
			MinimizeButton.Click += this.MinimizeClick;
			MinimizeButton.MouseEnter += this.MinimizeHovered;
			MinimizeButton.MouseLeave += this.MinimizeNormal;
			MinimizeButton.MouseDown += this.MinimizePressed;

			LogoBox.Image = ((Image)(resources.GetObject("pictureBoxLogo.Image")));
			LogoBox.ImeMode = ImeMode.NoControl;
			// Sits at (5,8); with AutoSize the box takes its size from the image, so the Size set
			// below does not stay in effect.
			LogoBox.Location = new System.Drawing.Point(new System.Drawing.Point(0, 0).X + 5, new System.Drawing.Point(0, 0).Y + 8);
			LogoBox.Name = "pictureBoxLogo";
			LogoBox.Size = new System.Drawing.Size(188, 38);
			LogoBox.SizeMode = PictureBoxSizeMode.AutoSize;
			LogoBox.TabIndex = 1;
			LogoBox.TabStop = false;
			LogoBox.Visible = true;
			// The logo's clip region is recomputed on every paint from its current size.
			LogoBox.Paint += this.PaintLogoRegion;

			// Each list holds 19 x 16 images from a resource stream; the handlers read indices 0
			// to 2, so every stream needs at least three images or the lookup throws.
			MinimizeImages.ColorDepth = ColorDepth.Depth24Bit;
			MinimizeImages.ImageSize = new System.Drawing.Size(19, 16);
			MinimizeImages.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMinimize.ImageStream"));
			Color colorf0 = Color.Transparent;
			MinimizeImages.TransparentColor = colorf0;

			RestoreImages.ColorDepth = ColorDepth.Depth24Bit;
			RestoreImages.ImageSize = new System.Drawing.Size( 19, 16);
			RestoreImages.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListRestore.ImageStream"));
			Color colorc0 = Color.Transparent;
			RestoreImages.TransparentColor = colorc0;

			MaximizeImages.ColorDepth = ColorDepth.Depth24Bit;
			MaximizeImages.ImageSize = new System.Drawing.Size(19, 16);
			MaximizeImages.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMaximize.ImageStream"));
			Color colorb0 = Color.Transparent;
			MaximizeImages.TransparentColor = colorb0;

			CloseImages.ColorDepth = ColorDepth.Depth24Bit;
			CloseImages.ImageSize = new System.Drawing.Size(19, 16);
			CloseImages.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListClose.ImageStream"));
			Color colora0 = Color.Transparent;
			CloseImages.TransparentColor = colora0;

			AutoScaleBaseSize = new System.Drawing.Size( 5, 13);
			Color color1 = Color.FromArgb(229, 240, 250);
			BackColor = color1;
			this.Controls.Add(this.BottomGrip);
			this.Controls.Add(this.CornerGrip);
			this.Controls.Add(this.RightGrip);
			this.Controls.Add(this.LeftGrip);
			this.Controls.Add(this.TopPanel);
			// Removes the system frame, leaving the drawn panels as the only frame and title bar.
			FormBorderStyle = FormBorderStyle.None;
			this.Name = "PridelioFormTemplate";
			// The window outline is rebuilt from the current Size on every form paint, so it
			// follows resizes and maximize.
			this.Paint += this.ApplyRoundedRegion;
			this.TopPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Raises the event on every assignment, even when the value is unchanged; a change from
		/// true to false also forces a full repaint once the drag ends.
		/// </summary>
		protected bool ResizeWindow
		{
			get { return Resizing; }
			set
			{
				if(value == false && Resizing)
				{
					this.Invalidate();
					this.Refresh();
				}
				Resizing = value;
				this.RaiseResizingChanged(value);
			}
		}

		/// <summary>
		/// Corners are 16 x 16 arc boxes and GraphicsPath joins each segment's end to the next
		/// one's start. For a 400 x 300 form the boxes sit at (384,0), (384,284), (0,284) and
		/// (0,0), and the edges run between them to close a rounded outline.
		/// </summary>
		protected void ApplyRoundedRegion(object sender, PaintEventArgs e)
		{
            float ncW = Size.Width;
            float ncH = Size.Height;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            GraphicsPath gPath = new GraphicsPath();
            double xOffset = ncW + 0;
            double xOffsetM = xOffset - 16;

            double yOffset = 0 + 8;
            double yOffsetM = ncH + 0 - 16;

            /* Top-Right */
            gPath.AddLine((float)yOffset, 0, (float)xOffsetM, 0);
            gPath.AddArc((float)xOffsetM, 0, 16, 16, 270, 90);

            /* Bottom-Right */
            gPath.AddLine((float)xOffset, (float)(int)yOffset, (float)xOffset, (float)(int)yOffsetM);
            gPath.AddArc((float)xOffsetM, (float)(int)yOffsetM, 16, 16, 0, 90);

            /* Bottom-Left */
            gPath.AddLine((float)xOffsetM, (float)(int)ncH, (float)yOffset, (float)(int)ncH);
            gPath.AddArc(0, (float)(int)yOffsetM, 16, 16, 90, 90);

            /* Top-Left */
            gPath.AddLine(0, (float)(int)yOffsetM, 0, (float)(int)yOffset);
            gPath.AddArc(0, 0, 16, 16, 180, 90);
            gPath.CloseFigure();

            this.Region = new System.Drawing.Region(gPath);
            gPath.Dispose();
        }

		/// <summary>
		/// The MouseLeave handler is removed before closing, so no image swap runs on the button
		/// while the form closes.
		/// </summary>
		protected void OnCloseClick(object sender, EventArgs e)
		{
			CloseButton.MouseLeave -= this.CloseNormal;
			this.Close();
		}

		/// <summary>
		/// No MouseUp handler is wired, so the pressed image stays until the pointer leaves or
		/// re-enters the button.
		/// </summary>
		protected void ClosePressed(object sender, MouseEventArgs e)
		{
			CloseButton.Image = CloseImages.Images[2];
		}
		protected void CloseHovered(object sender, EventArgs e)
		{
			CloseButton.Image = CloseImages.Images[1];
		}
		protected void CloseNormal(object sender, EventArgs e)
		{
			CloseButton.Image = CloseImages.Images[0];
		}

		protected void MinimizeClick(object sender, EventArgs e)
		{
			this.WindowState = FormWindowState.Minimized;
		}

		protected void MinimizePressed(object sender, MouseEventArgs e)
		{
			MinimizeButton.Image = MinimizeImages.Images[2];
		}
		protected void MinimizeHovered(object sender, EventArgs e)
		{
			MinimizeButton.Image = MinimizeImages.Images[1];
		}

		protected void MinimizeNormal(object sender, EventArgs e)
		{
			MinimizeButton.Image = MinimizeImages.Images[0];
		}
		/// <summary>
		/// Shared by the maximize button and by double-clicks on the title panel and caption; it
		/// does nothing when MaximizeBox is false.
		/// </summary>
		protected void ToggleMaximize(object sender, EventArgs e)
		{
			if (this.MaximizeBox == true)
			{
				if (this.WindowState == FormWindowState.Maximized)
				{
					this.WindowState = FormWindowState.Normal;
				}
				else
				{
					this.WindowState = FormWindowState.Maximized;
				}
				// When the button itself was clicked its hover handlers keep the image right, so
				// only the other callers reset it; once maximized the restore image is shown.
				if (MaximizeButton.Equals(sender) == false)
				{
					if (this.WindowState != FormWindowState.Maximized)
					{
						MaximizeButton.Image = MaximizeImages.Images[0];
					}
					else
					{
						MaximizeButton.Image = RestoreImages.Images[0];
					}
				}
				// Forces an immediate repaint so the rounded region and edges are redrawn for the
				// new size.
				this.Invalidate();
				this.Refresh();
			}
		}

		/// <summary>
		/// The current window state picks the list: restore images while maximized, maximize images
		/// otherwise, with the same index in both.
		/// </summary>
		protected void MaximizePressed(object sender, MouseEventArgs e)
		{
			if (this.WindowState != FormWindowState.Maximized)
			{
				MaximizeButton.Image = MaximizeImages.Images[2];
			}
			else
			{
				MaximizeButton.Image = RestoreImages.Images[2];
			}
		}
		protected void MaximizeNormal(object sender, EventArgs e)
		{
			if (this.WindowState != FormWindowState.Maximized)
			{
				MaximizeButton.Image = MaximizeImages.Images[0];
			}
			else
			{
				MaximizeButton.Image = RestoreImages.Images[0];
			}
		}

		protected void MaximizeHovered(object sender, EventArgs e)
		{
			if (this.WindowState != FormWindowState.Maximized)
			{
				MaximizeButton.Image = MaximizeImages.Images[1];
			}
			else
			{
				MaximizeButton.Image = RestoreImages.Images[1];
			}
		}

		/// <summary>
		/// A resize starts only when grips are enabled, the left button is down and no resize is
		/// running; the press point is stored in the grip's coordinates.
		/// </summary>
		protected void BeginResize(object sender, MouseEventArgs e)
		{

            if (this.SizeGripStyle != SizeGripStyle.Hide && e.Button == MouseButtons.Left && ResizeWindow != true)
            {
                ResizeWindow = true;
                System.Drawing.Point Location = new System.Drawing.Point(e.X, e.Y);
                System.Drawing.Point argLocation = Location;
                DragStart = argLocation;
                System.Drawing.Size Size = ClientSize;
                System.Drawing.Size argSize = Size;
                DragSize = argSize;
            }
        }

		/// <summary>
		/// Each step adds the mouse offset from DragStart to the form Size. The anchored grip moves
		/// with the edge, so the offset stays incremental: a corner pressed at (5,5) and dragged to
		/// (15,8) grows the form by 10 x 3, and the same pointer is then back at (5,5) in grip
		/// coordinates.
		/// </summary>
		protected void ResizeDrag(object sender, MouseEventArgs e)
		{
			bool isW, isH;
			DateTime dtime;
			isW = false;
			isH = false;
			if (this.SizeGripStyle != SizeGripStyle.Hide)
			{
				if (e.Button == MouseButtons.Left)
				{
					if (ResizeWindow && this.WindowState != FormWindowState.Maximized)
					{
						dtime = DateTime.Now;
						// Throttles steps to at most one per 5 milliseconds by the Milliseconds
						// part of the elapsed time; the default LastMoveTime lets the first step
						// through.
						if (LastMoveTime == new DateTime() || (dtime - LastMoveTime).Milliseconds >= 5)
						{
							if (sender == RightGrip)
							{
								isW = true;
							}
							else if (sender == BottomGrip)
							{
								isH = true;
							}
							else if (sender == CornerGrip)
							{
								isW = true;
								isH = true;
							}
							// Multiplying by 0 drops the axis a grip does not control: the right
							// grip changes width only, the bottom grip height only, the corner
							// both.
							System.Drawing.Point argvalue = new System.Drawing.Point((e.X - DragStart.X)*(isW?1:0), ( e.Y - DragStart.Y) * (isH ? 1 : 0));
							 System.Drawing.Point vecOffset = argvalue;
							 System.Drawing.Size argvalue1 = new System.Drawing.Size((vecOffset.X + Size.Width), (vecOffset.Y + Size.Height));
							this.Size = argvalue1;
							this.Invalidate();
							this.Refresh();
							dtime = DateTime.Now;

							LastMoveTime = dtime;
						}
					}
				}
			}
		}

		/// <summary>
		/// Setting ResizeWindow to false also triggers the final repaint and notifies resizing
		/// listeners.
		/// </summary>
		protected void EndResize(object sender, MouseEventArgs e)
		{
			if (this.SizeGripStyle != SizeGripStyle.Hide)
			{
				Cursor.Current = Cursors.Default;
				ResizeWindow = false;
			}
		}
		/// <summary>
		/// The pen colour is the panel background passed through Module1.MixColor with black at
		/// 0.2. Because the strip is 4 high, the 16 x 16 arc box starts 12 above it, so only the
		/// lower part of a 45-degree arc from 90 falls inside.
		/// </summary>
		protected void PaintBottomGrip(object sender, PaintEventArgs e)
		{
			Graphics g;
			Panel pnelAx;
			float offset;
            Pen pen;
            float sizeH;
            float sizeW;
            Size getValue = (pnelAx = sender as Panel).Size;
			sizeW = getValue.Width;
			Size argvalue = pnelAx.Size;
			sizeH = argvalue.Height;
			g = e.Graphics;
			g.SmoothingMode = SmoothingMode.HighQuality;
			 Color argcolor = Color.Black;
			pen = new Pen( Module1.MixColor(pnelAx.BackColor, argcolor, 0.2f));
			offset = (float)(sizeH - 1);
			g.DrawLine(pen, 0, offset, sizeW, offset);
			g.DrawArc(pen, 0, (float)(sizeH - 16), 16, 16, 90, 45);
			pen.Dispose();
		}
		/// <summary>
		/// With a 16-wide corner and 4-wide right grip, width is 12, so the clip region is the
		/// square minus a quarter disc of radius 12 centred on its top-left point. It then draws
		/// the right edge, the rounded bottom-right arc and the bottom edge on the outermost pixel
		/// rows.
		/// </summary>
		protected void PaintCornerGrip(object sender, PaintEventArgs e)
		{
            GraphicsPath gPath;
            float initial;
            Graphics g;
            Pen pen;
            float bw;
            Panel mainH;
            float width, height;
            int thick;
            Rectangle sqC = new Rectangle();
            mainH = (sender as Panel);

            Size mainHS = mainH.Size;
            initial = mainHS.Width;
            Size mainFS = mainH.Size;
            height = mainFS.Height;
            Size rightS = RightGrip.Size;
            width = (float)((float)initial - rightS.Width);

            g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;

            gPath = new GraphicsPath();
            thick = (int)(width * 2);
            int nch = (int)(width * -1);

            sqC = new Rectangle(nch + 0 , nch - 0 , thick + 0, thick + 0);
            gPath.AddArc(sqC, 0, 90);
            int pointY, pointX;
            pointY = (int)height;
            Point ptTo = new Point(-1, pointY);
            pointX = (int)width;
            Point ptFrom = new Point(-1, pointX);
            gPath.AddLine(ptFrom, ptTo);

            int pointWh = (int)(initial);
            Point ptTrFrom = new Point(pointWh, pointY );
            Point ptTrTo = new Point(-1, pointY);
            gPath.AddLine(ptTrTo, ptTrFrom);

            Point ptRTo = new Point(pointWh, -1);
            Point ptRFrom = new Point(pointWh, pointY);
            gPath.AddLine(ptRFrom, ptRTo);

            Point ptBFrom = new Point(pointX, -1);
            Point ptBTo = new Point(pointWh, -1);
            gPath.AddLine(ptBTo, ptBFrom);

            gPath.CloseFigure();

            // The region takes effect on later paints and mouse hit tests, so the cut-out part of
            // the square no longer receives grip clicks.
            CornerGrip.Region = new Region(gPath);
            gPath.Dispose();

            Color colorDark = Color.Black;
            pen = new Pen( Module1.MixColor(mainH.BackColor, colorDark, 0.2f));

            float right = initial - 1;
            g.DrawLine(pen, right, 0, right, height);
            g.DrawArc(pen, (float)(initial - 16 - 0.2), (float)(height - 16 - 0.2), 15.8f, 15.8f, 0, 90);

            bw = height - 1;
			g.DrawLine(pen, -1, bw, initial, bw);
			pen.Dispose();

		}
		/// <summary>
		/// The left edge, top edge, top-left arc and the first half of the top-right arc use the
		/// lighter pen mixed with white at 0.4; the right edge and the second half of that arc use
		/// the darker pen mixed with black at 0.2.
		/// </summary>
		protected void PaintTopEdge(object sender, PaintEventArgs e)
		{
			Graphics g;
			Pen pen;
			Panel mainH = sender as Panel;
			float width;
            Pen dark;
            float height;
            Color light;
            float x;
            Size mainHS = mainH.Size;
            width = mainHS.Width;
            Size mainSS = mainH.Size;
            height = mainSS.Height;
            g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            light = Color.White;
            pen = new Pen( Module1.MixColor(mainH.BackColor,light, 0.4f));
            g.DrawLine(pen, 0, height, 0, 0);
            g.DrawLine(pen, 0, 0, width, 0);
            x = width - 16;
            g.DrawArc(pen, x, 0, 16, 16, 270, 45);

            g.DrawArc(pen, 0, 0, 16, 16, 180, 90);

            Color ce2 = Color.Black;
            dark = new Pen(Module1.MixColor(mainH.BackColor, ce2, 0.2f));
			x = width - 1;
			g.DrawLine(dark, x, 0, x, height);
			g.DrawArc(dark, width - 16, 0, 16, 16, 315, 45);
			pen.Dispose();
			dark.Dispose();
		}

		/// <summary>
		/// Draws one line on the last pixel column with the background mixed with black at 0.2.
		/// </summary>
		protected void PaintRightGrip(object sender, PaintEventArgs e)
		{
			Panel main = sender as Panel;
			float width;
            Pen pen;
            float height;
            Color color;
            Graphics g;
            Size getMain = main.Size;
			width = getMain.Width;
			Size getMainS = main.Size;
			height = getMainS.Height;
			g = e.Graphics;
			g.SmoothingMode = SmoothingMode.HighQuality;
			color = Color.Black;
			pen = new Pen(Module1.MixColor(main.BackColor, color, 0.2f));
			width = width - 1;
			g.DrawLine(pen, width, 0, width, height);
			pen.Dispose();
		}

		/// <summary>
		/// The arc box starts the bottom grip's height below height minus 16; for a 256-high panel
		/// at y 40 that is panel y 244, form y 284, matching the bottom-left corner of the window
		/// outline.
		/// </summary>
		protected void PaintLeftGrip(object sender, PaintEventArgs e)
		{
			Graphics g;
			Panel mainH = sender as Panel;
			Pen pen;
			float height;
			Color color;
			Size mainHS = mainH.Size;
			float width = mainHS.Width;
			Size mainSS = mainH.Size;
			height = mainSS.Height;
			g = e.Graphics;
			g.SmoothingMode = SmoothingMode.HighQuality;
			color = Color.White;
			pen = new Pen(Module1.MixColor(mainH.BackColor, color, 0.4f));
			g.DrawLine(pen, 0, 0, 0, height);
            Size argvalue = BottomGrip.Size;
            g.DrawArc(pen, 0, argvalue.Height + (height - 16), 16, 16, 135, 45);
            pen.Dispose();
		}

		/// <summary>
		/// Clips the logo to an outline inset 8 on the left and 6 at the top, ending 45 short of
		/// the right edge and 2 short of the bottom, with a rounded top-left corner; a 188 x 38
		/// image yields right 143 and bottom 36.
		/// </summary>
		protected void PaintLogoRegion(object sender, PaintEventArgs e)
		{
			float width, height;
			GraphicsPath gPath = new GraphicsPath();
			{
				Size argif = LogoBox.Size;
				width = argif.Width;

				Size argelse = LogoBox.Size;
				height = argelse.Height;

			}
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			width = width - 45;
			height = height - 2;
			gPath.AddLine(16, 6, width, 6);
			gPath.AddLine(width, 6, width, height);
			gPath.AddLine(width, height, 8, height);
			gPath.AddLine(8, height, 8, 14);
			gPath.AddArc(8, 6, 16, 16, 180, 90);
			gPath.CloseFigure();
			LogoBox.Region = new Region(gPath);
			gPath.Dispose();
		}
	}
}
