/*
 * A Windows Forms user control that shows one file list at a time. The list switches between three
 * sections (my files, session files, handout files), each selected by a button and label in its
 * own panel. The host sets texts, images and colors through the SetProperty overloads, and changes
 * state with SetCommand and AddFileArea, which move themselves onto the UI thread. The host also
 * listens to EventLessonFiles, whose LessonFilesEventArgs names what the user did. ListType picks
 * the active section, restyles the labels and changes the list's selection mode and context menu.
 * In the handout section, items are DragDropFile objects, and a double click or the popup menu
 * prompts for a folder, then copies the selected files on thread-pool delegates and reports
 * failures back on the UI thread.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;

using ButtonControl;

namespace PlayerControl
{
	/// <summary>
	/// Summary description for LessonFilesControl.
	/// </summary>
	public class LessonFilesControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Raised synchronously by OnMyEvent on whatever thread triggers it; the HandoutRequestFile
		/// raise inside Copy runs on a thread-pool thread, not the UI thread.
		/// </summary>
		public event MyLessonFilesEventHandler EventLessonFiles;

		/// <summary>
		/// Margins feed the panel width formula in SetProperty: left margin + button width + right
		/// margin + label width + left margin again.
		/// </summary>
		private const int			m_marginLeft = 2;
		private const int			m_marginRight = 2;
		private const int			m_spaceBetweenButtonAndText = 5;
		private const int			m_marginTop = 2;
		private const int			m_marginBottom = 5;

		/// <summary>
		/// Text colors for the selected section label and for a section being left; the active
		/// value is only stored and shows the next time DrawDirString runs with Active.
		/// </summary>
		private Color				m_activeTextColor;
		private Color				m_inactiveTextColor;
		/// <summary>
		/// Panel back colors that DrawDirString applies to the section it restyles.
		/// </summary>
		private Color				m_activeBackColor;
		private Color				m_inactiveBackColor;

		/// <summary>
		/// Backing field for ListType; DrawDirString(DrawDirStringType) and the list handlers
		/// switch on it.
		/// </summary>
		private LFFileListDirectory dirList;

		/// <summary>
		/// Holds only handoutFilesPopup once the HandoutFilesSaveAs text is set; ListType attaches
		/// it to the list only in handout mode.
		/// </summary>
		private System.Windows.Forms.ContextMenu	popup = new System.Windows.Forms.ContextMenu( );
		private System.Windows.Forms.Label sessionFilesLabel;
		private System.Windows.Forms.Label myFilesLabel;
		private ButtonControl.Button groupFilesButton;
		private ButtonControl.Button myFilesButton;
		private System.Windows.Forms.ListBox fileListBox;
		private System.Windows.Forms.ToolTip sessionFilesToolTip;
		private System.Windows.Forms.Panel panelMyFiles;
		private System.Windows.Forms.Panel panelSessionFiles;
		private System.Windows.Forms.Panel handoutPanel;
		private ButtonControl.Button handoutButton;
		private System.Windows.Forms.Label handoutLabel;
		private System.Windows.Forms.MenuItem handoutFilesPopup;

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Flashing thread; StartBlinking and StopBlinking guard it with a Monitor lock on this.
		/// </summary>
		private Thread blinkingThread;
		/// <summary>
		/// Last folder chosen in Handout; the next folder dialog opens there.
		/// </summary>
		private string addDropMessage = "";
		/// <summary>
		/// Caption for the handout message boxes and text of the popup item, both set through
		/// HandoutFilesSaveAs.
		/// </summary>
		private	string  m_TextSaveAs;
		/// <summary>
		/// Appended after the destination path in the overwrite question asked by Handout.
		/// </summary>
		private string			ReplaceStrFile;
		/// <summary>
		/// First line of the copy-failure message built in ShowError.
		/// </summary>
		private string			SaveFailedStrFile;
		/// <summary>
		/// Default folder dialog description; SetProperty with LessonFilesHandoutSaveDescription
		/// replaces it.
		/// </summary>
		private string			m_strDescription  = "Select destination folder where to copy selected homework files";

		public LessonFilesControl()
		{
			// The child controls must exist before the following lines touch the labels and
			// fileListBox.
			InitializeComponent();
	
			m_activeTextColor				= Color.Black;
			m_inactiveTextColor				= Color.Blue;
			m_activeBackColor				= Color.Transparent;
			m_inactiveBackColor				= Color.Transparent;

			// SupportsTransparentBackColor with UserPaint lets the control accept the Transparent
			// back color set below; DoubleBuffer with AllPaintingInWmPaint reduces flicker while
			// the handout label flashes.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,true);

			this.BackColor					= Color.Transparent;
			myFilesLabel.BackColor			= Color.Transparent;
			sessionFilesLabel.BackColor		= Color.Transparent;
			handoutLabel.BackColor			= Color.Transparent;
			// Goes through the property after the colors are set, so MyFiles starts styled as
			// active, underlined, with single selection.
			ListType						= LFFileListDirectory.MyFiles;

			//Create drop target.
			this.DragEnter					+= new DragEventHandler(OnMyUserControl_DragEnter);
			// Keyboard and drag-drop handlers on the list; the list's AllowDrop is set in
			// InitializeComponent.
			this.fileListBox.KeyDown		+= new System.Windows.Forms.KeyEventHandler(OnMyFileListBox_KeyDown);
			this.fileListBox.DragEnter		+= new DragEventHandler(OnMyFileListBox_DragEnter);
			this.fileListBox.DragDrop		+= new DragEventHandler(OnMyFileListBox_DragDrop);

			// The popup item is created here, outside InitializeComponent; it joins the popup menu
			// only when SetProperty receives HandoutFilesSaveAs.
			this.handoutFilesPopup				= new MenuItem();
			this.handoutFilesPopup.Click		+= new EventHandler(OnPopupHandoutFilesClicked);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the tooltip; the base call disposes the child controls.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.sessionFilesLabel = new System.Windows.Forms.Label();
			this.myFilesLabel = new System.Windows.Forms.Label();
			this.groupFilesButton = new ButtonControl.Button();
			this.myFilesButton = new ButtonControl.Button();
			this.fileListBox = new System.Windows.Forms.ListBox();
			this.sessionFilesToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelMyFiles = new System.Windows.Forms.Panel();
			this.panelSessionFiles = new System.Windows.Forms.Panel();
			this.handoutPanel = new System.Windows.Forms.Panel();
			this.handoutButton = new ButtonControl.Button();
			this.handoutLabel = new System.Windows.Forms.Label();
			this.panelMyFiles.SuspendLayout();
			this.panelSessionFiles.SuspendLayout();
			this.handoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// sessionFilesLabel
			// 
			this.sessionFilesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sessionFilesLabel.ForeColor = System.Drawing.Color.Black;
			this.sessionFilesLabel.Location = new System.Drawing.Point(20, 2);
			this.sessionFilesLabel.Name = "groupFilesLabel";
			this.sessionFilesLabel.Size = new System.Drawing.Size(64, 14);
			this.sessionFilesLabel.TabIndex = 12;
			this.sessionFilesLabel.Click += new System.EventHandler(this.OnSessionFilesButtonClicked);
			// 
			// myFilesLabel
			// 
			this.myFilesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.myFilesLabel.ForeColor = System.Drawing.Color.Black;
			this.myFilesLabel.Location = new System.Drawing.Point(20, 2);
			this.myFilesLabel.Name = "myFilesLabel";
			this.myFilesLabel.Size = new System.Drawing.Size(45, 14);
			this.myFilesLabel.TabIndex = 11;
			this.myFilesLabel.Click += new System.EventHandler(this.OnMyFilesButtonClicked);
			// 
			// groupFilesButton
			// 
			this.groupFilesButton.ButtonImage = null;
			this.groupFilesButton.ButtonText = "";
			this.groupFilesButton.Location = new System.Drawing.Point(2, 2);
			this.groupFilesButton.Name = "groupFilesButton";
			this.groupFilesButton.Size = new System.Drawing.Size(16, 14);
			this.groupFilesButton.Status = ButtonControl.ButtonStateType.Up;
			this.groupFilesButton.TabIndex = 9;
			this.groupFilesButton.Tooltip = "";
			this.groupFilesButton.Visible = false;
			this.groupFilesButton.EventButton += new ButtonControl.MyEventHandler(this.OnSessionFilesButtonClicked);
			// 
			// myFilesButton
			// 
			this.myFilesButton.ButtonImage = null;
			this.myFilesButton.ButtonText = "";
			this.myFilesButton.Location = new System.Drawing.Point(2, 2);
			this.myFilesButton.Name = "myFilesButton";
			this.myFilesButton.Size = new System.Drawing.Size(16, 14);
			this.myFilesButton.Status = ButtonControl.ButtonStateType.Up;
			this.myFilesButton.TabIndex = 10;
			this.myFilesButton.Tooltip = "";
			this.myFilesButton.Visible = false;
			this.myFilesButton.EventButton += new ButtonControl.MyEventHandler(this.OnMyFilesButtonClicked);
			// 
			// fileListBox
			// 
			this.fileListBox.AllowDrop = true;
			this.fileListBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(242)), ((System.Byte)(242)), ((System.Byte)(242)));
			this.fileListBox.Location = new System.Drawing.Point(2, 0);
			this.fileListBox.Name = "fileListBox";
			this.fileListBox.Size = new System.Drawing.Size(355, 69);
			this.fileListBox.TabIndex = 13;
			this.fileListBox.DoubleClick += new System.EventHandler(this.OnMyFileListBox_DoubleClick);
			// 
			// panelMyFiles
			// 
			this.panelMyFiles.Controls.Add(this.myFilesButton);
			this.panelMyFiles.Controls.Add(this.myFilesLabel);
			this.panelMyFiles.Location = new System.Drawing.Point(8, 71);
			this.panelMyFiles.Name = "myFilesPanel";
			this.panelMyFiles.Size = new System.Drawing.Size(64, 20);
			this.panelMyFiles.TabIndex = 14;
			// 
			// panelSessionFiles
			// 
			this.panelSessionFiles.Controls.Add(this.groupFilesButton);
			this.panelSessionFiles.Controls.Add(this.sessionFilesLabel);
			this.panelSessionFiles.Location = new System.Drawing.Point(79, 71);
			this.panelSessionFiles.Name = "sessionFilesPanel";
			this.panelSessionFiles.Size = new System.Drawing.Size(84, 20);
			this.panelSessionFiles.TabIndex = 15;
			// 
			// handoutPanel
			// 
			this.handoutPanel.Controls.Add(this.handoutButton);
			this.handoutPanel.Controls.Add(this.handoutLabel);
			this.handoutPanel.Location = new System.Drawing.Point(178, 71);
			this.handoutPanel.Name = "handoutPanel";
			this.handoutPanel.Size = new System.Drawing.Size(84, 20);
			this.handoutPanel.TabIndex = 15;
			// 
			// handoutButton
			// 
			this.handoutButton.ButtonImage = null;
			this.handoutButton.ButtonText = "";
			this.handoutButton.Location = new System.Drawing.Point(2, 2);
			this.handoutButton.Name = "handoutButton";
			this.handoutButton.Size = new System.Drawing.Size(16, 14);
			this.handoutButton.Status = ButtonControl.ButtonStateType.Up;
			this.handoutButton.TabIndex = 9;
			this.handoutButton.Tooltip = "";
			this.handoutButton.Visible = false;
			this.handoutButton.EventButton += new ButtonControl.MyEventHandler(this.OnHandoutFilesButtonClicked);
			// 
			// handoutLabel
			// 
			this.handoutLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.handoutLabel.ForeColor = System.Drawing.Color.Black;
			this.handoutLabel.Location = new System.Drawing.Point(20, 2);
			this.handoutLabel.Name = "handoutLabel";
			this.handoutLabel.Size = new System.Drawing.Size(64, 14);
			this.handoutLabel.TabIndex = 12;
			this.handoutLabel.Click += new System.EventHandler(this.OnHandoutFilesButtonClicked);
			// 
			// LessonFilesControl
			// 
			this.Controls.Add(this.panelMyFiles);
			this.Controls.Add(this.fileListBox);
			this.Controls.Add(this.handoutPanel);
			this.Controls.Add(this.panelSessionFiles);
			this.Name = "LessonFilesControl";
			this.Size = new System.Drawing.Size(359, 91);
			this.panelMyFiles.ResumeLayout(false);
			this.panelSessionFiles.ResumeLayout(false);
			this.handoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Drawing, Color and Property functions
		
		/// <summary>
		/// Set directory list type
		/// </summary>
		public LFFileListDirectory ListType
		{
			get { return dirList; }
			set
			{
				// The old section is restyled as inactive before dirList changes, because
				// DrawDirString styles whichever section dirList names.
				DrawDirString(DrawDirStringType.Inactive);
				dirList			= value;

				switch(dirList)
				{
					case LFFileListDirectory.HandoutFiles:
						// Handout mode offers the save-as popup and multi-select, since Handout
						// copies every selected item.
						fileListBox.ContextMenu		= this.popup;
						fileListBox.SelectionMode	= SelectionMode.MultiExtended;
						break;

					case LFFileListDirectory.MyFiles:
					case LFFileListDirectory.SessionFiles:
						this.fileListBox.ContextMenu=null;
						fileListBox.SelectionMode	= SelectionMode.One;
						// Leaving handout mode stops any flashing and clears the handout label
						// background.
						StopBlinking();
						break;
				}
				// The new section is then marked active: underlined label in m_activeTextColor on
				// m_activeBackColor.
				DrawDirString(DrawDirStringType.Active);
			}
		}

		/// <summary>
		/// Set the different text string for control
		/// </summary>
		/// <param name="control">LFControlType</param>
		/// <param name="text">text of the control</param>
		public void SetProperty(LFControlType control, string text)
		{
			// Image and button types are ignored here; the image overload and GetControlStatus
			// handle them.
			switch(control)
			{
				case LFControlType.HandoutFilesImages:
				case LFControlType.SessionFilesImages:
				case LFControlType.MyFilesImages:
				case LFControlType.ButtonMyFiles:
				case LFControlType.ButtonSessionFiles:
				case LFControlType.ButtonHandoutFiles:
					break;

				case LFControlType.MyFilesText:
					myFilesLabel.AutoSize		= true;
					myFilesLabel.Text			= text;
					// AutoSize has already resized the label to its text. Example: a label 45 wide
					// gives a panel 2 + 16 + 2 + 45 + 2 = 67 wide.
					panelMyFiles.Size	= new Size(m_marginLeft + myFilesButton.Size.Width + m_marginRight + myFilesLabel.Size.Width + m_marginLeft, panelMyFiles.Size.Height  );
					break;

				case LFControlType.MyFilesTooltip:
					myFilesButton.Tooltip			= text;
					sessionFilesToolTip.SetToolTip(myFilesLabel, text);
					break;

				case LFControlType.SessionFilesText:
					sessionFilesLabel.AutoSize	= true;
					sessionFilesLabel.Text		= text;
					// The panel is placed 5 pixels right of the my-files panel, so MyFilesText
					// must be set first; with the example, 8 + 67 + 5 = 80.
					panelSessionFiles.Location = new Point(panelMyFiles.Location.X + panelMyFiles.Size.Width + 5, panelSessionFiles.Location.Y );
					panelSessionFiles.Size		= new Size(m_marginLeft + groupFilesButton.Size.Width + m_marginRight + sessionFilesLabel.Size.Width + m_marginLeft, panelSessionFiles.Size.Height  );
					break;

				case LFControlType.SessionFilesTooltip:
					groupFilesButton.Tooltip	= text;
					sessionFilesToolTip.SetToolTip(sessionFilesLabel, text);
					break;

				case LFControlType.HandoutFilesTooltip:
					handoutButton.Tooltip		= text;
					sessionFilesToolTip.SetToolTip(handoutLabel, text);
					break;

				case LFControlType.HandoutFilesText:
					handoutLabel.AutoSize		= true;
					handoutLabel.Text			= text;
					// Chains off the session panel in the same way, so SessionFilesText must come
					// before HandoutFilesText.
					handoutPanel.Location		= new Point(panelSessionFiles.Location.X + panelSessionFiles.Size.Width + 5, handoutPanel.Location.Y );
					handoutPanel.Size			= new Size(m_marginLeft + handoutButton.Size.Width + m_marginRight + handoutLabel.Size.Width + m_marginLeft, handoutPanel.Size.Height  );
					break;

				case LFControlType.HandoutFilesSaveAs:
					handoutFilesPopup.Text		= text;
					// Clearing first keeps the menu at one item when the text is set again.
					popup.MenuItems.Clear();
					popup.MenuItems.Add(handoutFilesPopup);
					this.m_TextSaveAs				= text;
					break;
				
				case LFControlType.HandoutFilesReplaceFile:
					this.ReplaceStrFile				= text;
					break;

				case LFControlType.HandoutFileSaveFailed:
					this.SaveFailedStrFile			= text;
					break;

				case LFControlType.LessonFilesHandoutSaveDescription:
					this.m_strDescription			= text;
					break;
			}
		}                                                           
			
		/// <summary>
		/// Set the different image strings for control (2 images per button, mouseup, mousedown)
		/// </summary>
		/// <param name="control">LFControlType</param>
		/// <param name="upUp">normal up, mouse up</param>
		/// <param name="upDown">normal up, mouse down</param>
		/// <param name="downUp">normal down, mouse up</param>
		/// <param name="downDown">normal down, mouse down</param>
		public void SetProperty(LFControlType control, Image upUp, Image upDown, Image downUp, Image downDown)
		{
			// Each button gets four images in the order up/up, up/down, down/up, down/down, as the
			// parameter docs give.
			switch(control)
			{
				case LFControlType.MyFilesImages:
					Image[] myimages		=  {upUp, upDown, downUp, downDown};
					myFilesButton.SetImages(myimages);
					// My files starts clickable; the session and handout buttons start disabled,
					// with disabled labels, until SetCommand enables them.
					myFilesButton.Status =	ButtonStateType.Up;
					myFilesButton.SetProperty(ButtonProperty.Visible, true );
					break;

				case LFControlType.SessionFilesImages:
					Image[] sessionimages		=  {upUp, upDown, downUp, downDown};
					groupFilesButton.SetImages(sessionimages);
					groupFilesButton.Status		=	ButtonStateType.Disable;
					groupFilesButton.SetProperty(ButtonProperty.Visible, true );
					sessionFilesLabel.Enabled	= false;
					break;

				case LFControlType.HandoutFilesImages:
					Image[] handoutimages		=  {upUp, upDown, downUp, downDown};
					handoutButton.SetImages(handoutimages);
					handoutButton.Status		=	ButtonStateType.Disable;
					handoutButton.SetProperty(ButtonProperty.Visible, true );
					handoutLabel.Enabled		= false;
					break;
			}
		}

		/// <summary>
		/// Set the different properties for control
		/// </summary>
		/// <param name="property"> LFPropertyType</param>
		/// <param name="objParameter">parameter depends on the property type, can be an integer, ButtonState (enable, down, up, disable, mouseover), Font, string, color, boolean ...</param>
		public void SetProperty(LFPropertyType property, object objParameter)
		{
			switch(property)
			{
				case LFPropertyType.ActiveTextColor:
					// The active text color takes effect only at the next active restyle, such as
					// when ListType is set.
					m_activeTextColor			= (Color)objParameter;
					break;

				case LFPropertyType.InactiveTextColor:
					m_inactiveTextColor			= (Color)objParameter;
					// The inactive color goes to all three labels at once, including the active
					// one, until the next restyle.
					myFilesLabel.ForeColor		= m_inactiveTextColor;
					sessionFilesLabel.ForeColor	= m_inactiveTextColor;
					handoutLabel.ForeColor		= m_inactiveTextColor;
					break;

				case LFPropertyType.ActiveBackgroundColor:
					m_activeBackColor			= (Color)objParameter;
					break;

				case LFPropertyType.InactiveBackgroundColor:
					m_inactiveBackColor			= (Color)objParameter;
					// Redraws the current section as active; the new inactive back color shows
					// only when a section is later drawn inactive.
					DrawDirString(DrawDirStringType.Active);
					break;
			}
		}
		#endregion

		#region Control Function

		/// <summary>
		/// Return the status of control
		/// </summary>
		/// <param name="control">Type of control</param>
		public ButtonStateType GetControlStatus(LFControlType control)
		{
			// Any control other than the three buttons reports Up.
			ButtonStateType status		= ButtonStateType.Up;
			switch(control)
			{
				case LFControlType.ButtonMyFiles:
					status				= this.myFilesButton.Status;
					break;

				case LFControlType.ButtonSessionFiles:
					status				= this.groupFilesButton.Status;
					break;

				case LFControlType.ButtonHandoutFiles:
					status				= this.handoutButton.Status;
					break;
			}
			return status;
		}

		private delegate void SetCommandHandler(LFCommandType command);

		/// <summary>
		/// Execute a command
		/// </summary>
		/// <param name="command">Command parameter</param>
		public void SetCommand(LFCommandType command)
		{
			// Off the UI thread the call is queued with BeginInvoke and returns at once, so the
			// command runs later on the UI thread.
			if(this.InvokeRequired == true)
			{
				object[] objectParams		= {command};
				this.BeginInvoke(new SetCommandHandler(SetCommand), objectParams);
				return;
			}

			switch(command)
			{
				case LFCommandType.ClearFileArea:
					try
					{
						if(fileListBox.Items.Count != 0)
							fileListBox.Items.Clear();
					}
					catch
					{throw;}
					break;

				case LFCommandType.DisableSessionFiles:
					groupFilesButton.Status		= ButtonStateType.Disable;
					sessionFilesLabel.Enabled	= false;
					break;

				case LFCommandType.EnableSessionFiles:
					groupFilesButton.Status		= ButtonStateType.Up;
					sessionFilesLabel.Enabled	= true;
					// Enabling session files also removes the list's context menu, even while
					// handout mode is current.
					this.fileListBox.ContextMenu=null;
					break;

				case LFCommandType.HideSessionFiles:
					groupFilesButton.Visible		= false;
					sessionFilesLabel.Visible		= false;
					break;

				case LFCommandType.ShowSessionFiles:
					groupFilesButton.Visible		= true;
					sessionFilesLabel.Visible		= true;
					break;

				case LFCommandType.DisableMyFiles:
					myFilesButton.Status		= ButtonStateType.Disable;
					myFilesLabel.Enabled		= false;
					break;

				case LFCommandType.EnableMyFiles:
					myFilesButton.Status		= ButtonStateType.Up;
					myFilesLabel.Enabled		= true;
					break;

				case LFCommandType.EnableHandoutFiles:
					handoutButton.Status		= ButtonStateType.Up;
					handoutLabel.Enabled		= true;
					break;

				case LFCommandType.DisableHandoutFiles:
					handoutButton.Status		= ButtonStateType.Disable;
					handoutLabel.Enabled		= false;
					break;

				case LFCommandType.HideHandoutFiles:
					handoutButton.Visible		= false;
					handoutLabel.Visible		= false;
					break;

				case LFCommandType.ShowHandoutFiles:
					handoutButton.Visible		= true;
					handoutLabel.Visible		= true;
					break;

				case LFCommandType.DisableFileArea:
					fileListBox.Enabled			= false;
					break;

				case LFCommandType.EnableFileArea:
					fileListBox.Enabled			= true;
					break;

				case LFCommandType.DeleteSelectedMyFile:
					// Raised only when a row is selected; the host performs the deletion itself.
					if(fileListBox.Items.Count>0 && fileListBox.SelectedIndex>=0)
						OnMyEvent(new LessonFilesEventArgs(EventTypeLessonFile.FileDelete));
					break;

				case LFCommandType.RefreshMyFiles:
					// Only repaints the list; its items do not change here.
					fileListBox.Refresh();
					break;
			}
		}

		private delegate void AddFileAreaHandler(string file);

		/// <summary>
		/// Add item to the file area
		/// </summary>
		/// <param name="item">item to add</param>
		public void AddFileArea(string item)
		{
			// Marshals onto the UI thread the same way SetCommand does.
			if(this.InvokeRequired == true)
			{
				object[] objectParams		= {item};
				this.BeginInvoke(new AddFileAreaHandler(AddFileArea), objectParams);
				return;
			}
		
			// In handout mode the path is wrapped so the list shows the short name while the full
			// path stays available. Handout and SaveAs cast selected items to DragDropFile, so
			// ListType must be HandoutFiles before handout paths are added.
			if(item != null && dirList == LFFileListDirectory.HandoutFiles)
			{
				DragDropFile file			= new DragDropFile(item);
				fileListBox.Items.Add(file);
			}
			else
				fileListBox.Items.Add(item);
		}



		/// <summary>
		/// Threaded function for blinking red control
		/// </summary>
		public void StartBlinking()
		{
			// Monitor.Enter is reentrant, so the nested StopBlinking call can take the same lock
			// on this.
			System.Threading.Monitor.Enter(this);
			if(blinkingThread != null)
				StopBlinking( );

			// Any running flash is stopped first, so only one flashing thread runs at a time.
			blinkingThread = new Thread(new ThreadStart(BlinkingRedAlertThread));
			blinkingThread.Start();

			System.Threading.Monitor.Exit(this);
		}

		/// <summary>
		/// Stop the thread that is blinking a red control
		/// </summary>
		public void StopBlinking()
		{
			System.Threading.Monitor.Enter(this);

			if(blinkingThread != null)
			{
				// Abort interrupts the thread during Sleep or Invoke; Join waits for it to end
				// before the label is reset.
				blinkingThread.Abort();
				blinkingThread.Join();
				blinkingThread	= null;
			}
			// Runs even when no thread existed, so the handout label background ends Transparent.
			DrawDirString(Color.Transparent);

			System.Threading.Monitor.Exit(this);
		}

		/// <summary>
		/// Thread for blinking, red at the speed of 500 ms
		/// </summary>
		private void BlinkingRedAlertThread()
		{
			// The exception raised by Abort from StopBlinking surfaces inside this try; the empty
			// catch lets the thread end quietly.
			try
			{
				// Five cycles of 500 ms transparent then 500 ms pink take about five seconds and
				// end pink until StopBlinking resets it.
				for (int i = 5; i > 0; i--)
				{
					DrawDirString(Color.Transparent);
					Thread.Sleep(500);
					DrawDirString(Color.Pink);
					Thread.Sleep(500);
				}
			}
			catch(Exception)
			{}
		}

		/// <summary>
		/// Used to mark (red color) the name of the listbox, so user knows what listbox content he is editing/seeing
		/// </summary>
		/// <param name="color">background color of the label.</param>
		private delegate void _DrawDirStringColor(Color color);
		private void DrawDirString(Color color)
		{
			if (this.InvokeRequired == true)
			{
				object[] objColor = {color};
				// Invoke blocks the flashing thread until the UI thread has applied the color.
				this.Invoke(new _DrawDirStringColor(DrawDirString), objColor);
				return;
			}
			else
				handoutLabel.BackColor	= color;
		}

		/// <summary>
		/// used to return selected file from the listbox
		/// </summary>
		public string SelectedFile
		{
			get
			{
				// Stays null when the list is empty or nothing is selected.
				string selected	= null;
				try
				{
				if(fileListBox.Items.Count == 0)
					return selected;

					// Any selected row makes the result SelectedItem's text, which in multi-select
					// is the first selected row; for a DragDropFile this is the short name.
					// Example: items a and b with only b selected give "b".
					for(int i = 0; i < fileListBox.Items.Count; i++)
					{
						if(fileListBox.GetSelected(i))
							selected	= fileListBox.SelectedItem.ToString();
					}
				}
				catch
				{throw;}

				return selected;
			}
		}
		#endregion

		#region Control's internal variables and events
		/// <summary>
		/// Color active and inactive for the 2 different directory edit list
		/// </summary>
		private enum DrawDirStringType {Active, Inactive };

		/// <summary>
		/// Draw active or inactive Edit list directory name
		/// </summary>
		/// <param name="type">enum name, ACTIVE or INACTIVE</param>
		private delegate void _DrawDirString();
		private void DrawDirString(DrawDirStringType type)
		{
		// Both colors follow the same choice: Inactive takes the inactive pair, Active the active
		// pair.
		Color dirColor	= (type == DrawDirStringType.Inactive ? m_inactiveTextColor : m_activeTextColor);
		Color areaColor	= (type == DrawDirStringType.Inactive ? m_inactiveBackColor : m_activeBackColor);

			// Only the section named by dirList is restyled; the other two keep their last look.
			switch(dirList)
			{
				case LFFileListDirectory.MyFiles:
					myFilesLabel.ForeColor		= dirColor;
					panelMyFiles.BackColor		= areaColor;
					// A new Font is built on each call; Active underlines the label and Inactive
					// shows it regular.
					myFilesLabel.Font			= new Font("Microsoft Sans Serif", 8.25f, (type == DrawDirStringType.Active ? FontStyle.Underline : FontStyle.Regular), GraphicsUnit.Point, ((System.Byte)(0)));
					break;

				case LFFileListDirectory.SessionFiles:
					sessionFilesLabel.ForeColor		= dirColor;
					panelSessionFiles.BackColor		= areaColor;
					sessionFilesLabel.Font			= new Font("Microsoft Sans Serif", 8.25f, (type == DrawDirStringType.Active ? FontStyle.Underline : FontStyle.Regular), GraphicsUnit.Point, ((System.Byte)(0)));
					break;

				case LFFileListDirectory.HandoutFiles:
					handoutLabel.ForeColor			= dirColor;
					handoutPanel.BackColor			= areaColor;
					handoutLabel.Font				= new Font("Microsoft Sans Serif", 8.25f, (type == DrawDirStringType.Active ? FontStyle.Underline : FontStyle.Regular), GraphicsUnit.Point, ((System.Byte)(0)));
					break;
			}
		}

		protected virtual void OnMyEvent(LessonFilesEventArgs e) 
		{
			// Raised only if some handler is attached.
			if (EventLessonFiles != null)
				EventLessonFiles(this, e);
		}

		/// <summary>
		/// Mouse double clicked event in the list box
		/// </summary>
		private void OnMyFileListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// Handout mode copies files instead of raising an event.
			switch(ListType)
			{
				case LFFileListDirectory.MyFiles:
				case LFFileListDirectory.SessionFiles:
					OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.FileListDoubleClicked) );
					break;

				case LFFileListDirectory.HandoutFiles:
					this.Handout(); 
					break;
			}
		}

		private void SaveAs()
		{
			// One dialog is reused for every selected file; Cancel skips only that file.
			System.Windows.Forms.SaveFileDialog saveFileDialog	= new SaveFileDialog();
			saveFileDialog.OverwritePrompt						= true;
			saveFileDialog.ValidateNames						= true;
			saveFileDialog.Filter								= "All files (*.*)|*.*";
			saveFileDialog.FilterIndex							= 1;
		
			DialogResult dialogResult;
			foreach (DragDropFile file in fileListBox.SelectedItems)
			{
				saveFileDialog.FileName							= file.Filename;
				dialogResult									= saveFileDialog.ShowDialog(this);
				if(dialogResult	== DialogResult.OK)
				{
					CopyDelegateControl copy								= new CopyDelegateControl(Copy);
					// The chosen path travels as AsyncState so CopyCompleted can name it on
					// failure; overwrite is true because the dialog has already asked.
					copy.BeginInvoke(file.FullFilename, saveFileDialog.FileName, true, new AsyncCallback(CopyCompleted), saveFileDialog.FileName);
				}
			}
		}

		private void ShowError(string filename)
		{                                                                  
			// CopyCompleted reaches this through BeginInvoke, so the box opens on the UI thread.
			System.Windows.Forms.MessageBox.Show(this, SaveFailedStrFile+"\n"+filename, this.m_TextSaveAs, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
		}

		private void Handout()
		{
			// With nothing to copy there is no dialog and no event.
			if(fileListBox.Items.Count == 0 || fileListBox.SelectedItems.Count == 0)
				return;

			FolderBrowserDialog folderBrowserDialog	= new FolderBrowserDialog();
			folderBrowserDialog.SelectedPath		= addDropMessage;
			folderBrowserDialog.Description			= m_strDescription;
	
			DialogResult dialogResult				= folderBrowserDialog.ShowDialog(this);
			if(dialogResult == DialogResult.Cancel)
				return;

			// The choice is remembered before copying, so the next prompt starts there even if
			// copies fail.
			addDropMessage							= folderBrowserDialog.SelectedPath;
			string[] option							= {folderBrowserDialog.SelectedPath};
			// The host learns the target folder before any copy starts.
			OnMyEvent( new LessonFilesEventArgs (EventTypeLessonFile.HandoutCreateShare, option) );
		
			string to;
			foreach (DragDropFile file in fileListBox.SelectedItems)
			{
				// Example: folder C:\Out and full path \\host\share\a.doc give C:\Out\a.doc, since
				// only the short name is kept.
				to										= Path.Combine(folderBrowserDialog.SelectedPath, file.Filename);

				dialogResult							= DialogResult.No;
				if(File.Exists(to))
				{	
					// For an existing target, Yes copies with overwrite and No skips this file; a
					// missing target is copied without overwrite.
					dialogResult = MessageBox.Show(this, to + " " + ReplaceStrFile, 
						m_TextSaveAs, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
					if(dialogResult == DialogResult.No)
						continue;
					else
					{
						CopyDelegateControl copy			= new CopyDelegateControl(Copy);
						// Each copy runs on its own thread-pool delegate, so several copies can
						// overlap and finish in any order.
						copy.BeginInvoke(file.FullFilename, to, true, new AsyncCallback(CopyCompleted), to);
					}
				}
				else
				{
					CopyDelegateControl copy				= new CopyDelegateControl(Copy);
					copy.BeginInvoke(file.FullFilename, to, false, new AsyncCallback(CopyCompleted), to);
				}
			}
		}

		/// <summary>
		/// Pop a menu save as. Save a copy of the selected file
		/// </summary>
		private void OnPopupHandoutFilesClicked(object sender, System.EventArgs e)
		{
			this.Handout();
		}

		private bool gotoNetwork(string pathname)
		{   
			// A path counts as network only if it begins with two backslashes, as a UNC path does.
			return(pathname.StartsWith(@"\\"));
		}

		/// <summary>Copy one file to another
		/// Copy with overwrite enable and disable</summary>
		/// <param name ="source">File name and path source</param>
		/// <param name="destination">File name and destination</param>
		/// <returns>false if the copy failed, true otherwise</returns>
		private delegate bool CopyDelegateControl(string source, string destination, bool overwrite);
		private bool Copy(string source, string destination, bool overwrite)
		{
			try
			{
				// UNC sources are copied here; any other source is not copied but announced to the
				// host as HandoutRequestFile with its path.
				if(gotoNetwork(source))
					File.Copy(source, destination, overwrite);
				else
				{
					string[] parameters					= {source};

					OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.HandoutRequestFile, parameters) );
				}
				// Both branches return true; only access and I/O exceptions give false, and other
				// exceptions reach EndInvoke in CopyCompleted.
				return true;
			}
			catch (System.UnauthorizedAccessException)
			{return false;}
			catch (System.IO.IOException)   
			{return false;}
		}

		private delegate void ShowErrorHandler(string filename);
		private void CopyCompleted(IAsyncResult result)
		{
			// Runs on a worker thread after Copy returns; AsyncState holds the destination path
			// given to BeginInvoke.
			string obj							=	(string)result.AsyncState;
			AsyncResult delegateResult			= (AsyncResult) result; 
			// The delegate is recovered from AsyncResult because EndInvoke must be called on the
			// same delegate that began the call.
			CopyDelegateControl delegate1		= (CopyDelegateControl)delegateResult.AsyncDelegate;
			
			bool returnValue					= delegate1.EndInvoke(result);
			// A false result sends ShowError to the UI thread with BeginInvoke, so this thread
			// does not wait for the message box.
			if(returnValue == false)
				this.BeginInvoke(new ShowErrorHandler(ShowError), new object[] {obj});
		}

		/// <summary>
		/// Mouse keyboard in the list box
		/// </summary>
		private void OnMyFileListBox_KeyDown(object obj, System.Windows.Forms.KeyEventArgs key)
		{
			// Enter raises the same event in every list mode, whereas a double click copies in
			// handout mode.
			if(key.KeyCode == System.Windows.Forms.Keys.Enter)
			{
				switch(ListType)
				{
					case LFFileListDirectory.MyFiles:
					case LFFileListDirectory.SessionFiles:
					case LFFileListDirectory.HandoutFiles:
						OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.FileListEnterPressed) );
						break;
				}
			}

			// Shift is read from the static Control.ModifierKeys; Shift+Delete deletes only in
			// MyFiles and, unlike DeleteSelectedMyFile, does not check for a selection.
			if(((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift) && key.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				switch(ListType)
				{
					case LFFileListDirectory.MyFiles:
						OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.FileDelete) );
						break;
				}
			}
		}

		/// <summary>
		/// Mouse button pressed event on the button my files
		/// </summary>
		private void OnMyFilesButtonClicked(object obj, MyEventArgs e)
		{
			// Each section has two handlers, one for the ButtonControl.Button event and one for
			// the Label Click event; both raise the same event type.
			OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.MyFiles) );
		}

		/// <summary>
		/// Mouse button pressed event on the button session files
		/// </summary>
		private void OnSessionFilesButtonClicked(object obj, MyEventArgs e)
		{
			OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.SessionFiles) );
		}

		/// <summary>
		/// left mouse click event on the button my files label
		/// </summary>
		private void OnMyFilesButtonClicked(object obj, System.EventArgs args)
		{
			OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.MyFiles) );
		}

		/// <summary>
		/// left mouse click event on the button session files label
		/// </summary>
		private void OnSessionFilesButtonClicked(object obj, System.EventArgs args)
		{
			OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.SessionFiles) );
		}

		/// <summary>
		/// drag enter on the control. Define if the drag over is enable
		/// </summary>
		private void OnMyUserControl_DragEnter(object obj, System.Windows.Forms.DragEventArgs e)
		{
			// Only file drops are accepted; anything else shows the no-drop cursor.
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false) == true) 
				e.Effect = DragDropEffects.All;
			else 
				e.Effect = DragDropEffects.None; 
		}

		/// <summary>
		/// drag drop event on the control. Activate when drop file occurs in the file area
		/// </summary>
		private void OnMyFileListBox_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// The dropped paths go to the host as FileCopy in every list mode; the control
				// adds no items itself.
				string[] names										= (string[]) e.Data.GetData(DataFormats.FileDrop);
				OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.FileCopy, names) );
			}
		}

		/// <summary>
		/// drag enter event. Drag enter activates when drag area is over the file area
		/// </summary>
		private void OnMyFileListBox_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false) == true) 
				e.Effect = DragDropEffects.All;
			else 
				e.Effect = DragDropEffects.None; 
		}

		/// <summary>
		/// left mouse click event on the handout files label
		/// </summary>
		private void OnHandoutFilesButtonClicked(object sender, System.EventArgs e)
		{
			// The label path enables the handout section before raising HandoutFiles.
			this.SetCommand(LFCommandType.EnableHandoutFiles);
			OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.HandoutFiles) );
		}

		private void OnHandoutFilesButtonClicked(object obj, MyEventArgs e)
		{
			// The button path acts only while the label is enabled, that is, after
			// EnableHandoutFiles.
			if(handoutLabel.Enabled == true)
			{
				this.SetCommand(LFCommandType.EnableHandoutFiles);
				OnMyEvent(new LessonFilesEventArgs (EventTypeLessonFile.HandoutFiles) );
			}
		}
		#endregion
	}

	/// <summary>
	/// Event argument used by it's control when it wants to pass information to main thread
	/// </summary>
	public class LessonFilesEventArgs:System.EventArgs
	{
		/// <summary>
		/// Event kind and optional file paths; strTable stays null when the one-argument
		/// constructor is used.
		/// </summary>
		private EventTypeLessonFile type;
		private string[] strTable;

		public LessonFilesEventArgs(EventTypeLessonFile type)
		{
			this.type			= type;
		}

		public LessonFilesEventArgs(EventTypeLessonFile type, string[] strTable)
		{
			this.type			= type;
			// The final assignment keeps the caller's array itself, so FileNames returns that same
			// array; a null array throws at Length.
			this.strTable		= new string[strTable.Length];
			this.strTable		= strTable;
		}

		/// <summary>
		/// Get/Set the type of the Event
		/// </summary>
		public EventTypeLessonFile Event
		{
			get{return type;}
			set{type	= value;}
		}

		/// <summary>
		/// Get/Set the file's names if any associated to the type
		/// </summary>
		public string[] FileNames
		{
			get{return this.strTable;}
			set
			{ 
				// Works as the constructor does: value is stored as given, and null throws at
				// Length.
				this.strTable	= new string[value.Length];
				this.strTable	= value;
			}
		}
	}

	/// <summary>
	/// List item for handout mode that keeps a full path but displays its short name.
	/// </summary>
	public class DragDropFile
	{
		private string sname ;
		private string sfullname;

		public string Filename
		{
			get{return this.sname ;}
		}

		public string FullFilename
		{
			get{return this.sfullname;}
		}

		public DragDropFile(string _filename)
		{
			// The full path is kept as the copy source.
			sfullname	= _filename;

			// to display the short filename name instead of full name including path
			System.IO.FileInfo file = new System.IO.FileInfo(_filename);
			// FileInfo.Name is the last path part, for example a.doc from C:\In\a.doc.
			this.sname				= file.Name;
		}

		public override string ToString()
		{
			// ListBox displays items by ToString, so rows show only the short name.
			return ( this.sname );
		}
	}
}
