/*
 * Provides a WinForms drawing surface that holds a list of graph objects, paints them over an
 * optional background image, and passes mouse input to whichever drawing utility is active. Local
 * edits such as add, move, resize, delete, paste, style changes, z-order changes and background
 * changes are packed into ArrayLists whose first element is a CommandType. When Connected is true,
 * these are raised through GraphChanged or GraphAdded, and Received and Unpack apply the same
 * shapes arriving from elsewhere. Undo is single-step: the shown code clears every undo field
 * before filling one, and Undo replays the first non-null field it finds. For whiteboard owners,
 * the parent's scroll size tracks the rightmost and bottommost graph extent. Initialize must run
 * after construction, because the graph list and the utility table are created there.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace DrawControl
{
	public class Canvas : System.Windows.Forms.UserControl
	{
		#region Event Fields
		/// <summary>
		/// Raised with one newly added or pasted graph, and only while connected.
		/// </summary>
		public event GraphAddedHandler GraphAdded;
		/// <summary>
		/// Raised with a command ArrayList whose element 0 is a CommandType and whose later
		/// elements depend on that command; Unpack expects the same layout.
		/// </summary>
		public event GraphChangedHandler GraphChanged;
		/// <summary>
		/// Raised with true after every cut or copy, and with false when the clipboard no longer
		/// holds a graph list.
		/// </summary>
		public event PasteEnabledHandler PasteEnabled;
		/// <summary>
		/// Raised by SetUndoStatus before undoStatus is updated, so a handler that reads UndoStatus
		/// still sees the previous value.
		/// </summary>
		public event UndoEnabledHandler UndoEnabled;
		/// <summary>
		/// Raised on a right-button press for whiteboard owners, with the ContextMenuIndex value
		/// from SelectObjectFromIndex and the click point in client coordinates.
		/// </summary>
		public event ContextMenuColorAndWidthHandler ShowContextMenu;
		#endregion
		#region Private variables
		/// <summary>
		/// One-shot request: the next Paint renders background and graphs into Drawing and then
		/// sets this back to false.
		/// </summary>
		public bool DrawBitmap
		{
			get
			{
				return drawBitmap;
			}
			set
			{
				drawBitmap = value;
			}
		}
		/// <summary>
		/// Replaced with a new bitmap the size of the control on each one-shot render, so it
		/// reflects the canvas only after a paint that followed DrawBitmap = true.
		/// </summary>
		public Bitmap Drawing
		{
			get
			{
				return drawing;
			}
			set
			{
				drawing = value;		
			}
		}

		bool drawBitmap = false;
		Bitmap drawing;
		/// <summary>
		/// Cursor clip rectangle saved on left-button press and restored on left-button release.
		/// </summary>
		private Rectangle oldCursorArea;
		/// <summary>
		/// Holds the most recently started scroll-fitting thread; each call to
		/// StartFitCanvasToGraphsThread overwrites it.
		/// </summary>
		private Thread fitCanvasToGraphsThread;
		private GraphList graphs;
		private UtilType activeUtil;
		/// <summary>
		/// Indexed by (int)UtilType; every mouse event is forwarded to utilities[(int)activeUtil].
		/// </summary>
		private Util[] utilities;
		/// <summary>
		/// addedObject, resizedObject and movedObjects are filled through the internal setters
		/// during a gesture, then read and cleared in Canvas_MouseUp so each gesture is reported
		/// once.
		/// </summary>
		private GraphBase addedObject;
		private GraphBase resizedObject;
		private ArrayList movedObjects;
		private ArrayList selectedObjects;
		private bool receivedStatus;
		private bool undoStatus;
		/// <summary>
		/// The undo fields form one slot. Element layouts: undoDeleteObjects holds [graph, index]
		/// pairs; undoPastedObjects holds stamps; undoBringToFront and undoSendToBack hold [stamp,
		/// index] pairs.
		/// </summary>
		private GraphBase undoAddedObject;
		private ArrayList undoPastedObjects;
		private GraphBase undoResizedObject;
		private ArrayList undoMovedObjects;
		private ArrayList undoDeleteObjects;
		/// <summary>
		/// undoColor, undoWidth, the three font fields and undoPointerImage each hold [stampList,
		/// valueList], two parallel lists where value i belongs to stamp i.
		/// </summary>
		private ArrayList undoColor;
		private ArrayList undoWidth;
		private ArrayList undoFontFamily;
		private ArrayList undoFontSize;
		private ArrayList undoFontStyle;
		/// <summary>
		/// undoText holds [stamp, previous text]; undoBackground holds [BackgroundCommand, previous
		/// image or null].
		/// </summary>
		private ArrayList undoText;
		private ArrayList undoBackground;
		private ArrayList undoPointerImage;
		private ArrayList undoBringToFront;
		private ArrayList undoSendToBack;
		/// <summary>
		/// Painted as a focus rectangle only while drawSelectionRectangle is true.
		/// </summary>
		private Rectangle selectionRectangle;
		private bool drawSelectionRectangle;
		private OwnerType ownerType;
		/// <summary>
		/// Used as Cursor.Clip during a left-button drag; Cursor.Clip works in screen coordinates,
		/// so this must be in screen coordinates too.
		/// </summary>
		private Rectangle ownerBounds;
		private bool connected;
		private bool isAutoPaste;
		private bool fitBackgroundImageToScreen;
		/// <summary>
		/// Gates ProcessPasteFromClipboard; set by cut and copy, and cleared when the clipboard
		/// stops holding a graph list.
		/// </summary>
		private bool isPasteEnabled;
		private bool isRightMouseDown;
		private Image backgroundImage;
		/// <summary>
		/// Second condition, besides connected, for broadcasting background changes; the shown code
		/// sets it true in Initialize.
		/// </summary>
		private bool sendingBackground;
		/// <summary>
		/// Cached scroll extent (right and bottom edges) together with the stamps of the graphs
		/// that produced each maximum; GetThumbnail uses these stamps to tell when the extreme
		/// graph has shrunk.
		/// </summary>
		private int xScrollLocation;
		private int yScrollLocation;
		private Guid xMaxGraphStamp;
		private Guid yMaxGraphStamp;
		public Rectangle OwnerBounds
		{
			set
			{
				ownerBounds = value;
			}
		}
		//Members
		public OwnerType Type
		{
			get
			{
				return ownerType;
			}
			set
			{
				ownerType = value;
			}
		}
		public bool Connected
		{
			get
			{
				return connected;
			}
			set
			{
				connected = value;
			}
		}
		public UtilType ActiveUtil
		{
			get
			{
				return activeUtil;
			}
			set
			{
				activeUtil = value;
			}
		}
		public GraphList GraphList
		{
			get
			{
				return graphs;
			}
			set
			{
				graphs = value;
			}
		}
		internal Image BackgroundImageOfCanvas
		{
			get
			{
				return backgroundImage;
			}
		}
		/// <summary>
		/// The setter only takes effect for whiteboard owners; for other owners the value is left
		/// as it was.
		/// </summary>
		public bool IsRightMouseDown
		{
			get
			{
				return isRightMouseDown;
			}
			set
			{
				if(ownerType == OwnerType.Whiteboard)
					isRightMouseDown = value;
			}
		}
		public bool IsAutoPaste
		{
			set
			{
				isAutoPaste = value;
			}
		}
		public bool FitBackgroundImageToScreen
		{
			get
			{
				return fitBackgroundImageToScreen;
			}
			set
			{
				fitBackgroundImageToScreen = value;
			}
		}
		public bool ReceivedStatus
		{
			get
			{
				return receivedStatus;
			}
			set
			{
				receivedStatus = value;
			}
		}
		public bool UndoStatus
		{
			get
			{
				return undoStatus;
			}
			set
			{
				undoStatus = value;
			}
		}
		internal GraphBase AddedObject
		{
			set
			{
				addedObject = value;
			}
		}
		internal GraphBase ResizedObject
		{
			get
			{
				return resizedObject;
			}
			set
			{
				resizedObject = value;
			}
		}
		internal ArrayList MovedObjects
		{
			set
			{
				movedObjects = value;
			}
		}
		internal ArrayList SelectedObjects
		{
			set
			{
				selectedObjects = value;
			}
		}
		internal GraphBase UndoAddedObject
		{
			set
			{
				undoAddedObject = value;
			}
		}
		internal GraphBase UndoResizedObject
		{
			set
			{
				undoResizedObject = value;
			}
		}
		internal ArrayList UndoMovedObjects
		{
			set
			{
				undoMovedObjects = value;
			}
		}
		internal ArrayList UndoDeleteObjects
		{
			set
			{
				undoDeleteObjects = value;
			}
		}
		internal ArrayList UndoColor
		{
			set
			{
				undoColor = value;
			}
		}
		internal ArrayList UndoWidth
		{
			set
			{
				undoWidth = value;
			}
		}
		internal ArrayList UndoFontFamily
		{
			set
			{
				undoFontFamily = value;
			}
		}
		internal ArrayList UndoFontSize
		{
			set
			{
				undoFontSize = value;
			}
		}
		internal ArrayList UndoFontStyle
		{
			set
			{
				undoFontStyle = value;
			}
		}
		internal ArrayList UndoText
		{
			set
			{
				undoText = value;
			}
		}
		internal ArrayList UndoPointerImage
		{
			set
			{
				undoPointerImage = value;
			}
		}
		internal ArrayList UndoBringToFront
		{
			set
			{
				undoBringToFront = value;
			}
		}
		internal ArrayList UndoSendToBack
		{
			set
			{
				undoSendToBack = value;
			}
		}
		internal System.Drawing.Rectangle SelectionRectangle
		{
			get
			{
				return selectionRectangle;
			}
			set
			{
				selectionRectangle = value;
			}
		}
		internal bool DrawSelectionRectangle
		{
			set
			{
				drawSelectionRectangle = value;
			}
		}

		#endregion
		#region InitializeComponent
		private void InitializeComponent()
		{
			// 
			// Canvas
			// 
			this.Name = "Canvas";

		}
		/// <summary>
		/// Only delegates to the base control; graphs, images and the background are not disposed
		/// here.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		#endregion

		#region Constructor
		/// <summary>
		/// Client point of the last right-button press; a paste made while isRightMouseDown is true
		/// places the pasted group's top-left corner here.
		/// </summary>
		Point initialMouseDownLocationForPaste = new Point(0, 0);
		/// <summary>
		/// Only wires event handlers; fields such as graphs and utilities stay null until
		/// Initialize runs, so events arriving before then would dereference null.
		/// </summary>
		public Canvas()
		{
			this.Paint += new PaintEventHandler(Canvas_Paint);
			this.MouseDown += new MouseEventHandler(Canvas_MouseDown);
			this.MouseMove += new MouseEventHandler(Canvas_MouseMove);
			this.MouseUp += new MouseEventHandler(Canvas_MouseUp);
			this.DoubleClick += new EventHandler(Canvas_DoubleClick);
			this.KeyDown += new KeyEventHandler(Canvas_KeyDown);
			this.Resize += new EventHandler(Canvas_Resize);
		}
		/// <summary>
		/// Must be called once before the canvas is used. It builds an empty graph list and one
		/// utility instance per tool, and selects FreeHand as the starting tool.
		/// </summary>
		public void Initialize()
		{
			// With these three styles, all painting happens in Paint into an off-screen buffer,
			// which prevents flicker while the graphs are repainted.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			graphs = new GraphList();
			// The array is sized by NumberOfDrawUtils (9), so slots 0 to 8 match the tool values;
			// a new tool needs an enum value below that count and its own slot here.
			utilities = new Util[(int)UtilType.NumberOfDrawUtils];
			utilities[(int)UtilType.Selection] = new UtilSelect();
			utilities[(int)UtilType.Pointer] = new UtilPointer();
			utilities[(int)UtilType.Line] = new UtilLine();
			utilities[(int)UtilType.Arrow] = new UtilArrow();
			utilities[(int)UtilType.Rectangle] = new UtilRectangle();
			utilities[(int)UtilType.Ellipse] = new UtilEllipse();
			utilities[(int)UtilType.FreeHand] = new UtilFreeHand();
			utilities[(int)UtilType.Text] = new UtilText();
			utilities[(int)UtilType.Picture] = new UtilPicture();
			activeUtil = UtilType.FreeHand;
			this.Dock = DockStyle.Fill;
			this.BackColor = System.Drawing.Color.White;
			sendingBackground = true;
		}
		#endregion

		#region Private Members

		/// <summary>
		/// Unpack casts element 0 of every message to this type, so sender and receiver must agree
		/// on these numeric values.
		/// </summary>
		public enum CommandType
		{
			Select = 0,
			AddWithIndex = 1,
			ChangeIndex = 2,
			Resize= 3,
			Move= 4,
			Delete= 5,
			All = 6,
			//Added for making shared whiteboard
			Background = 7,
			Pointer = 8,
			GraphColor = 9,
			GraphWidth = 10,
			Text = 11,
			FontFamily = 12,
			FontSize = 13,
			FontStyle = 14,
			BringToFront = 15,
			SendToBack = 16
		}
		/// <summary>
		/// Many behaviours depend on this: Whiteboard enables the rounded clip region, context
		/// menus, undo by key and scroll fitting; WhiteboardService skips painting entirely;
		/// MarkerTool changes paste placement.
		/// </summary>
		public enum OwnerType
		{
			Whiteboard,
			MarkerTool,
			WhiteboardService
		}
		/// <summary>
		/// Doubles as the index into utilities; NumberOfDrawUtils is the slot count, not a
		/// selectable tool.
		/// </summary>
		public enum UtilType
		{
			Selection=0,
			Pointer=1,
			Line=2,
			Arrow=3,
			Rectangle=4,
			Ellipse=5,
			FreeHand=6,
			Text=7,
			Picture=8,
			NumberOfDrawUtils=9
		}
		private delegate void UpdateGraphListDelegate();
		/// <summary>
		/// Change messages carry an image as a third element, while Clear messages have only two
		/// elements.
		/// </summary>
		private enum BackgroundCommand
		{
			Change,
			Clear
		}
		/// <summary>
		/// Matches the Process* methods, so each can requeue itself on the UI thread through
		/// BeginInvoke with invoked = true.
		/// </summary>
		private delegate void ProcessInvokedDelegate(bool invoked);

		private enum FontStyles
		{
			Regular,
			Bold,
			Italic,
			Underline,
			Strikeout
		}
		private delegate void RefreshThreadMethod();

		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		private static extern bool ClipCursor(ref Rectangle lpRect);
		#endregion
		#region Event handlers

		public void ClipboardChanged()
		{
			ProcessClipboardChanged(true);
		}
		/// <summary>
		/// The lock serializes concurrent calls on this canvas. When invoked is false, the method
		/// only queues itself and returns, so the clipboard is touched only on the UI thread.
		/// </summary>
		public void ProcessClipboardChanged(bool invoked)
		{
			lock(this)
			{
				try
				{
					// This method may not be invoked by the main thread. If this is so, 
					// call the method again but now by using this.Invoke method of the form.
					// Normally invoked is true. In some cases however this method will be called
					// from the server thread then invoked will be false
					if (!invoked)
					{
						object[] objectArray = {(bool)true};
						this.BeginInvoke(
							new ProcessInvokedDelegate(ProcessClipboardChanged), objectArray);
						return;
					}
					// Check whether the data object is a bitmap.
					// If exhibition auto add is enabled add this image to canvas
					if (isAutoPaste && Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap))
					{
						// With auto-paste on, a clipboard bitmap becomes the background without an
						// undo record, and is broadcast if connected.
						SetBackgroundImage((Image)Clipboard.GetDataObject().GetData(DataFormats.Bitmap),false, true);
					}

					// Check whether the data object is a clipboard.
					DataFormats.Format myFormat = DataFormats.GetFormat("myFormat");

					IDataObject data = Clipboard.GetDataObject();
					object graphListObject = data.GetData(myFormat.Name);
					// GetData returns null when the custom format is absent, so copiedList is null
					// and pasting is disabled; when a list is present, the paste state is left as
					// it was.
					GraphList copiedList = (GraphList)graphListObject;
					// Be sure to return if copiedList==null. Otherwise GraphList may be overwritten
					if(copiedList==null)
					{
						isPasteEnabled=false;
						// raise the PasteEnabled event
						PasteEnabled(false);
					}
				}
				catch(Exception e)
				{
					// Any clipboard failure is reported in a message box instead of propagating
					// out of the handler.
					MessageBox.Show(e.ToString(), "Exception while accessing clipboard!",MessageBoxButtons.OK);
				}
			}
		}
		/// <summary>
		/// Draws the marquee selection only while drawSelectionRectangle is set; the main Paint
		/// handler calls this after the graphs so the marquee appears on top.
		/// </summary>
		private void Canvas_Paint(Graphics g)
		{
			if (drawSelectionRectangle == false)
				return;
			ControlPaint.DrawFocusRectangle(g, selectionRectangle, Color.White, Color.Transparent); 
		}

		/// <summary>
		/// A full repaint is needed on resize because the whiteboard clip region and the one-shot
		/// bitmap both depend on the current size.
		/// </summary>
		private void Canvas_Resize(object sender, EventArgs e)
		{
			this.Refresh();
		}

		/// <summary>
		/// Paint order: transparent fill, background, graphs, selection marquee, then the
		/// whiteboard region and the optional bitmap capture. Owners of type WhiteboardService
		/// paint nothing.
		/// </summary>
		private void Canvas_Paint(object sender, PaintEventArgs e) 
		{
			// Transparent brush
			if(ownerType != OwnerType.WhiteboardService)
			{
				// DrawImage below uses the clip rectangle as both source and destination, so the
				// background is drawn 1:1 at the control origin and only the invalid part is
				// copied.
				SolidBrush transparentBrush = new SolidBrush(Color.Transparent);

				// Fill invisible background to support transparent background
				e.Graphics.FillRectangle(transparentBrush, ClientRectangle);


				// Refreshing the canvas
				if(backgroundImage != null)
				{
					// This section draws background image while filling the entire paint area.
					// Therefore there is no need to clean the paint area.
					e.Graphics.DrawImage(backgroundImage, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
				}

				// Draw objects by iterating through the ArrayList
				if(graphs != null)
					graphs.PaintAllGraphs(this, e.Graphics);


				// draw the selection rectangle
				Canvas_Paint(e.Graphics);

				// Finalize the Brush
				transparentBrush.Dispose();

				// if the Canvas is a part of whiteboard clip the drawing area
				if(ownerType == OwnerType.Whiteboard)
				{
					Graphics graph;
					// pathWidth sets the corner arcs to 16x16. On a 400x300 canvas, the
					// bottom-right arc box starts at (384,284) and the bottom-left one at (0,284),
					// while the top corners stay square.
					float pathWidth = 8, x = 0, y = 0, width, height;
					width = (float)this.Size.Width;
					height = (float)this.Size.Height;

					graph = e.Graphics;
					graph.SmoothingMode = SmoothingMode.HighSpeed;

					GraphicsPath gPath = new GraphicsPath();
					gPath.AddLine(x, y, x + width, y);
					gPath.AddLine(x + width, y + pathWidth, x + width, y + height - pathWidth*2);
					gPath.AddArc(x + width - pathWidth * 2, y + height - pathWidth * 2, pathWidth * 2, pathWidth * 2, 0, 90);
					gPath.AddLine(x + width - pathWidth * 2, y + height, x + pathWidth, y + height);
					gPath.AddArc(x, y + height - pathWidth * 2, pathWidth * 2, pathWidth * 2, 90, 90);
					gPath.AddLine(x, y + height, x, y);
					gPath.CloseFigure();

					Pen pen = new Pen(Color.Transparent, 1);
					graph.DrawPath(pen, gPath);
					pen.Dispose();

					// The new region is assigned before the old one is disposed, so the control
					// never holds a disposed region.
					Region oldRegion = this.Region;
					this.Region = new Region(gPath);
					if(oldRegion != null)
						oldRegion.Dispose();
					gPath.Dispose();
				}
				if (drawBitmap == true)
				{
					// Unlike the screen paint, the capture draws the whole background at full
					// image size and all graphs, regardless of the clip rectangle; it then clears
					// the one-shot flag.
					drawing = new Bitmap(this.Width, this.Height);
					
					Graphics drawingGraphic = Graphics.FromImage(drawing);
					drawingGraphic.FillRectangle(new SolidBrush(this.BackColor), this.ClientRectangle);
					if (backgroundImage != null)
					{
						drawingGraphic.DrawImage(backgroundImage, 0,0, backgroundImage.Width, backgroundImage.Height);
					}
					if (graphs != null)
						graphs.PaintAllGraphs(this, drawingGraphic);
					drawingGraphic.Dispose();

					drawBitmap = false;
				}
			}
		}
		/// <summary>
		/// The left button confines the cursor to ownerBounds for the drag and hands the press to
		/// the active tool. The right button, on a whiteboard, records the point for paste and
		/// raises ShowContextMenu.
		/// </summary>
		private void Canvas_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				// The previous clip is saved so that Canvas_MouseUp can restore it.
				oldCursorArea = Cursor.Clip;
				Cursor.Clip = ownerBounds;
				// send the mouse messages to the active util instance
				utilities[(int)activeUtil].Mouse_Down(this, e);
			}
			// if right mouse button is down and owner is whiteboard open popup window
			if(e.Button == MouseButtons.Right && ownerType == OwnerType.Whiteboard)
			{
				Point point=new Point(e.X,e.Y);
				initialMouseDownLocationForPaste=point;
				isRightMouseDown=true;
				ShowContextMenu(SelectObjectFromIndex(point), point);
			}
		}
		/// <summary>
		/// Returns a ContextMenuIndex value for the graphs under point, and may change the
		/// selection. A graph counts as under the point when HitControl returns HittingPart.None.
		/// If no already-selected graph has matched yet, everything is unselected and the first
		/// matching graph is selected. With no match at all, everything is unselected and None is
		/// returned.
		/// </summary>
		private int SelectObjectFromIndex(Point point)
		{
			bool isPointerOnGraph=false;
			GraphBase matchingGraph=null;
			GraphList selectedList=new GraphList();
			
			for(int i=0; i<graphs.Count; i++)
			{
				GraphBase graph = graphs[i];
				// don't apply transformation since we are not drawing, only determining indexes
				if(graph.HitControl(point)==HittingPart.None)
				{
					isPointerOnGraph=true;
					if(matchingGraph==null)
						matchingGraph=graph;
					if(graph.Selected)
						selectedList.Add(graph);
				}
				// This check runs after every graph: once a match exists and selectedList is still
				// empty, the first match is selected and added to selectedList, so this branch
				// cannot fire again in the same scan.
				if(isPointerOnGraph && selectedList.Count==0)
				{
					// first unselect all
					graphs.UnSelect(this);
					// then select the graph under the cursor
					matchingGraph.Selected=true;
					this.Refresh();
					// Add this graph to the selected list, so that indexes of selected graphs can be determined.
					selectedList.Add(matchingGraph);
				}
			}
			// if there are some selected graphs
			if(selectedList.Count>0)
			{
				// if the pointer is on one of the graphs
				if(isPointerOnGraph)
				{
					// try to find the indexes of different type of graphs
					bool haveFoundPicture=false, haveFoundPointer=false, haveFoundText=false, haveFoundOthers=false;
					// The selected graphs under the point are classified. Any picture gives
					// Binary. Pointers alone give Pointer, and pointers mixed with anything else
					// give Binary. Text alone gives Text, and text mixed with shapes gives Binary.
					// Only line, arrow, rectangle, ellipse or freehand graphs give Drawing.
					for(int i=0; i<selectedList.Count; i++)
					{
						if(selectedList[i] is GraphPointer)
							haveFoundPointer=true;
						else if(selectedList[i] is GraphPicture)
							haveFoundPicture=true;
						else if(selectedList[i] is GraphText)
							haveFoundText=true;
						else if(selectedList[i] is GraphLine || selectedList[i] is GraphArrow || selectedList[i] is GraphRectangle || selectedList[i] is GraphEllipse || selectedList[i] is GraphFreeHand)
							haveFoundOthers=true;
					}
					// if one of the picture graphs is detected, return 1, which is the associated index for picture
					if(haveFoundPicture)
						return (int)ContextMenuIndex.Binary;
					if(haveFoundPointer)
					{
						if(!haveFoundText && !haveFoundOthers)
							return (int)ContextMenuIndex.Pointer;
						else
							return (int)ContextMenuIndex.Binary; // the same as picture/binary
					}
					if(haveFoundText)
					{
						if(!haveFoundOthers)
							return (int)ContextMenuIndex.Text;
						else
							return (int)ContextMenuIndex.Binary; // the same binary as all
					}
					// only drawing graphs are selected
					return (int)ContextMenuIndex.Drawing;
				}
			}
			// deselect the graphs if we are here
			graphs.UnSelect(this);
			// no suitable graph found
			this.Refresh();
			// contextmenu will be disabled
			return (int)ContextMenuIndex.None;
		}
		/// <summary>
		/// Moves with the left button or with no button are forwarded to the tool; moves with the
		/// right or middle button held are ignored.
		/// </summary>
		private void Canvas_MouseMove(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
				utilities[(int)activeUtil].Mouse_Move(this, e);
			else if(e.Button ==System.Windows.Forms.MouseButtons.None)
				utilities[(int)activeUtil].Mouse_Move(this, e);
		}

		/// <summary>
		/// The cursor clip is restored before the tool sees the release. Afterwards, whatever the
		/// gesture recorded (moved graphs, a resized graph, an added graph) is broadcast if
		/// connected, passed to GetThumbnail for scroll tracking, and cleared.
		/// </summary>
		private void Canvas_MouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				// free cursor hot area
				Cursor.Clip = oldCursorArea;
				utilities[(int)activeUtil].Mouse_Up(this, e);
				if(movedObjects != null)
				{
					if(connected)
						MouseMoveEndedMessage();
					// Each moved graph may have become the new rightmost or bottommost graph, so
					// every one is checked for the scroll extent.
					for(int i=0; i<movedObjects.Count; i++)
					{
						GraphBase g = (GraphBase)movedObjects[i];
						GetThumbnail(g);
					}
					movedObjects=null;
				}
				if(resizedObject != null)
				{
					// ResizeEndedMessage checks connected itself; it runs before resizedObject is
					// cleared because it packs that field.
					ResizeEndedMessage();
					GetThumbnail(resizedObject);
					resizedObject=null;
				}
				// if the user added an object notify the parent
				if(addedObject != null)
				{
					if(connected)
					{
						GraphAdded(addedObject);
						Console.WriteLine("Sended " + addedObject.ToString());
					}
					GetThumbnail(addedObject);
					addedObject=null;
				}
			}
		}
		private void Canvas_DoubleClick(object sender, System.EventArgs e)
		{
			utilities[(int)activeUtil].Mouse_Double_Click(this, e);
		}
		#endregion
		#region Public Methods

		/// <summary>
		/// Delete, Ctrl+A, Ctrl+X, Ctrl+C and Ctrl+V are always handled. Ctrl+Z works only on a
		/// whiteboard with undo available, and it does not mark the key as handled.
		/// </summary>
		private void Canvas_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete)
			{
				DeleteSelected();
				Refresh();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.A)
			{
				graphs.SelectAll();
				this.Refresh();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.X)
			{
				CutToClipboard();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.C)
			{
				CopyToClipboard();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.V)
			{
				PasteFromClipboard();
				e.Handled = true;
			}
			else if(e.Control && e.KeyCode == Keys.Z && undoStatus && ownerType == OwnerType.Whiteboard)
			{
				Undo();
			}
			
		}
		/// <summary>
		/// Lets a host form forward key presses that it received itself to the same shortcut
		/// handling.
		/// </summary>
		public void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			Canvas_KeyDown(sender,e);
		}
		/// <summary>
		/// Set util pool to create/draw objects to active 
		/// </summary>
		public void SetActiveUtil(UtilType active)
		{
			// The tool change runs in a fixed order: selection is cleared under the old tool, the
			// new tool is notified, and child controls are removed before the repaint.
			graphs.UnSelect(this);
			activeUtil = active;
			utilities[(int)activeUtil].Mouse_Tool_Changed(this);
			this.Controls.Clear();
			this.Refresh();
		}
		public void SelectAll()
		{
			graphs.SelectAll();
		}
		public void UnSelectAll()
		{
			graphs.UnSelect(this);
		}
		/// <summary>
		/// The deleted graph may have defined the scroll extent, so a full refit follows.
		/// </summary>
		public void DeleteSelected()
		{
			graphs.DeleteSelected(this); 
			StartFitCanvasToGraphsThread();
		}
		/// <summary>
		/// Only empties the list: there is no repaint, no broadcast and no undo record.
		/// </summary>
		public void ClearGraphList()
		{
			graphs.Clear();
		}
		/// <summary>
		/// Applies the one pending undo record, broadcasts the reversing change when connected, and
		/// then clears the slot and disables undo. If every field is null, only the refit, clear
		/// and repaint at the end run.
		/// </summary>
		public void Undo()
		{
			if(undoAddedObject != null)
			{
				// Undoing an add deletes the graph by stamp here and broadcasts a one-stamp
				// delete.
				graphs.DeleteGraph(undoAddedObject.Stamp);
				ArrayList deleteStamps = new ArrayList();
				deleteStamps.Add(undoAddedObject.Stamp);
				SendDeleteMessage(deleteStamps);
			}
			else if(undoResizedObject != null)
			{
				// undoResizedObject holds the earlier geometry. Packing it and applying the result
				// by stamp restores that geometry, and resizedObject is pointed at it so
				// ResizeEndedMessage sends the same values.
				ArrayList graphs = PackResizeMembers(undoResizedObject);
				ResizeGraph(graphs);
				resizedObject = undoResizedObject;
				ResizeEndedMessage();
			}
			else if(undoMovedObjects != null)
			{
				// Moves are undone through the same pack-and-apply route as resizes. movedObjects
				// is set first because MouseMoveEndedMessage packs that field.
				ArrayList graphs = PackMoveMembers(undoMovedObjects);
				Move(graphs);
				movedObjects = undoMovedObjects;
				MouseMoveEndedMessage();
			}
			else if(undoDeleteObjects != null)
			{
				// Entries are [graph, index] in ascending index order, so inserting each at its
				// recorded index rebuilds the original order. Text graphs are relinked to this
				// canvas and their text box before insertion.
				for(int i=0; i<undoDeleteObjects.Count; i++)
				{
					ArrayList data = (ArrayList)undoDeleteObjects[i];
					GraphBase graph = (GraphBase) data[0];
					int index = int.Parse(data[1].ToString());
					if(graph is GraphText)
					{
						GraphText gText = (GraphText) graph;
						gText.TextBox.Text = gText.Text;
						gText.TextCanvas = this;
						this.GraphList.Add((GraphBase)gText, index);
						this.AddWithIndexMessage(graph, index);
					}
					else
					{
						graphs.Add(graph, index);
						this.AddWithIndexMessage(graph, index);
					}
				}
			}
			else if(undoPastedObjects != null)
			{
				// Undoing a paste removes every pasted stamp locally and on peers.
				Delete(undoPastedObjects);
				SendDeleteMessage(undoPastedObjects);
			}
			else if(undoColor != null)
			{
				ArrayList stampList = (ArrayList) undoColor[0];
				ArrayList colorList = (ArrayList) undoColor[1];
				// The parallel lists are applied one stamp at a time. For example, stamps [s1,s2]
				// with colors [Red,Blue] set s1 to red and s2 to blue and send two GraphColor
				// messages.
				for(int i=0; i<colorList.Count; i++)
				{
					ArrayList undoList = new ArrayList();
					undoList.Add(stampList[i]);
					ChangeColor(undoList, (Color)colorList[i]);
					this.ColorChanged(undoList, (Color)colorList[i]);
				}
			}
			else if(undoWidth != null)
			{
				ArrayList stampList = (ArrayList) undoWidth[0];
				ArrayList widthList = (ArrayList) undoWidth[1];
				for(int i=0; i<widthList.Count; i++)
				{
					ArrayList undoList = new ArrayList();
					undoList.Add(stampList[i]);
					ChangeWidth(undoList, int.Parse(widthList[i].ToString()));
					this.WidthChanged(undoList, int.Parse(widthList[i].ToString()));
				}
			}
			else if(undoFontFamily != null)
			{
				ArrayList stampList = (ArrayList) undoFontFamily[0];
				ArrayList fontFamilyList = (ArrayList) undoFontFamily[1];
				for(int i=0; i<fontFamilyList.Count; i++)
				{
					ArrayList undoList = new ArrayList();
					undoList.Add(stampList[i]);
					FontFamily bFontFamily=FontFamily.GenericSansSerif;
					// If the stored family name cannot be built into a FontFamily, the generic
					// sans-serif family is used instead.
					try{bFontFamily = new FontFamily(fontFamilyList[i].ToString());}catch{}
					ChangeFontFamily(undoList, bFontFamily);
					this.FontFamilyChanged(undoList, bFontFamily);
				}

			}
			else if(undoFontSize != null)
			{
				ArrayList stampList = (ArrayList) undoFontSize[0];
				ArrayList fontSizeList = (ArrayList) undoFontSize[1];
				for(int i=0; i<fontSizeList.Count; i++)
				{
					ArrayList undoList = new ArrayList();
					undoList.Add(stampList[i]);
					ChangeFontSize(undoList, float.Parse(fontSizeList[i].ToString()));
					this.FontSizeChanged(undoList, float.Parse(fontSizeList[i].ToString()));
				}
			}
			else if(undoFontStyle != null)
			{
				ArrayList stampList = (ArrayList) undoFontStyle[0];
				ArrayList fontStyleList = (ArrayList) undoFontStyle[1];
				for(int i=0; i<fontStyleList.Count; i++)
				{
					ArrayList undoList = new ArrayList();
					undoList.Add(stampList[i]);
					// Style names are mapped back through FetchFontStyle, so an unrecognized name
					// restores Regular.
					FontStyle oFontStyle = FetchFontStyle(fontStyleList[i].ToString());
					ChangeFontStyle(undoList, oFontStyle);
					this.FontStyleChanged(undoList, oFontStyle);
				}
			}
			else if(undoText != null)
			{
				Guid stamp = new Guid(undoText[0].ToString());
				string text = undoText[1].ToString();
				ChangeText(stamp, text);
				this.TextChanged(stamp, text);
			}
			else if(undoBackground != null)
			{
				BackgroundCommand command = (BackgroundCommand)undoBackground[0];
				Image undoImage = (Image)undoBackground[1];
				// The stored previous image is applied without a new undo record but with a
				// broadcast; a null previous image clears the background.
				SetBackgroundImage(undoImage, false, true);
			}
			else if(undoPointerImage != null)
			{
				ArrayList stampList = (ArrayList) undoPointerImage[0];
				ArrayList imageList = (ArrayList) undoPointerImage[1];
				for(int i=0; i<imageList.Count; i++)
				{
					ArrayList undoList = new ArrayList();
					undoList.Add(stampList[i]);
					Image img = (Image)(imageList[i]);
					ChangeImage(undoList, img);
					this.ImageChanged(undoList, img);
				}
			}
			else if(undoBringToFront != null)
			{
				// Each [stamp, index] pair moves a copy of the graph back to its earlier index.
				// One ChangeIndex message then carries all the pairs, and peers apply them in the
				// same order.
				for(int i=0; i<undoBringToFront.Count; i++)
				{
					ArrayList stampIndexList = (ArrayList) undoBringToFront[i];
					Guid stamp = new Guid(stampIndexList[0].ToString());
					int index = int.Parse(stampIndexList[1].ToString());
					GraphBase graph = graphs.GetGraph(stamp).GetCopyOfGraph();
					graphs.DeleteGraph(stamp);
					graphs.Add(graph, index);
				}
				if(undoBringToFront.Count>0)
					ChangeIndexMessage(undoBringToFront);
			}
			else if(undoSendToBack != null)
			{
				for(int i=0; i<undoSendToBack.Count; i++)
				{
					ArrayList stampIndexList = (ArrayList) undoSendToBack[i];
					Guid stamp = new Guid(stampIndexList[0].ToString());
					int index = int.Parse(stampIndexList[1].ToString());
					GraphBase graph = graphs.GetGraph(stamp).GetCopyOfGraph();
					graphs.DeleteGraph(stamp);
					graphs.Add(graph, index);
				}
				if(undoSendToBack.Count>0)
					ChangeIndexMessage(undoSendToBack);
			}
			// These steps run after every branch: the scroll extent is refit, the slot is emptied,
			// UndoEnabled(false) is raised, and the canvas repaints.
			StartFitCanvasToGraphsThread();
			setUndoMembersNull();
			SetUndoStatus(false);
			this.Refresh();
		}
		/// <summary>
		/// Empties the whole undo slot; every shown path that records a new undo value calls this
		/// first, so only one kind of undo is pending.
		/// </summary>
		public void setUndoMembersNull()
		{
			undoAddedObject = null;
			undoPastedObjects = null;
			undoResizedObject = null;
			undoMovedObjects = null;
			undoDeleteObjects = null;
			undoColor = null;
			undoWidth = null;
			undoFontFamily = null;
			undoFontSize = null;
			undoFontStyle = null;
			undoText = null;
			undoBackground = null;
			undoPointerImage = null;
			undoBringToFront = null;
			undoSendToBack = null;
		}
		public void SetUndoStatus(bool status)
		{
			// raise the UndoEnabled event
			UndoEnabled(status);
			undoStatus=status;
		}
		/// <summary>
		/// Passed as the abort callback to GetThumbnailImage; returning false means thumbnail
		/// creation is never cancelled.
		/// </summary>
		public bool ThumbnailCallback()
		{
			return false;
		}
		/// <summary>
		/// Sets the background (image) or clears it (null). With considerUndo, the previous
		/// background is kept as the undo record; otherwise the undo slot is emptied and undo is
		/// disabled, so a received background also discards local undo. When send is true, the
		/// change is broadcast.
		/// </summary>
		public void SetBackgroundImage(Image image, bool considerUndo, bool send )
		{
			Image.GetThumbnailImageAbort imageRef = 
				new Image.GetThumbnailImageAbort(ThumbnailCallback);
			if(image != null)
			{
				if(considerUndo)
				{
					setUndoMembersNull();
					undoBackground = new ArrayList();
					if(backgroundImage != null)
						undoBackground.Add(BackgroundCommand.Change);
					else
						undoBackground.Add(BackgroundCommand.Clear);
					undoBackground.Add(backgroundImage);
					SetUndoStatus(true);
				}
				else
				{
					setUndoMembersNull();
					SetUndoStatus(false);
				}

				// GetThumbnailImage scales to the client size without keeping the aspect ratio;
				// for example, a 1600x1200 image on an 800x600 client becomes 800x600, and a
				// 1000x500 image also becomes 800x600.
				if(fitBackgroundImageToScreen)
					backgroundImage = image.GetThumbnailImage(ClientRectangle.Width, ClientRectangle.Height,
						imageRef, IntPtr.Zero);
				else
					backgroundImage = image;
				// I had to add this line to make sure 
				// that allways the same background image is sent
				Bitmap bitmap = new Bitmap(backgroundImage, new Size(image.Height, image.Width));

				// The stored image, which is scaled if fitting is on, is what gets broadcast.
				if(send)
					BackgroundCommandSent(BackgroundCommand.Change, backgroundImage);

				this.Refresh();
			}
			else
			{
				if(considerUndo)
				{
					setUndoMembersNull();
					undoBackground = new ArrayList();
					if(backgroundImage != null)
						undoBackground.Add(BackgroundCommand.Change);
					else
						undoBackground.Add(BackgroundCommand.Clear);
					undoBackground.Add(backgroundImage);
					SetUndoStatus(true);
				}
				else
				{
					setUndoMembersNull();
					SetUndoStatus(false);
				}

				backgroundImage = null;

				if(send)
					BackgroundCommandSent(BackgroundCommand.Clear, null);

				this.Refresh();
			}
		}
		/// <summary>
		/// The color is applied through the graph list. With setCurrent, it is also stored in the
		/// static GraphBase.LatestPenColor, which is shared by every canvas in the process.
		/// </summary>
		public void SetPenColor(Color color, bool setCurrent)
		{
			graphs.SetPenColor(this, color);
			if(setCurrent)
				GraphBase.LatestPenColor = color;
			// now render again
			this.Refresh();
		}
		public void SetPenWidth(int width, bool setCurrent)
		{
			graphs.SetPenWidth(this, width);
			if(setCurrent)
				GraphBase.LatestPenWidth = width;
			// now render again
			this.Refresh();
		}
		/// <summary>
		/// The font setters follow the same pattern, storing defaults in static GraphText members;
		/// the pointer image goes to GraphPointer.LatestPointerImage.
		/// </summary>
		public void SetFontFamily(FontFamily fFamily, bool setCurrent)
		{
			graphs.SetFontFamily(this, fFamily);
			if(setCurrent)
				GraphText.LatestFontFamily = fFamily;
			// now render again
			this.Refresh();
		}
		public void SetFontSize(float size, bool setCurrent)
		{
			graphs.SetFontSize(this, size);
			if(setCurrent)
				GraphText.LatestFontSize = size;
			// now render again
			this.Refresh();
		}
		public void SetFontStyle(FontStyle fStyle, bool setCurrent)
		{
			graphs.SetFontStyle(this, fStyle);
			if(setCurrent)
				GraphText.LatestFontStyle = fStyle;
			// now render again
			this.Refresh();
		}
		public void SetPointerImage(Image img, bool setCurrent)
		{
			graphs.SetPointerImage(this, img);
			if(setCurrent)
				GraphPointer.LatestPointerImage = img;
			// now render again
			this.Refresh();
		}
		/// <summary>
		/// The picture is sized from the image itself, added, selected and checked for scroll
		/// extent. Only its own bounds are invalidated, not the whole canvas.
		/// </summary>
		public void SetPictureImage(Image img, int x, int y)
		{
			// Create the graph and image
			GraphPicture p = new GraphPicture(img, x, y, img.Width, img.Height);
			// Add to GraphList
			graphs.Add(p);
			// Select the new picture
			graphs.SelectGraph(p.Stamp);
			GetThumbnail(p);

			if(connected)
			{
				// When connected, the graph at index 0 of the list is the one broadcast.
				GraphAdded(this.GraphList[0]);
				Console.WriteLine("Sended " + this.GraphList[0].ToString());
			}

			this.Invalidate(p.MyBounds(this));
		}
		public void CutToClipboard()
		{
			ProcessCutToClipboard(true);
		}
		/// <summary>
		/// Cut removes the selected graphs, puts copies of them on the clipboard under the custom
		/// format, records the originals with their indexes for undo, and broadcasts a delete.
		/// </summary>
		public void ProcessCutToClipboard(bool invoked)
		{
			// This method may not be invoked by the main thread. If this is so, 
			// call the method again but now by using this.Invoke method of the form.
			// Normally invoked is true. In some cases however this method will be called
			// from the server thread then invoked will be false
			if (!invoked)
			{
				object[] objectArray = {(bool)true};
				this.BeginInvoke(
					new ProcessInvokedDelegate(ProcessCutToClipboard), objectArray);
				return;
			}

			ArrayList cutStampList=new ArrayList();
			ArrayList undoObjects=new ArrayList();
			DataFormats.Format myFormat = DataFormats.GetFormat("myFormat");
			GraphList cutGraph = new GraphList();
			int count=graphs.Count;

			// Walking from the end means that deleting graph i does not shift the indexes of
			// graphs that have not been visited yet, so each recorded index is the graph's true
			// position before the cut.
			for(int i=count-1; i>=0; i--)
			{
				GraphBase graph=graphs[i];
				if(graph.Selected)
				{
					cutStampList.Add(graph.Stamp);
					ArrayList undoObject=new ArrayList();
					undoObject.Add(graph);
					undoObject.Add(i);
					undoObjects.Add(undoObject);

					// The clipboard receives copies, while the original objects stay in the undo
					// record.
					cutGraph.Add(graph.GetCopyOfGraph());
					graphs.DeleteGraph(graph.Stamp);

				}
			}
			IDataObject dataObj = new DataObject(myFormat.Name, cutGraph);
			Clipboard.SetDataObject(dataObj);
			if(undoObjects.Count>0)
			{
				setUndoMembersNull();
				// Recorded indexes arrive in descending order and are reversed to ascending. For
				// example, a cut of indexes 3 and 1 is recorded as [3,1] and stored as [1,3], so
				// undo can reinsert at 1 and then 3.
				undoObjects.Reverse();
				undoDeleteObjects=undoObjects;
				SetUndoStatus(true);
				SendDeleteMessage(cutStampList);
			}

			StartFitCanvasToGraphsThread();

			// Paste is enabled even when nothing was selected, in which case an empty list was
			// placed on the clipboard.
			PasteEnabled(true);
			isPasteEnabled = true;

			// now refresh
			this.Refresh();
		}
		public void CopyToClipboard()
		{
			ProcessCopyToClipboard(true);
		}
		/// <summary>
		/// Copies only the selected graphs, as independent copies, and leaves the undo slot
		/// untouched.
		/// </summary>
		public void ProcessCopyToClipboard(bool invoked)
		{
			// This method may not be invoked by the main thread. If this is so, 
			// call the method again but now by using this.Invoke method of the form.
			// Normally invoked is true. In some cases however this method will be called
			// from the server thread then invoked will be false
			if (!invoked)
			{
				object[] objectArray = {(bool)true};
				this.BeginInvoke(
					new ProcessInvokedDelegate(ProcessCopyToClipboard), objectArray);
				return;
			}

			DataFormats.Format myFormat = DataFormats.GetFormat("myFormat");
			GraphList copyGraph = new GraphList();
			int count=graphs.SelectionCount;
			for(int i=0; i<count; i++)
			{
				GraphBase g = graphs.GetSelectedGraph(i);
				copyGraph.Add(g.GetCopyOfGraph());
			}
			IDataObject dataObj = new DataObject(myFormat.Name, copyGraph);
			Clipboard.SetDataObject(dataObj);

			StartFitCanvasToGraphsThread();

			// raise the PasteEnabled event
			PasteEnabled(true);
			isPasteEnabled = true;
		}
		public void PasteFromClipboard()
		{
			ProcessPasteFromClipboard(true);
		}
		/// <summary>
		/// Pastes copies of the clipboard graph list with fresh stamps, selects them, records them
		/// for undo, and broadcasts each one when connected. Placement depends on whether the paste
		/// came from a right-click point, and otherwise on the owner type.
		/// </summary>
		public void ProcessPasteFromClipboard(bool invoked)
		{
			// This method may not be invoked by the main thread. If this is so, 
			// call the method again but now by using this.Invoke method of the form.
			// Normally invoked is true. In some cases however this method will be called
			// from the server thread then invoked will be false
			if (!invoked)
			{
				object[] objectArray = {(bool)true};
				this.BeginInvoke(
					new ProcessInvokedDelegate(ProcessPasteFromClipboard), objectArray);
				return;
			}

			if(isPasteEnabled)
			{
				DataFormats.Format myFormat = DataFormats.GetFormat("myFormat");

				IDataObject data = Clipboard.GetDataObject();
				// Check whether the data object is a clipboard.
				GraphList pasteGraph = (GraphList)data.GetData(myFormat.Name);
				if(pasteGraph != null)
				{
					if (pasteGraph.Count >= 0) // Paste behaviour changed: add this graph to the existing ones
					{
						// The current selection is cleared so that only the pasted graphs end up
						// selected, and the undo slot is replaced by a new paste record.
						graphs.UnSelect(this);
						setUndoMembersNull();
						undoPastedObjects=new ArrayList();
					}

					ArrayList newGraphs = new ArrayList();
					// Find most left x and most top y values of the pasting graphs
					int mostLeftValue=this.ClientRectangle.Right;
					int mostTopValue=this.ClientRectangle.Bottom;
					int mostRightValue=0, mostBottomValue=0;
					for(int i=0; i<pasteGraph.Count; i++)
					{
						GraphBase g=pasteGraph[i].GetCopyOfGraph();
						// Fresh stamps keep pasted copies distinct from their sources; otherwise
						// CheckStamp on a peer would drop them as already present.
						g.Stamp=Guid.NewGuid();
						newGraphs.Add(g);

						if(g.MyBounds().X<mostLeftValue)
							mostLeftValue=g.MyBounds().X;
						if(g.MyBounds().Y<mostTopValue)
							mostTopValue=g.MyBounds().Y;
						if(g.MyBounds().Right>mostRightValue)
							mostRightValue=g.MyBounds().Right;
						if(g.MyBounds().Bottom>mostBottomValue)
							mostBottomValue=g.MyBounds().Bottom;
					}
					for(int i=0; i<newGraphs.Count; i++)
					{
						GraphBase g = (GraphBase)newGraphs[i];

						// If mouse was down paste to initial mouse down location
						// otherwise paste to default location (10,10)
						// This is for copying through mouse context menu
						if(isRightMouseDown)
						{
							// Calculate offset
							int x=initialMouseDownLocationForPaste.X-mostLeftValue;
							// The offset moves the group's top-left corner to the click point. For
							// example, a click at (100,50) with group left 20 and top 30 moves
							// every graph by (80,20).
							int y=initialMouseDownLocationForPaste.Y-mostTopValue;

							g.Move(x,y);
						}
						else
						{
							// this is a part of paste procedure from context menu in whiteboard
							if(ownerType == OwnerType.Whiteboard)
								g.Move(10,10);
							// this is a part of exhibition procedure
							if(ownerType == OwnerType.MarkerTool)
							{
								// For marker tools, a group that extends past the control's bounds
								// is moved by (-left,-top) to the origin; otherwise it is shifted
								// by (10,10).
								if(mostRightValue>this.Bounds.Right || mostBottomValue>this.Bounds.Bottom)
									g.Move(-mostLeftValue,-mostTopValue);
								else g.Move(10,10);
							}
						}
						// UpdateContainer adds the graph and updates the scroll extent; the stamp
						// is then recorded for undo.
						UpdateContainer(g);
						undoPastedObjects.Add(g.Stamp);
						g.Selected=true;
						if(connected)
						{
							GraphAdded(g);
							Console.WriteLine("Sended " + g.ToString());
						}
					}
					StartFitCanvasToGraphsThread();
					// Re-copying the pasted and shifted graphs makes the next keyboard paste land
					// a further 10 px away on a whiteboard. Three Ctrl+V presses therefore cascade
					// by 10, 20 and 30 px from the source.
					if(pasteGraph.Count >= 0 && !isRightMouseDown)
						CopyToClipboard();
					this.Refresh();
				}
			}
		}
		public void SetSendToBack()
		{
			graphs.SendToBack(this);
		}
		public void SetBringToFront()
		{
			graphs.BringToFront(this);
		}
		#endregion
		#region Event Invokation
		/// <summary>
		/// Message layout: [AddWithIndex, graph, index]; the receiver inserts the graph at that
		/// index.
		/// </summary>
		private void AddWithIndexMessage(GraphBase o, int index)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.AddWithIndex);
				itemToSend.Add(o);
				itemToSend.Add(index);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.AddWithIndex.ToString());
			}
		}
		/// <summary>
		/// Message layout: [ChangeIndex, list of [stamp, index]]; Change on the receiver applies
		/// the pairs in list order.
		/// </summary>
		private void ChangeIndexMessage(ArrayList stampsWithIndexes)
		{
			if(connected)
			{
				ArrayList commandWithObject=new ArrayList();
				commandWithObject.Add(CommandType.ChangeIndex);
				commandWithObject.Add(stampsWithIndexes);
				GraphChanged(commandWithObject);
				Console.WriteLine("Sended " + CommandType.ChangeIndex.ToString());
			}
		}

		/// <summary>
		/// Packs the movedObjects field, so callers must set it before calling; Undo does so before
		/// its call.
		/// </summary>
		private void MouseMoveEndedMessage()
		{
			if(connected)
			{
				ArrayList commandWithGraph=new ArrayList();
				commandWithGraph.Add(CommandType.Move);
				ArrayList movedGraphs = PackMoveMembers(movedObjects);
				commandWithGraph.Add(movedGraphs);
				GraphChanged(commandWithGraph);
				Console.WriteLine("Sended " + CommandType.Move.ToString());
			}
		}
		/// <summary>
		/// Builds one five-string list per graph: the stamp followed by four numbers. A line from
		/// (10,20) to (110,70) becomes ["stamp","10","20","110","70"], and a rectangle at (5,5) of
		/// size 40x30 becomes ["stamp","5","5","40","30"].
		/// </summary>
		private ArrayList PackMoveMembers(ArrayList graphs)
		{
			ArrayList movedGraphs = new ArrayList();
			// For every moved graph pack stamp and bounds properties with other info
			for(int i=0; i<graphs.Count; i++)
			{
				ArrayList singleMove = new ArrayList();
				singleMove.Add(((GraphBase)graphs[i]).Stamp.ToString());
				// Freehand is checked first and sends its first and last points; this reads
				// pointArray[0], so the point array must not be empty.
				if(((GraphBase)graphs[i]) is GraphFreeHand)
				{
					GraphFreeHand graph=(GraphFreeHand)graphs[i];
					ArrayList pointArray=graph.PointArray;
					Point startPoint=(Point)pointArray[0];
					singleMove.Add(startPoint.X.ToString());
					singleMove.Add(startPoint.Y.ToString());
					Point endPoint=(Point)pointArray[pointArray.Count-1];
					singleMove.Add(endPoint.X.ToString());
					singleMove.Add(endPoint.Y.ToString());
				}
				else if(((GraphBase)graphs[i]) is GraphLine)
				{
					GraphLine graph=(GraphLine)graphs[i];
					singleMove.Add(graph.StartPoint.X.ToString());
					singleMove.Add(graph.StartPoint.Y.ToString());
					singleMove.Add(graph.EndPoint.X.ToString());
					singleMove.Add(graph.EndPoint.Y.ToString());
				}
				else if(((GraphBase)graphs[i]) is GraphArrow)
				{
					GraphArrow graph=(GraphArrow)graphs[i];
					singleMove.Add(graph.StartPoint.X.ToString());
					singleMove.Add(graph.StartPoint.Y.ToString());
					singleMove.Add(graph.EndPoint.X.ToString());
					singleMove.Add(graph.EndPoint.Y.ToString());
				}
				else
				{
					singleMove.Add(((GraphBase)graphs[i]).MyBounds().X.ToString());
					singleMove.Add(((GraphBase)graphs[i]).MyBounds().Y.ToString());
					singleMove.Add(((GraphBase)graphs[i]).MyBounds().Width.ToString());
					singleMove.Add(((GraphBase)graphs[i]).MyBounds().Height.ToString());
				}
				movedGraphs.Add(singleMove);
			}
			return movedGraphs;
		}

		/// <summary>
		/// Packs the resizedObject field, so it must be set before calling.
		/// </summary>
		private void ResizeEndedMessage()
		{
			if(connected)
			{
				ArrayList commandWithGraph=new ArrayList();
				commandWithGraph.Add(CommandType.Resize);
				ArrayList resizedGraphs = PackResizeMembers(resizedObject);
				commandWithGraph.Add(resizedGraphs);
				GraphChanged(commandWithGraph);
				Console.WriteLine("Sended " + CommandType.Resize.ToString());
			}
		}
		/// <summary>
		/// Uses the same five-string layout as PackMoveMembers. Line and arrow graphs send their
		/// start and end coordinates, and every other type, freehand included, sends bounds X, Y,
		/// Width, Height.
		/// </summary>
		private ArrayList PackResizeMembers(GraphBase graph)
		{
			ArrayList resizedGraph = new ArrayList();
			resizedGraph.Add(graph.Stamp.ToString());
			if(graph is GraphLine)
			{
				GraphLine line=(GraphLine)graph;
				resizedGraph.Add(line.StartPoint.X.ToString());
				resizedGraph.Add(line.StartPoint.Y.ToString());
				resizedGraph.Add(line.EndPoint.X.ToString());
				resizedGraph.Add(line.EndPoint.Y.ToString());
			}
			else if(graph is GraphArrow)
			{
				GraphArrow arrow=(GraphArrow)graph;
				resizedGraph.Add(arrow.StartPoint.X.ToString());
				resizedGraph.Add(arrow.StartPoint.Y.ToString());
				resizedGraph.Add(arrow.EndPoint.X.ToString());
				resizedGraph.Add(arrow.EndPoint.Y.ToString());
			}
			else
			{
				resizedGraph.Add(graph.MyBounds().X.ToString());
				resizedGraph.Add(graph.MyBounds().Y.ToString());
				resizedGraph.Add(graph.MyBounds().Width.ToString());
				resizedGraph.Add(graph.MyBounds().Height.ToString());
			}
			return resizedGraph;
		}

		/// <summary>
		/// The stamps may be Guid objects or strings, since the receiver rebuilds each one with new
		/// Guid(stamps[i].ToString()).
		/// </summary>
		public void SendDeleteMessage(ArrayList stamps)
		{
			if(connected)
			{
				ArrayList commandWithStamps=new ArrayList();
				commandWithStamps.Add(CommandType.Delete);
				commandWithStamps.Add(stamps);
				GraphChanged(commandWithStamps);
				Console.WriteLine("Sended " + CommandType.Delete.ToString());
			}
		}
		/// <summary>
		/// Sends the live graph list and the background image; a receiver replaces its own list
		/// reference with the one received.
		/// </summary>
		public void SendAll()
		{
			if(connected)
			{
				ArrayList commandWithGraphs=new ArrayList();
				commandWithGraphs.Add(CommandType.All);
				commandWithGraphs.Add(graphs);
				commandWithGraphs.Add(backgroundImage);
				GraphChanged(commandWithGraphs);
				Console.WriteLine("Sended " + CommandType.All.ToString());
			}
		}

		/// <summary>
		/// A Change message carries three elements, and a Clear message carries only the command
		/// and the BackgroundCommand.
		/// </summary>
		private void BackgroundCommandSent(BackgroundCommand backgroundCommand, Image image)
		{
			if(connected && sendingBackground)
			{
				ArrayList commandWithParameters=new ArrayList();
				commandWithParameters.Add(CommandType.Background);
				commandWithParameters.Add(backgroundCommand);
				if(backgroundCommand == BackgroundCommand.Change)
					commandWithParameters.Add(image);
				GraphChanged(commandWithParameters);
				Console.WriteLine("Sended " + CommandType.Background.ToString() + " - " + backgroundCommand.ToString());
			}
		}
		/// <summary>
		/// Pointer image changes are sent under CommandType.Pointer.
		/// </summary>
		internal void ImageChanged(ArrayList stamps, Image image)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.Pointer);
				itemToSend.Add(stamps);
				itemToSend.Add(image);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.Pointer.ToString());
			}
		}
		internal void ColorChanged(ArrayList stamps, Color color)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.GraphColor);
				itemToSend.Add(stamps);
				itemToSend.Add(color);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.GraphColor.ToString());
			}
		}
		internal void WidthChanged(ArrayList stamps, int width)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.GraphWidth);
				itemToSend.Add(stamps);
				itemToSend.Add(width);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.GraphWidth.ToString());
			}
		}
		internal void TextChanged(Guid stamp, string text)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.Text);
				itemToSend.Add(stamp);
				itemToSend.Add(text);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.Text.ToString());
			}
		}
		internal void FontFamilyChanged(ArrayList stamps, FontFamily family)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.FontFamily);
				itemToSend.Add(stamps);
				// Only the family name is sent; the receiver rebuilds a FontFamily from it, which
				// throws inside Unpack's try when that family is not installed.
				itemToSend.Add(family.Name);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.FontFamily.ToString());
			}
		}
		internal void FontSizeChanged(ArrayList stamps, float size)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.FontSize);
				itemToSend.Add(stamps);
				itemToSend.Add(size);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.FontSize.ToString());
			}
		}
		internal void FontStyleChanged(ArrayList stamps, FontStyle style)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.FontStyle);
				itemToSend.Add(stamps);
				itemToSend.Add(style);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.FontStyle.ToString());
			}
		}
		internal void BringToFrontCommandSent(ArrayList stamps)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.BringToFront);
				itemToSend.Add(stamps);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.BringToFront.ToString());
			}
		}
		internal void SendToBackCommandSent(ArrayList stamps)
		{
			if(connected)
			{
				ArrayList itemToSend=new ArrayList();
				itemToSend.Add(CommandType.SendToBack);
				itemToSend.Add(stamps);
				GraphChanged(itemToSend);
				Console.WriteLine("Sended " + CommandType.SendToBack.ToString());
			}
		}
		#endregion

		#region Interface/Events Implementation

		/// <summary>
		/// An ArrayList is treated as a command message; a single graph is added unless one with
		/// the same stamp already exists.
		/// </summary>
		public void Received(object received)
		{
			// Called from P2P object
			if(received is ArrayList)
			{
				Unpack((ArrayList)received);
				receivedStatus=true;
				this.Refresh();
			}
			// only add an object to this list
			else if(received is GraphBase)
			{
				CheckStamp((GraphBase)received);
				this.Invalidate(((GraphBase)received).MyBounds(this));
			}
		}
		/// <summary>
		/// Scans for a graph with the same stamp; a duplicate is ignored, so receiving the same
		/// graph twice adds it once.
		/// </summary>
		private void CheckStamp(GraphBase o)
		{
			// Check whether a graph with the same stamp already exists
			bool match = false;
			for(int i=0; i<graphs.Count; i++)
			{
				GraphBase graph = graphs[i];
				if(graph.Stamp == o.Stamp)
				{
					match = true;
					break;
				}
			}
			if(!match)
			{
				UpdateContainer(o);
				receivedStatus=true;
				Console.WriteLine("Received " + o.ToString());
			}
		}
		/// <summary>
		/// Text graphs get their text box refreshed from the stored text and a link back to this
		/// canvas before being added; other graphs invalidate only their own bounds. Both kinds
		/// then update the scroll extent.
		/// </summary>
		internal void UpdateContainer(GraphBase graph)
		{
			if(graph is GraphText)
			{
				GraphText gText = (GraphText) graph;
				gText.TextBox.Text = gText.Text;
				gText.TextCanvas = this;
				this.GraphList.Add((GraphBase)gText);
			}
			else
			{
				this.GraphList.Add(graph);
				Rectangle updateRectangle = graph.MyBounds(this);
				this.Invalidate(updateRectangle);
			}
			GetThumbnail(graph);
		}
		/// <summary>
		/// Decodes a command message by its element 0 and applies it locally without broadcasting.
		/// After any handled command, a scroll refit is started. A failure is caught and logged
		/// with every element flattened into text.
		/// </summary>
		private void Unpack(ArrayList commandWithParams)
		{
			try
			{
				CommandType command = (CommandType)commandWithParams[0];
				switch(command)
				{
					// Replaces the whole graph list reference, then sets the background without
					// sending. Because considerUndo is false, any pending local undo is discarded.
					case CommandType.All:
					{
						// Replace old graphList with new one
						graphs = (GraphList)commandWithParams[1];
						// set background image only without sending
						SetBackgroundImage((Image)commandWithParams[2],false, false);
						Console.WriteLine("Received " + CommandType.All.ToString());
						break;
					}
					case CommandType.Background:
					{
						BackgroundCommand backgroundCommand=(BackgroundCommand)commandWithParams[1];
						switch(backgroundCommand)
						{
							case BackgroundCommand.Change:
							{
								// SetBackgroundImage then stores the image again, scaled if
								// fitting to the screen is on.
								backgroundImage=(Image)commandWithParams[2];
								// set background image only without sending
								SetBackgroundImage(backgroundImage, false, false);
								Console.WriteLine("Received " + BackgroundCommand.Change.ToString());
								break;
							}
							case BackgroundCommand.Clear:
							{
								// set background image only without sending
								SetBackgroundImage(null, false, false);
								Console.WriteLine("Received " + BackgroundCommand.Clear.ToString());
								break;
							}
						}
						break;
					}
					case CommandType.AddWithIndex:
					{
						// Unlike Received with a single graph, this path does no stamp check and
						// no text-box relinking before inserting.
						GraphBase o=(GraphBase)commandWithParams[1];
						int index=int.Parse(commandWithParams[2].ToString());
						// Insert the incoming graph at the given index
						graphs.Add(o, index);
						break;
					}	
					case CommandType.ChangeIndex:
					{
						ArrayList stampsWithIndexes=(ArrayList)commandWithParams[1];
						Change(stampsWithIndexes);
						Console.WriteLine("Received " + CommandType.ChangeIndex.ToString());
						break;
					}
					case CommandType.Delete:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						// Execute deleting
						Delete(stamps);
						Console.WriteLine("Received " + CommandType.Delete.ToString());
						break;
					}	
					case CommandType.Select:
					{
						graphs.UnSelect(this);
						ArrayList stamps=(ArrayList)commandWithParams[1];
						Select(stamps);
						Console.WriteLine("Received " + CommandType.Select.ToString());
						break;
					}	
					case CommandType.Resize:
					{
						ArrayList parameters=(ArrayList)commandWithParams[1];
						ResizeGraph(parameters);
						Console.WriteLine("Received " + CommandType.Resize.ToString());
						break;
					}
					// Moves are applied through GraphList.ResizeGraph with the same five-field
					// layout that PackMoveMembers produces.
					case CommandType.Move:
					{
						ArrayList parameters=(ArrayList)commandWithParams[1];
						Move(parameters);
						Console.WriteLine("Received " + CommandType.Move.ToString());
						break;
					}	
					case CommandType.GraphColor:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						Color color=(Color)commandWithParams[2];
						ChangeColor(stamps, color);
						Console.WriteLine("Received " + CommandType.GraphColor.ToString());
						break;
					}	
					case CommandType.GraphWidth:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						int width=int.Parse(commandWithParams[2].ToString());
						ChangeWidth(stamps, width);
						Console.WriteLine("Received " + CommandType.GraphWidth.ToString());
						break;
					}	
					case CommandType.Text:
					{
						Guid stamp=new Guid(commandWithParams[1].ToString());
						string text=commandWithParams[2].ToString();
						ChangeText(stamp, text);
						Console.WriteLine("Received " + CommandType.Text.ToString());
						break;
					}	
					case CommandType.FontFamily:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						FontFamily family=new FontFamily(commandWithParams[2].ToString());
						ChangeFontFamily(stamps, family); 
						Console.WriteLine("Received " + CommandType.FontFamily.ToString());
						break;
					}	
					case CommandType.FontSize:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						float size=float.Parse(commandWithParams[2].ToString());
						ChangeFontSize(stamps, size);
						Console.WriteLine("Received " + CommandType.FontSize.ToString());
						break;
					}	
					case CommandType.FontStyle:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						FontStyle style=(FontStyle)commandWithParams[2];
						ChangeFontStyle(stamps, style);
						Console.WriteLine("Received " + CommandType.FontStyle.ToString());
						break;
					}
					case CommandType.Pointer:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						Image img=(Image)commandWithParams[2];
						ChangeImage(stamps, img);
						Console.WriteLine("Received " + CommandType.Pointer.ToString());
						break;
					}	
					case CommandType.BringToFront:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						BringToFront(stamps);
						Console.WriteLine("Received " + CommandType.BringToFront.ToString());
						break;
					}	
					case CommandType.SendToBack:
					{
						ArrayList stamps=(ArrayList)commandWithParams[1];
						SendToBack(stamps);
						Console.WriteLine("Received " + CommandType.SendToBack.ToString());
						break;
					}	
				}
				// Fit the canvas to the graphs
				StartFitCanvasToGraphsThread();
			}
			catch(Exception e)
			{
				// Builds " - a - b ..." from every element, expanding nested ArrayLists by one
				// level; for example, a failed Delete logs " - Delete - <stamp> - <stamp>".
				string report=null;
				for(int j=0; j<commandWithParams.Count; j++)
				{
					if(commandWithParams[j] is ArrayList)
					{
						ArrayList ob=(ArrayList)commandWithParams[j];
						for(int i=0; i<ob.Count;i++)
						{
							report+=" - " + ob[i].ToString();
						}
					}
					else
					{
						report+=" - " + commandWithParams[j].ToString();
					}
				}
				Console.WriteLine("Failed Unpacking: " + report + " The cause was: " + e.Message);
			}
		}
		/// <summary>
		/// Maps a single style name to FontStyle; any other string, and the default case, gives
		/// Regular.
		/// </summary>
		private FontStyle FetchFontStyle(string fontStyleName)
		{
			FontStyle fontStyle=FontStyle.Regular;
			switch(fontStyleName)
			{
				case "Regular":
					fontStyle=FontStyle.Regular;
					break;
				case "Bold":
					fontStyle=FontStyle.Bold;
					break;
				case "Italic":
					fontStyle=FontStyle.Italic;
					break;
				case "Underline":
					fontStyle=FontStyle.Underline;
					break;
				case "Strikeout":
					fontStyle=FontStyle.Strikeout;
					break;
				default:
					fontStyle=FontStyle.Regular;
					break;
			}
			return fontStyle;
		}
		/// <summary>
		/// Pairs are applied in list order, so each index refers to the list as already changed by
		/// earlier pairs. The list afterwards holds a copy of the graph, not the original object.
		/// </summary>
		private void Change(ArrayList objectsWithIndexes)
		{
			for(int i=0; i<objectsWithIndexes.Count; i++)
			{
				ArrayList o=(ArrayList)objectsWithIndexes[i];
				Guid stamp=new Guid(o[0].ToString());
				int index=int.Parse(o[1].ToString());
				GraphBase graph=graphs.GetGraph(stamp).GetCopyOfGraph();
				graphs.DeleteGraph(stamp);
				graphs.Add(graph, index);
			}
		}
		/// <summary>
		/// Every stamp is converted through ToString, so the list can hold Guid values or their
		/// string form.
		/// </summary>
		private void Delete(ArrayList stamps)
		{
			for(int i=0; i<stamps.Count; i++)
			{
				Guid stamp=new Guid(stamps[i].ToString());
				graphs.DeleteGraph(stamp);
			}
		}
		private void Select(ArrayList stamps)
		{
			this.GraphList.UnSelect(this);
			for(int i=0; i<stamps.Count; i++)
			{
				Guid stamp=new Guid(stamps[i].ToString());
				this.GraphList.SelectGraph(stamp);
			}
		}
		/// <summary>
		/// Reads [stamp, x, y, w, h] as integers. For lines and arrows, these four numbers are the
		/// start and end coordinates packed by PackResizeMembers, not a width and height.
		/// </summary>
		private void ResizeGraph(ArrayList parameters)
		{
			Guid stamp=new Guid(parameters[0].ToString());
			int oldX=int.Parse(parameters[1].ToString());
			int oldY=int.Parse(parameters[2].ToString());
			int newWidth=int.Parse(parameters[3].ToString());
			int newHeight=int.Parse(parameters[4].ToString());
			this.GraphList.ResizeGraph(stamp, oldX, oldY, newWidth, newHeight);
		}
		/// <summary>
		/// Each inner list has the same five-field layout as one resize, so a move is applied as a
		/// geometry change per graph.
		/// </summary>
		private void Move(ArrayList parameters)
		{
			// The parameters arraylist holds an arraylist
			// Start/hold point for line/arrow and 
			// Bounds for other graphs
			for(int i=0; i<parameters.Count; i++)
			{
				ArrayList singleParameter=(ArrayList)parameters[i];
				Guid stamp=new Guid(singleParameter[0].ToString());
				int middleX=int.Parse(singleParameter[1].ToString());
				int middleY=int.Parse(singleParameter[2].ToString());
				int newWidth=int.Parse(singleParameter[3].ToString());
				int newHeight=int.Parse(singleParameter[4].ToString());
				this.GraphList.ResizeGraph(stamp, middleX, middleY, newWidth, newHeight);
			}
		}
		/// <summary>
		/// Compares every stamp against every graph and changes each graph whose stamp matches;
		/// stamps that are not in the list are skipped silently.
		/// </summary>
		private void ChangeColor(ArrayList stamps, Color color)
		{
			for(int i=0; i<stamps.Count; i++)
			{
				Guid stamp=new Guid(stamps[i].ToString());
				for(int j=0; j<this.GraphList.Count; j++)
				{
					if(this.GraphList[j].Stamp==stamp)
					{
						GraphBase graph=this.GraphList[j];
						graph.PenColor=color;
					}
				}
			}
		}
		private void ChangeWidth(ArrayList stamps, int width)
		{
			for(int i=0; i<stamps.Count; i++)
			{
				Guid stamp=new Guid(stamps[i].ToString());
				for(int j=0; j<this.GraphList.Count; j++)
				{
					if(this.GraphList[j].Stamp==stamp)
					{
						GraphBase graph=this.GraphList[j];
						graph.PenWidth=width;
					}
				}
			}
		}
		/// <summary>
		/// Updates both the stored text and the visible text box of every matching text graph;
		/// graphs of other types with that stamp are left unchanged.
		/// </summary>
		internal void ChangeText(Guid stamp, string text)
		{
			for(int j=0; j<this.GraphList.Count; j++)
			{
				if(this.GraphList[j].Stamp==stamp)
				{
					GraphBase graph=this.GraphList[j];
					if(graph is GraphText)
					{
						GraphText gText = (GraphText) graph;
						gText.Text=text;
						gText.TextBox.Text=text;
						gText.TextCanvas = this;
					}
				}
			}
		}
		/// <summary>
		/// Font family, size and style changes affect only GraphText instances; matching graphs of
		/// other types are skipped.
		/// </summary>
		private void ChangeFontFamily(ArrayList stamps, FontFamily family)
		{
			for(int i=0; i<stamps.Count; i++)
			{
				Guid stamp=new Guid(stamps[i].ToString());
				for(int j=0; j<this.GraphList.Count; j++)
				{
					if(this.GraphList[j].Stamp==stamp)
					{
						GraphBase graph=this.GraphList[j];
						if(graph is GraphText)
						{
							GraphText gText = (GraphText) graph;
							gText.FontFamily=family;
						}
					}
				}
			}
		}
		private void ChangeFontSize(ArrayList stamps, float size)
		{
			for(int i=0; i<stamps.Count; i++)
			{
				Guid stamp=new Guid(stamps[i].ToString());
				for(int j=0; j<this.GraphList.Count; j++)
				{
					if(this.GraphList[j].Stamp==stamp)
					{
						GraphBase graph=this.GraphList[j];
						if(graph is GraphText)
						{
							GraphText gText = (GraphText) graph;
							gText.FontSize=size;
						}
					}
				}
			}
		}
		private void ChangeFontStyle(ArrayList stamps, FontStyle style)
		{
			for(int i=0; i<stamps.Count; i++)
			{
				Guid stamp=new Guid(stamps[i].ToString());
				for(int j=0; j<this.GraphList.Count; j++)
				{
					if(this.GraphList[j].Stamp==stamp)
					{
						GraphBase graph=this.GraphList[j];
						if(graph is GraphText)
						{
							GraphText gText = (GraphText) graph;
							gText.FontStyle=style;
						}
					}
				}
			}
		}
		/// <summary>
		/// Image changes affect only GraphPointer instances.
		/// </summary>
		private void ChangeImage(ArrayList stamps, Image img)
		{
			for(int i=0; i<stamps.Count; i++)
			{
				Guid stamp=new Guid(stamps[i].ToString());
				for(int j=0; j<this.GraphList.Count; j++)
				{
					if(this.GraphList[j].Stamp==stamp)
					{
						GraphBase graph=this.GraphList[j];
						if(graph is GraphPointer)
						{
							GraphPointer gPointer = (GraphPointer) graph;
							gPointer.PointerImage=img;
						}
					}
				}
			}
		}
		/// <summary>
		/// Matching graphs are removed in stamp order and then appended in that same order through
		/// Add.
		/// </summary>
		private void BringToFront(ArrayList stamps)
		{
			ArrayList graphsToBring=new ArrayList();
			for(int j=0; j<stamps.Count; j++)
			{
				Guid stamp=new Guid(stamps[j].ToString());
				for(int i=0; i<this.GraphList.Count; i++)
				{
					if(this.GraphList[i].Stamp==stamp)
					{
						graphsToBring.Add(graphs[i]);
						graphs.DeleteGraph(this.GraphList[i].Stamp);

					}
				}
			}
			// Add it lastly to the end of the list
			for(int i=0; i<graphsToBring.Count; i++)
			{
				graphs.Add((GraphBase)graphsToBring[i]);
			}
		}
		/// <summary>
		/// Matching graphs are collected from the last stamp to the first, then placed through
		/// AddToEnd in that collected order.
		/// </summary>
		private void SendToBack(ArrayList stamps)
		{
			ArrayList graphstoSend=new ArrayList();
			// order of stamps is important, traverse inverse order
			for(int j=stamps.Count-1; j>=0; j--)
			{
				Guid stamp=new Guid(stamps[j].ToString());
				for(int i=0; i<this.GraphList.Count; i++)
				{
					if(this.GraphList[i].Stamp==stamp)
					{
						graphstoSend.Add(graphs[i]);
						graphs.DeleteGraph(this.GraphList[i].Stamp);
					}
				}
			}
			for(int i=0; i<graphstoSend.Count; i++)
			{
				graphs.AddToEnd((GraphBase)graphstoSend[i]);
			}
		}
		#endregion

		#region Resizing
		/// <summary>
		/// Incrementally updates the scroll extent after one graph changes, on whiteboards only. If
		/// the graph that defined the maximum x or y now ends before that maximum, a full refit is
		/// started instead. Otherwise the extent only grows: a graph whose right edge is 650
		/// against a current 500 raises x to 650 and records its stamp.
		/// </summary>
		private void GetThumbnail(GraphBase graph)
		{
			if(ownerType == OwnerType.Whiteboard && graph!=null)
			{
				// This path adds no margin, while FitCanvasToGraphs adds 5, so the two can set the
				// extent 5 px apart for the same graph.
				int extraSpace=0;
				// This point object holds max coordinates of graph(right, bottom) + extraSpace;
				Point maxPoint=new Point(graph.MyBounds().Right + extraSpace, graph.MyBounds().Bottom + extraSpace);

				// for performance(speed) reasons first check for existant max graph
				if(graph.Stamp==xMaxGraphStamp)
				{
					if(graph.MyBounds().Right<xScrollLocation)
					{
						// operation after deleting/resizing/moving the biggest graph object (has the biggest x value)
						StartFitCanvasToGraphsThread();
						return;
					}
				}
				if(graph.Stamp==yMaxGraphStamp)
				{
					if(graph.MyBounds().Bottom<yScrollLocation)
					{
						// operation after deleting/resizing/moving the biggest graph object (has the biggest y value)
						StartFitCanvasToGraphsThread();
						return;
					}
				}
				// clone the graph to be safe
				GraphBase copyGraph=graph.GetCopyOfGraph();

				// new max graph is detected, it doesn't mean that this graph is on the top right at the moment. So be sure to set max values
				if(maxPoint.X > xScrollLocation)
				{
					xScrollLocation=maxPoint.X;
					xMaxGraphStamp=copyGraph.Stamp;
				}
				if(maxPoint.Y > yScrollLocation)
				{
					yScrollLocation=maxPoint.Y;
					yMaxGraphStamp=copyGraph.Stamp;
				}

				try
				{
					// creates a scroll bar, if one of the x or y of maxPoint is longer then remote client's screen
					((ScrollableControl)this.Parent).AutoScrollMinSize=new Size(xScrollLocation,yScrollLocation);
				}
				catch(Exception)
				{
				}
			}

		}
		/// <summary>
		/// This method allways looks for max(x,y) poing of the graph list
		/// </summary>
		private void StartFitCanvasToGraphsThread()
		{
			// On a whiteboard, each call starts a new below-normal-priority STA thread; the
			// recomputation itself is marshalled back to the UI thread by FitCanvasToGraphs.
			if(ownerType == OwnerType.Whiteboard)
			{
				// Set up a thread, processes for finding most right and bottom graph objects;
				fitCanvasToGraphsThread=new Thread(new ThreadStart(FitCanvasToGraphs));
				fitCanvasToGraphsThread.SetApartmentState(ApartmentState.STA);
				fitCanvasToGraphsThread.Priority=ThreadPriority.BelowNormal;
				fitCanvasToGraphsThread.Start();
			}
		}
		/// <summary>
		/// Recomputes the scroll extent from scratch across all graphs, including a 5 px margin.
		/// For example, graphs ending at (100,50) and (300,40) give x = 305, from the second graph,
		/// and y = 55, from the first. When called off the UI thread, it only queues itself through
		/// BeginInvoke.
		/// </summary>
		private void FitCanvasToGraphs()
		{
			if(InvokeRequired)
			{
				this.BeginInvoke(new RefreshThreadMethod(FitCanvasToGraphs));
				return;
			}
			// intialize scroll locations
			yScrollLocation=0;
			xScrollLocation=0;

			// clean old references
			xMaxGraphStamp=new Guid();
			// The recorded extreme stamps are reset before the scan, so stamps from graphs that no
			// longer exist cannot trigger GetThumbnail's refit shortcut.
			yMaxGraphStamp=new Guid();

			for(int i=0; i<graphs.Count; i++)
			{
				GraphBase graph = graphs[i];
				int extraSpace=5;
				// This point object holds max coordinates of graph(right, bottom) + extraSpace;
				Point maxPoint=new Point(graph.MyBounds().Right + extraSpace, graph.MyBounds().Bottom + extraSpace);

				// new max graph is detected. Be sure to set max values
				if(maxPoint.X > xScrollLocation)
				{
					xScrollLocation=maxPoint.X;
					xMaxGraphStamp=graph.Stamp;
				}
				if(maxPoint.Y > yScrollLocation)
				{
					yScrollLocation=maxPoint.Y;
					yMaxGraphStamp=graph.Stamp;
				}
			}
			// creates a scroll bar, if one of the x or y of maxPoint is longer then remote client's screen
			((ScrollableControl)this.Parent).AutoScrollMinSize=new Size(xScrollLocation,yScrollLocation);
			fitCanvasToGraphsThread.Abort();
		}
		#endregion
	}
}
