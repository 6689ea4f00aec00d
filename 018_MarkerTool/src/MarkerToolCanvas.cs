/*
 * Covers the primary screen with a topmost, borderless annotation form that runs on its own
 * thread. The form shows a desktop snapshot as the drawing background, with a drawing canvas and a
 * draggable floating toolbar for picking the tool, pointer image, pen color and pen width. An
 * owner calls Start, which runs ShowForm on a new thread where ShowDialog blocks until the form
 * closes; Stop or the toolbar's Close button ends it, and the Closing handler reports back through
 * OnMarkerClosed. The pointer, color and width menus are owner-drawn, and each item's Index is
 * used directly to look up colorArray and the image lists. Toolbar icon slots 7, 8 and 9 are
 * overwritten to show the current pointer, color and width.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DrawControl;
using EvbeVel;

namespace MarkerTool
{
	public class MarkerToolCanvas : System.Windows.Forms.Form
	{
		#region Semaphore and internal variables

		/// <summary>
		/// Culture name that ApplyLanguage falls back to whenever no language has been set,
		/// including after SetProperty passes a null value.
		/// </summary>
		private const string DefaultLanguage = "en";

		/// <summary>
		/// True only between a left press on the grip separator and the next MouseUp; MouseMove
		/// moves the toolbar panel only while it is set.
		/// </summary>
		private bool isDragging;

		/// <summary>
		/// Press position in toolbar client coordinates; MouseMove measures each drag step against
		/// this point.
		/// </summary>
		private Point dragStartPoint;

		/// <summary>
		/// Cursor current at the last left press, restored on MouseUp after the SizeAll cursor
		/// shown during a drag.
		/// </summary>
		private Cursor savedCursor;

		/// <summary>
		/// Thread that hosts the modal form; Start replaces it with a fresh thread, and Stop and
		/// CloseCanvas interrupt it after closing.
		/// </summary>
		private System.Threading.Thread markerThread;

		/// <summary>
		/// Receives OnMarkerClosed when the form is closing; set once in the constructor.
		/// </summary>
		private IMarkerOwner owner;
		#endregion

		#region Property Changes

		/// <summary>
		/// Selector for SetProperty and GetProperty; the only member is Language.
		/// </summary>
		public enum Property
		{
			Language = 0
		};

		/// <summary>
		/// Null until a language is applied; ApplyLanguage replaces null with DefaultLanguage, so
		/// after Load it is never null.
		/// </summary>
		private string UsedLanguage = null;

		/// <summary>
		/// Setting the value immediately applies the resources on the calling thread; reading it
		/// returns whatever was last stored, possibly the default.
		/// </summary>
		public string Language
		{
			get { return UsedLanguage; }
			set { UsedLanguage = value; ApplyLanguage(); }
		}
		#endregion

		#region Keep track of current defaul

		/// <summary>
		/// Forty pen colors in five groups of eight. Create_Colors makes each group one menu
		/// column, and ColorMenu_Click picks entry item.Index, so index n here must match image n
		/// in imageListColors. Example: the third column's first item has Index 2*8+0 = 16, which
		/// holds (255,0,0).
		/// </summary>
		private Color[] colorArray = {
										 Color.FromArgb(0, 0, 0),
										 Color.FromArgb(153, 51, 0),
										 Color.FromArgb(51, 51, 0),
										 Color.FromArgb(0, 51, 0),
										 Color.FromArgb(0, 51, 102),
										 Color.FromArgb(0, 0, 128),
										 Color.FromArgb(51, 51, 153),
										 Color.FromArgb(51, 51, 51),

										 Color.FromArgb(128, 0, 0),
										 Color.FromArgb(255, 102, 0),
										 Color.FromArgb(128, 128, 0),
										 Color.FromArgb(0, 128, 0),
										 Color.FromArgb(0, 128, 128),
										 Color.FromArgb(0, 0, 255),
										 Color.FromArgb(102, 102, 153),
										 Color.FromArgb(128, 128, 128),

										 Color.FromArgb(255, 0, 0),
										 Color.FromArgb(255, 153, 0),
										 Color.FromArgb(153, 204, 0),
										 Color.FromArgb(51, 153, 102),
										 Color.FromArgb(51, 204, 204),
										 Color.FromArgb(51, 102, 255),
										 Color.FromArgb(128, 0, 128),
										 Color.FromArgb(153, 153, 153),

										 Color.FromArgb(255, 0, 255),
										 Color.FromArgb(255, 204, 0),
										 Color.FromArgb(255, 255, 0),
										 Color.FromArgb(0, 255, 0),
										 Color.FromArgb(0, 255, 255),
										 Color.FromArgb(0, 204, 255),
										 Color.FromArgb(153, 51, 102),
										 Color.FromArgb(192, 192, 192),

										 Color.FromArgb(255, 153, 204),
										 Color.FromArgb(255, 204, 153),
										 Color.FromArgb(255, 255, 153),
										 Color.FromArgb(204, 255, 204),
										 Color.FromArgb(204, 255, 255),
										 Color.FromArgb(153, 204, 255),
										 Color.FromArgb(204, 153, 255),
										 Color.FromArgb(255, 255, 255) };
		#endregion
		#region Constructor / Deconstructor

		/// <summary>
		/// Builds the menus before the canvas exists, then adds the canvas, sizes the form to the
		/// primary screen and parks the toolbar panel at the top right. The owner is stored for the
		/// closing notification. Load repeats the layout, because the form's bounds and the toolbar
		/// may change before the form is first shown.
		/// </summary>
		public MarkerToolCanvas(IMarkerOwner owner)
		{
			// Required for Windows Form Designer support
			this.InitializeComponent();

			// Load, Activated, Deactivate and Closing handle snapshotting, hiding and owner
			// notification; the canvas events below are wired after the menus are built.
			this.Load += new System.EventHandler(this.MarkerToolCanvas_Load);
            this.Activated += new System.EventHandler(this.MarkerToolCanvas_Activated);
            this.Deactivate += new System.EventHandler(this.MarkerToolCanvas_Deactivate);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MarkerToolCanvas_Closing);

			// The three builders fill the drop-down menus and overwrite toolbar icon slots 7, 8
			// and 9, so they must run after InitializeComponent has loaded those image lists.
			this.Create_Pointers();
			this.Create_Colors();
			this.Create_Widths();

			// Init all events between toolbar and toolbar buttons
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			this.toolBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.toolBar_MouseDown);
			this.toolBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.toolBar_MouseMove);
			this.toolBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.toolBar_MouseUp);

			// Create the canvas and move add it to the form
			canvas = new DrawControl.Canvas();
            // Canvas events are hooked before the canvas is added to Controls, so no event raised
            // after it is placed on the form is missed.
            this.canvas.GraphAdded += new GraphAddedHandler(this.Canvas_GraphAdded);
            this.canvas.GraphChanged += new GraphChangedHandler(this.Canvas_GraphChanged);
            this.canvas.PasteEnabled += new PasteEnabledHandler(this.Canvas_PasteEnabled);
            this.canvas.ShowContextMenu += new ContextMenuColorAndWidthHandler(this.Canvas_ShowContextMenu);
            this.canvas.UndoEnabled += new UndoEnabledHandler(this.Canvas_UndoEnabled);
            this.Controls.Add(this.canvas);


			// Set the bounds of the canvas to be the bounds of the screen
			this.Bounds = Screen.PrimaryScreen.Bounds;

			// Obtain the toolbar location of the canvas
			int mX = this.Bounds.Right - this.toolBar.Width;
			// Example: on a 1920-pixel-wide screen at x 0, mX is 1920 - 386 = 1534 for the
			// designer toolbar width of 386.
			int mY = this.Bounds.Top;

			// Move the panel that holds the toolbar to the location we just
			// calculated
			this.toolBarPanel.Location = new Point(
				Math.Abs(mX),
				Math.Abs(mY));

			// Resize the panel so that it just bounds the toolbar
			this.toolBarPanel.BorderStyle = BorderStyle.FixedSingle;
			// The panel is 6 pixels wider than the toolbar, and the toolbar sits at (1,1) inside
			// it so the single border stays visible.
			this.toolBarPanel.Size = new Size(
				this.toolBar.Size.Width + 6,
				this.toolBar.Height - 2);

			this.toolBar.Location = new Point(1,1);

            this.owner = owner;
            // This thread is never started; Start always creates a new one.
            this.markerThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ShowForm));
		}
		#endregion
		
		#region Thread interface methods for owner

		/// <summary>
		/// Starts a new thread that shows the form modally, and returns 0 without waiting for it.
		/// Each call needs a new Thread object because a thread can be started only once. Any
		/// exception while creating or starting the thread is swallowed, and the result is still 0.
		/// </summary>
		public long Start()
		{
			try
			{
                this.markerThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ShowForm));
                this.markerThread.Start();
			}
			catch(System.Exception) { }

			return 0;
		}

		/// <summary>
		/// Closes the form on its owning UI thread, then interrupts the marker thread. Returns 0 on
		/// success and -1 if closing, invoking or interrupting throws, for example when the handle
		/// is already gone.
		/// </summary>
		public long Stop()
		{
			long retValue = 0;

			try
			{
				// Close must run on the thread that created the window handle, so a call from the
				// owner's thread is marshaled with Invoke, which blocks until Close returns.
				if (this.InvokeRequired)
				{
					this.Invoke(new System.Windows.Forms.MethodInvoker(this.Close));
				}
				else
				{
					Close();
				}
				this.markerThread.Interrupt();
			}
			catch(System.Exception)
			{
				retValue = -1;
			}
			
			return retValue;
		}

		/// <summary>
		/// Returns 0 when the property was applied, and -1 when the cast or ApplyLanguage throws,
		/// for example when a non-string value is passed for Language.
		/// </summary>
		public long SetProperty(Property property, object propertyValue)
		{
			long retValue = 0;
			
			try 
			{
				if (property == Property.Language)
				{
					// A null value is allowed; ApplyLanguage turns it into DefaultLanguage.
					this.Language = (string)propertyValue;
				}
			}
			catch 
			{
				retValue = -1;
			}
			return retValue;
		}

		/// <summary>
		/// Returns the stored language for Property.Language and null for any other value.
		/// </summary>
		public object GetProperty(Property property, object propertyValue)
		{
			object retValue = null;
			
			if (property == Property.Language)
			{
				retValue = this.UsedLanguage;
			}
			
			return retValue;
		}

		/// <summary>
		/// Runs on markerThread. ShowDialog gives this thread its own message loop, so every form
		/// and canvas handler runs here, not on the owner's thread.
		/// </summary>
		private void ShowForm()
		{
			//ShowDialog is a blocking call:
			this.ShowDialog();
		}
		#endregion

        #region Designer variables
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// toolBarButton9 is the first separator and also the drag grip; the other numbered buttons
        /// are plain separators.
        /// </summary>
        private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton toolBarButton9;
		private System.Windows.Forms.ToolBarButton toolSelect;
		private System.Windows.Forms.ToolBarButton toolBarButton10;
		private System.Windows.Forms.ToolBarButton toolLine;
		private System.Windows.Forms.ToolBarButton toolArrow;
		private System.Windows.Forms.ToolBarButton toolRectangle;
		private System.Windows.Forms.ToolBarButton toolEllipse;
        private System.Windows.Forms.ToolBarButton toolFreehand;
		private System.Windows.Forms.ToolBarButton toolBarButton27;
		private System.Windows.Forms.ToolBarButton toolText;
        private System.Windows.Forms.ToolBarButton toolPointer;
		private System.Windows.Forms.ToolBarButton toolBarButton28;
		private System.Windows.Forms.ToolBarButton toolBarDrawColor;
		private System.Windows.Forms.ToolBarButton toolBarDrawWidth;
		private System.Windows.Forms.ToolBarButton toolBarButton32;
		private System.Windows.Forms.ToolBarButton toolClear;
		private System.Windows.Forms.ToolBarButton toolBarButton38;
		private System.Windows.Forms.ToolBarButton toolMinimize;
		private System.Windows.Forms.ToolBarButton toolClose;
		private System.Windows.Forms.ContextMenu contextMenuPointer;
		private System.Windows.Forms.ContextMenu contextMenuColor;
		private System.Windows.Forms.ContextMenu contextMenuWidth;
		private System.Windows.Forms.ImageList imageListPointer16;
		private System.Windows.Forms.ImageList imageListPointer32;
		private System.Windows.Forms.ImageList imageListColors;
		private System.Windows.Forms.ImageList imageListWidths;
		private System.Windows.Forms.ImageList imageListToolBarIcons;

		/// <summary>
		/// Floating container for the toolbar; dragging changes its Location, not the toolbar's.
		/// </summary>
		private System.Windows.Forms.Panel toolBarPanel;
		private DrawControl.Canvas canvas;
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout. Icons 7, 8 and 9 of imageListToolBarIcons are placeholders that the
		/// menu builders and Load replace. Free Hand starts out pushed until UpdatePushedButtons
		/// reflects the canvas's real active tool.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MarkerToolCanvas));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButton9 = new System.Windows.Forms.ToolBarButton();
			this.toolSelect = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton10 = new System.Windows.Forms.ToolBarButton();
			this.toolLine = new System.Windows.Forms.ToolBarButton();
			this.toolArrow = new System.Windows.Forms.ToolBarButton();
			this.toolRectangle = new System.Windows.Forms.ToolBarButton();
			this.toolEllipse = new System.Windows.Forms.ToolBarButton();
			this.toolFreehand = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton27 = new System.Windows.Forms.ToolBarButton();
			this.toolText = new System.Windows.Forms.ToolBarButton();
			this.toolPointer = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton28 = new System.Windows.Forms.ToolBarButton();
			this.toolBarDrawColor = new System.Windows.Forms.ToolBarButton();
			this.toolBarDrawWidth = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton32 = new System.Windows.Forms.ToolBarButton();
			this.toolClear = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton38 = new System.Windows.Forms.ToolBarButton();
			this.toolMinimize = new System.Windows.Forms.ToolBarButton();
			this.toolClose = new System.Windows.Forms.ToolBarButton();
			this.imageListToolBarIcons = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuWidth = new System.Windows.Forms.ContextMenu();
			this.contextMenuColor = new System.Windows.Forms.ContextMenu();
			this.contextMenuPointer = new System.Windows.Forms.ContextMenu();
			this.imageListPointer16 = new System.Windows.Forms.ImageList(this.components);
			this.imageListPointer32 = new System.Windows.Forms.ImageList(this.components);
			this.imageListColors = new System.Windows.Forms.ImageList(this.components);
			this.imageListWidths = new System.Windows.Forms.ImageList(this.components);
			this.toolBarPanel = new System.Windows.Forms.Panel();
			this.toolBarPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButton9,
																					   this.toolSelect,
																					   this.toolBarButton10,
																					   this.toolLine,
																					   this.toolArrow,
																					   this.toolRectangle,
																					   this.toolEllipse,
																					   this.toolFreehand,
																					   this.toolBarButton27,
																					   this.toolText,
																					   this.toolPointer,
																					   this.toolBarButton28,
																					   this.toolBarDrawColor,
																					   this.toolBarDrawWidth,
																					   this.toolBarButton32,
																					   this.toolClear,
																					   this.toolBarButton38,
																					   this.toolMinimize,
																					   this.toolClose});
			this.toolBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageListToolBarIcons;
			this.toolBar.Location = new System.Drawing.Point(1, 1);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(386, 26);
			this.toolBar.TabIndex = 2;
			// 
			// toolBarButton9
			// 
			this.toolBarButton9.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolSelect
			// 
			this.toolSelect.ImageIndex = 0;
			this.toolSelect.ToolTipText = "Select";
			// 
			// toolBarButton10
			// 
			this.toolBarButton10.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolLine
			// 
			this.toolLine.ImageIndex = 1;
			this.toolLine.ToolTipText = "Line";
			// 
			// toolArrow
			// 
			this.toolArrow.ImageIndex = 2;
			this.toolArrow.ToolTipText = "Arrow";
			// 
			// toolRectangle
			// 
			this.toolRectangle.ImageIndex = 3;
			this.toolRectangle.ToolTipText = "Rectangle";
			// 
			// toolEllipse
			// 
			this.toolEllipse.ImageIndex = 4;
			this.toolEllipse.ToolTipText = "Ellipse";
			// 
			// toolFreehand
			// 
			this.toolFreehand.ImageIndex = 5;
			this.toolFreehand.Pushed = true;
			this.toolFreehand.ToolTipText = "Free Hand";
			// 
			// toolBarButton27
			// 
			this.toolBarButton27.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolText
			// 
			this.toolText.ImageIndex = 6;
			this.toolText.ToolTipText = "Text";
			// 
			// toolPointer
			// 
			this.toolPointer.ImageIndex = 7;
			this.toolPointer.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolPointer.ToolTipText = "Pointer";
			// 
			// toolBarButton28
			// 
			this.toolBarButton28.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarDrawColor
			// 
			this.toolBarDrawColor.ImageIndex = 8;
			this.toolBarDrawColor.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarDrawColor.ToolTipText = "Color";
			// 
			// toolBarDrawWidth
			// 
			this.toolBarDrawWidth.ImageIndex = 9;
			this.toolBarDrawWidth.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.toolBarDrawWidth.ToolTipText = "Width";
			// 
			// toolBarButton32
			// 
			this.toolBarButton32.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolClear
			// 
			this.toolClear.ImageIndex = 10;
			this.toolClear.ToolTipText = "Clear";
			// 
			// toolBarButton38
			// 
			this.toolBarButton38.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolMinimize
			// 
			this.toolMinimize.ImageIndex = 11;
			this.toolMinimize.ToolTipText = "Minimize";
			// 
			// toolClose
			// 
			this.toolClose.ImageIndex = 12;
			this.toolClose.ToolTipText = "Close";
			// 
			// imageListToolBarIcons
			// 
			this.imageListToolBarIcons.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListToolBarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBarIcons.ImageStream")));
			this.imageListToolBarIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListPointer16
			// 
			this.imageListPointer16.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListPointer16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPointers16.ImageStream")));
			this.imageListPointer16.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListPointer32
			// 
			this.imageListPointer32.ImageSize = new System.Drawing.Size(32, 32);
			this.imageListPointer32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPointers.ImageStream")));
			this.imageListPointer32.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListColors
			// 
			this.imageListColors.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListColors.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListColors.ImageStream")));
			this.imageListColors.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListWidths
			// 
			this.imageListWidths.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListWidths.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListWidths.ImageStream")));
			this.imageListWidths.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBarPanel
			// 
			this.toolBarPanel.BackColor = System.Drawing.Color.FromArgb(103, 161, 219);
			this.toolBarPanel.Controls.Add(this.toolBar);
			this.toolBarPanel.Location = new System.Drawing.Point(96, 24);
			this.toolBarPanel.Name = "panelToolBar";
			this.toolBarPanel.Size = new System.Drawing.Size(390, 30);
			this.toolBarPanel.TabIndex = 3;
			// 
			// MarkerToolCanvas
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(500, 500);
			this.ControlBox = false;
			this.Controls.Add(this.toolBarPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MarkerToolCanvas";
			this.Text = "Marker";
			this.TopMost = true;
			this.toolBarPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Form events

		/// <summary>
		/// Completes the setup that needs a live form: full-screen bounds, toolbar placement,
		/// localization, then the canvas initialization and its default pen, font and pointer. It
		/// ends with a first screenshot.
		/// </summary>
		private void MarkerToolCanvas_Load(object sender, System.EventArgs e)
		{
			this.TopMost = true;
			this.WindowState = FormWindowState.Normal;

			// Set the bounds of the canvas to be the bounds of the screen
			this.Bounds = Screen.PrimaryScreen.Bounds;

			// Same placement as in the constructor, for example 1534 on a 1920-pixel-wide screen.
			int mX = this.Bounds.Right - this.toolBar.Width;
			int mY = this.Bounds.Top;

			this.toolBarPanel.Location = new Point(
				Math.Abs(mX),
				Math.Abs(mY));

			this.toolBarPanel.BorderStyle = BorderStyle.FixedSingle;
			// With the designer toolbar height of 26 the panel becomes 28 high, leaving a pixel
			// above and below the toolbar at (1,1).
			this.toolBarPanel.Size = new Size(
				this.toolBar.Size.Width + 6,
				this.toolBar.Height + 2);

			this.toolBar.Location = new Point(1,1);

			this.ApplyLanguage();

			// Initialize runs before the owner type and the defaults are set; the true arguments
			// are passed the same way as in the menu click handlers.
			this.canvas.Initialize();
			this.canvas.Type = DrawControl.Canvas.OwnerType.MarkerTool;
			this.canvas.SetPointerImage(this.imageListPointer32.Images[0], true);

			// Default pen: red with a width of 5
			this.canvas.SetPenColor(Color.Red, true);
			// Slot 8 shows the current color. Image 16 in imageListColors corresponds to
			// colorArray[16], the same entry the color menu would choose.
			this.imageListToolBarIcons.Images[8] = this.imageListColors.Images[16];
			this.canvas.SetPenWidth(5, true);
			// Slot 9 shows the current width. Width w uses image w - 1, so 5 maps to image 4, just
			// as in WidthMenu_Click.
			this.imageListToolBarIcons.Images[9] = this.imageListWidths.Images[4];

			this.canvas.SetFontFamily(FontFamily.GenericSansSerif, true);
			this.canvas.SetFontSize(12f, true);
			this.canvas.SetFontStyle(FontStyle.Regular, true);

			// Makes the toolbar match the canvas's active tool after Initialize, replacing the
			// designer's default pushed button.
			this.UpdatePushedButtons();

			// Shrinks the bounds by one pixel on the top and left only. Example: (0,0,1920,1080)
			// becomes (1,1,1919,1079), so the right and bottom edges stay at 1920 and 1080.
			Rectangle ownerBounds = this.Bounds;
			ownerBounds.X += 1;
			ownerBounds.Y += 1;
			ownerBounds.Width -= 1;
			ownerBounds.Height -= 1;
			this.canvas.OwnerBounds = ownerBounds;

			// The first picture of the desktop is taken before the window covers it; without a window
			// manager the form is not activated.
			this.MarkerToolCanvas_Activated(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Runs on every activation, so the background is a fresh desktop snapshot each time the
		/// form comes back from being minimized.
		/// </summary>
		private void MarkerToolCanvas_Activated(object sender, System.EventArgs e)
		{
			// Use a snapshot of the desktop as the drawing background
			Image background = this.ScreenCapture();
			// The capture happens while this form may cover the screen, so what is captured
			// depends on the form's window state at that moment.
			this.canvas.SetBackgroundImage(background, false, false);
			this.toolBar.Show();
			// Restores full-screen bounds, which Deactivate's minimize may have changed.
			this.Bounds = Screen.PrimaryScreen.Bounds;
		}

		/// <summary>
		/// Also reached through MinimizeCanvas, which raises this event directly. The form
		/// minimizes whenever it loses focus.
		/// </summary>
		private void MarkerToolCanvas_Deactivate(object sender, System.EventArgs e)
		{
			this.toolBar.Hide();
			this.WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// Tells the owner the marker is closing. Exceptions from the owner are swallowed so they
		/// cannot cancel or break the close.
		/// </summary>
		private void MarkerToolCanvas_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				this.owner.OnMarkerClosed();
			}
			catch (System.Exception) { }
		}
		#endregion

		#region Pointer menu

		/// <summary>
		/// Eight owner-drawn items, one for each pointer image. Item Index 0 to 7 selects both the
		/// 16-pixel toolbar icon and the 32-pixel canvas pointer.
		/// </summary>
		private void Create_Pointers()
		{
			for (int index = 0; index < 8; index++)
			{
				MenuItem item = new MenuItem();
				item.OwnerDraw = true;
				item.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.PointerMenu_DrawItem);
				item.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.PointerMenu_MeasureItem);
				item.Click += new System.EventHandler(this.PointerMenu_Click);
				this.contextMenuPointer.MenuItems.Add(item);
			}

			// Slot 7 starts with the first small pointer image, matching the pointer image Load
			// gives the canvas.
			this.imageListToolBarIcons.Images[7] = this.imageListPointer16.Images[0];
			this.toolPointer.ImageIndex = 7;
			this.toolPointer.DropDownMenu = this.contextMenuPointer;
			this.toolBar.Refresh();
		}

		private void PointerMenu_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			// Items are 32 high so the 32 by 32 pointer image fits; the drawn image can be wider
			// than the 20 reported here.
			e.ItemHeight = 32;
			e.ItemWidth = 20;
		}

		private void PointerMenu_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			Rectangle imageRect = new Rectangle(e.Bounds.X, e.Bounds.Y, 32, 32);
			MenuItem item = (MenuItem)sender;
			Brush background;

			// Unselected items use the control background and the selected item the highlight
			// color; the brush is disposed at the end.
			if ((e.State & DrawItemState.Selected) == 0)
			{
				background = new SolidBrush(SystemColors.Control);
			}
			else
			{
				background = new SolidBrush(SystemColors.Highlight);
			}

			e.Graphics.FillRectangle(background, e.Bounds);

			// Draws an image only for indexes the pointer image list is expected to hold, 0 to 7.
			if (item.Index >= 0 && item.Index < 8)
			{
				e.Graphics.DrawImage(this.imageListPointer32.Images[item.Index], imageRect);
			}

			background.Dispose();
		}

		/// <summary>
		/// Updates the toolbar icon and the canvas pointer, then makes Pointer the active tool. The
		/// pushed buttons are refreshed here because a menu click does not raise ButtonClick.
		/// </summary>
		private void PointerMenu_Click(object sender, System.EventArgs e)
		{
			MenuItem item = (MenuItem)sender;

			this.imageListToolBarIcons.Images[7] = this.imageListPointer16.Images[item.Index];
			this.toolPointer.ImageIndex = 7;
			this.canvas.SetPointerImage(this.imageListPointer32.Images[item.Index], true);
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.Pointer);
			this.toolBar.Refresh();

			this.UpdatePushedButtons();
		}
		#endregion

		#region Color menu

		/// <summary>
		/// Adds items in column order, so the item at column c and row r has Index c*8 + r. Setting
		/// Break on each column's first item starts a new menu column, giving five columns of
		/// eight.
		/// </summary>
		private void Create_Colors()
		{
			// Five columns of eight colors each
			for (int column = 0; column < 5; column++)
			{
				for (int row = 0; row < 8; row++)
				{
					MenuItem item = new MenuItem();
					item.OwnerDraw = true;
					item.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ColorMenu_DrawItem);
					item.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.ColorMenu_MeasureItem);
					item.Click += new System.EventHandler(this.ColorMenu_Click);
					this.contextMenuColor.MenuItems.Add(item);

					if (row == 0)
					{
						item.Break = true;
					}
				}
			}

			// Slot 8 starts with color image 0; Load then switches it to the default red.
			this.imageListToolBarIcons.Images[8] = this.imageListColors.Images[0];
			this.toolBarDrawColor.DropDownMenu = this.contextMenuColor;
			this.toolBarDrawColor.ImageIndex = 8;
			this.toolBar.Refresh();
		}

		private void ColorMenu_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			// The height of 16 matches the 16 by 16 background that ColorMenu_DrawItem paints.
			e.ItemHeight = 16;
			e.ItemWidth = 1;
		}

		/// <summary>
		/// Paints a 16 by 16 background shifted 4 pixels left and a 14 by 14 swatch of
		/// colorArray[item.Index] inset by 1, starting 3 pixels left of the item bounds.
		/// </summary>
		private void ColorMenu_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			Rectangle colorRect = new Rectangle(e.Bounds.X - 3, e.Bounds.Y + 1, 14, 14);
			MenuItem item = (MenuItem)sender;
			Brush background;

			if ((e.State & DrawItemState.Selected) == 0)
			{
				background = new SolidBrush(SystemColors.Control);
			}
			else
			{
				background = new SolidBrush(SystemColors.Highlight);
			}

			e.Graphics.FillRectangle(background, new Rectangle(e.Bounds.X - 4, e.Bounds.Y, 16, 16));
			background.Dispose();

			Brush colorBrush = new SolidBrush(this.colorArray[item.Index]);
			e.Graphics.FillRectangle(colorBrush, colorRect);
			colorBrush.Dispose();
		}

		/// <summary>
		/// The chosen index picks both the pen color and its toolbar icon, so colorArray and
		/// imageListColors must stay in the same order.
		/// </summary>
		private void ColorMenu_Click(object sender, System.EventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			Color penColor = this.colorArray[item.Index];

			this.canvas.SetPenColor(penColor, true);
			this.imageListToolBarIcons.Images[8] = this.imageListColors.Images[item.Index];
			this.toolBarDrawColor.ImageIndex = 8;
			this.toolBar.Refresh();
		}
		#endregion

		#region Width menu

		/// <summary>
		/// Ten items whose Index i stands for a pen width of i + 1, from 1 to 10.
		/// </summary>
		private void Create_Widths()
		{
			for (int index = 0; index < 10; index++)
			{
				MenuItem item = new MenuItem();
				item.OwnerDraw = true;
				item.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.WidthMenu_DrawItem);
				item.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.WidthMenu_MeasureItem);
				item.Click += new System.EventHandler(this.WidthMenu_Click);
				this.contextMenuWidth.MenuItems.Add(item);
			}

			// Slot 9 starts with width image 0; Load then switches it to width 5.
			this.imageListToolBarIcons.Images[9] = this.imageListWidths.Images[0];
			this.toolBarDrawWidth.DropDownMenu = this.contextMenuWidth;
			this.toolBarDrawWidth.ImageIndex = 9;
			this.toolBar.Refresh();
		}

		private void WidthMenu_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			e.ItemHeight = 20;
			e.ItemWidth = 20;
		}

		/// <summary>
		/// Draws a horizontal sample line as thick as the pen it selects, black on the control
		/// color or white on the highlight color.
		/// </summary>
		private void WidthMenu_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			Rectangle lineRect = new Rectangle(e.Bounds.X, e.Bounds.Y + 1, e.Bounds.Width - 2, e.Bounds.Height - 2);
			MenuItem item = (MenuItem)sender;
			Brush background;
			Pen linePen;

			if ((e.State & DrawItemState.Selected) == 0)
			{
				linePen = new Pen(Color.Black, item.Index + 1);
				background = new SolidBrush(SystemColors.Control);
			}
			else
			{
				linePen = new Pen(Color.White, item.Index + 1);
				background = new SolidBrush(SystemColors.Highlight);
			}

			e.Graphics.FillRectangle(background, new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
			background.Dispose();

			// Vertical center of the inset rectangle. Example: bounds 20 high give a lineRect
			// starting at Y+1 with height 18, so middle = (Y+19) - 9 = Y+10.
			int middle = lineRect.Bottom - lineRect.Height / 2;
			e.Graphics.DrawLine(linePen, new Point(lineRect.X + 4, middle), new Point(lineRect.X + lineRect.Width - 2, middle));
			linePen.Dispose();
		}

		/// <summary>
		/// Example: the fourth item has Index 3, which sets a width of 4 and icon image 3.
		/// </summary>
		private void WidthMenu_Click(object sender, System.EventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			int penWidth = item.Index + 1;

			this.canvas.SetPenWidth(penWidth, true);
			this.imageListToolBarIcons.Images[9] = this.imageListWidths.Images[penWidth - 1];
			this.toolBarDrawWidth.ImageIndex = 9;
			this.toolBar.Refresh();
		}
		#endregion

		#region Toolbar handling

		/// <summary>
		/// Maps each tool button to a canvas tool or an action. Separators and clicks on the body
		/// of the color and width drop-down buttons match no branch. The pushed state is refreshed
		/// after every click.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == this.toolSelect)
			{
				this.ActivateSelect();
			}
			else if (e.Button == this.toolLine)
			{
				this.ActivateLine();
			}
			else if (e.Button == this.toolArrow)
			{
				this.ActivateArrow();
			}
			else if (e.Button == this.toolRectangle)
			{
				this.ActivateRectangle();
			}
			else if (e.Button == this.toolEllipse)
			{
				this.ActivateEllipse();
			}
			else if (e.Button == this.toolFreehand)
			{
				this.ActivateFreehand();
			}
			else if (e.Button == this.toolText)
			{
				this.ActivateText();
			}
			else if (e.Button == this.toolPointer)
			{
				this.ActivatePointer();
			}
			else if (e.Button == this.toolClear)
			{
				this.ClearCanvas();
			}
			else if (e.Button == this.toolMinimize)
			{
				this.MinimizeCanvas();
			}
			else if (e.Button == this.toolClose)
			{
				this.CloseCanvas();
			}

			this.UpdatePushedButtons();
		}

		// Show the button of the active drawing tool as pushed
		private void UpdatePushedButtons()
		{
			// Each button is pushed exactly when the canvas reports its tool as active, so at most
			// one of these eight is pushed.
			this.toolSelect.Pushed = this.canvas.ActiveUtil == DrawControl.Canvas.UtilType.Selection;
			this.toolLine.Pushed = this.canvas.ActiveUtil == DrawControl.Canvas.UtilType.Line;
			this.toolArrow.Pushed = this.canvas.ActiveUtil == DrawControl.Canvas.UtilType.Arrow;
			this.toolRectangle.Pushed = this.canvas.ActiveUtil == DrawControl.Canvas.UtilType.Rectangle;
			this.toolEllipse.Pushed = this.canvas.ActiveUtil == DrawControl.Canvas.UtilType.Ellipse;
			this.toolFreehand.Pushed = this.canvas.ActiveUtil == DrawControl.Canvas.UtilType.FreeHand;
			this.toolText.Pushed = this.canvas.ActiveUtil == DrawControl.Canvas.UtilType.Text;
			this.toolPointer.Pushed = this.canvas.ActiveUtil == DrawControl.Canvas.UtilType.Pointer;
		}

		private void ActivateSelect()
		{
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.Selection);
		}

		private void ActivateLine()
		{
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.Line);
		}

		private void ActivateArrow()
		{
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.Arrow);
		}

		private void ActivateRectangle()
		{
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.Rectangle);
		}

		private void ActivateEllipse()
		{
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.Ellipse);
		}

		private void ActivateFreehand()
		{
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.FreeHand);
		}

		private void ActivateText()
		{
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.Text);
		}

		private void ActivatePointer()
		{
			this.canvas.SetActiveUtil(DrawControl.Canvas.UtilType.Pointer);
		}

		/// <summary>
		/// Removes every drawn graph and repaints the canvas over the background.
		/// </summary>
		private void ClearCanvas()
		{
			this.canvas.ClearGraphList();
			this.canvas.Refresh();
		}

		private void MinimizeCanvas()
		{
			// Calls OnDeactivate directly, so the Deactivate handler hides the toolbar and
			// minimizes the form even though focus has not moved.
			this.OnDeactivate(new System.EventArgs());
		}

		/// <summary>
		/// Same closing order as Stop, but called from a toolbar click on the form's own thread, so
		/// no Invoke is needed. Exceptions are swallowed.
		/// </summary>
		private void CloseCanvas()
		{
			try
			{
				Close();
				this.markerThread.Interrupt();
			}
			catch (System.Exception) { }
		}

		// The first separator of the toolbar serves as the grip to drag the toolbar
		private void toolBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.savedCursor = System.Windows.Forms.Cursor.Current;
				this.dragStartPoint = new Point(e.X, e.Y);

				// Only a press inside the grip separator starts a drag; presses elsewhere still
				// save the cursor for MouseUp.
				if (this.toolBarButton9.Rectangle.Contains(this.dragStartPoint))
				{
					this.isDragging = true;
					System.Windows.Forms.Cursor.Current = Cursors.SizeAll;
				}
			}
		}

		/// <summary>
		/// The toolbar moves with its panel, so mouse positions relative to the toolbar stay near
		/// dragStartPoint. Each offset is therefore just the movement since the last event.
		/// </summary>
		private void toolBar_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point mousePoint = new Point(e.X, e.Y);

			if (e.Button == MouseButtons.Left && this.isDragging)
			{
				Point offset = new Point(e.X - this.dragStartPoint.X, e.Y - this.dragStartPoint.Y);
				this.toolBarPanel.Location = new Point(
					this.toolBarPanel.Location.X + offset.X,
					this.toolBarPanel.Location.Y + offset.Y);

				// Keep the toolbar inside the screen
				if (!this.Bounds.Contains(this.toolBarPanel.Left, this.Bounds.Y))
				{
					this.toolBarPanel.Left = this.Bounds.Left;
				}
				if (!this.Bounds.Contains(this.toolBarPanel.Right, this.Bounds.Y))
				{
					this.toolBarPanel.Left = this.Bounds.Right - this.toolBarPanel.Width;
				}
				if (!this.Bounds.Contains(this.Bounds.X, this.toolBarPanel.Top))
				{
					this.toolBarPanel.Top = this.Bounds.Top;
				}
				if (!this.Bounds.Contains(this.Bounds.X, this.toolBarPanel.Bottom))
				{
					this.toolBarPanel.Top = this.Bounds.Bottom - this.toolBarPanel.Height;
				}

				this.Refresh();
			}

			// Shows the move cursor whenever the mouse is over the grip, even when no drag is in
			// progress.
			if (this.toolBarButton9.Rectangle.Contains(mousePoint))
			{
				System.Windows.Forms.Cursor.Current = Cursors.SizeAll;
			}
		}

		/// <summary>
		/// Ends any drag and restores the cursor saved at the last press.
		/// </summary>
		private void toolBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.isDragging = false;
			System.Windows.Forms.Cursor.Current = this.savedCursor;
		}
		#endregion

		#region Canvas events

		private void Canvas_GraphAdded(DrawControl.GraphBase graph)
		{
		}

		private void Canvas_GraphChanged(System.Collections.ArrayList message)
		{
		}

		private void Canvas_PasteEnabled(bool pasteEnabled)
		{
		}

		private void Canvas_ShowContextMenu(int whichMenu, Point point)
		{
		}

		private void Canvas_UndoEnabled(bool undoEnabled)
		{
		}
		#endregion

        #region Obtaining values from resourcefile depending on configured language

        /// <summary>
        /// Base name of the file-based resource set, assigned on every ApplyLanguage call before
        /// the lookup.
        /// </summary>
        private string resourcefilename;

        private System.Resources.ResourceManager resourcemanager;

        // Apply the configured language, falling back to the default language
        private void ApplyLanguage()
        {
            // Tooltips are localized only when the resources load and resolve a test key;
            // otherwise the current tooltips stay as they are.
            resourcefilename = "StudyLocalization";
            this.UsedLanguage = (this.UsedLanguage == null ? DefaultLanguage : this.UsedLanguage);

            if (this.setLocalCulture(UsedLanguage) == true)
            {
                this.LocalizeUITexts();
            }
        }

        // Method to set culture and read values from the resourcefile into text strings
        public bool setLocalCulture(string cult)
        {
            bool bRet = false;

            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cult);
                this.resourcemanager = System.Resources.ResourceManager.CreateFileBasedResourceManager(resourcefilename, Directory.GetCurrentDirectory(), null);
                if (this.GetTextString("ToolTipSelection").CompareTo(null) != 0)
                {
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }
            }
            catch (System.Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        // Method to populate text strings to be used on graphical user interface
        public void LocalizeUITexts()
        {
            this.toolSelect.ToolTipText = GetTextString("ToolTipSelection");
            this.toolLine.ToolTipText = GetTextString("ToolTipLine");
            this.toolArrow.ToolTipText = GetTextString("ToolTipArrow");
            this.toolRectangle.ToolTipText = GetTextString("ToolTipRectangle");
            this.toolEllipse.ToolTipText = GetTextString("ToolTipEllipse");
            this.toolFreehand.ToolTipText = GetTextString("ToolTipFreeHand");
            this.toolText.ToolTipText = GetTextString("ToolTipText");
            this.toolPointer.ToolTipText = GetTextString("ToolTipPointer");
            this.toolBarDrawColor.ToolTipText = GetTextString("ToolTipDrawColor");
            this.toolBarDrawWidth.ToolTipText = GetTextString("ToolTipDrawWidth");
            this.toolClear.ToolTipText = GetTextString("ToolTipClear");
            this.toolMinimize.ToolTipText = GetTextString("ToolTipMinimize");
            this.toolClose.ToolTipText = GetTextString("ToolTipClose");
        }

        // Get text string from resource file
        private string GetTextString(string refname)
        {
            string tempstr = null;
            try
            {
                tempstr = resourcemanager.GetString(refname);
            }
            catch (System.Exception)
            {
                tempstr = null;
            }

            return tempstr;
        }
        #endregion

        #region Capture screen

        /// <summary>
        /// The caller owns the returned bitmap, which has the primary screen's size and position;
        /// only the primary screen is captured.
        /// </summary>
        private Image ScreenCapture()
        {
            // The desktop is read through the X server, where user32 and gdi32 do not exist.
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Bitmap bmp = new Bitmap(bounds.Width, bounds.Height);
            Graphics g = Graphics.FromImage(bmp);
            g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            g.Dispose();
            return bmp;
        }

        /// <summary>
        /// GDI capture of a single window: copy the window DC into a compatible memory bitmap,
        /// restore the old object before DeleteDC, release the window DC, and convert to a managed
        /// Image. The caller must free the handle from FromHbitmap, so the GDI bitmap is deleted
        /// afterward.
        /// </summary>
        private Image WindowCapture(IntPtr handle)
        {
            IntPtr hdcSrc = GetWindowDC(handle);
            RECT windowRect = new RECT();
            GetWindowRect(handle, ref windowRect);
            int width = windowRect.right - windowRect.left;
            int height = windowRect.bottom - windowRect.top;
            IntPtr hdcDest = CreateCompatibleDC(hdcSrc);
            IntPtr hBitmap = CreateCompatibleBitmap(hdcSrc, width, height);
            IntPtr hOld = SelectObject(hdcDest, hBitmap);
            BitBlt(hdcDest, 0, 0, width, height, hdcSrc, 0, 0, SRCCOPY);
            SelectObject(hdcDest, hOld);
            DeleteDC(hdcDest);
            ReleaseDC(handle, hdcSrc);
            Image bmp = Image.FromHbitmap(hBitmap);
            DeleteObject(hBitmap);
            return bmp;
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool BitBlt(IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjectSource, int nXSrc, int nYSrc, int dwRop);
        [System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int nWidth, int nHeight);
        [System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr CreateCompatibleDC(IntPtr hDC);
        [System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool DeleteDC(IntPtr hDC);
        [System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool DeleteObject(IntPtr hObject);
        [System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr GetDesktopWindow();
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);
        /// <summary>
        /// Raster operation code passed to BitBlt in WindowCapture.
        /// </summary>
        private const int SRCCOPY = 0x00CC0020;

        /// <summary>
        /// Layout must match the Win32 RECT order of left, top, right and bottom, because
        /// GetWindowRect fills it by reference.
        /// </summary>
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        #endregion
    }
}
