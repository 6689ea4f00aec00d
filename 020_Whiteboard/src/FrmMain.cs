/*
 * Runs the whiteboard's borderless main window. A custom title bar, clickable menu labels and a
 * toolbar drive a Canvas control that does the drawing. The form passes the canvas's change events
 * on through its public events, and DataReceived feeds received data back into the canvas. Most
 * menu and toolbar handlers follow one pattern: when canvas.IsRightMouseDown is set they pass
 * false to the canvas setter and leave the toolbar alone; otherwise they pass true and update the
 * toolbar images and check marks. Each such handler then clears the flag. Projects are saved and
 * loaded as a binary-serialized GraphList, and clipboard changes reach the canvas through a
 * ClipboardWatcher and through the clipboard-chain messages handled in WndProc.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using System.IO;
using System.Globalization;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DrawControl;
using WhiteboardClientGUI;

namespace Whiteboard
{

	/// <summary>
	/// Main window of the whiteboard client.
	/// </summary>
	public class FrmMain:Form
	{
		#region Classvariables

		// Font names
		private const string FontArial = "Arial";
		private const string FontCourierNew = "Courier New";
		private const string FontMSSansSerif = "Microsoft Sans Serif";
		private const string FontTahoma = "Tahoma";
		private const string FontTimesNewRoman = "Times New Roman";
		private const string FontVerdana = "Verdana";
		private const string DefaultLanguage = "en";

		// Window messages
		private const int WM_DRAWCLIPBOARD = 0x308;
		private const int WM_CHANGECLIPBOARDCHAIN = 0x30D;
		private const int WM_DESTROY = 0x0002;
		/// <summary>
		/// WndProc reacts to WM_QUERYENDSESSION by releasing the canvas and disposing the form;
		/// WM_DESTROY is matched there but only passed on to the base class.
		/// </summary>
		private const int WM_QUERYENDSESSION = 0x0011;

		// Variables for external programs
		private const string ResourceManagerName = "StudyLocalization";
		/// <summary>
		/// Null until setLocalCulture assigns it. GetString catches the failure a null manager
		/// causes and returns null, so text lookups made before a language is applied yield null.
		/// </summary>
		private ResourceManager resMan; 

		/// <summary>
		/// Null means no language has been chosen yet; checkCurrTextCult replaces null with "en"
		/// before applying it.
		/// </summary>
		private string language = null;

		// Settings
		private string fileFilterPicture				= "Picture files (*.bmp; *.gif; *.jpg; *.png; *.tif; *.tiff; *.ico)|*.bmp;*.gif;*.jpg;*.png;*.tif;*.tiff;*ico";
		/// <summary>
		/// The picture-save code maps the dialog's 1-based FilterIndex to image formats by position
		/// (1 Bmp, 2 Jpeg, 3 Gif, 4 Tiff, 5 Png). A localized FileFilterPicture resource must
		/// therefore keep these five entries in this order.
		/// </summary>
		private string fileFilterPictureChildOptions    = "Bitmap (*.bmp)|*.bmp|JPG (*.jpg)|*.jpg|GIF (*.gif)|*.gif|TIFF (*.tiff)|*.tiff|PNG (*.PNG)|*.PNG";
		/// <summary>
		/// Used by loadFile, saveFile and SaveLoad; LocalizeUITexts replaces it with the
		/// FileFilterProject resource when that key exists.
		/// </summary>
		private string fileFilterProject				= "PRIDELIO Whiteboard Project (*.swb)|*.swb";
		/// <summary>
		/// Becomes fileName after New; the name suggested in the save dialogs is fileSaveName
		/// instead.
		/// </summary>
		private string fileDefaultName = "untitled";
		private string fileSaveName = "filename";
		/// <summary>
		/// The unsaved-changes prompt is built as modifiedMessage1 + " " + fileName +
		/// modifiedMessage2, giving for example "Save changes to untitled?".
		/// </summary>
		private string modifiedMessage1 = "Save changes to";
		private string modifiedMessage2 = "?";		
		/// <summary>
		/// Text and button caption for the WaitDialog that LockForm shows; both can be replaced by
		/// resources in LocalizeUITexts.
		/// </summary>
		private string waitDialogMessage = "Loading...";
		private string waitDialogButton = "Cancel";
		/// <summary>
		/// Loop condition of the title thread in startTitelgui. FrmMain_Closing clears it, and the
		/// loop notices at its next check.
		/// </summary>
		private bool runTitelgui = true;
		/// <summary>
		/// Set to true only when LockForm actually shows the wait dialog. Locking while
		/// UpComingBytSize is zero disables the controls but leaves this false.
		/// </summary>
		private bool isLocked = false;
		// Colors
		private System.Drawing.Color[] drawColors = new System.Drawing.Color[]{
												  Color.FromArgb(0,0,0), 
												  Color.FromArgb(153,51,0), 
												  Color.FromArgb(51,51,0), 
												  Color.FromArgb(0,51,0), 
												  Color.FromArgb(0,51,102), 
												  Color.FromArgb(0,0,128), 
												  Color.FromArgb(51,51,153), 
												  Color.FromArgb(51,51,51),
												  Color.FromArgb(128,0,0), 
												  Color.FromArgb(255,102,0), 
												  Color.FromArgb(128,128,0), 
												  Color.FromArgb(0,128,0), 
												  Color.FromArgb(0,128,128), 
												  Color.FromArgb(0,0,255), 
												  Color.FromArgb(102,102,153), 
												  Color.FromArgb(128,128,128), 
												  Color.FromArgb(255,0,0), 
												  Color.FromArgb(255,153,0), 
												  Color.FromArgb(153,204,0), 
												  Color.FromArgb(51,153,102), 
												  Color.FromArgb(51,204,204), 
												  Color.FromArgb(51,102,255), 
												  Color.FromArgb(128,0,128), 
												  Color.FromArgb(153,153,153), 
												  Color.FromArgb(255,0,255), 
												  Color.FromArgb(255,204,0), 
												  Color.FromArgb(255,255,0), 
												  Color.FromArgb(0,255,0), 
												  Color.FromArgb(0,255,255), 
												  Color.FromArgb(0,204,255), 
												  Color.FromArgb(153,51,102), 
												  Color.FromArgb(192,192,192), 
												  Color.FromArgb(255,153,204),
												  Color.FromArgb(255,204,153),
												  Color.FromArgb(255,255,153),
												  Color.FromArgb(204,255,204),
												  Color.FromArgb(204,255,255),
												  Color.FromArgb(153,204,255),
												  Color.FromArgb(204,153,255),
												  Color.FromArgb(255,255,255)
											  };
		/// <summary>
		/// Path of the current project; null until New, Open or a save sets it. SaveLoad(Save)
		/// treats a path that does not exist as a request for Save As, and that includes null,
		/// since File.Exists(null) returns false.
		/// </summary>
		private string fileName;
		/// <summary>
		/// Byte count handed to the WaitDialog when the form is locked. It must be set before
		/// LockForm = true, because at zero no dialog appears.
		/// </summary>
		private int upComingBytSize = 0;
		/// <summary>
		/// Set by Exit, by the close box and by Closing; the host reads it through
		/// IsRequestingClose.
		/// </summary>
		private bool isRequestingClose = false;
		/// <summary>
		/// Mirrored into the canvas by the FitBackgroundImageToScreen setter, and pushed to the
		/// canvas once in the constructor.
		/// </summary>
		private bool fitBackgroundImageToScreen = false;
		private bool autoPaste = false;

		/// <summary>
		/// Mouse position, in the coordinates of the panel that got the press, at the start of a
		/// title-bar drag or a border resize. Both gestures share this field; each starts from a
		/// different panel.
		/// </summary>
		private System.Drawing.Point startPoint;
		/// <summary>
		/// True between a mouse press and release on the title panel or logo;
		/// panelControlBox_MouseMove moves the form only while it is set.
		/// </summary>
		private bool isDragging=false;
		/// <summary>
		/// Set by panelBorders_MouseMove while the left button is held over a border panel and
		/// cleared on mouse up.
		/// </summary>
		private bool isResizing=false;
		private System.Windows.Forms.Label labelTitel;
		/// <summary>
		/// Background thread running startTitelgui. FrmMain_Closing joins it and then sets this
		/// field to null, so the join happens at most once.
		/// </summary>
		private Thread titelGUIThread;
		/// <summary>
		/// Handle of the next window in the clipboard viewer chain. WndProc forwards clipboard
		/// messages to it and replaces it when WM_CHANGECLIPBOARDCHAIN reports that this window
		/// left the chain.
		/// </summary>
		private IntPtr _ptrClipbrd;
		/// <summary>
		/// Created in e_StartClipboardViewing during Load and stopped in e_ClipboardStoppedViewing;
		/// its callback is e_ClipboardChanged.
		/// </summary>
		private ClipboardWatcher clipboardWatcher;
		/// <summary>
		/// Created in FrmMain_Load. LocalizeUITexts and the maximize-box handlers write tooltips
		/// through it, so it must exist before they run.
		/// </summary>
		private ToolTip toolTip;

		private Panel panelControlBox;
		private PictureBox pictureBoxLogo;
		private PictureBox pictureBoxMinimize;
		private PictureBox pictureBoxMaximize;
		private PictureBox pictureBoxClose;
		private Panel panelMainMenu;
		private Label menuItemFile;
		private ContextMenu contextMenuMainFile;
		private MenuItem MenuNew;
		private MenuItem MenuOpen;
		private MenuItem MenuSEPFile;
		private MenuItem MenuSave;
		private MenuItem MenuSaveAs;
		private MenuItem MenuSaveAsProject;
		private MenuItem MenuSaveAsPicture;
		private MenuItem MenuSEPFile2;
		private MenuItem MenuExit;
		private Label menuItemEdit;
		private ContextMenu contextMenuUndo;
		private MenuItem MenuUndo;
		private ContextMenu contextMenuMainEdit;
		private MenuItem MenuCut;
		private MenuItem menuCopy;
		private MenuItem menuPaste;
		private MenuItem MenuDelete;
		private MenuItem MenuSepEdit;
		private MenuItem MenuBringToFront;
		private MenuItem MenuSendToBack;
		private MenuItem MenuSepEdit2;
		private MenuItem MenuSelectAll;
		private Label labelInsert;
		private ContextMenu contextMenuInsert;
		private MenuItem MenuInsertPicture;
		private MenuItem menuItemPictureFromFile;
		private MenuItem menuItemPictureFromClipboard;
		private Label labelOptions;
		private ContextMenu contextMenuBackground;
		private MenuItem menuItemBackground;
		private MenuItem menuItemBackgroundFromFile;
		private MenuItem menuItemBackgroundFromClipboard;
		private MenuItem menuItemClear;
		private MenuItem menuItemSepOptions;
		private MenuItem MenuAutoClipboard;
		private ContextMenu contextMenuColor;
		private MenuItem menuItemColor;
		/// <summary>
		/// Holds the 40 owner-drawn color items built by GetBitColorMenus; the Options menu and the
		/// canvas context menus copy these items.
		/// </summary>
		private ContextMenu contextMenuColors;
		private ContextMenu contextMenuWidth;
		private MenuItem menuItemWidth;
		/// <summary>
		/// Holds the ten owner-drawn width items built by GetBitWidthMenus; an item's Index + 1 is
		/// the pen width it selects.
		/// </summary>
		private ContextMenu contextMenuWidths;
		private ContextMenu contextMenuText;
		private MenuItem menuItemText;
		private MenuItem menuItemTextFont;
		private MenuItem menuItemTextFontArial;
		private MenuItem menuItemTextFontCourierNew;
		private MenuItem menuItemTextFontMSSansSerif;
		private MenuItem menuItemTextFontTahoma;
		private MenuItem menuItemTextFontTimesNewRoman;
		private MenuItem menuItemTextFontVerdana;
		private MenuItem menuItemTextSize;
		private MenuItem menuItemTextSize8;
		private MenuItem menuItemTextSize10;
		private MenuItem menuItemTextSize12;
		private MenuItem menuItemTextSize14;
		private MenuItem menuItemTextSize16;
		private MenuItem menuItemTextStyle;
		private MenuItem menuItemTextStyleBold;
		private MenuItem menuItemTextStyleItalic;
		private MenuItem menuItemTextStyleRegular;
		private MenuItem menuItemTextStyleStrikeout;
		private MenuItem menuItemTextStyleUnderline;
		private Label labelSession;
		private ContextMenu contextMenuFollow;
		private MenuItem menuItemInteractive;
		private MenuItem menuItemFollow;
		/// <summary>
		/// Rebuilt from merged menus each time the Edit or Options label is clicked or the canvas
		/// asks for a context menu; it carries nothing from one showing to the next.
		/// </summary>
		private ContextMenu contextMenuMainSelect;
		private ContextMenu contextMenuPaste;
		private MenuItem menuItemEditPaste;
		private ContextMenu contextMenuPointerChange;
		private MenuItem menuItemPointerChange;
		/// <summary>
		/// Receives one of the two clones of each of the eight pointer items in GetBitMenus; the
		/// other clone goes to menuItemPointerChange.
		/// </summary>
		private ContextMenu contextMenuEditPointers;
		private ContextMenu contextMenuSeparator;
		private MenuItem menuItemSeparator;

		private Panel panelToolBar;
		private ToolBar toolBar1;
		private ToolBarButton tbSelect;
		private ToolBarButton tbSeparator1;
		private ToolBarButton tbLine;
		private ToolBarButton tbArrow;
		private ToolBarButton tbRectangle;
		private ToolBarButton tbEllipse;
		private ToolBarButton tbFreeHand;
		private ToolBarButton tbSeparator2;
		private ToolBarButton tbText;
		private ToolBarButton tbPointer;
		private ToolBarButton tbShowGraphicList;
		private ToolBarButton tbSeparator3;
		private ToolBarButton tbColor;
		private ToolBarButton tbWidth;
		private Panel panelCanvas;
		private Canvas canvas;
		private Panel panelRight;
		private Panel panelCorner;
		private Panel panelBottom;
		private ImageList imageListMinimize;
		private ImageList imageListMaximize;
		private ImageList imageListRestore;
		private ImageList imageListClose;
		/// <summary>
		/// Slots 8, 9 and 10 are overwritten at runtime with the images of the current pointer,
		/// color and width. tbPointer, tbColor and tbWidth point at those slots, so the toolbar
		/// shows the active values.
		/// </summary>
		private ImageList imageListToolBarIcons;
		/// <summary>
		/// 16-pixel pointer images for toolbar slot 8, indexed like imageListPointers.
		/// </summary>
		private ImageList imageListPointers16;
		/// <summary>
		/// One image per drawColors entry (40), copied into toolbar slot 9 by the index of the
		/// chosen color.
		/// </summary>
		private ImageList imageListColors;
		/// <summary>
		/// Ten width images; width w uses image w - 1.
		/// </summary>
		private ImageList imageListWidths;
		/// <summary>
		/// Larger pointer images used in the owner-drawn menu items and handed to the canvas.
		/// </summary>
		private ImageList imageListPointers;
		private OpenFileDialog openFileDialog;
		private SaveFileDialog saveFileDialog;

		/// <summary>
		/// Created each time LockForm shows a wait dialog and closed again when the form is
		/// unlocked.
		/// </summary>
		private WaitDialog			waitDialog = null;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Short-lived STA thread used only to move clipboard reads onto the UI thread; each insert
		/// or background request from the clipboard replaces it.
		/// </summary>
		private Thread				clipboardThread;
		#endregion

		#region NativeMethods

		[DllImport("gdi32.dll", EntryPoint = "BitBlt")]
		private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

		[DllImport("User32.dll", EntryPoint = "SetClipboardViewer", CharSet = CharSet.Auto)]
		public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

		[DllImport("User32.dll", EntryPoint = "ChangeClipboardChain", CharSet = CharSet.Auto)]
		public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

		#endregion

		#region Events

		/// <summary>
		/// Raised toward the hosting client: new graphs and graph changes from the canvas, a
		/// disconnect message, requests for culture, auto-paste and fit-to-screen settings during
		/// Load, and closing from Exit and the close box.
		/// </summary>
		public event ClientSendData				ClientSendDataEvent;
		public event ClientSendObject				ClientSendObjectEvent;
		public event ClientSendMessageString		ClientSendMsgEvent;
		public event ClientSendCurrentCulture		ClientSendCurrentCulture;
		public event ClientSendAutoPaste			ClientSendAutoPaste;
		public event ClientSendFitToScreen			ClientSendFitToScreen;
		public event ClientSendClose				ClientSendCloseEvent;
		
		#endregion

        #region Getter_Setter

        /// <summary>
        /// Setting a language applies it at once: checkCurrTextCult loads the resources and, when
        /// they load, relabels the UI and rearranges the controls.
        /// </summary>
        public string Language
		{
			get{return language;}
			set
			{
				language = value;
				checkCurrTextCult();
			}
		}

		/// <summary>
		/// Locks the menu panel, toolbar and canvas panel while data is expected and unlocks them
		/// again.
		/// </summary>
		public bool LockForm
		{
			get { return panelMainMenu.Enabled; }
			set 
			{
                // The locking branch runs only when not already locked, and it disables the three
                // areas together.
                if (value && !isLocked)
                {
                    panelMainMenu.Enabled = !value;
                    toolBar1.Enabled = !value;
                    panelCanvas.Enabled = !value;
                    // When bytes are expected, a modal WaitDialog is shown and the setter does not
                    // return until that dialog closes. The dialog closes either when LockForm is
                    // set to false or when its Cancel closes the whole form.
                    if (upComingBytSize > 0)
                    {
                        isLocked = true;
                        this.waitDialog = new WaitDialog(this.waitDialogMessage, this.waitDialogButton, upComingBytSize);
                        waitDialog.Cancel += new CancelHandler(this.waitDialog_Cancel);
                        waitDialog.ShowDialog(this);
                        return;
                    }
                }
                else
                {
                    // Unlocking re-enables the three areas, clears isLocked and closes a
                    // still-open wait dialog. Any exception here is swallowed, so Closing and
                    // CloseGUI, which both unlock, carry on past it.
                    try
                    {
                        panelMainMenu.Enabled = !value;
                        toolBar1.Enabled = !value;
                        panelCanvas.Enabled = !value;
                        isLocked = false;
                        if (this.waitDialog != null && !this.waitDialog.IsDisposed)
                        {
                            this.waitDialog.Close();
                        }
                    }
                    catch (Exception) { }
                }
			}
		}

		/// <summary>
		/// Closes the whiteboard when the wait dialog is cancelled
		/// </summary>
		private void waitDialog_Cancel()
		{
			// Closing the form runs FrmMain_Closing, which stops the title thread, disconnects and
			// stops clipboard viewing.
			this.Close();
		}

        /// <summary>
        /// Read by LockForm when it decides whether to show the wait dialog and how large the
        /// expected transfer is.
        /// </summary>
        public int UpComingBytSize
        {
            get { return upComingBytSize; }
            set { this.upComingBytSize = value; }
        }

		public bool FitBackgroundImageToScreen
		{
			get { return fitBackgroundImageToScreen;}
			set
			{
				fitBackgroundImageToScreen = value;
				// The canvas keeps its own copy of the flag, so both are set together.
				canvas.FitBackgroundImageToScreen = value;
			}
		}

		/// <summary>
		/// Returns true without saving when blSave is false. Otherwise it always asks for a file
		/// name through Save As, and returns false if the dialog is cancelled or the write fails.
		/// </summary>
		public bool Save(bool blSave)
		{
			return !blSave || this.SaveLoad(SaveLoadEnum.SaveAs);
		}

		public bool AutoPaste
		{
			get {return this.autoPaste;}
			set
			{
				this.autoPaste = value;
				// Updates the canvas only; the check mark of MenuAutoClipboard is changed only by
				// its own click handler.
				canvas.IsAutoPaste = value;
			}
		}

		public bool IsRequestingClose
		{
			get{return this.isRequestingClose;}
			// Exposed so the host can tell a close requested from inside the whiteboard from one
			// it started itself.
			set{this.isRequestingClose = value;}
		}
		#endregion

		#region Formmethoden

		public FrmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Attach listeners to the canvas
			canvas						= new Canvas();
			// The canvas is created after InitializeComponent. Its five events send new and
			// changed graphs out through Client_SendObject and Client_SendData and keep the Paste
			// and Undo items and the context menus in step with it.
			canvas.GraphAdded			+= new GraphAddedHandler(this.Client_SendObject);
			canvas.GraphChanged			+= new GraphChangedHandler(this.Client_SendData);
			canvas.PasteEnabled			+= new PasteEnabledHandler(this.Client_PasteEnabled);
			canvas.ShowContextMenu		+= new ContextMenuColorAndWidthHandler(this.Client_ShowContextMenu);
			canvas.UndoEnabled			+= new UndoEnabledHandler(this.Canvas_UndoEnabled);	
			// Adding the canvas to panelCanvas makes that panel its parent, which the owner-bounds
			// calculations in Resize and drag read through canvas.Parent.Top.
			panelCanvas.Controls.Add(canvas);

			// Fit image to screen
			canvas.FitBackgroundImageToScreen = fitBackgroundImageToScreen;
			
			// Change title bar text thread
			titelGUIThread = new Thread(new ThreadStart(this.startTitelgui));
			// As a background thread it does not keep the process alive after the main window
			// closes; Closing also stops it explicitly.
			titelGUIThread.IsBackground = true;
			titelGUIThread.Start();
		}
		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// Disposes the designer container and with it the image lists created on it.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Visual styles must be enabled before the first control is created, so this precedes
			// the constructor.
			Application.EnableVisualStyles();
			Application.DoEvents();
			// Run on its own, the program closes its window on Exit where the client would stop.
			FrmMain frmMain = new FrmMain();
			frmMain.ClientSendCloseEvent += new ClientSendClose(frmMain.Close);
            Application.Run(frmMain);
		}


		/// <summary>
		/// Method for initializing the components in the FrmMain
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.tbSelect = new System.Windows.Forms.ToolBarButton();
			this.tbSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.tbLine = new System.Windows.Forms.ToolBarButton();
			this.tbArrow = new System.Windows.Forms.ToolBarButton();
			this.tbRectangle = new System.Windows.Forms.ToolBarButton();
			this.tbEllipse = new System.Windows.Forms.ToolBarButton();
			this.tbFreeHand = new System.Windows.Forms.ToolBarButton();
			this.tbSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.tbText = new System.Windows.Forms.ToolBarButton();
			this.tbPointer = new System.Windows.Forms.ToolBarButton();
			this.contextMenuEditPointers = new System.Windows.Forms.ContextMenu();
			this.tbShowGraphicList = new System.Windows.Forms.ToolBarButton();
			this.tbSeparator3 = new System.Windows.Forms.ToolBarButton();
			this.tbColor = new System.Windows.Forms.ToolBarButton();
			this.contextMenuColors = new System.Windows.Forms.ContextMenu();
			this.tbWidth = new System.Windows.Forms.ToolBarButton();
			this.contextMenuWidths = new System.Windows.Forms.ContextMenu();
			this.imageListToolBarIcons = new System.Windows.Forms.ImageList(this.components);
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.contextMenuColor = new System.Windows.Forms.ContextMenu();
			this.menuItemColor = new System.Windows.Forms.MenuItem();
			this.contextMenuText = new System.Windows.Forms.ContextMenu();
			this.menuItemText = new System.Windows.Forms.MenuItem();
			this.menuItemTextFont = new System.Windows.Forms.MenuItem();
			this.menuItemTextFontArial = new System.Windows.Forms.MenuItem();
			this.menuItemTextFontCourierNew = new System.Windows.Forms.MenuItem();
			this.menuItemTextFontMSSansSerif = new System.Windows.Forms.MenuItem();
			this.menuItemTextFontTahoma = new System.Windows.Forms.MenuItem();
			this.menuItemTextFontTimesNewRoman = new System.Windows.Forms.MenuItem();
			this.menuItemTextFontVerdana = new System.Windows.Forms.MenuItem();
			this.menuItemTextSize = new System.Windows.Forms.MenuItem();
			this.menuItemTextSize8 = new System.Windows.Forms.MenuItem();
			this.menuItemTextSize10 = new System.Windows.Forms.MenuItem();
			this.menuItemTextSize12 = new System.Windows.Forms.MenuItem();
			this.menuItemTextSize14 = new System.Windows.Forms.MenuItem();
			this.menuItemTextSize16 = new System.Windows.Forms.MenuItem();
			this.menuItemTextStyle = new System.Windows.Forms.MenuItem();
			this.menuItemTextStyleBold = new System.Windows.Forms.MenuItem();
			this.menuItemTextStyleItalic = new System.Windows.Forms.MenuItem();
			this.menuItemTextStyleRegular = new System.Windows.Forms.MenuItem();
			this.menuItemTextStyleStrikeout = new System.Windows.Forms.MenuItem();
			this.menuItemTextStyleUnderline = new System.Windows.Forms.MenuItem();
			this.panelControlBox = new System.Windows.Forms.Panel();
			this.labelTitel = new System.Windows.Forms.Label();
			this.pictureBoxClose = new System.Windows.Forms.PictureBox();
			this.pictureBoxMaximize = new System.Windows.Forms.PictureBox();
			this.pictureBoxMinimize = new System.Windows.Forms.PictureBox();
			this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
			this.imageListMinimize = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuMainFile = new System.Windows.Forms.ContextMenu();
			this.MenuNew = new System.Windows.Forms.MenuItem();
			this.MenuOpen = new System.Windows.Forms.MenuItem();
			this.MenuSEPFile = new System.Windows.Forms.MenuItem();
			this.MenuSave = new System.Windows.Forms.MenuItem();
			this.MenuSaveAs = new System.Windows.Forms.MenuItem();
			this.MenuSaveAsProject = new System.Windows.Forms.MenuItem();
			this.MenuSaveAsPicture = new System.Windows.Forms.MenuItem();
			this.MenuSEPFile2 = new System.Windows.Forms.MenuItem();
			this.MenuExit = new System.Windows.Forms.MenuItem();
			this.panelToolBar = new System.Windows.Forms.Panel();
			this.panelCanvas = new System.Windows.Forms.Panel();
			this.imageListPointers = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuMainEdit = new System.Windows.Forms.ContextMenu();
			this.MenuCut = new System.Windows.Forms.MenuItem();
			this.menuCopy = new System.Windows.Forms.MenuItem();
			this.menuPaste = new System.Windows.Forms.MenuItem();
			this.MenuDelete = new System.Windows.Forms.MenuItem();
			this.MenuSepEdit = new System.Windows.Forms.MenuItem();
			this.MenuBringToFront = new System.Windows.Forms.MenuItem();
			this.MenuSendToBack = new System.Windows.Forms.MenuItem();
			this.MenuSepEdit2 = new System.Windows.Forms.MenuItem();
			this.MenuSelectAll = new System.Windows.Forms.MenuItem();
			this.contextMenuInsert = new System.Windows.Forms.ContextMenu();
			this.MenuInsertPicture = new System.Windows.Forms.MenuItem();
			this.menuItemPictureFromFile = new System.Windows.Forms.MenuItem();
			this.menuItemPictureFromClipboard = new System.Windows.Forms.MenuItem();
			this.contextMenuBackground = new System.Windows.Forms.ContextMenu();
			this.menuItemBackground = new System.Windows.Forms.MenuItem();
			this.menuItemBackgroundFromFile = new System.Windows.Forms.MenuItem();
			this.menuItemBackgroundFromClipboard = new System.Windows.Forms.MenuItem();
			this.menuItemClear = new System.Windows.Forms.MenuItem();
			this.menuItemSepOptions = new System.Windows.Forms.MenuItem();
			this.MenuAutoClipboard = new System.Windows.Forms.MenuItem();
			this.contextMenuWidth = new System.Windows.Forms.ContextMenu();
			this.menuItemWidth = new System.Windows.Forms.MenuItem();
			this.contextMenuFollow = new System.Windows.Forms.ContextMenu();
			this.menuItemInteractive = new System.Windows.Forms.MenuItem();
			this.menuItemFollow = new System.Windows.Forms.MenuItem();
			this.contextMenuSeparator = new System.Windows.Forms.ContextMenu();
			this.menuItemSeparator = new System.Windows.Forms.MenuItem();
			this.contextMenuPointerChange = new System.Windows.Forms.ContextMenu();
			this.menuItemPointerChange = new System.Windows.Forms.MenuItem();
			this.contextMenuUndo = new System.Windows.Forms.ContextMenu();
			this.MenuUndo = new System.Windows.Forms.MenuItem();
			this.contextMenuPaste = new System.Windows.Forms.ContextMenu();
			this.menuItemEditPaste = new System.Windows.Forms.MenuItem();
			this.imageListWidths = new System.Windows.Forms.ImageList(this.components);
			this.imageListPointers16 = new System.Windows.Forms.ImageList(this.components);
			this.imageListColors = new System.Windows.Forms.ImageList(this.components);
			this.panelMainMenu = new System.Windows.Forms.Panel();
			this.labelSession = new System.Windows.Forms.Label();
			this.labelOptions = new System.Windows.Forms.Label();
			this.labelInsert = new System.Windows.Forms.Label();
			this.menuItemEdit = new System.Windows.Forms.Label();
			this.menuItemFile = new System.Windows.Forms.Label();
			this.panelRight = new System.Windows.Forms.Panel();
			this.panelCorner = new System.Windows.Forms.Panel();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.imageListMaximize = new System.Windows.Forms.ImageList(this.components);
			this.imageListRestore = new System.Windows.Forms.ImageList(this.components);
			this.imageListClose = new System.Windows.Forms.ImageList(this.components);
			this.panelControlBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxClose)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxMaximize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxMinimize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
			this.panelToolBar.SuspendLayout();
			this.panelMainMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.AutoSize = false;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbSelect,
            this.tbSeparator1,
            this.tbLine,
            this.tbArrow,
            this.tbRectangle,
            this.tbEllipse,
            this.tbFreeHand,
            this.tbSeparator2,
            this.tbText,
            this.tbPointer,
            this.tbShowGraphicList,
            this.tbSeparator3,
            this.tbColor,
            this.tbWidth});
			this.toolBar1.ButtonSize = new System.Drawing.Size(16, 1);
			this.toolBar1.Divider = false;
			this.toolBar1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageListToolBarIcons;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(490, 32);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.Wrappable = false;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// tbSelect
			// 
			this.tbSelect.ImageIndex = 0;
			this.tbSelect.Name = "tbSelect";
			this.tbSelect.ToolTipText = "Select";
			// 
			// tbSeparator1
			// 
			this.tbSeparator1.Name = "tbSeparator1";
			this.tbSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbLine
			// 
			this.tbLine.ImageIndex = 1;
			this.tbLine.Name = "tbLine";
			this.tbLine.ToolTipText = "Line";
			// 
			// tbArrow
			// 
			this.tbArrow.ImageIndex = 2;
			this.tbArrow.Name = "tbArrow";
			this.tbArrow.ToolTipText = "Arrow";
			// 
			// tbRectangle
			// 
			this.tbRectangle.ImageIndex = 3;
			this.tbRectangle.Name = "tbRectangle";
			this.tbRectangle.ToolTipText = "Rectangle";
			// 
			// tbEllipse
			// 
			this.tbEllipse.ImageIndex = 4;
			this.tbEllipse.Name = "tbEllipse";
			this.tbEllipse.ToolTipText = "Ellipse";
			// 
			// tbFreeHand
			// 
			this.tbFreeHand.ImageIndex = 5;
			this.tbFreeHand.Name = "tbFreeHand";
			this.tbFreeHand.Pushed = true;
			this.tbFreeHand.ToolTipText = "Free Hand";
			// 
			// tbSeparator2
			// 
			this.tbSeparator2.Name = "tbSeparator2";
			this.tbSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbText
			// 
			this.tbText.ImageIndex = 6;
			this.tbText.Name = "tbText";
			this.tbText.ToolTipText = "Text";
			// 
			// tbPointer
			// 
			this.tbPointer.DropDownMenu = this.contextMenuEditPointers;
			this.tbPointer.ImageIndex = 8;
			this.tbPointer.Name = "tbPointer";
			this.tbPointer.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbPointer.ToolTipText = "Pointer";
			// 
			// tbShowGraphicList
			// 
			this.tbShowGraphicList.ImageIndex = 7;
			this.tbShowGraphicList.Name = "tbShowGraphicList";
			this.tbShowGraphicList.ToolTipText = "Shows the number of graphic objects";
			this.tbShowGraphicList.Visible = false;
			// 
			// tbSeparator3
			// 
			this.tbSeparator3.Name = "tbSeparator3";
			this.tbSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbColor
			// 
			this.tbColor.DropDownMenu = this.contextMenuColors;
			this.tbColor.ImageIndex = 9;
			this.tbColor.Name = "tbColor";
			this.tbColor.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbColor.ToolTipText = "Drawing Color";
			// 
			// tbWidth
			// 
			this.tbWidth.DropDownMenu = this.contextMenuWidths;
			this.tbWidth.ImageIndex = 10;
			this.tbWidth.Name = "tbWidth";
			this.tbWidth.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbWidth.ToolTipText = "Drawing width";
			// 
			// imageListToolBarIcons
			// 
			this.imageListToolBarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolBarIcons.ImageStream")));
			this.imageListToolBarIcons.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListToolBarIcons.Images.SetKeyName(0, "");
			this.imageListToolBarIcons.Images.SetKeyName(1, "");
			this.imageListToolBarIcons.Images.SetKeyName(2, "");
			this.imageListToolBarIcons.Images.SetKeyName(3, "");
			this.imageListToolBarIcons.Images.SetKeyName(4, "");
			this.imageListToolBarIcons.Images.SetKeyName(5, "");
			this.imageListToolBarIcons.Images.SetKeyName(6, "");
			this.imageListToolBarIcons.Images.SetKeyName(7, "");
			this.imageListToolBarIcons.Images.SetKeyName(8, "");
			this.imageListToolBarIcons.Images.SetKeyName(9, "");
			this.imageListToolBarIcons.Images.SetKeyName(10, "");
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = this.fileFilterPicture;
			// 
			// contextMenuColor
			// 
			this.contextMenuColor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemColor});
			// 
			// menuItemColor
			// 
			this.menuItemColor.Index = 0;
			this.menuItemColor.Text = "Color";
			// 
			// contextMenuText
			// 
			this.contextMenuText.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemText});
			// 
			// menuItemText
			// 
			this.menuItemText.Index = 0;
			this.menuItemText.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemTextFont,
            this.menuItemTextSize,
            this.menuItemTextStyle});
			this.menuItemText.Text = "Text";
			// 
			// menuItemTextFont
			// 
			this.menuItemTextFont.Index = 0;
			this.menuItemTextFont.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemTextFontArial,
            this.menuItemTextFontCourierNew,
            this.menuItemTextFontMSSansSerif,
            this.menuItemTextFontTahoma,
            this.menuItemTextFontTimesNewRoman,
            this.menuItemTextFontVerdana});
			this.menuItemTextFont.Text = "Font";
			// 
			// menuItemTextFontArial
			// 
			this.menuItemTextFontArial.Index = 0;
			this.menuItemTextFontArial.Text = "Arial";
			this.menuItemTextFontArial.Click += new System.EventHandler(this.menuItemOptionsTextFontArial_Click);
			// 
			// menuItemTextFontCourierNew
			// 
			this.menuItemTextFontCourierNew.Index = 1;
			this.menuItemTextFontCourierNew.Text = "Courier New";
			this.menuItemTextFontCourierNew.Click += new System.EventHandler(this.menuItemOptionsTextFontCourierNew_Click);
			// 
			// menuItemTextFontMSSansSerif
			// 
			this.menuItemTextFontMSSansSerif.Checked = true;
			this.menuItemTextFontMSSansSerif.Index = 2;
			this.menuItemTextFontMSSansSerif.Text = "Microsoft Sans Serif";
			this.menuItemTextFontMSSansSerif.Click += new System.EventHandler(this.menuItemOptionsTextFontMSSansSerif_Click);
			// 
			// menuItemTextFontTahoma
			// 
			this.menuItemTextFontTahoma.Index = 3;
			this.menuItemTextFontTahoma.Text = "Tahoma";
			this.menuItemTextFontTahoma.Click += new System.EventHandler(this.menuItemOptionsTextFontTahoma_Click);
			// 
			// menuItemTextFontTimesNewRoman
			// 
			this.menuItemTextFontTimesNewRoman.Index = 4;
			this.menuItemTextFontTimesNewRoman.Text = "Times New Roman";
			this.menuItemTextFontTimesNewRoman.Click += new System.EventHandler(this.menuItemOptionsTextFontTimesNewRoman_Click);
			// 
			// menuItemTextFontVerdana
			// 
			this.menuItemTextFontVerdana.Index = 5;
			this.menuItemTextFontVerdana.Text = "Verdana";
			this.menuItemTextFontVerdana.Click += new System.EventHandler(this.menuItemOptionsTextFontVerdana_Click);
			// 
			// menuItemTextSize
			// 
			this.menuItemTextSize.Index = 1;
			this.menuItemTextSize.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemTextSize8,
            this.menuItemTextSize10,
            this.menuItemTextSize12,
            this.menuItemTextSize14,
            this.menuItemTextSize16});
			this.menuItemTextSize.Text = "Size";
			// 
			// menuItemTextSize8
			// 
			this.menuItemTextSize8.Index = 0;
			this.menuItemTextSize8.Text = "8";
			this.menuItemTextSize8.Click += new System.EventHandler(this.menuItemOptionsTextSize_Click);
			// 
			// menuItemTextSize10
			// 
			this.menuItemTextSize10.Index = 1;
			this.menuItemTextSize10.Text = "10";
			this.menuItemTextSize10.Click += new System.EventHandler(this.menuItemOptionsTextSize_Click);
			// 
			// menuItemTextSize12
			// 
			this.menuItemTextSize12.Checked = true;
			this.menuItemTextSize12.Index = 2;
			this.menuItemTextSize12.Text = "12";
			this.menuItemTextSize12.Click += new System.EventHandler(this.menuItemOptionsTextSize_Click);
			// 
			// menuItemTextSize14
			// 
			this.menuItemTextSize14.Index = 3;
			this.menuItemTextSize14.Text = "14";
			this.menuItemTextSize14.Click += new System.EventHandler(this.menuItemOptionsTextSize_Click);
			// 
			// menuItemTextSize16
			// 
			this.menuItemTextSize16.Index = 4;
			this.menuItemTextSize16.Text = "16";
			this.menuItemTextSize16.Click += new System.EventHandler(this.menuItemOptionsTextSize_Click);
			// 
			// menuItemTextStyle
			// 
			this.menuItemTextStyle.Index = 2;
			this.menuItemTextStyle.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemTextStyleBold,
            this.menuItemTextStyleItalic,
            this.menuItemTextStyleRegular,
            this.menuItemTextStyleStrikeout,
            this.menuItemTextStyleUnderline});
			this.menuItemTextStyle.Text = "Style";
			// 
			// menuItemTextStyleBold
			// 
			this.menuItemTextStyleBold.Index = 0;
			this.menuItemTextStyleBold.Text = "Bold";
			this.menuItemTextStyleBold.Click += new System.EventHandler(this.menuItemOptionsTextSizeBold_Click);
			// 
			// menuItemTextStyleItalic
			// 
			this.menuItemTextStyleItalic.Index = 1;
			this.menuItemTextStyleItalic.Text = "Italic";
			this.menuItemTextStyleItalic.Click += new System.EventHandler(this.menuItemOptionsTextStyleItalic_Click);
			// 
			// menuItemTextStyleRegular
			// 
			this.menuItemTextStyleRegular.Checked = true;
			this.menuItemTextStyleRegular.Index = 2;
			this.menuItemTextStyleRegular.Text = "Regular";
			this.menuItemTextStyleRegular.Click += new System.EventHandler(this.menuItemOptionsTextStyleRegular_Click);
			// 
			// menuItemTextStyleStrikeout
			// 
			this.menuItemTextStyleStrikeout.Index = 3;
			this.menuItemTextStyleStrikeout.Text = "Strikeout";
			this.menuItemTextStyleStrikeout.Click += new System.EventHandler(this.menuItemOptionsTextStyleStrikeout_Click);
			// 
			// menuItemTextStyleUnderline
			// 
			this.menuItemTextStyleUnderline.Index = 4;
			this.menuItemTextStyleUnderline.Text = "Underline";
			this.menuItemTextStyleUnderline.Click += new System.EventHandler(this.menuItemOptionsTextStyleUnderline_Click);
			// 
			// panelControlBox
			// 
			this.panelControlBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelControlBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(196)), ((System.Byte)(59)));
			this.panelControlBox.Controls.Add(this.labelTitel);
			this.panelControlBox.Controls.Add(this.pictureBoxClose);
			this.panelControlBox.Controls.Add(this.pictureBoxMaximize);
			this.panelControlBox.Controls.Add(this.pictureBoxMinimize);
			this.panelControlBox.Controls.Add(this.pictureBoxLogo);
			this.panelControlBox.Location = new System.Drawing.Point(0, 0);
			this.panelControlBox.Name = "panelControlBox";
			this.panelControlBox.Size = new System.Drawing.Size(500, 38);
			this.panelControlBox.TabIndex = 0;
			this.panelControlBox.DoubleClick += new System.EventHandler(this.pictureBoxMaximize_Click);
			this.panelControlBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelControlBox_MouseMove);
			this.panelControlBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelControlBox_MouseDown);
			this.panelControlBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelControlBox_MouseUp);
			// 
			// labelTitel
			// 
			this.labelTitel.AutoSize = true;
			this.labelTitel.Font = new System.Drawing.Font("Arial Narrow", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelTitel.Location = new System.Drawing.Point(200, 13);
			this.labelTitel.Name = "nameLabel";
			this.labelTitel.Size = new System.Drawing.Size(0, 23);
			this.labelTitel.TabIndex = 9;
			// 
			// pictureBoxClose
			// 
			this.pictureBoxClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBoxClose.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxClose.Image")));
			this.pictureBoxClose.Location = new System.Drawing.Point(475, 11);
			this.pictureBoxClose.Name = "pictureBoxClose";
			this.pictureBoxClose.Size = new System.Drawing.Size(19, 16);
			this.pictureBoxClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxClose.TabIndex = 8;
			this.pictureBoxClose.TabStop = false;
			this.pictureBoxClose.MouseLeave += new System.EventHandler(this.pictureBoxClose_MouseLeave);
			this.pictureBoxClose.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxClose_MouseMove);
			this.pictureBoxClose.Click += new System.EventHandler(this.pictureBoxClose_Click);
			this.pictureBoxClose.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxClose_MouseDown);
			// 
			// pictureBoxMaximize
			// 
			this.pictureBoxMaximize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBoxMaximize.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxMaximize.Image")));
			this.pictureBoxMaximize.Location = new System.Drawing.Point(455, 11);
			this.pictureBoxMaximize.Name = "pictureBoxMaximize";
			this.pictureBoxMaximize.Size = new System.Drawing.Size(19, 16);
			this.pictureBoxMaximize.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxMaximize.TabIndex = 7;
			this.pictureBoxMaximize.TabStop = false;
			this.pictureBoxMaximize.MouseLeave += new System.EventHandler(this.pictureBoxMaximize_MouseLeave);
			this.pictureBoxMaximize.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxMaximize_MouseMove);
			this.pictureBoxMaximize.Click += new System.EventHandler(this.pictureBoxMaximize_Click);
			this.pictureBoxMaximize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxMaximize_MouseDown);
			// 
			// pictureBoxMinimize
			// 
			this.pictureBoxMinimize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBoxMinimize.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxMinimize.Image")));
			this.pictureBoxMinimize.Location = new System.Drawing.Point(435, 11);
			this.pictureBoxMinimize.Name = "pictureBoxMinimize";
			this.pictureBoxMinimize.Size = new System.Drawing.Size(19, 16);
			this.pictureBoxMinimize.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxMinimize.TabIndex = 6;
			this.pictureBoxMinimize.TabStop = false;
			this.pictureBoxMinimize.MouseLeave += new System.EventHandler(this.pictureBoxMinimize_MouseLeave);
			this.pictureBoxMinimize.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxMinimize_MouseMove);
			this.pictureBoxMinimize.Click += new System.EventHandler(this.pictureBoxMinimize_Click);
			this.pictureBoxMinimize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxMinimize_MouseDown);
			// 
			// pictureBoxLogo
			// 
			this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
			this.pictureBoxLogo.Location = new System.Drawing.Point(5, 0);
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.Size = new System.Drawing.Size(188, 38);
			this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxLogo.TabIndex = 0;
			this.pictureBoxLogo.TabStop = false;
			this.pictureBoxLogo.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelControlBox_MouseMove);
			this.pictureBoxLogo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelControlBox_MouseDown);
			this.pictureBoxLogo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelControlBox_MouseUp);
			// 
			// imageListMinimize
			// 
			this.imageListMinimize.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMinimize.ImageStream")));
			this.imageListMinimize.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListMinimize.Images.SetKeyName(0, "");
			this.imageListMinimize.Images.SetKeyName(1, "");
			this.imageListMinimize.Images.SetKeyName(2, "");
			// 
			// contextMenuMainFile
			// 
			this.contextMenuMainFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuNew,
            this.MenuOpen,
            this.MenuSEPFile,
            this.MenuSave,
            this.MenuSaveAs,
            this.MenuSEPFile2,
            this.MenuExit});
			// 
			// MenuNew
			// 
			this.MenuNew.Index = 0;
			this.MenuNew.Text = "New";
			this.MenuNew.Click += new System.EventHandler(this.MenuNew_Click);
			// 
			// MenuOpen
			// 
			this.MenuOpen.Index = 1;
			this.MenuOpen.Text = "Open...";
			this.MenuOpen.Click += new System.EventHandler(this.MenuOpen_Click);
			// 
			// MenuSEPFile
			// 
			this.MenuSEPFile.Index = 2;
			this.MenuSEPFile.Text = "-";
			// 
			// MenuSave
			// 
			this.MenuSave.Index = 3;
			this.MenuSave.Text = "Save";
			this.MenuSave.Click += new System.EventHandler(this.MenuSave_Click);
			// 
			// MenuSaveAs
			// 
			this.MenuSaveAs.Index = 4;
			this.MenuSaveAs.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuSaveAsProject,
            this.MenuSaveAsPicture});
			this.MenuSaveAs.Text = "Save As";
			// 
			// MenuSaveAsProject
			// 
			this.MenuSaveAsProject.Index = 0;
			this.MenuSaveAsProject.Text = "Project...";
			this.MenuSaveAsProject.Click += new System.EventHandler(this.MenuSaveAsProject_Click);
			// 
			// MenuSaveAsPicture
			// 
			this.MenuSaveAsPicture.Index = 1;
			this.MenuSaveAsPicture.Text = "Picture...";
			this.MenuSaveAsPicture.Click += new System.EventHandler(this.MenuSaveAsPicture_Click);
			// 
			// MenuSEPFile2
			// 
			this.MenuSEPFile2.Index = 5;
			this.MenuSEPFile2.Text = "-";
			// 
			// MenuExit
			// 
			this.MenuExit.Index = 6;
			this.MenuExit.Text = "Exit";
			this.MenuExit.Click += new System.EventHandler(this.MenuExit_Click);
			// 
			// panelToolBar
			// 
			this.panelToolBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelToolBar.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(103)), ((System.Byte)(161)), ((System.Byte)(219)));
			this.panelToolBar.Controls.Add(this.toolBar1);
			this.panelToolBar.Location = new System.Drawing.Point(0, 28);
			this.panelToolBar.Name = "panelToolBar";
			this.panelToolBar.Size = new System.Drawing.Size(490, 32);
			this.panelToolBar.TabIndex = 1;
			// 
			// panelCanvas
			// 
			this.panelCanvas.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelCanvas.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(229)), ((System.Byte)(240)), ((System.Byte)(250)));
			this.panelCanvas.Location = new System.Drawing.Point(5, 93);
			this.panelCanvas.Name = "panelCanvas";
			this.panelCanvas.Size = new System.Drawing.Size(490, 302);
			this.panelCanvas.TabIndex = 2;
			// 
			// imageListPointers
			// 
			this.imageListPointers.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPointers.ImageStream")));
			this.imageListPointers.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListPointers.Images.SetKeyName(0, "");
			this.imageListPointers.Images.SetKeyName(1, "");
			this.imageListPointers.Images.SetKeyName(2, "");
			this.imageListPointers.Images.SetKeyName(3, "");
			this.imageListPointers.Images.SetKeyName(4, "");
			this.imageListPointers.Images.SetKeyName(5, "");
			this.imageListPointers.Images.SetKeyName(6, "");
			this.imageListPointers.Images.SetKeyName(7, "");
			// 
			// contextMenuMainEdit
			// 
			this.contextMenuMainEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuCut,
            this.menuCopy,
            this.menuPaste,
            this.MenuDelete,
            this.MenuSepEdit,
            this.MenuBringToFront,
            this.MenuSendToBack,
            this.MenuSepEdit2,
            this.MenuSelectAll});
			// 
			// MenuCut
			// 
			this.MenuCut.Index = 0;
			this.MenuCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.MenuCut.Text = "Cut";
			this.MenuCut.Click += new System.EventHandler(this.MenuCut_Click);
			// 
			// menuCopy
			// 
			this.menuCopy.Index = 1;
			this.menuCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuCopy.Text = "Copy";
			this.menuCopy.Click += new System.EventHandler(this.MenuCopy_Click);
			// 
			// menuPaste
			// 
			this.menuPaste.Enabled = false;
			this.menuPaste.Index = 2;
			this.menuPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuPaste.Text = "Paste";
			this.menuPaste.Click += new System.EventHandler(this.MenuPaste_Click);
			// 
			// MenuDelete
			// 
			this.MenuDelete.Index = 3;
			this.MenuDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.MenuDelete.Text = "Delete";
			this.MenuDelete.Click += new System.EventHandler(this.MenuDelete_Click);
			// 
			// MenuSepEdit
			// 
			this.MenuSepEdit.Index = 4;
			this.MenuSepEdit.Text = "-";
			// 
			// MenuBringToFront
			// 
			this.MenuBringToFront.Index = 5;
			this.MenuBringToFront.Text = "Bring To Front";
			this.MenuBringToFront.Click += new System.EventHandler(this.MenuBringToFront_Click);
			// 
			// MenuSendToBack
			// 
			this.MenuSendToBack.Index = 6;
			this.MenuSendToBack.Text = "Send To Back";
			this.MenuSendToBack.Click += new System.EventHandler(this.MenuSendToBack_Click);
			// 
			// MenuSepEdit2
			// 
			this.MenuSepEdit2.Index = 7;
			this.MenuSepEdit2.Text = "-";
			// 
			// MenuSelectAll
			// 
			this.MenuSelectAll.Index = 8;
			this.MenuSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.MenuSelectAll.Text = "Select All";
			this.MenuSelectAll.Click += new System.EventHandler(this.MenuSelectAll_Click);
			// 
			// contextMenuInsert
			// 
			this.contextMenuInsert.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuInsertPicture});
			// 
			// MenuInsertPicture
			// 
			this.MenuInsertPicture.Index = 0;
			this.MenuInsertPicture.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemPictureFromFile,
            this.menuItemPictureFromClipboard});
			this.MenuInsertPicture.Text = "Picture";
			// 
			// menuItemPictureFromFile
			// 
			this.menuItemPictureFromFile.Index = 0;
			this.menuItemPictureFromFile.Text = "From File...";
			this.menuItemPictureFromFile.Click += new System.EventHandler(this.MenuInsertPictureFromFile_Click);
			// 
			// menuItemPictureFromClipboard
			// 
			this.menuItemPictureFromClipboard.Index = 1;
			this.menuItemPictureFromClipboard.Text = "From Clipboard";
			this.menuItemPictureFromClipboard.Click += new System.EventHandler(this.MenuInsertPictureFromClipboard_Click);
			// 
			// contextMenuBackground
			// 
			this.contextMenuBackground.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemBackground});
			// 
			// menuItemBackground
			// 
			this.menuItemBackground.Index = 0;
			this.menuItemBackground.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemBackgroundFromFile,
            this.menuItemBackgroundFromClipboard,
            this.menuItemClear,
            this.menuItemSepOptions,
            this.MenuAutoClipboard});
			this.menuItemBackground.Text = "Background";
			// 
			// menuItemBackgroundFromFile
			// 
			this.menuItemBackgroundFromFile.Index = 0;
			this.menuItemBackgroundFromFile.Text = "From File...";
			this.menuItemBackgroundFromFile.Click += new System.EventHandler(this.MenuOptionsBackgroundFromFile_Click);
			// 
			// menuItemBackgroundFromClipboard
			// 
			this.menuItemBackgroundFromClipboard.Index = 1;
			this.menuItemBackgroundFromClipboard.Text = "From Clipboard";
			this.menuItemBackgroundFromClipboard.Click += new System.EventHandler(this.MenuOptionsBackgroundFromClipboard_Click);
			// 
			// menuItemClear
			// 
			this.menuItemClear.Index = 2;
			this.menuItemClear.Text = "Clear";
			this.menuItemClear.Click += new System.EventHandler(this.menuItemBackgroundClear_Click);
			// 
			// menuItemSepOptions
			// 
			this.menuItemSepOptions.Index = 3;
			this.menuItemSepOptions.Text = "-";
			// 
			// MenuAutoClipboard
			// 
			this.MenuAutoClipboard.Index = 4;
			this.MenuAutoClipboard.Text = "Automatically Clipboard";
			this.MenuAutoClipboard.Click += new System.EventHandler(this.MenuAutoClipboard_Click);
			// 
			// contextMenuWidth
			// 
			this.contextMenuWidth.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemWidth});
			// 
			// menuItemWidth
			// 
			this.menuItemWidth.Index = 0;
			this.menuItemWidth.Text = "Width";
			// 
			// contextMenuFollow
			// 
			this.contextMenuFollow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemInteractive,
            this.menuItemFollow});
			// 
			// menuItemInteractive
			// 
			this.menuItemInteractive.Index = 0;
			this.menuItemInteractive.Text = "Interactive";
			// 
			// menuItemFollow
			// 
			this.menuItemFollow.Index = 1;
			this.menuItemFollow.Text = "Follow";
			// 
			// contextMenuSeparator
			// 
			this.contextMenuSeparator.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemSeparator});
			// 
			// menuItemSeparator
			// 
			this.menuItemSeparator.Index = 0;
			this.menuItemSeparator.Text = "-";
			// 
			// contextMenuPointerChange
			// 
			this.contextMenuPointerChange.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemPointerChange});
			// 
			// menuItemPointerChange
			// 
			this.menuItemPointerChange.Index = 0;
			this.menuItemPointerChange.Text = "Change";
			// 
			// contextMenuUndo
			// 
			this.contextMenuUndo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuUndo});
			// 
			// MenuUndo
			// 
			this.MenuUndo.Enabled = false;
			this.MenuUndo.Index = 0;
			this.MenuUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.MenuUndo.Text = "Undo";
			this.MenuUndo.Click += new System.EventHandler(this.MenuUndo_Click);
			// 
			// contextMenuPaste
			// 
			this.contextMenuPaste.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemEditPaste});
			// 
			// menuItemEditPaste
			// 
			this.menuItemEditPaste.Index = 0;
			this.menuItemEditPaste.Text = "Paste";
			this.menuItemEditPaste.Click += new System.EventHandler(this.MenuPaste_Click);
			// 
			// imageListWidths
			// 
			this.imageListWidths.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListWidths.ImageStream")));
			this.imageListWidths.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListWidths.Images.SetKeyName(0, "");
			this.imageListWidths.Images.SetKeyName(1, "");
			this.imageListWidths.Images.SetKeyName(2, "");
			this.imageListWidths.Images.SetKeyName(3, "");
			this.imageListWidths.Images.SetKeyName(4, "");
			this.imageListWidths.Images.SetKeyName(5, "");
			this.imageListWidths.Images.SetKeyName(6, "");
			this.imageListWidths.Images.SetKeyName(7, "");
			this.imageListWidths.Images.SetKeyName(8, "");
			this.imageListWidths.Images.SetKeyName(9, "");
			// 
			// imageListPointers16
			// 
			this.imageListPointers16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPointers16.ImageStream")));
			this.imageListPointers16.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListPointers16.Images.SetKeyName(0, "");
			this.imageListPointers16.Images.SetKeyName(1, "");
			this.imageListPointers16.Images.SetKeyName(2, "");
			this.imageListPointers16.Images.SetKeyName(3, "");
			this.imageListPointers16.Images.SetKeyName(4, "");
			this.imageListPointers16.Images.SetKeyName(5, "");
			this.imageListPointers16.Images.SetKeyName(6, "");
			this.imageListPointers16.Images.SetKeyName(7, "");
			// 
			// imageListColors
			// 
			this.imageListColors.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListColors.ImageStream")));
			this.imageListColors.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListColors.Images.SetKeyName(0, "");
			this.imageListColors.Images.SetKeyName(1, "");
			this.imageListColors.Images.SetKeyName(2, "");
			this.imageListColors.Images.SetKeyName(3, "");
			this.imageListColors.Images.SetKeyName(4, "");
			this.imageListColors.Images.SetKeyName(5, "");
			this.imageListColors.Images.SetKeyName(6, "");
			this.imageListColors.Images.SetKeyName(7, "");
			this.imageListColors.Images.SetKeyName(8, "");
			this.imageListColors.Images.SetKeyName(9, "");
			this.imageListColors.Images.SetKeyName(10, "");
			this.imageListColors.Images.SetKeyName(11, "");
			this.imageListColors.Images.SetKeyName(12, "");
			this.imageListColors.Images.SetKeyName(13, "");
			this.imageListColors.Images.SetKeyName(14, "");
			this.imageListColors.Images.SetKeyName(15, "");
			this.imageListColors.Images.SetKeyName(16, "");
			this.imageListColors.Images.SetKeyName(17, "");
			this.imageListColors.Images.SetKeyName(18, "");
			this.imageListColors.Images.SetKeyName(19, "");
			this.imageListColors.Images.SetKeyName(20, "");
			this.imageListColors.Images.SetKeyName(21, "");
			this.imageListColors.Images.SetKeyName(22, "");
			this.imageListColors.Images.SetKeyName(23, "");
			this.imageListColors.Images.SetKeyName(24, "");
			this.imageListColors.Images.SetKeyName(25, "");
			this.imageListColors.Images.SetKeyName(26, "");
			this.imageListColors.Images.SetKeyName(27, "");
			this.imageListColors.Images.SetKeyName(28, "");
			this.imageListColors.Images.SetKeyName(29, "");
			this.imageListColors.Images.SetKeyName(30, "");
			this.imageListColors.Images.SetKeyName(31, "");
			this.imageListColors.Images.SetKeyName(32, "");
			this.imageListColors.Images.SetKeyName(33, "");
			this.imageListColors.Images.SetKeyName(34, "");
			this.imageListColors.Images.SetKeyName(35, "");
			this.imageListColors.Images.SetKeyName(36, "");
			this.imageListColors.Images.SetKeyName(37, "");
			this.imageListColors.Images.SetKeyName(38, "");
			this.imageListColors.Images.SetKeyName(39, "");
			// 
			// panelMainMenu
			// 
			this.panelMainMenu.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelMainMenu.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(229)), ((System.Byte)(240)), ((System.Byte)(250)));
			this.panelMainMenu.Controls.Add(this.labelSession);
			this.panelMainMenu.Controls.Add(this.labelOptions);
			this.panelMainMenu.Controls.Add(this.labelInsert);
			this.panelMainMenu.Controls.Add(this.menuItemEdit);
			this.panelMainMenu.Controls.Add(this.menuItemFile);
			this.panelMainMenu.Controls.Add(this.panelToolBar);
			this.panelMainMenu.Location = new System.Drawing.Point(5, 38);
			this.panelMainMenu.Name = "panelMainMenu";
			this.panelMainMenu.Size = new System.Drawing.Size(490, 60);
			this.panelMainMenu.TabIndex = 3;
			// 
			// labelSession
			// 
			this.labelSession.AutoSize = true;
			this.labelSession.Enabled = false;
			this.labelSession.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelSession.Location = new System.Drawing.Point(136, 7);
			this.labelSession.Name = "lSession";
			this.labelSession.Size = new System.Drawing.Size(44, 13);
			this.labelSession.TabIndex = 14;
			this.labelSession.Text = "Session";
			this.labelSession.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.labelSession.Visible = false;
			this.labelSession.MouseLeave += new System.EventHandler(this.labelLeave);
			this.labelSession.Click += new System.EventHandler(this.labelSession_Click);
			this.labelSession.MouseEnter += new System.EventHandler(this.labelEnter);
			// 
			// labelOptions
			// 
			this.labelOptions.AutoSize = true;
			this.labelOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelOptions.Location = new System.Drawing.Point(88, 7);
			this.labelOptions.Name = "lOptions";
			this.labelOptions.Size = new System.Drawing.Size(43, 13);
			this.labelOptions.TabIndex = 13;
			this.labelOptions.Text = "Options";
			this.labelOptions.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.labelOptions.MouseLeave += new System.EventHandler(this.labelLeave);
			this.labelOptions.Click += new System.EventHandler(this.labelOptions_Click);
			this.labelOptions.MouseEnter += new System.EventHandler(this.labelEnter);
			// 
			// labelInsert
			// 
			this.labelInsert.AutoSize = true;
			this.labelInsert.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelInsert.Location = new System.Drawing.Point(56, 7);
			this.labelInsert.Name = "lInsert";
			this.labelInsert.Size = new System.Drawing.Size(33, 13);
			this.labelInsert.TabIndex = 12;
			this.labelInsert.Text = "Insert";
			this.labelInsert.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.labelInsert.MouseLeave += new System.EventHandler(this.labelLeave);
			this.labelInsert.Click += new System.EventHandler(this.labelInsert_Click);
			this.labelInsert.MouseEnter += new System.EventHandler(this.labelEnter);
			// 
			// menuItemEdit
			// 
			this.menuItemEdit.AutoSize = true;
			this.menuItemEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.menuItemEdit.Location = new System.Drawing.Point(24, 7);
			this.menuItemEdit.Name = "lEdit";
			this.menuItemEdit.Size = new System.Drawing.Size(25, 13);
			this.menuItemEdit.TabIndex = 11;
			this.menuItemEdit.Text = "Edit";
			this.menuItemEdit.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.menuItemEdit.MouseLeave += new System.EventHandler(this.labelLeave);
			this.menuItemEdit.Click += new System.EventHandler(this.menuItemEdit_Click);
			this.menuItemEdit.MouseEnter += new System.EventHandler(this.labelEnter);
			// 
			// menuItemFile
			// 
			this.menuItemFile.AutoSize = true;
			this.menuItemFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.menuItemFile.Location = new System.Drawing.Point(0, 7);
			this.menuItemFile.Name = "lFile";
			this.menuItemFile.Size = new System.Drawing.Size(23, 13);
			this.menuItemFile.TabIndex = 10;
			this.menuItemFile.Text = "File";
			this.menuItemFile.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.menuItemFile.MouseLeave += new System.EventHandler(this.labelLeave);
			this.menuItemFile.Click += new System.EventHandler(this.menuItemFile_Click);
			this.menuItemFile.MouseEnter += new System.EventHandler(this.labelEnter);
			// 
			// panelRight
			// 
			this.panelRight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelRight.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(229)), ((System.Byte)(240)), ((System.Byte)(250)));
			this.panelRight.Location = new System.Drawing.Point(495, 34);
			this.panelRight.Name = "panelRight";
			this.panelRight.Size = new System.Drawing.Size(5, 341);
			this.panelRight.TabIndex = 4;
			this.panelRight.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseMove);
			this.panelRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseDown);
			this.panelRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseUp);
			// 
			// panelCorner
			// 
			this.panelCorner.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.panelCorner.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(229)), ((System.Byte)(240)), ((System.Byte)(250)));
			this.panelCorner.Location = new System.Drawing.Point(475, 375);
			this.panelCorner.Name = "panelCorner";
			this.panelCorner.Size = new System.Drawing.Size(25, 25);
			this.panelCorner.TabIndex = 5;
			this.panelCorner.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseMove);
			this.panelCorner.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseDown);
			this.panelCorner.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseUp);
			// 
			// panelBottom
			// 
			this.panelBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelBottom.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(229)), ((System.Byte)(240)), ((System.Byte)(250)));
			this.panelBottom.Location = new System.Drawing.Point(5, 395);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(470, 5);
			this.panelBottom.TabIndex = 6;
			this.panelBottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseMove);
			this.panelBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseDown);
			this.panelBottom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelBorders_MouseUp);
			// 
			// imageListMaximize
			// 
			this.imageListMaximize.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMaximize.ImageStream")));
			this.imageListMaximize.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListMaximize.Images.SetKeyName(0, "");
			this.imageListMaximize.Images.SetKeyName(1, "");
			this.imageListMaximize.Images.SetKeyName(2, "");
			// 
			// imageListRestore
			// 
			this.imageListRestore.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListRestore.ImageStream")));
			this.imageListRestore.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListRestore.Images.SetKeyName(0, "");
			this.imageListRestore.Images.SetKeyName(1, "");
			this.imageListRestore.Images.SetKeyName(2, "");
			// 
			// imageListClose
			// 
			this.imageListClose.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListClose.ImageStream")));
			this.imageListClose.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListClose.Images.SetKeyName(0, "");
			this.imageListClose.Images.SetKeyName(1, "");
			this.imageListClose.Images.SetKeyName(2, "");
			// 
			// FrmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(229)), ((System.Byte)(240)), ((System.Byte)(250)));
			this.ClientSize = new System.Drawing.Size(500, 400);
			this.ControlBox = false;
			this.Controls.Add(this.panelCanvas);
			this.Controls.Add(this.panelMainMenu);
			this.Controls.Add(this.panelControlBox);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.panelCorner);
			this.Controls.Add(this.panelRight);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(460, 100);
			this.Name = "FrmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FrmMain";
			this.Load += new System.EventHandler(this.FrmMain_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmMain_Closing);
			this.Resize += new System.EventHandler(this.FrmMain_Resize);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmMain_KeyDown);
			this.panelControlBox.ResumeLayout(false);
			this.panelControlBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxClose)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxMaximize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxMinimize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
			this.panelToolBar.ResumeLayout(false);
			this.panelMainMenu.ResumeLayout(false);
			this.panelMainMenu.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Occurs when the FrmMain is loaded
		/// </summary>
		private void FrmMain_Load(object sender, EventArgs e)
		{
			// The owner-drawn pointer, color and width items are built first, so they exist before
			// any menu that copies them can be shown.
			GetBitMenus();
			GetBitColorMenus();
			GetBitWidthMenus();
			// The canvas is initialized before its type is set and before any pen, font or pointer
			// defaults are applied below.
			canvas.Initialize();
			canvas.Type = Canvas.OwnerType.Whiteboard;
			// The tooltip object is created before the host events below. A host that answers
			// ClientSendCurrentCulture by setting Language reaches LocalizeUITexts, which writes
			// tooltips.
			toolTip = new ToolTip();

			// The null-conditional invocation raises nothing when no handler is attached, so the
			// form also loads without a host.
			ClientSendCurrentCulture?.Invoke();
			ClientSendAutoPaste?.Invoke();
			ClientSendFitToScreen?.Invoke();
			// Layout runs after any relocalization, because the auto-sized menu labels change
			// width with their text and ArrangeControls places them from those widths.
			ArrangeControls();

			// Default pointer 0, color 0 and width 1. Each toolbar slot and the canvas are set
			// together so the icons match the active values; drawColors[0] is black, and width 1
			// uses image 0.
			imageListToolBarIcons.Images[8] = imageListPointers16.Images[0];
			canvas.SetPointerImage(imageListPointers.Images[0], true);
			imageListToolBarIcons.Images[9] = imageListColors.Images[0];
			canvas.SetPenColor(Color.Black, true);
			imageListToolBarIcons.Images[10] = imageListWidths.Images[0];
			canvas.SetPenWidth(1, true);
			// The font family, size and style check marks are reset to the same defaults the
			// designer checks (Microsoft Sans Serif, 12, Regular), and the canvas receives
			// matching values, so the menu and canvas agree from the start.
			clearAllTextStylesFontSizesFontStylesAtEditMenu();
			menuItemTextFontMSSansSerif.Checked = true;
			canvas.SetFontFamily(getFontFamily("Microsoft Sans Serif"), true);
			clearAllFontSizes();
			menuItemTextSize12.Checked = true;
			canvas.SetFontSize(12F, true);
			clearAllTextStylesFontStyles();
			menuItemTextStyleRegular.Checked = true;
			canvas.SetFontStyle(FontStyle.Regular, true);
			// Clipboard viewing starts before the canvas is marked connected, so clipboard changes
			// are forwarded from the first moment of a session.
			e_StartClipboardViewing();
			Client_Connected();
			Activate();
			// Setting Location after layout places the window at (10,10) on the desktop,
			// overriding the CenterScreen start position set in the designer.
			this.Location = new System.Drawing.Point(10, 10);
		}

		/// <summary>
		/// Method for resizing the Whiteboard program to the maximum of the screen
		/// </summary>
		private void FrmMain_Resize(object sender, EventArgs e)
		{
			// x and y are the working area's offset inside the screen bounds; a 40-pixel bar along
			// the top of the screen gives y = 40. MaximizedBounds is given relative to the screen,
			// so maximizing fills the working area rather than the whole screen.
			int x, y;
           
            Rectangle WorkingArea = Screen.GetWorkingArea(this);
			x = WorkingArea.X - Screen.GetBounds(this).X;
      
            Rectangle WorkingArea2 = Screen.GetWorkingArea(this);
			y = WorkingArea2.Y - Screen.GetBounds(this).Y;
         
            MaximizedBounds = new System.Drawing.Rectangle(new Point(x, y), Screen.GetWorkingArea(this).Size);

		    // OwnerBounds starts 6 pixels in from the form's left edge and 1 pixel below the top
		    // of the canvas's parent panel, plus the working-area offset on the primary screen.
		    // For example, with the form at (10,10), a canvas panel top of 93 and no offset, it is
		    // (16,104) with width Cursor.Clip.Width - 16 and height Cursor.Clip.Height - 104.
		    Rectangle desktopBounds = DesktopBounds;
		    int boundsX = desktopBounds.X + 6;
		    Rectangle desktopBounds1 = DesktopBounds;
		    int boundsY = desktopBounds1.Y + ((Control)canvas).Parent.Top + 1;
		    if (Screen.FromControl(this).Equals(Screen.PrimaryScreen)) {
		      boundsX += x;
		      boundsY += y;
		    }
            Trace.WriteLine("GUI: Setting Ownerbounds!");
		    canvas.OwnerBounds = new Rectangle(boundsX, boundsY, Cursor.Clip.Width - boundsX, Cursor.Clip.Height - boundsY);

		}

		/// <summary>
		/// Occurs when a key is pressed down
		/// </summary>
		private void FrmMain_KeyDown(object sender, KeyEventArgs e)
		{
			// Key presses that reach the form are passed to the canvas unchanged.
			canvas.OnKeyDown(sender, e);
		}
		
		/// <summary>
		/// Method for closing the Whiteboard program and then stopping the title thread
		/// </summary>
		private void FrmMain_Closing(object sender, CancelEventArgs e)
		{
			if(titelGUIThread != null)
			{
				// The flag is cleared first and Join then waits for the loop to see it. This can
				// take up to about a second, because the loop sleeps between checks.
				this.runTitelgui = false;
				Thread.Sleep(100);
				titelGUIThread.Join();
				titelGUIThread = null;
			}
			// Unlocking closes any open wait dialog before disconnecting. The null check covers
			// the case where WM_QUERYENDSESSION has already dropped the canvas.
			this.isRequestingClose = true;
			LockForm = false;
			if(canvas != null && canvas.Connected)
			{
				Client_Disconnected();
			}
			e_ClipboardStoppedViewing();
		}
		#endregion

		#region PaintMethoden
		/// <summary>
		/// Clips the window to a rectangle with rounded corners of radius 8. It builds a closed
		/// path of four straight edges and four 16x16 quarter arcs and assigns it as the form's
		/// Region. This repeats on every paint, so the shape follows each resize.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Round corners
			float round = 8F;
			float x = 0F;
			float y = 0F;
			float width = this.Size.Width;
			float height = this.Size.Height;
  
			// Create graphic path 
			Graphics g = e.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			System.Drawing.Drawing2D.GraphicsPath GraphPath = new System.Drawing.Drawing2D.GraphicsPath();
			// For a 500x400 window, the top edge runs from (8,0) to (484,0). The top-right arc
			// then sits in the square from (484,0) to (500,16) and sweeps from 270 to 360 degrees
			// down to the right edge.
			GraphPath.AddLine(x+round,y, x+width-(round*2), y);
			GraphPath.AddArc(x+width-(round*2),y,round*2,round*2,270,90);
			GraphPath.AddLine(x+width,y+round,x+width,y+height-(round*2));
			GraphPath.AddArc(x+width-(round*2),y+height-(round*2), round*2,round*2,0,90);
			GraphPath.AddLine(x+width-(round*2),y+height,x+round,y+height);
			GraphPath.AddArc(x,y+height-(round*2),round*2,round*2,90,90);
			GraphPath.AddLine(x,y+height-(round*2),x,y+round);
			GraphPath.AddArc(x,y,round*2,round*2,180,90);
			GraphPath.CloseFigure();
			Pen DrawPen;
			DrawPen = new Pen(Color.Transparent,1);
			g.DrawPath(DrawPen,GraphPath);
			// Only the area inside the path stays part of the window, so the four corners outside
			// the arcs are cut away.
			this.Region = new System.Drawing.Region(GraphPath);

			base.OnPaint(e);
		}
		#endregion

		#region Menumethoden
		/// <summary>
		/// Method for including the items into the pointers MenuItem
		/// </summary>
		private void GetBitMenus()
		{
			// Pointer menu
			for (int i=0;i<8;i++)
			{
				// One template item is made per pointer image, eight in all, matching
				// imageListPointers. Two clones go into the toolbar drop-down and the Change
				// submenu, and each clone's Index (0 to 7) selects its image in PointerDrawItem
				// and tbPointer_Click.
				MenuItem tpMI = new MenuItem();
				tpMI.OwnerDraw = true;
				tpMI.DrawItem += new DrawItemEventHandler(this.PointerDrawItem);
				tpMI.MeasureItem += new MeasureItemEventHandler(this.PointerMeasureItem);
				tpMI.Click += new EventHandler(this.tbPointer_Click);
				contextMenuEditPointers.MenuItems.Add(tpMI.CloneMenu());
				menuItemPointerChange.MenuItems.Add(tpMI.CloneMenu());
            }
        }

		/// <summary>
		/// Method for drawing the items into the pointers MenuItem
		/// </summary>
		private  void PointerDrawItem(object sender, DrawItemEventArgs e)
		{
			Rectangle _rectangle;
			MenuItem _menu;
			Brush _brush;
			// The image is drawn 32x32 at the item's top-left corner, matching the 32-pixel height
			// that PointerMeasureItem reports.
			_rectangle = new Rectangle(e.Bounds.X, e.Bounds.Y, 32, 32);
			_menu = (MenuItem)sender;
			// Unselected items get the control color and the item under the mouse gets the
			// highlight color; the brush is disposed after the switch.
			if ((e.State & DrawItemState.Selected) == 0)
			{
				_brush = new SolidBrush(SystemColors.Control);
			}
			else
			{
				_brush = new SolidBrush(SystemColors.Highlight);
			}
			e.Graphics.FillRectangle(_brush, e.Bounds);
			// Every case draws the image whose index equals the item's Index, so items 0 to 7 show
			// their pointer, and any higher index draws only the background.
			switch(_menu.Index)
			{
				case 0:
					e.Graphics.DrawImage(imageListPointers.Images[(_menu.Index)], _rectangle);
					break;
				case 1:
					e.Graphics.DrawImage(imageListPointers.Images[(_menu.Index)], _rectangle);
					break;
				case 2:
					e.Graphics.DrawImage(imageListPointers.Images[(_menu.Index)], _rectangle);
					break;
				case 3:
					e.Graphics.DrawImage(imageListPointers.Images[(_menu.Index)], _rectangle);
					break;
				case 4:
					e.Graphics.DrawImage(imageListPointers.Images[(_menu.Index)], _rectangle);
					break;
				case 5:
					e.Graphics.DrawImage(imageListPointers.Images[(_menu.Index)], _rectangle);
					break;
				case 6:
					e.Graphics.DrawImage(imageListPointers.Images[(_menu.Index)], _rectangle);
					break;
				case 7:
					e.Graphics.DrawImage(imageListPointers.Images[(_menu.Index)], _rectangle);
					break;

				default:break;
			}
			_brush.Dispose();
		}

		/// <summary>
		/// Method for measuring the size of the image into the pointers MenuItem
		/// </summary>
		private  void PointerMeasureItem(object sender, MeasureItemEventArgs e)
		{
			// The 32-pixel height fits the pointer image; the width of 20 is what each item
			// reports to the menu's own layout.
			e.ItemHeight = 32;
			e.ItemWidth = 20;
		}

		/// <summary>
		/// Method for controling the click event into the pointers MenuItem
		/// </summary>
		private  void tbPointer_Click(object sender, EventArgs e)
		{
			MenuItem tpMI = (MenuItem)sender;
			// Normal path: the pointer becomes the active tool and the toolbar is updated.
			// Right-mouse path: only the canvas's pointer image is changed.
			if(!canvas.IsRightMouseDown)
			{
				// The 16-pixel image goes into toolbar slot 8 and the 32-pixel one to the canvas,
				// both chosen by the clicked item's Index.
				imageListToolBarIcons.Images[8] = imageListPointers16.Images[tpMI.Index];
				tbPointer.ImageIndex = 8;
				canvas.SetPointerImage(imageListPointers.Images[tpMI.Index], true);
				canvas.SetActiveUtil(Canvas.UtilType.Pointer);
				toolBar1.Refresh();
				// Each button's pushed state is recomputed from canvas.ActiveUtil, so only the
				// button of the tool the canvas reports stays pressed.
				tbSelect.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Selection);
				tbLine.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Line);
				tbArrow.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Arrow);
				tbRectangle.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Rectangle);
				tbEllipse.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Ellipse);
				tbFreeHand.Pushed = (canvas.ActiveUtil == Canvas.UtilType.FreeHand);
				tbText.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Text);
				tbPointer.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Pointer);
			}
			else
			{
				// On this path only the pointer image is passed, with false; the active tool and
				// the toolbar stay unchanged.
				canvas.SetPointerImage(imageListPointers.Images[tpMI.Index], false);
			}
			// Clearing the flag makes the next menu click take the normal path unless the canvas
			// sets it again.
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for including the items into the color MenuItem
		/// </summary>
		private  void GetBitColorMenus()
		{
			// Color menu
			for (int i=0;i<5;i++)
			{
				// Five passes of eight items give 40 entries, one per drawColors color and
				// imageListColors image. Item Index n maps to drawColors[n]; the first item of the
				// third column, for example, is index 16, Color.FromArgb(255,0,0).
				MenuItem tpMI = new MenuItem();
				tpMI.OwnerDraw = true;
				tpMI.DrawItem += new DrawItemEventHandler(this.ColorDrawItem);
				tpMI.MeasureItem += new MeasureItemEventHandler(this.ColorMeasureItem);
				tpMI.Click += new EventHandler(this.tbColor_Click);
				contextMenuColors.MenuItems.Add(tpMI);
				// Break is set on the first item of each pass, so it starts a new column and the
				// drop-down shows five columns of eight colors.
				tpMI.Break = true;

				// The other seven items of the column get the same handlers; only their position,
				// and so their Index, differs.
				MenuItem tpMI1 = new MenuItem();
				tpMI1.OwnerDraw = true;
				tpMI1.DrawItem += new DrawItemEventHandler(this.ColorDrawItem);
				tpMI1.MeasureItem += new MeasureItemEventHandler(this.ColorMeasureItem);
				tpMI1.Click += new EventHandler(this.tbColor_Click);
				contextMenuColors.MenuItems.Add(tpMI1);

				MenuItem tpMI2 = new MenuItem();
				tpMI2.OwnerDraw = true;
				tpMI2.DrawItem += new DrawItemEventHandler(this.ColorDrawItem);
				tpMI2.MeasureItem += new MeasureItemEventHandler(this.ColorMeasureItem);
				tpMI2.Click += new EventHandler(this.tbColor_Click);
				contextMenuColors.MenuItems.Add(tpMI2);

				MenuItem tpMI3 = new MenuItem();
				tpMI3.OwnerDraw = true;
				tpMI3.DrawItem += new DrawItemEventHandler(this.ColorDrawItem);
				tpMI3.MeasureItem += new MeasureItemEventHandler(this.ColorMeasureItem);
				tpMI3.Click += new EventHandler(this.tbColor_Click);
				contextMenuColors.MenuItems.Add(tpMI3);

				MenuItem tpMI4 = new MenuItem();
				tpMI4.OwnerDraw = true;
				tpMI4.DrawItem += new DrawItemEventHandler(this.ColorDrawItem);
				tpMI4.MeasureItem += new MeasureItemEventHandler(this.ColorMeasureItem);
				tpMI4.Click += new EventHandler(this.tbColor_Click);
				contextMenuColors.MenuItems.Add(tpMI4);

				MenuItem tpMI5 = new MenuItem();
				tpMI5.OwnerDraw = true;
				tpMI5.DrawItem += new DrawItemEventHandler(this.ColorDrawItem);
				tpMI5.MeasureItem += new MeasureItemEventHandler(this.ColorMeasureItem);
				tpMI5.Click += new EventHandler(this.tbColor_Click);
				contextMenuColors.MenuItems.Add(tpMI5);

				MenuItem tpMI6 = new MenuItem();
				tpMI6.OwnerDraw = true;
				tpMI6.DrawItem += new DrawItemEventHandler(this.ColorDrawItem);
				tpMI6.MeasureItem += new MeasureItemEventHandler(this.ColorMeasureItem);
				tpMI6.Click += new EventHandler(this.tbColor_Click);
				contextMenuColors.MenuItems.Add(tpMI6);

				MenuItem tpMI7 = new MenuItem();
				tpMI7.OwnerDraw = true;
				tpMI7.DrawItem += new DrawItemEventHandler(this.ColorDrawItem);
				tpMI7.MeasureItem += new MeasureItemEventHandler(this.ColorMeasureItem);
				tpMI7.Click += new EventHandler(this.tbColor_Click);
				contextMenuColors.MenuItems.Add(tpMI7);
			}
		}

		/// <summary>
		/// Method for drawing the items into the color MenuItem 
		/// </summary>
		private  void ColorDrawItem(object sender, DrawItemEventArgs e)
		{
			Rectangle _rectangle;
			MenuItem _menu;
			Brush _brush, _colour;
			// The 14x14 swatch sits 3 pixels left of and 1 pixel below the item's bounds, inside a
			// 16x16 background that starts 4 pixels left.
			_rectangle = new Rectangle(e.Bounds.X - 3, e.Bounds.Y + 1, 14, 14);
			_menu = (MenuItem)sender;
			if ((e.State & DrawItemState.Selected) == 0)
			{
				_brush = new SolidBrush(SystemColors.Control);
			}
			else
			{
				_brush = new SolidBrush(SystemColors.Highlight);
			}
			e.Graphics.FillRectangle(_brush, new Rectangle(e.Bounds.X - 4, e.Bounds.Y, 16, 16));
			_brush.Dispose();
			// drawColors is indexed by the item's Index, which stays within 0 to 39 because
			// exactly 40 items are built and the copies in other menus are added in the same
			// order.
			_colour = new SolidBrush(drawColors[_menu.Index]);
			e.Graphics.FillRectangle(_colour, _rectangle);
			_colour.Dispose();
		}

		/// <summary>
		/// Method for measuring the size of the image into the color MenuItem
		/// </summary>
		private void ColorMeasureItem(object sender, MeasureItemEventArgs e)
		{
			// Items report a height of 16 to match the background square and a width of 1.
			e.ItemHeight = 16;
			e.ItemWidth = 1;
		}

		/// <summary>
		/// Method for controling the click event into the color MenuItem
		/// </summary>
		private void tbColor_Click(object sender, EventArgs e)
		{
			MenuItem tpMI = (MenuItem)sender;
			// The color is looked up before the branch so that both paths send the same value to
			// the canvas.
			Color tmpColor = drawColors[tpMI.Index];
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetPenColor(tmpColor, true);
				// Toolbar slot 9 receives the image with the same index as the color, so the Color
				// button shows the chosen swatch.
				imageListToolBarIcons.Images[9] = imageListColors.Images[tpMI.Index];
				tbColor.ImageIndex = 9;
				toolBar1.Refresh();
			}
			else
			{
				canvas.SetPenColor(tmpColor, false);
			}
			resetMenuItemRightMouseButton();
		}


		/// <summary>
		/// Method for including the items into the width MenuItem
		/// </summary>
		private  void GetBitWidthMenus()
		{
			// Width menu
			for (int i=0;i<10;i++)
			{
				// Ten items whose Index + 1 gives pen widths 1 to 10; WidthDrawItem draws each
				// with a pen of that width.
				MenuItem tpMI = new MenuItem();
				tpMI.OwnerDraw = true;
				tpMI.DrawItem += new DrawItemEventHandler(this.WidthDrawItem);
				tpMI.MeasureItem += new MeasureItemEventHandler(this.WidthMeasureItem);
				tpMI.Click += new EventHandler(this.tbWidth_Click);
				contextMenuWidths.MenuItems.Add(tpMI);
			}
		}

		/// <summary>
		/// Method for drawing the items into the width MenuItem
		/// </summary>
		private  void WidthDrawItem(object sender, DrawItemEventArgs e)
		{
			Rectangle _rectangle;
			MenuItem _menu;
			Brush _brush;
			Pen _pen;
			Rectangle _rect;
			double half;
			int yOffset;

			// The drawing area is inset by 1 pixel at the top and shrunk by 2 pixels in width and
			// height from the item bounds.
			_rectangle = new Rectangle(e.Bounds.X, e.Bounds.Y + 1, (e.Bounds.Width - 2), e.Bounds.Height - 2);
			_menu = (MenuItem)sender;
			// Unselected items draw a black line on the control color; the selected item draws a
			// white line on the highlight color so the line stays visible.
			if ((e.State & DrawItemState.Selected) == 0)
			{
				_pen = new Pen(Color.Black, _menu.Index + 1);
				_brush = new SolidBrush(SystemColors.Control);
			}
			else
			{
				_pen = new Pen(Color.White, _menu.Index + 1);
				_brush = new SolidBrush(SystemColors.Highlight);
			}
			_rect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
			e.Graphics.FillRectangle(_brush, _rect);
			_brush.Dispose();
			// _rectangle.Height / 2 is integer division done before the conversion to double. A
			// 20-pixel item gives an 18-pixel rectangle starting at Y+1, half = 9, and the line at
			// Y+10.
			half =(_rectangle.Height/2);
			yOffset = _rectangle.Bottom - (Convert.ToInt16(half));
			// The line runs from 4 pixels inside the left edge to 4 pixels short of the item's
			// right edge.
			e.Graphics.DrawLine(_pen, new Point(_rectangle.X + 4, yOffset), new Point(_rectangle.X + _rectangle.Width - 2, yOffset));
			_pen.Dispose();
		}

		/// <summary>
		/// Method for measuring the size of the image into the width MenuItem
		/// </summary>
		private  void WidthMeasureItem(object sender, MeasureItemEventArgs e)
		{
			e.ItemHeight = 20;
			e.ItemWidth = 20;
		}

		/// <summary>
		/// Method for controling the click event into the width MenuItem
		/// </summary>
		private  void tbWidth_Click(object sender, EventArgs e)
		{
			MenuItem tpMI = (MenuItem)sender;
			// The item's Index maps to pen widths 1 to 10: the first item gives 1, the last gives
			// 10.
			int width = (tpMI.Index + 1);
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetPenWidth(width, true);
				// The width image index is width - 1, so a width of 3 puts image 2 into toolbar
				// slot 10.
				imageListToolBarIcons.Images[10] = imageListWidths.Images[width - 1];
				tbWidth.ImageIndex = 10;
				toolBar1.Refresh();
			}
			else
			{
				canvas.SetPenWidth(width, false);
			}
			resetMenuItemRightMouseButton();
		}
		#endregion

		#region Layout

		/// <summary>
		/// Arranges the title bar, the menu labels and the canvas and computes the minimum window size
		/// </summary>
		private void ArrangeControls()
		{
			// Sets MaximizedBounds to the working area again; Resize, the title-bar drag and the
			// maximize click later replace it with the screen-relative version.
			MaximizedBounds = Screen.GetWorkingArea(this);
			// The minimum width starts at the right edge of the last toolbar button plus 10, so
			// the toolbar never gets clipped.
			this.MinimumSize = new Size(tbWidth.Rectangle.Right + 10, this.MinimumSize.Height);
			// The title panel takes the height of the taller of the logo and the close box.
			panelControlBox.Height = pictureBoxLogo.Height > pictureBoxClose.Height ? pictureBoxLogo.Height : pictureBoxClose.Height;
			int iconsWidth = pictureBoxLogo.Width + pictureBoxMinimize.Width + pictureBoxMaximize.Width + pictureBoxClose.Width;
			// Adds the margins around the logo and buttons to their widths. With the designer
			// positions: logo left 5, right margin 500 - 494 = 6, the two button gaps -1 each, the
			// extra 10, and icons 188 + 3 x 19 = 245, giving 264.
			int controlBoxWidth = pictureBoxLogo.Left + (panelControlBox.Width - pictureBoxClose.Right) + (pictureBoxMinimize.Right - pictureBoxMaximize.Left) + (pictureBoxMaximize.Right - pictureBoxClose.Left) + 10 + iconsWidth;
			if (this.MinimumSize.Width < controlBoxWidth)
			{
				this.MinimumSize = new Size(controlBoxWidth, this.MinimumSize.Height);
			}
			// The menu labels are placed left to right, 5 pixels apart, from their current
			// auto-sized widths, so localized texts do not overlap.
			panelMainMenu.Top = panelControlBox.Bottom;
			menuItemEdit.Left = menuItemFile.Right + 5;
			labelInsert.Left = menuItemEdit.Right + 5;
			labelOptions.Left = labelInsert.Right + 5;
			labelSession.Left = labelOptions.Right + 5;
			// The toolbar is forced to 24 pixels high and the menu panel ends at the toolbar's
			// bottom.
			panelToolBar.Height = 24;
			panelMainMenu.Height = panelToolBar.Bottom;
			// The minimum width must also fit the last menu label plus 15 pixels.
			int menuWidth = labelSession.Right + 15;
			if (this.MinimumSize.Width < menuWidth)
			{
				this.MinimumSize = new Size(menuWidth, this.MinimumSize.Height);
			}
			// The canvas panel starts below the menu and fills the form to 5 pixels from the
			// bottom, leaving room for panelBottom.
			panelCanvas.Top = panelMainMenu.Bottom;
			panelCanvas.Height = this.Height - panelCanvas.Top - 5;
			// The minimum height keeps the title bar, the menu and a 30-pixel strip of canvas
			// visible.
			this.MinimumSize = new Size(this.MinimumSize.Width, panelControlBox.Height + panelMainMenu.Height + 30);
		}
		#endregion

		#region MoveForm

		private  void panelControlBox_MouseDown(object sender, MouseEventArgs e)
		{
			isDragging = true;
			// The grab point is recorded in the coordinates of the title panel or logo that was
			// pressed.
			startPoint = new Point(e.X, e.Y);
		}

        /// <summary>
        /// Method for moving the whiteboard while the title bar is dragged
        /// </summary>
        private  void panelControlBox_MouseMove(object sender, MouseEventArgs e)
        {

            if (e.Button == MouseButtons.Left && isDragging)
            {
                // The title panel moves with the form, so the pointer's offset from the grab point
                // is how far the form must follow. Grabbed at (100,10) and moved to (103,12), the
                // form shifts by (3,2).
                Point tpPoint = new Point(e.X - startPoint.X, e.Y - startPoint.Y);
                this.Location = new Point(this.Location.X + tpPoint.X, this.Location.Y + tpPoint.Y);
                int x, y;
                Rectangle WorkingArea = Screen.GetWorkingArea(this);
                x = WorkingArea.X - Screen.GetBounds(this).X;
                Rectangle WorkingArea2 = Screen.GetWorkingArea(this);
                y = WorkingArea2.Y - Screen.GetBounds(this).Y;
                // MaximizedBounds and canvas OwnerBounds are recomputed the same way as in
                // FrmMain_Resize, because the form may now be on another screen or at a new
                // position.
                MaximizedBounds = new System.Drawing.Rectangle(new Point(x, y), Screen.GetWorkingArea(this).Size);
                int ownerX = DesktopBounds.X + 6;
                Rectangle desktopBounds1 = DesktopBounds;
                int boundsY = desktopBounds1.Y + ((Control)canvas).Parent.Top + 1;
                if (Screen.FromControl(this).Equals(Screen.PrimaryScreen))
                {
                    ownerX += x;
                    boundsY += y;
                }
                canvas.OwnerBounds = new Rectangle(ownerX, boundsY, Cursor.Clip.Width - ownerX, Cursor.Clip.Height - boundsY);
            }
        }

		private  void panelControlBox_MouseUp(object sender, MouseEventArgs e)
		{
			isDragging = false;
		}
		#endregion

		#region ResizeForm
		private  void panelBorders_MouseDown(object sender, MouseEventArgs e)
		{
			// Resizing starts only with the left button and not while maximized; the sending panel
			// decides the cursor shape, and the same press point is stored for each of the three
			// panels.
			if (e.Button == MouseButtons.Left && this.WindowState != FormWindowState.Maximized)
			{
				Panel tpPanel = (Panel)sender;

				if (tpPanel == panelRight)
				{
					startPoint = new Point(e.X, e.Y);
					Cursor.Current = Cursors.SizeWE;
				}

				else if (tpPanel == panelBottom)
				{
					startPoint = new Point(e.X, e.Y);
					Cursor.Current = Cursors.SizeNS;
				}

				else if (tpPanel == panelCorner)
				{
					startPoint = new Point(e.X, e.Y);
					Cursor.Current = Cursors.SizeNWSE;
				}

				else Cursor.Current = Cursors.Default;
			}
		}

		private  void panelBorders_MouseMove(object sender, MouseEventArgs e)
		{
			// These flags are local and start false on every event, so the resize direction is
			// decided anew from whichever panel sent the move.
			bool resizeRight = false;
			bool resizeBottom = false;
			bool resizeDiagonal = false;

			if (this.WindowState != FormWindowState.Maximized)
			{
				Panel tpPanel = (Panel)sender;

				if (tpPanel == panelRight)
				{
					Cursor.Current = Cursors.SizeWE;
					if (e.Button == MouseButtons.Left)
					{
						isResizing = true;
						resizeRight = true;
					}
				}

				else if (tpPanel == panelBottom)
				{
					Cursor.Current = Cursors.SizeNS;
					if (e.Button == MouseButtons.Left)
					{
						isResizing = true;
						resizeBottom = true;
					}
				}

				else if (tpPanel == panelCorner)
				{
					Cursor.Current = Cursors.SizeNWSE;
					if (e.Button == MouseButtons.Left)
					{
						isResizing = true;
						resizeDiagonal = true;
					}
				}

				else Cursor.Current = Cursors.Default;
			}

			// The new size is the current size plus the pointer's offset from the press point.
			// Each border panel is anchored to the edge that moves, so the offset shrinks back
			// after each step; pressing at x = 2 on panelRight and moving to x = 9 widens the form
			// by 7.
			if (e.Button == MouseButtons.Left && isResizing)
			{
				Size tpSize2 = new Size(this.Width + (e.X  - startPoint.X), this.Height + (e.Y  - startPoint.Y));
				// A dimension changes only while the proposed value is strictly greater than
				// MinimumSize; at or below it, that side keeps its size.
				if (tpSize2.Width > this.MinimumSize.Width)
				{
					if (resizeDiagonal || resizeRight)
						this.Width = tpSize2.Width;
				}

				if (tpSize2.Height > this.MinimumSize.Height)
				{
					if (resizeDiagonal || resizeBottom)
						this.Height = tpSize2.Height;
				}

				// Refreshing repaints at once, so OnPaint rebuilds the rounded Region for the new
				// size.
				this.Refresh();
			}
		}

		private  void panelBorders_MouseUp(object sender, MouseEventArgs e)
		{
			Cursor.Current = Cursors.Default;
			// Mouse up on any border panel ends resizing and restores the default cursor.
			this.isResizing = false;
		}
		#endregion

		#region MaxMinCloseEvents

        /// <summary>
        /// Shows the hover picture of the minimize box
        /// </summary>
		private  void pictureBoxMinimize_MouseMove(object sender, MouseEventArgs e)
		{
			// Images 0, 1 and 2 are the normal, hover and pressed pictures. The hover image is
			// applied only when no button is held, so it does not replace the pressed image during
			// a click.
			if (e.Button == MouseButtons.None)
			{
				PictureBox tpPictureBox = (PictureBox)sender;
				tpPictureBox.Image = imageListMinimize.Images[1];
			}
		}
		
		/// <summary>
		/// Shows the pressed picture of the minimize box
		/// </summary>
		private  void pictureBoxMinimize_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PictureBox tpPictureBox = (PictureBox)sender;
				tpPictureBox.Image = imageListMinimize.Images[2];
			}
		}
		
		/// <summary>
		/// Shows the normal picture of the minimize box when the mouse leaves it
		/// </summary>
		private  void pictureBoxMinimize_MouseLeave(object sender, EventArgs e)
		{
			PictureBox tpPictureBox = (PictureBox)sender;
			tpPictureBox.Image = imageListMinimize.Images[0];
		}
		
		/// <summary>
		/// Method for minimize the whiteboard, if you clicked minimize box on the whiteboard
		/// </summary>
		private  void pictureBoxMinimize_Click(object sender, EventArgs e)
		{
			this.WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// Shows the hover picture and the tooltip of the maximize box
		/// </summary>
		private  void pictureBoxMaximize_MouseMove(object sender, MouseEventArgs e)
		{
            PictureBox tpPictureBox = (PictureBox)sender;

			// The image set and tooltip depend on the window state: the restore images and text
			// while maximized, the maximize ones otherwise.
			if (this.WindowState == FormWindowState.Maximized)
			{ 
				if (e.Button == MouseButtons.None)
					tpPictureBox.Image = imageListRestore.Images[1];
				toolTip.SetToolTip(this.pictureBoxMaximize, this.GetString("ToolTipRestore"));
			}
			else 
			{ 
				if (e.Button == MouseButtons.None)
					tpPictureBox.Image = imageListMaximize.Images[1];
				toolTip.SetToolTip(this.pictureBoxMaximize, this.GetString("ToolTipMaximize"));
			}
		}

		/// <summary>
		/// Shows the pressed picture of the maximize box
		/// </summary>
		private  void pictureBoxMaximize_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PictureBox tpPictureBox = (PictureBox)sender;
				if (this.WindowState != FormWindowState.Maximized)
				{
					tpPictureBox.Image = imageListMaximize.Images[2];
				}
				else
				{
					tpPictureBox.Image = imageListRestore.Images[2];
				}
			}
		}
		
		/// <summary>
		/// Shows the normal picture of the maximize box when the mouse leaves it
		/// </summary>
		private  void pictureBoxMaximize_MouseLeave(object sender, EventArgs e)
		{
            PictureBox tpPictureBox = (PictureBox)sender;
			if (this.WindowState != FormWindowState.Maximized)
			{
				tpPictureBox.Image = imageListMaximize.Images[0];
			}
			else
			{
				tpPictureBox.Image = imageListRestore.Images[0];
			}
		}

		/// <summary>
		/// Method for maximizing or restoring the whiteboard
		/// </summary>
		private void pictureBoxMaximize_Click(object sender, EventArgs e)
		{
			// Restoring switches the box back to the maximize image and tooltip.
			if (this.WindowState == FormWindowState.Maximized)
			{
				this.WindowState = FormWindowState.Normal;
				toolTip.SetToolTip(this.pictureBoxMaximize, this.GetString("ToolTipMaximize"));
				this.pictureBoxMaximize.Image = imageListMaximize.Images[0];
			}
			else
			{

				// Before maximizing, MaximizedBounds is set to the working area relative to the
				// screen, the same calculation FrmMain_Resize uses.
				int x, y;
				Rectangle WorkingArea = Screen.GetWorkingArea(this);
				x = WorkingArea.X - Screen.GetBounds(this).X;
				Rectangle WorkingArea2 = Screen.GetWorkingArea(this);
				y = WorkingArea2.Y - Screen.GetBounds(this).Y;
				MaximizedBounds = new System.Drawing.Rectangle(new Point(x, y), Screen.GetWorkingArea(this).Size);
				this.WindowState = FormWindowState.Maximized;
				toolTip.SetToolTip(this.pictureBoxMaximize, this.GetString("ToolTipRestore"));
				this.pictureBoxMaximize.Image = imageListRestore.Images[0];
			}
			// Refreshing repaints so the rounded Region matches the new window size.
			this.Refresh();
		}
		
		/// <summary>
		/// Shows the hover picture of the close box
		/// </summary>
		private  void pictureBoxClose_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.None)
			{
                PictureBox tpPictureBox = (PictureBox)sender;
				tpPictureBox.Image = imageListClose.Images[1];
			}
		}
		
		/// <summary>
		/// Shows the pressed picture of the close box
		/// </summary>
		private void pictureBoxClose_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PictureBox tpPictureBox = (PictureBox)sender;
				tpPictureBox.Image = imageListClose.Images[2];
			}
		}
		
		/// <summary>
		/// Shows the normal picture of the close box when the mouse leaves it
		/// </summary>
		private  void pictureBoxClose_MouseLeave(object sender, EventArgs e)
		{
			PictureBox tpPictureBox = (PictureBox)sender;
			tpPictureBox.Image = imageListClose.Images[0];
		}
		
		/// <summary>
		/// Method for close the whiteboard, if you clicked close box on the whiteboard
		/// </summary> 
		private  void pictureBoxClose_Click(object sender, EventArgs e)
		{
			// Closing is left to whoever handles ClientSendCloseEvent, which Main connects to
			// Close. The event is invoked directly, so it must have a subscriber.
			this.isRequestingClose = true;
			ClientSendCloseEvent();
		}

		private  void labelEnter(object sender, System.EventArgs e)
		{
			Label tpLabel = (Label)sender;
			// Menu labels take the highlight colors while the mouse is over them, imitating a menu
			// bar.
			tpLabel.BackColor = System.Drawing.SystemColors.Highlight;
			tpLabel.ForeColor = System.Drawing.SystemColors.HighlightText;
		}

		private  void labelLeave(object sender, System.EventArgs e)
		{
			Label tpLabel = (Label)sender;
			// Leaving the label restores the form's background color and black text.
			tpLabel.BackColor = this.BackColor;
			tpLabel.ForeColor = System.Drawing.Color.Black;
		}

		private  void resetMenuItemRightMouseButton()
		{
			// Clears the canvas flag that sends the next menu choice down the right-mouse path.
			canvas.IsRightMouseDown = false;
		}
		#endregion

		#region MainMenuFile

		/// <summary>
		/// Method for showing the File popUpMenu with the menu items New, Open, Save, SaveAs and Exit
		/// </summary>
		private  void menuItemFile_Click(object sender, EventArgs e)
		{
			// The File menu opens just below its label, at the label's left edge, in panelMainMenu
			// coordinates.
			contextMenuMainFile.Show(this.panelMainMenu, new System.Drawing.Point(menuItemFile.Left, menuItemFile.Bottom));
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the File popUpMenu MenuItem New
		/// </summary>
		private  void MenuNew_Click(object sender, EventArgs e)
		{
			DialogResult _dlResult;
			bool goOn = true;
			// Either status flag counts as unsaved work: local edits that can be undone, or
			// content received from others.
			if (canvas.UndoStatus || canvas.ReceivedStatus)
			{
				_dlResult = MessageBox.Show(this, this.modifiedMessage1 + " " + this.fileName + modifiedMessage2,
					Application.ProductName, 
					MessageBoxButtons.YesNoCancel, 
					MessageBoxIcon.Exclamation );

				// Cancel keeps the drawing. Yes continues only if the save succeeds, which may
				// first ask for a file name. No discards the changes.
				switch (_dlResult)
				{
					case DialogResult.Cancel:
						goOn = false;
						break;

					case DialogResult.Yes:
						goOn = SaveLoad(SaveLoadEnum.Save);
						break;

					case DialogResult.No:
						break;

					default:
						break;
				}
			}

			if (goOn)
			{
				// After clearing, SendAll sends the now empty board to the other clients, and both
				// status flags are reset.
				canvas.ClearGraphList();
				canvas.Refresh();
				canvas.SendAll(); // clear at client
				this.fileName = this.fileDefaultName;
				canvas.UndoStatus = false;
				canvas.ReceivedStatus = false;
			}

			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the File popUpMenu MenuItem Open
		/// </summary>
		private  void MenuOpen_Click(object sender, EventArgs e)
		{
			DialogResult _dlResult;
			bool goOn = true;
			// The same unsaved-changes prompt as New is shown before opening another project.
			if (canvas.UndoStatus || canvas.ReceivedStatus)
			{
				_dlResult = MessageBox.Show(this, this.modifiedMessage1 + " " + this.fileName + modifiedMessage2,
					Application.ProductName, 
					MessageBoxButtons.YesNoCancel, 
					MessageBoxIcon.Exclamation );

				switch (_dlResult)
				{
					case DialogResult.Cancel:
						goOn = false;
						break;

					case DialogResult.Yes:
						goOn = SaveLoad(SaveLoadEnum.Save);
						break;

					case DialogResult.No:
						break;

					default:
						break;
				}
			}
			// loadFile returns false on a cancelled dialog or an unreadable file; then nothing is
			// sent and the status flags keep their values.
			if (goOn && loadFile())
			{
				canvas.SendAll(); // send to clients
				canvas.UndoStatus = false;
				canvas.ReceivedStatus = false;
			}

			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the File popUpMenu MenuItem Save
		/// </summary>
		private  void MenuSave_Click(object sender, EventArgs e)
		{
			// Saves to the current path, or asks for one first when that path does not exist.
			this.SaveLoad(SaveLoadEnum.Save);
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the File popUpMenu MenuItem SaveAsProject
		/// </summary>
		private  void MenuSaveAsProject_Click(object sender, EventArgs e)
		{
			// Always asks for a file name before writing the project.
			this.SaveLoad(SaveLoadEnum.SaveAs);
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Saves the drawing as a picture while the form is disabled
		/// </summary>
		private void savePicture()
		{
			// The form is disabled while the dialog is open, and the finally block enables it
			// again even if the dialog or the write throws.
			this.Enabled = false;
			try
			{
				saveFileDialog.FileName = fileSaveName;
				saveFileDialog.Filter = this.fileFilterPictureChildOptions;
				DialogResult _dlResult = saveFileDialog.ShowDialog();
				if (_dlResult == DialogResult.OK)
				{
					canvas.UnSelectAll();
					canvas.DrawBitmap = true;
					canvas.Refresh();
					// FilterIndex is 1-based and follows the order of
					// fileFilterPictureChildOptions; an index outside 1 to 5 writes nothing.
					switch (saveFileDialog.FilterIndex)
					{
						case 1:
							canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Bmp);
							break;
						case 2:
							canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Jpeg);
							break;
						case 3:
							canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Gif);
							break;
						case 4:
							canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Tiff);
							break;
						case 5:
							canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Png);
							break;
						default:
							break;
					}
				}
			}
			finally
			{
				this.Enabled = true;
			}
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the File popUpMenu MenuItem SaveAsPicture
		/// </summary>
		private  void MenuSaveAsPicture_Click(object sender, EventArgs e)
		{
			// Before the image is written, the selection is cleared and the canvas redrawn with
			// DrawBitmap set.
			saveFileDialog.FileName = fileSaveName;
			saveFileDialog.Filter = this.fileFilterPictureChildOptions;
			DialogResult _dlResult = saveFileDialog.ShowDialog();
			if (_dlResult == DialogResult.OK)
			{
				canvas.UnSelectAll();
				canvas.DrawBitmap = true;
				canvas.Refresh();
				// The same 1 to 5 format mapping as in savePicture decides the format of
				// canvas.Drawing on disk.
				switch (saveFileDialog.FilterIndex)
				{
					case 1:
						canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Bmp);
						break;
					case 2:
						canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Jpeg);
						break;
					case 3:
						canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Gif);
						break;
					case 4:
						canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Tiff);
						break;
					case 5:
						canvas.Drawing.Save(saveFileDialog.FileName, ImageFormat.Png);
						break;
					default:
						break;
				}
			}

			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the File popUpMenu MenuItem Exit
		/// </summary>
		private  void MenuExit_Click(object sender, EventArgs e)
		{
			// Like the close box: it sets the request flag and leaves the closing to the
			// ClientSendCloseEvent handler.
			this.isRequestingClose = true;
			ClientSendCloseEvent();
		}
		#endregion

		#region MainMenuEdit

		/// <summary>
		/// Method for showing the Edit popUpMenu with the menu items Undo, Cut, Copy, Paste, Delete, Bring to front, Send to back and Select all
		/// </summary>
		private  void menuItemEdit_Click(object sender, EventArgs e)
		{
			// The Edit menu is rebuilt on each click by merging copies of the Undo, separator and
			// edit menus. The enabled states of the Undo and Paste items are therefore taken from
			// the originals at the moment the menu opens.
			contextMenuMainSelect = new ContextMenu();
			contextMenuMainSelect.MergeMenu(contextMenuUndo);
			contextMenuMainSelect.MergeMenu(contextMenuSeparator);
			contextMenuMainSelect.MergeMenu(contextMenuMainEdit);
			contextMenuMainSelect.Show(this.panelMainMenu, new System.Drawing.Point(menuItemEdit.Left, menuItemEdit.Bottom));
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Edit popUpMenu MenuItem Undo
		/// </summary>
		private  void MenuUndo_Click(object sender, EventArgs e)
		{
			// The Undo item is enabled and disabled by the canvas's UndoEnabled event through
			// Canvas_UndoEnabled.
			canvas.Undo();
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the Edit popUpMenu MenuItem Cut
		/// </summary>
		private  void MenuCut_Click(object sender, EventArgs e)
		{
			canvas.CutToClipboard();
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the Edit popUpMenu MenuItem Copy
		/// </summary>
		private  void MenuCopy_Click(object sender, EventArgs e)
		{
			canvas.CopyToClipboard();
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the Edit popUpMenu MenuItem Paste
		/// </summary>
		private  void MenuPaste_Click(object sender, EventArgs e)
		{
			// The Paste items are enabled only after the canvas reports paste as possible through
			// Client_PasteEnabled.
			canvas.PasteFromClipboard();
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the Edit popUpMenu MenuItem Delete
		/// </summary>
		private  void MenuDelete_Click(object sender, EventArgs e)
		{
			// Delete and Select All refresh the canvas here after their change.
			canvas.DeleteSelected();
			resetMenuItemRightMouseButton();
			canvas.Refresh();
		}

		/// <summary>
		/// Method for controling the click event into the Edit popUpMenu MenuItem BringToFront
		/// </summary>
		private  void MenuBringToFront_Click(object sender, EventArgs e)
		{
			canvas.SetBringToFront();
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the Edit popUpMenu MenuItem SendToBack
		/// </summary>
		private  void MenuSendToBack_Click(object sender, EventArgs e)
		{
			canvas.SetSendToBack();
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Method for controling the click event into the Edit popUpMenu MenuItem
		/// SelectAll
		/// </summary>
		private  void MenuSelectAll_Click(object sender, EventArgs e)
		{
			canvas.SelectAll();
			resetMenuItemRightMouseButton();
			canvas.Refresh();
		}
		#endregion

		#region MainMenuInsert
		
		/// <summary>
		/// Method for showing the Insert PopUpMenu with the MenuItem Picture
		/// </summary>
		private  void labelInsert_Click(object sender, EventArgs e)
		{
			// The Insert menu opens below its label, like the File menu.
			contextMenuInsert.Show(this.panelMainMenu, new System.Drawing.Point(labelInsert.Left, labelInsert.Bottom));
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Insert popUpMenu 
		/// MenuItem InsertPictureFromFile
		/// </summary>
		private  void MenuInsertPictureFromFile_Click(object sender, EventArgs e)
		{
			openFileDialog.Filter = this.fileFilterPicture;
			// The file name is cleared so the dialog opens without the previous choice.
			openFileDialog.FileName="";
			DialogResult _result = openFileDialog.ShowDialog();
			if(_result == System.Windows.Forms.DialogResult.OK)
			{
				// Switching to the Selection tool goes through toolBar1_ButtonClick so the pushed
				// states update too; the new picture is then placed at (0,0).
				ToolBarButtonClickEventArgs e1 = new ToolBarButtonClickEventArgs(tbSelect);
				this.toolBar1_ButtonClick(tbSelect, e1);

				canvas.SetPictureImage(new System.Drawing.Bitmap(openFileDialog.FileName), 0, 0);
			}
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Insert popUpMenu 
		/// MenuItem InsertPictureFromClipboard
		/// </summary>
		private  void MenuInsertPictureFromClipboard_Click(object sender, EventArgs e)
		{
			// Clipboard access needs an STA thread. setPictureFromClip, started on that thread,
			// posts itself back to the UI thread, and the worker ends as soon as it has posted.
			clipboardThread = new Thread(new ThreadStart(delegate { this.setPictureFromClip(sender, e); }));
			clipboardThread.SetApartmentState(ApartmentState.STA);
			clipboardThread.Start();
		}

		private  void setPictureFromClip(object sender, EventArgs e)
		{
			// On the worker thread InvokeRequired is true, so the same method is queued on the UI
			// thread with its original arguments and the worker returns at once.
			if (InvokeRequired)
			{
				setPictureFromClipCallback callback = new setPictureFromClipCallback(setPictureFromClip);
				Object[] parameters = new Object[]{sender, e};
				this.BeginInvoke(callback, parameters);
				return;
			}

			// Only bitmap clipboard data is inserted; any other content leaves the canvas
			// unchanged.
			if (System.Windows.Forms.Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap))
			{
				ToolBarButtonClickEventArgs e1 = new ToolBarButtonClickEventArgs(tbSelect);
				this.toolBar1_ButtonClick(tbSelect, e1);
				canvas.SetPictureImage((System.Drawing.Image)System.Windows.Forms.Clipboard.GetDataObject().GetData(DataFormats.Bitmap), 0, 0);
			}
			resetMenuItemRightMouseButton();
		}
		
		#endregion

		#region MainMenuOptionen

		/// <summary>
		/// Method for showing the Options popUpMenu
		/// </summary>
		private  void labelOptions_Click(object sender, EventArgs e)
		{
			// Built from merged copies: background, a Color submenu, a Width submenu and the text
			// settings.
			contextMenuMainSelect = new ContextMenu();
			contextMenuMainSelect.MergeMenu(contextMenuBackground);
			ContextMenu tmpContextMenu1 = new ContextMenu();
			tmpContextMenu1.MergeMenu(contextMenuColor);
			// Each of the 40 color items is copied into the Color submenu in order. The copies
			// keep their column breaks, and their Index inside the submenu matches drawColors.
			for( int i = 0; i < contextMenuColors.MenuItems.Count; i++ )
			{
				tmpContextMenu1.MenuItems[0].MenuItems.Add(contextMenuColors.MenuItems[i].CloneMenu());
			}
			contextMenuMainSelect.MergeMenu(tmpContextMenu1);
			ContextMenu tmpContextMenu2 = new ContextMenu();
			tmpContextMenu2.MergeMenu(contextMenuWidth);
			// The ten width items are copied in order, so Index + 1 is still the pen width in
			// tbWidth_Click.
			for( int i = 0; i < contextMenuWidths.MenuItems.Count; i++ )
			{
				tmpContextMenu2.MenuItems[0].MenuItems.Add(contextMenuWidths.MenuItems[i].CloneMenu());
			}
			contextMenuMainSelect.MergeMenu(tmpContextMenu2);
			contextMenuMainSelect.MergeMenu(contextMenuText);
			contextMenuMainSelect.Show(this.panelMainMenu, new System.Drawing.Point(labelOptions.Left, labelOptions.Bottom));
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsBackgroundFromFile
		/// </summary>
		private  void MenuOptionsBackgroundFromFile_Click(object sender, EventArgs e)
		{
			// Unlike the insert dialog, the file name is not cleared here, so the dialog offers
			// the last file chosen through it.
			openFileDialog.Filter = this.fileFilterPicture;
			DialogResult _result = openFileDialog.ShowDialog();
			if(_result == System.Windows.Forms.DialogResult.OK)
			{
				// Both flags are passed as true for a background taken from a file, the clipboard
				// or Clear.
				canvas.SetBackgroundImage((System.Drawing.Image)(new System.Drawing.Bitmap(openFileDialog.FileName)), true, true);
			}
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsBackgroundFromClipboard
		/// </summary>
		private  void MenuOptionsBackgroundFromClipboard_Click(object sender, EventArgs e)
		{
			// Uses the same STA worker and UI-thread hand-off as the picture insert from the
			// clipboard.
			clipboardThread = new Thread(new ThreadStart(this.setBackgroundFromClip));
			clipboardThread.SetApartmentState(ApartmentState.STA);
			clipboardThread.Start();
		}

		private  void setBackgroundFromClip()
		{
			// Marshalled to the UI thread, where the clipboard is read and the canvas updated.
			if (InvokeRequired)
			{
				this.BeginInvoke(new setBackgroundFromClipCallback(setBackgroundFromClip));
				return;
			}

			if (System.Windows.Forms.Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap))
			{
				canvas.SetBackgroundImage((System.Drawing.Image)System.Windows.Forms.Clipboard.GetDataObject().GetData(DataFormats.Bitmap), true, true);
			}
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem ResetBackground
		/// </summary>
		private  void menuItemBackgroundClear_Click(object sender, EventArgs e)
		{
			// Passing null removes the background image.
			canvas.SetBackgroundImage(null, true, true);
			resetMenuItemRightMouseButton();
		}

		private  void MenuAutoClipboard_Click(object sender, EventArgs e)
		{
			// The check mark is toggled first and then copied to the canvas, so menu and canvas
			// cannot disagree after a click.
			MenuAutoClipboard.Checked = !MenuAutoClipboard.Checked;
			canvas.IsAutoPaste = MenuAutoClipboard.Checked;
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsTextFontArial
		/// </summary>
		private  void menuItemOptionsTextFontArial_Click(object sender, EventArgs e)
		{
			// Font handlers follow the common pattern. On the normal path the family goes to the
			// canvas with true and only the chosen family gets the check mark; the right-mouse
			// path passes false and leaves the checks as they are.
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontFamily(getFontFamily("Arial"), true);
				clearAllTextStylesFontSizesFontStylesAtEditMenu();
				menuItemTextFontArial.Checked = true;
			}
			else
			{
				canvas.SetFontFamily(getFontFamily("Arial"), false);
			}
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsTextFontCourierNew
		/// </summary>
		private  void menuItemOptionsTextFontCourierNew_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontFamily(getFontFamily("Courier New"), true);
				clearAllTextStylesFontSizesFontStylesAtEditMenu();
				menuItemTextFontCourierNew.Checked = true;
			}
			else
			{
				canvas.SetFontFamily(getFontFamily("Courier New"), false);
			}
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsTextFontMSSansSerif
		/// </summary>
		private  void menuItemOptionsTextFontMSSansSerif_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontFamily(getFontFamily("Microsoft Sans Serif"), true);
				clearAllTextStylesFontSizesFontStylesAtEditMenu();
				menuItemTextFontMSSansSerif.Checked = true;
			}
			else
			{
				canvas.SetFontFamily(getFontFamily("Microsoft Sans Serif"), false);
			}
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsTextFontTahoma
		/// </summary>
		private  void menuItemOptionsTextFontTahoma_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontFamily(getFontFamily("Tahoma"), true);
				clearAllTextStylesFontSizesFontStylesAtEditMenu();
				menuItemTextFontTahoma.Checked = true;
			}
			else
			{
				canvas.SetFontFamily(getFontFamily("Tahoma"), false);
			}
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsTextFontTimesNewRoman
		/// </summary>
		private  void menuItemOptionsTextFontTimesNewRoman_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontFamily(getFontFamily("Times New Roman"), true);
				clearAllTextStylesFontSizesFontStylesAtEditMenu();
				menuItemTextFontTimesNewRoman.Checked = true;
			}
			else
			{
				canvas.SetFontFamily(getFontFamily("Times New Roman"), false);
			}
			resetMenuItemRightMouseButton();
		}
		
		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsTextFontVerdana
		/// </summary>
		private  void menuItemOptionsTextFontVerdana_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontFamily(getFontFamily("Verdana"), true);
				clearAllTextStylesFontSizesFontStylesAtEditMenu();
				menuItemTextFontVerdana.Checked = true;
			}
			else
			{
				canvas.SetFontFamily(getFontFamily("Verdana"), false);
			}
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Clear the radio buttons of the font families
		/// </summary>
		private  void clearAllTextStylesFontSizesFontStylesAtEditMenu()
		{
			// Unchecks the six font-family items only; sizes and styles are cleared by their own
			// methods.
			menuItemTextFontArial.Checked = false;
			menuItemTextFontCourierNew.Checked = false;
			menuItemTextFontMSSansSerif.Checked = false;
			menuItemTextFontTahoma.Checked = false;
			menuItemTextFontTimesNewRoman.Checked = false;
			menuItemTextFontVerdana.Checked = false;
		}

		/// <summary>
		/// Create a FontFamily from its name
		/// </summary>
		private  FontFamily getFontFamily(string familyName)
		{
			// Constructing a FontFamily throws ArgumentException when no installed font has that
			// name.
			FontFamily fmly = new FontFamily(familyName);
			return fmly;
		}

		/// <summary>
		/// Method for controling the click event into the Options popUpMenu 
		/// MenuItem OptionsTextSize
		/// </summary>
		private  void menuItemOptionsTextSize_Click(object sender, EventArgs e)
		{
			MenuItem tpMI = (MenuItem)sender;
			if(!canvas.IsRightMouseDown)
			{
				// The item's Index maps to the size 8 + 2 x Index: 0 gives 8, 2 gives 12 and 4
				// gives 16, matching the item labels.
				canvas.SetFontSize(tpMI.Index*2+8, true);
				clearAllFontSizes();
				tpMI.Checked = true;
			}
			else
			{
				canvas.SetFontSize(tpMI.Index*2+8, false);
			}
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Clear the radio buttons of the font sizes
		/// </summary>
		private  void clearAllFontSizes()
		{
			// Unchecks all five size items so that only the chosen one shows a check.
			menuItemTextSize8.Checked = false;
			menuItemTextSize10.Checked = false;
			menuItemTextSize12.Checked = false;
			menuItemTextSize14.Checked = false;
			menuItemTextSize16.Checked = false;
		}

		/// <summary>
		/// Set canvas FontStyleBold
		/// </summary>
		private  void menuItemOptionsTextSizeBold_Click(object sender, EventArgs e)
		{
			// Each style handler sends one FontStyle value and checks only its own item, so the
			// style items act as a single choice.
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Bold, true);
				clearAllTextStylesFontStyles();
				menuItemTextStyleBold.Checked = true;
			}
			else
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Bold, false);
			}
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Set canvas FontStyleItalic
		/// </summary>
		private  void menuItemOptionsTextStyleItalic_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Italic, true);
				clearAllTextStylesFontStyles();
				menuItemTextStyleItalic.Checked = true;
			}
			else
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Italic, false);
			}
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Set canvas FontStyleRegular
		/// </summary>
		private  void menuItemOptionsTextStyleRegular_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Regular, true);
				clearAllTextStylesFontStyles();
				menuItemTextStyleRegular.Checked = true;
			}
			else
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Regular, false);
			}
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Set canvas FontStyleUnderline
		/// </summary>
		private  void menuItemOptionsTextStyleUnderline_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Underline, true);
				clearAllTextStylesFontStyles();
				menuItemTextStyleUnderline.Checked = true;
			}
			else
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Underline, false);
			}
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Set canvas FontStyleStrikeout
		/// </summary>
		private  void menuItemOptionsTextStyleStrikeout_Click(object sender, EventArgs e)
		{
			if(!canvas.IsRightMouseDown)
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Strikeout, true);
				clearAllTextStylesFontStyles();
				menuItemTextStyleStrikeout.Checked = true;
			}
			else
			{
				canvas.SetFontStyle(System.Drawing.FontStyle.Strikeout, false);
			}
			resetMenuItemRightMouseButton();
		}

		/// <summary>
		/// Clear the radio buttons of the font styles
		/// </summary>
		private  void clearAllTextStylesFontStyles()
		{
			// Unchecks all five style items before one is checked again.
			menuItemTextStyleBold.Checked = false;
			menuItemTextStyleItalic.Checked = false;
			menuItemTextStyleRegular.Checked = false;
			menuItemTextStyleUnderline.Checked = false;
			menuItemTextStyleStrikeout.Checked = false;
		}

		/// <summary>
		/// Click on the Session label
		/// </summary>
		private  void labelSession_Click(object sender, EventArgs e)
		{

		}
		#endregion

		#region OpenCloseLinesRects

		/// <summary>
		/// Method for controling the click event into the mainmenu toolbar
		/// </summary>
		private  void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// The clicked button is mapped to a tool. Separators and the color and width buttons
			// match none of them and change no tool.
			if (e.Button == tbSelect)
			{ Select_Clicked(); }
			else if (e.Button == tbLine) 
			{ Line_Clicked(); } 
			else if (e.Button == tbArrow) 
			{ Arrow_Clicked(); }
			else if (e.Button == tbRectangle)
			{ Rectangle_Clicked(); }
			else if (e.Button == tbEllipse)
			{ Ellipse_Clicked(); } 
			else if (e.Button == tbFreeHand)
			{ FreeHand_Clicked(); }
			else if (e.Button == tbText)
			{ Text_Clicked(); }
			else if (e.Button == tbPointer)
			{ Pointer_Clicked(); } 

			// The pushed states are rebuilt from the canvas after every click, so at most one tool
			// button shows pressed and a click that changed nothing still leaves the toolbar
			// consistent.
			tbSelect.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Selection);
			tbLine.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Line);
			tbArrow.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Arrow);
			tbRectangle.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Rectangle);
			tbEllipse.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Ellipse);
			tbFreeHand.Pushed = (canvas.ActiveUtil == Canvas.UtilType.FreeHand);
			tbText.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Text);
			tbPointer.Pushed = (canvas.ActiveUtil == Canvas.UtilType.Pointer);
			resetMenuItemRightMouseButton();
		}

        /// <summary>
        /// Set active canvas to select
        /// </summary>
        private void Select_Clicked() { canvas.SetActiveUtil(Canvas.UtilType.Selection); }

        /// <summary>
        /// Set active canvas to line
        /// </summary>
		private  void Line_Clicked() { canvas.SetActiveUtil(Canvas.UtilType.Line); }

        /// <summary>
        /// Set active canvas to arrow
        /// </summary>
		private  void Arrow_Clicked() { canvas.SetActiveUtil(Canvas.UtilType.Arrow); }

        /// <summary>
        /// Set active canvas to rectangle
        /// </summary>
		private  void Rectangle_Clicked() { canvas.SetActiveUtil(Canvas.UtilType.Rectangle); }

        /// <summary>
        /// Set active canvas to elipse
        /// </summary>
		private  void Ellipse_Clicked() { canvas.SetActiveUtil(Canvas.UtilType.Ellipse); }

        /// <summary>
        /// Set active canvas to free hand
        /// </summary>
		private  void FreeHand_Clicked() { canvas.SetActiveUtil(Canvas.UtilType.FreeHand); }

        /// <summary>
        /// Set active canvas to text
        /// </summary>
		private  void Text_Clicked() { canvas.SetActiveUtil(Canvas.UtilType.Text); }

        /// <summary>
        /// Set active canvas to pointer
        /// </summary>
		private  void Pointer_Clicked() { canvas.SetActiveUtil(Canvas.UtilType.Pointer); }
        #endregion

        #region ServerEvents
        /// <summary>
        /// Method for marking the canvas as connected
        /// </summary>
		public  void Client_Connected()
		{
			// FrmMain_Load calls this, and Closing and CloseGUI check the flag before
			// disconnecting.
			canvas.Connected = true;
		}

        /// <summary>
        /// Method for marking the canvas as disconnected
        /// </summary>
		public  void Client_Disconnected()
		{
			canvas.Connected = false;
			// The host is told through ClientSendMsgEvent when one is attached.
			ClientSendMsgEvent?.Invoke("WhiteboardClient Disconnected!"); 
		}

		/// <summary>
		/// Saveguard against an exception that occurs during shut-down
		/// </summary>
		public  void CloseGUI()
		{
			// May be called from any thread. Off the UI thread it queues itself there and returns
			// at once, without waiting for the work.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new closeGUICallback (CloseGUI));
				return;
			}

			LockForm = false;
			// Like Closing, it unlocks first, disconnects only a connected canvas, and then stops
			// clipboard viewing.
			if(canvas.Connected) Client_Disconnected();
			e_ClipboardStoppedViewing();
		}

        /// <summary>
        /// Send the whole whiteboard to the other Clients
        /// </summary>
        public void SendAll()
        {
            // Lets the host push the whole board to the other clients.
            canvas.SendAll();
        }

        /// <summary>
        /// Handle command from the server or other Client
        /// </summary>
        public void DataReceived(object data)
        {
            // A null payload is ignored; anything else goes straight to the canvas.
            if (data != null)
            {
                canvas.Received(data);
            }
        }
        #endregion

        #region Client->Server/Connection->Client
        /// <summary>
        /// Method for sending Client graph objects to other Clients
        /// </summary>
        private void Client_SendObject(GraphBase graph)
        {
            // Passes a newly added graph from the canvas to the host, or does nothing without a
            // subscriber.
            ClientSendObjectEvent?.Invoke(graph);
        }

        /// <summary>
        /// Method for sending Client data to other Clients
        /// </summary>
        private void Client_SendData(ArrayList message)
        {
            // Passes the canvas's change list to the host, or does nothing without a subscriber.
            ClientSendDataEvent?.Invoke(message);
        }
        #endregion

        #region PasteUndoEvent
        /// <summary>
        /// Method for enabling the paste items, if there are items copied into the canvas
        /// </summary>
        private void Client_PasteEnabled(bool pasteEnabled)
        {
            // Both Paste items, in the Edit menu and in the canvas context menu, follow the
            // canvas's state.
            menuItemEditPaste.Enabled = pasteEnabled;
            menuPaste.Enabled = pasteEnabled;
        }

        /// <summary>
        /// Method for enabling the undo item, if there are some undo items
        /// </summary>
        private  void Canvas_UndoEnabled(bool undoEnabled)
        {
            // The original Undo item is updated; every Edit menu built later copies this state.
            MenuUndo.Enabled = undoEnabled;
        }
        #endregion

        #region PopUpMenu
        /// <summary>
        /// Method for showing the context menu of the given type
        /// </summary>
        private void Client_ShowContextMenu(int whichMenu, Point point)
        {
            // The canvas reports points in its own coordinates. Adding the title and menu heights
            // converts them to form coordinates, since ArrangeControls places the canvas panel
            // directly below both.
            Point tmpPoint = new Point(point.X, point.Y + this.panelControlBox.Height + this.panelMainMenu.Height);
            // Menu 0 offers paste and background, 1 the edit commands, 2 edit plus pointer change,
            // 3 edit plus color and text, and 4 edit plus color and width; any other value shows
            // nothing.
            switch (whichMenu)
            {
                case 0:
                    contextMenuMainSelect = new ContextMenu();
                    contextMenuMainSelect.MergeMenu(contextMenuPaste);
                    contextMenuMainSelect.MergeMenu(contextMenuSeparator);
                    contextMenuMainSelect.MergeMenu(contextMenuBackground);
                    contextMenuMainSelect.Show(this, tmpPoint);
                    break;
                case 1:
                    contextMenuMainSelect = new ContextMenu();
                    contextMenuMainSelect.MergeMenu(contextMenuMainEdit);
                    contextMenuMainSelect.Show(this, tmpPoint);
                    break;
                case 2:
                    contextMenuMainSelect = new ContextMenu();
                    contextMenuMainSelect.MergeMenu(contextMenuMainEdit);
                    contextMenuMainSelect.MergeMenu(contextMenuSeparator);
                    contextMenuMainSelect.MergeMenu(contextMenuPointerChange);
                    contextMenuMainSelect.Show(this, tmpPoint);
                    break;
                case 3:
                    contextMenuMainSelect = new ContextMenu();
                    contextMenuMainSelect.MergeMenu(contextMenuMainEdit);
                    contextMenuMainSelect.MergeMenu(contextMenuSeparator);
                    ContextMenu tmpContextMenu1 = new ContextMenu();
                    tmpContextMenu1.MergeMenu(contextMenuColor);
                    // Color items are copied in order so their Index inside the submenu still
                    // matches drawColors.
                    for (int i = 0; i < contextMenuColors.MenuItems.Count; i++)
                    {
                        tmpContextMenu1.MenuItems[0].MenuItems.Add(contextMenuColors.MenuItems[i].CloneMenu());
                    }
                    contextMenuMainSelect.MergeMenu(tmpContextMenu1);
                    contextMenuMainSelect.MergeMenu(contextMenuText);
                    contextMenuMainSelect.Show(this, tmpPoint);
                    break;
                case 4:
                    contextMenuMainSelect = new ContextMenu();
                    contextMenuMainSelect.MergeMenu(contextMenuMainEdit);
                    contextMenuMainSelect.MergeMenu(contextMenuSeparator);
                    ContextMenu tmpContextMenu2 = new ContextMenu();
                    tmpContextMenu2.MergeMenu(contextMenuColor);
                    for (int i = 0; i < contextMenuColors.MenuItems.Count; i++)
                    {
                        tmpContextMenu2.MenuItems[0].MenuItems.Add(contextMenuColors.MenuItems[i].CloneMenu());
                    }
                    contextMenuMainSelect.MergeMenu(tmpContextMenu2);
                    ContextMenu tmpContextMenu3 = new ContextMenu();
                    tmpContextMenu3.MergeMenu(contextMenuWidth);
                    for (int i = 0; i < contextMenuWidths.MenuItems.Count; i++)
                    {
                        tmpContextMenu3.MenuItems[0].MenuItems.Add(contextMenuWidths.MenuItems[i].CloneMenu());
                    }
                    contextMenuMainSelect.MergeMenu(tmpContextMenu3);
                    contextMenuMainSelect.Show(this, tmpPoint);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region ClipboardEvent
		/// <summary>
		/// Method for registering this window in the Windows clipboard viewer chain
		/// </summary>
		private  void e_StartClipboardViewing()
		{
			// The watcher is always created on the UI thread; from another thread the call is
			// queued there instead.
			if (InvokeRequired)
			{
				this.BeginInvoke(new startClipboardViewingCallback (e_StartClipboardViewing));
				return;
			}

			// The watcher is given the form and e_ClipboardChanged as the method to call when the
			// clipboard changes.
			clipboardWatcher = new ClipboardWatcher(this, new MethodInvoker(e_ClipboardChanged));
		}
		
		/// <summary>
		/// Method for passing a changed Windows clipboard to the canvas
		/// </summary>
		private  void e_ClipboardChanged()
		{
			// Only tells the canvas that the clipboard changed; what it does with that stays
			// inside the canvas.
			canvas.ClipboardChanged();
		}

		/// <summary>
		/// Method for removing this window from the Windows clipboard viewer chain
		/// </summary>
		private  void e_ClipboardStoppedViewing()
		{
			// Stopping is also moved to the UI thread, the thread where the watcher was created.
			if (InvokeRequired)
			{
				this.BeginInvoke(new clipboardStoppedViewingCallback (e_ClipboardStoppedViewing));
				return;
			}

			clipboardWatcher.Stop();
		}
		#endregion

		#region WM_Messages_WndProc
		/// <summary>
		/// Method for passing events for all kind of messages
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				case WM_DRAWCLIPBOARD:
					// An exception from the canvas is swallowed so the message is still passed
					// down the viewer chain below.
					try 
					{
						e_ClipboardChanged();
					}
					catch(Exception)
					{
					}
					// Each clipboard change is forwarded to the next viewer so the windows after
					// this one in the chain are notified too.
					SendMessage(_ptrClipbrd, m.Msg, m.WParam, m.LParam);
					break;
				case WM_CHANGECLIPBOARDCHAIN:
					// If the window leaving the chain is this window's next viewer, its successor
					// in LParam becomes the new next; otherwise the message is passed along the
					// chain.
					if(m.WParam==_ptrClipbrd)
						//current next changed to new next
						_ptrClipbrd=m.LParam;
					else
						SendMessage(_ptrClipbrd, m.Msg, m.WParam, m.LParam);
					break;
				case WM_QUERYENDSESSION:
					// At session end the canvas reference is dropped and the form disposed before
					// default processing; Closing then skips the canvas because of its null check.
					if(canvas != null)
					{
						canvas = null;
					}
					Dispose(true);
					break;
				case WM_DESTROY:
					break;
				default:
					break;
			}
			// Every message, handled or not, still goes to the base window procedure.
			base.WndProc (ref m);
		}
		#endregion

		#region TitelbarGuiThread
		private void startTitelgui()
		{
			try
			{
				// Once a second the window text is checked; when it contains " - ", the part
				// before it becomes the title label. "Board - Session" shows as "Board", and text
				// without " - " leaves the label unchanged.
				while(this.runTitelgui)
				{
					int pos = this.Text.IndexOf(" - ");
					if (pos >= 0)
					{
						changetext(this.Text.Substring(0, pos));
					}
					// The one-second sleep sets how quickly title changes appear and how long
					// Closing may wait in Join.
					Thread.Sleep(1000);
				}
			}
			catch(ThreadAbortException){}
			catch{}
		}

		private void changetext(String text)
		{
			// From the title thread the update is queued on the UI thread with BeginInvoke, so the
			// worker never waits for the UI thread.
			if(this.InvokeRequired)
			{
				delegateSetTitelText sttt = new delegateSetTitelText(changetext);
				Object[] parameters = new Object[]{text};
				this.BeginInvoke(sttt, parameters);
			}
			else
			{
				labelTitel.Text = text;
			}
		}
		#endregion

		#region File_Opener_Saver
		/// <summary>
		/// Method for loading swb-file
		/// </summary>
		private  bool loadFile()
		{
			// Returns true only when a project was read and assigned to the canvas; a cancelled
			// dialog or any failure returns false.
			bool loaded = false;
			openFileDialog.FileName = "";
			openFileDialog.Filter = this.fileFilterProject;
			DialogResult _dlResult = openFileDialog.ShowDialog();
			if (_dlResult == DialogResult.OK)
			{
				try
				{
					using (Stream _sFile = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
					{
						IFormatter _iFmt = new BinaryFormatter();
						// The GraphBinder is set as the formatter's Binder, so the stream's type
						// names are resolved through it during deserialization.
						_iFmt.Binder = new GraphBinder();
						SerializationEventArgs _sea = new SerializationEventArgs(_iFmt, _sFile, openFileDialog.FileName);
						try
						{
							// If deserialization throws, the exception is swallowed, the canvas
							// keeps its old GraphList and loaded stays false; the canvas is
							// refreshed either way.
							this.canvas.GraphList = (GraphList)_sea.Formatter.Deserialize(_sea.SerializationStream);
							canvas.ReceivedStatus = false;
							this.fileName = openFileDialog.FileName;
							loaded = true;
						}
						catch(Exception)
						{
						}

						canvas.Refresh();
					}
				}
				catch(Exception)
				{
				}
			}
			return loaded;
		}

		/// <summary>
		/// Method for saving swb-file
		/// </summary>
		private  void saveFile()
		{
			// The form is disabled while the dialog is open and enabled again in the finally
			// block, whatever happens.
			this.Enabled = false;
			try
			{
				this.saveFileDialog.FileName = fileSaveName;
				saveFileDialog.Filter = this.fileFilterProject;
				DialogResult _dlResult = this.saveFileDialog.ShowDialog();
				if (_dlResult == DialogResult.OK)
				{
					// The chosen path becomes fileName before SaveLoad(Save) writes the project.
					this.fileName = this.saveFileDialog.FileName;
					SaveLoad(SaveLoadEnum.Save);
				}
			}
			finally
			{
				this.Enabled = true;
			}
		}

		private  bool SaveLoad(SaveLoadEnum type)
		{
			// Save As always asks for a path and returns false on cancel. Plain Save uses fileName
			// and falls back to Save As when that file does not exist.
			if (type == SaveLoadEnum.SaveAs)
			{
				saveFileDialog.FileName = fileSaveName;
				saveFileDialog.Filter = this.fileFilterProject;
				DialogResult _dlResult = this.saveFileDialog.ShowDialog();
				if (_dlResult == DialogResult.OK)
				{
					this.fileName = this.saveFileDialog.FileName;
				}
				else
				{
					return false;
				}
			}
			else if (!File.Exists(this.fileName))
			{
				// This recursion goes only one level deep, since the SaveAs branch never calls
				// back into SaveLoad.
				return this.SaveLoad(SaveLoadEnum.SaveAs);
			}


			try
			{
				// FileMode.Create truncates an existing file, so each save replaces the whole
				// project with the current GraphList.
				using(Stream _sFile = new FileStream(this.fileName, FileMode.Create, FileAccess.Write))
				{
					IFormatter _iFmt = new BinaryFormatter();
					SerializationEventArgs _sea = new SerializationEventArgs(_iFmt, _sFile, this.fileName);
					_sea.Formatter.Serialize(_sea.SerializationStream, canvas.GraphList);
					// After a successful write the received flag is cleared and true is returned.
					canvas.ReceivedStatus = false;
					return true;
				}
			}
			catch (Exception)
			{
				// Any failure while opening or serializing returns false, which stops New and Open
				// from discarding the drawing.
				return false;
			}
		}
		#endregion

		#region LanguageManagement
        /// <summary>
        /// Method set the language ressources and the client text dependents
        /// </summary>
		private  void checkCurrTextCult()
		{
			// Null becomes "en", so the Language getter returns "en" afterwards.
			if(language == null)
			{
				language = "en";
			}
			
			// The texts are replaced and the controls rearranged only when the resources could be
			// loaded; otherwise the current texts stay.
			if(this.setLocalCulture(language))
			{
				LocalizeUITexts();
				// Only the File and Insert menus are passed through SetViewMenue after the texts
				// change.
				SetViewMenue(contextMenuMainFile);
				SetViewMenue(contextMenuInsert);
				ArrangeControls();
				this.Update();
			}
		}

        /// <summary>
        /// Method view all menueitems
        /// </summary>
		private  void  SetViewMenue(ContextMenu menu)
		{
			// Each top-level item is hidden and shown again; afterwards every item is visible,
			// including any that were hidden before.
			foreach (MenuItem mi in menu.MenuItems)
			{
				mi.Visible = false;
				mi.Visible = true; 
			}
		}

		/// <summary>
		/// Method for setting the local culture
		/// </summary>
		public bool setLocalCulture(string cult)
		{
			bool retval = false;
			try
            {
				// The UI culture of the calling thread is set from the code; an unknown culture
				// name throws and ends in the catch, which returns false.
				System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cult);
				string parentDir = System.IO.Directory.GetParent(Application.ExecutablePath).FullName;
				// The file-based manager looks for resource files with this base name in the
				// program's folder; a missing file makes the GetString call below throw.
				resMan = ResourceManager.CreateFileBasedResourceManager(ResourceManagerName, parentDir, null);
                // A non-null string compares greater than null, so the result is true whenever the
                // key resolves. A missing key returns null, and calling CompareTo on it throws,
                // which the catch turns into false.
                if (resMan.GetString("ToolTipSelection").CompareTo(null) == 0)
                {
                    retval = false; // no special Localization available.
                }
                else
			    {
			        retval = true; // special Localization available.
			    }
			}

			catch
			{
				retval = false; // No special Localization available.
            }
			return retval;
        }

        /// <summary>
        /// Method for setting the localized menu, tooltip and dialog texts
        /// </summary>
		public void LocalizeUITexts()
		{
			// Keys missing from the resources give null texts. Only the filters, file names,
			// messages and wait-dialog strings further down have fallback values.
			menuItemFile.Text = GetString("MenuFile");
			MenuNew.Text = GetString("MenuFileNew");
			MenuOpen.Text = GetString("MenuFileOpen");
			MenuSave.Text = GetString("MenuFileSave");
			MenuSaveAs.Text = GetString("MenuFileSaveAs");
			MenuSaveAsProject.Text = GetString("MenuFileSaveAsProject");
			MenuSaveAsPicture.Text = GetString("MenuFileSaveAsPicture");
			MenuExit.Text = GetString("MenuFileExit");
			menuItemEdit.Text = GetString("MenuEdit");
			MenuUndo.Text = GetString("MenuEditUndo");
			MenuCut.Text = GetString("MenuEditCut");
			menuCopy.Text = GetString("MenuEditCopy");
			menuPaste.Text = GetString("MenuEditPaste");
			MenuDelete.Text = GetString("MenuEditDelete");
			MenuBringToFront.Text = GetString("MenuEditBringToFront");
			MenuSendToBack.Text = GetString("MenuEditSendToBack");
			MenuSelectAll.Text = GetString("MenuEditSelectAll");
			labelInsert.Text = GetString("MenuInsert");
			MenuInsertPicture.Text = GetString("MenuInsertPicture");
			menuItemPictureFromFile.Text = GetString("MenuInsertPictureFromFile");
			menuItemPictureFromClipboard.Text = GetString("MenuInsertPictureFromClipboard");
			labelOptions.Text = GetString("MenuOptions");
			menuItemBackground.Text = GetString("MenuOptionsBackground");
			menuItemBackgroundFromFile.Text = GetString("MenuOptionsBackgroundFromFile");
			menuItemBackgroundFromClipboard.Text = GetString("MenuOptionsBackgroundFromClipboard");
			menuItemClear.Text = GetString("MenuOptionsBackgroundClear");
			MenuAutoClipboard.Text = GetString("MenuOptionsBackgroundAutomatically");
			menuItemColor.Text = GetString("MenuOptionsColor");
			menuItemWidth.Text = GetString("MenuOptionsWidth");
			menuItemText.Text = GetString("MenuOptionsText");
			menuItemTextFont.Text = GetString("MenuOptionsTextFont");
			menuItemTextFontArial.Text = GetString("MenuOptionsTextFontArial");
			menuItemTextFontCourierNew.Text = GetString("MenuOptionsTextFontCourierNew");
			menuItemTextFontMSSansSerif.Text = GetString("MenuOptionsTextFontMSSansSerif");
			menuItemTextFontTahoma.Text = GetString("MenuOptionsTextFontTahoma");
			menuItemTextFontTimesNewRoman.Text = GetString("MenuOptionsTextFontTimesNewRoman");
			menuItemTextFontVerdana.Text = GetString("MenuOptionsTextFontVerdana");
			menuItemTextSize.Text = GetString("MenuOptionsTextSize");
			menuItemTextSize8.Text = GetString("MenuOptionsTextSize8");
			menuItemTextSize10.Text = GetString("MenuOptionsTextSize10");
			menuItemTextSize12.Text = GetString("MenuOptionsTextSize12");
			menuItemTextSize14.Text = GetString("MenuOptionsTextSize14");
			menuItemTextSize16.Text = GetString("MenuOptionsTextSize16");
			menuItemTextStyle.Text = GetString("MenuOptionsTextStyle");
			menuItemTextStyleBold.Text = GetString("MenuOptionsTextStyleBold");
			menuItemTextStyleItalic.Text = GetString("MenuOptionsTextStyleItalic");
			menuItemTextStyleRegular.Text = GetString("MenuOptionsTextStyleRegular");
			menuItemTextStyleStrikeout.Text = GetString("MenuOptionsTextStyleStrikeout");
			menuItemTextStyleUnderline.Text = GetString("MenuOptionsTextStyleUnderline");
			menuItemEditPaste.Text = GetString("MenuEditPaste");
			menuItemPointerChange.Text = GetString("MenuPointerChange");
			tbSelect.ToolTipText = GetString("ToolTipSelection");
			tbLine.ToolTipText = GetString("ToolTipLine");
			tbArrow.ToolTipText = GetString("ToolTipArrow");
			tbRectangle.ToolTipText = GetString("ToolTipRectangle");
			tbEllipse.ToolTipText = GetString("ToolTipEllipse");
			tbFreeHand.ToolTipText = GetString("ToolTipFreeHand");
			tbText.ToolTipText = GetString("ToolTipText");
			tbPointer.ToolTipText = GetString("ToolTipPointer");
			tbColor.ToolTipText = GetString("ToolTipDrawColor");
			tbWidth.ToolTipText = GetString("ToolTipDrawWidth");
			// These two tooltips go through toolTip, so FrmMain_Load must have created it before
			// this method runs.
			toolTip.SetToolTip(pictureBoxClose, GetString("ToolTipClose"));
			toolTip.SetToolTip(pictureBoxMinimize, GetString("ToolTipMinimize"));
			// Each setting is read and then replaced by its built-in default when the resource
			// returns null.
			fileFilterPictureChildOptions =GetString("FileFilterPicture");
			fileFilterPictureChildOptions = fileFilterPictureChildOptions != null ? fileFilterPictureChildOptions : "Bitmap (*.bmp)|*.bmp|JPG (*.jpg)|*.jpg|GIF (*.gif)|*.gif|TIFF (*.tiff)|*.tiff|PNG (*.PNG)|*.PNG";
			fileFilterProject =GetString("FileFilterProject");
			fileFilterProject = fileFilterProject != null ? fileFilterProject : "PRIDELIO Whiteboard Project (*.swb)|*.swb";
			fileDefaultName =GetString("FileDefaultName");
			fileDefaultName = fileDefaultName != null ? fileDefaultName : "untitled";
			fileSaveName =GetString("FileSaveName");
			fileSaveName = fileSaveName != null ? fileSaveName : "filename";
			modifiedMessage1 =GetString("FileModifiedMessage1");
			modifiedMessage1 = modifiedMessage1 != null ? modifiedMessage1 : "Save changes to ";
			modifiedMessage2 =GetString("FileModifiedMessage2");
			modifiedMessage2 = modifiedMessage2 != null ? modifiedMessage2 : "?";
			waitDialogMessage =GetString("WaitDialogMessage");
			waitDialogMessage = waitDialogMessage != null ? waitDialogMessage : "Loading...";
			waitDialogButton =GetString("WaitDialogButton");
			waitDialogButton = waitDialogButton != null ? waitDialogButton : "Cancel";
		}

		/// <summary>
		/// Method for geting the content of the ressource line
		/// </summary>
		private string GetString(string refname)
		{
			// Any failure of the lookup, including a manager that was never created, is turned
			// into null.
			string _s = null;
			try
			{
				_s = resMan.GetString(refname);
			}
			catch
			{
				_s = null;
			}
			return _s;
		}
		#endregion

		#region Delegates
		/// <summary>
		/// Delegate types matching the methods that queue themselves onto the UI thread with
		/// BeginInvoke.
		/// </summary>
		private delegate void closeGUICallback();
		private delegate void setPictureFromClipCallback(object sender, EventArgs e);
		private delegate void startClipboardViewingCallback();
		/// <summary>
		/// Selects between writing to the current path and asking for a path first in SaveLoad.
		/// </summary>
		private enum SaveLoadEnum : int
		{
			Save = 0,
			SaveAs = 1,
		}
		private delegate void setBackgroundFromClipCallback();
		private delegate void clipboardStoppedViewingCallback();
		#endregion
	}
}
