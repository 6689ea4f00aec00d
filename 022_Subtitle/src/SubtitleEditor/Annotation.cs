/*
 * Models one subtitle annotation and builds the row of Windows Forms controls that shows and edits
 * it. AnnotationRow.BuildRow creates a panel with a select checkbox, a rich text box, an image
 * icon, start and end time boxes and a play icon. It stores the annotation in RowPanel.Tag, where
 * each handler reads it back. Key, focus, image and play actions go to the owner through the row's
 * events, and times move between milliseconds and text through FormatTime and
 * SubtitleForm.EditorView.TimeStringToLong. BuildRow must run before any property, handler or
 * Dispose, since they use the controls it creates.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using NCommon;
using Subtitle;

namespace SubtitleEditor
{
	/// <summary>
	/// Data of a single subtitle annotation.
	/// </summary>
	internal class SubtitleAnnotation
	{
		/// <summary>
		/// Control that BuildRow adds the row panel to; it must be set before BuildRow runs.
		/// </summary>
		private Control			m_Control_Source;
		/// <summary>
		/// Initial size of the row panel; its width drives the column layout in BuildRow.
		/// </summary>
		private Size			m_Size;
		/// <summary>
		/// Row position; BuildRow and the row's Location setter derive the tab order from it as
		/// Index * 3.
		/// </summary>
		private int				m_int_index;
		/// <summary>
		/// When null, a left click on the row's icon asks the owner to add an image; otherwise the
		/// click opens the change/remove/preview menu.
		/// </summary>
		private Image			m_Image;
		/// <summary>
		/// Back-reference to the row built for this annotation, set at the end of BuildRow.
		/// </summary>
		private AnnotationRow	m_AnnoView;
		/// <summary>
		/// Kept in step with the rich text box by its TextChanged handler.
		/// </summary>
		private string			m_Text = "";
		private string			m_Rtf = "";
		/// <summary>
		/// BuildRow picks the icon panel's starting color from this, and the preview menu opens
		/// this file's path.
		/// </summary>
		private FileInfo		m_objImageFile;
		/// <summary>
		/// Culture name handed to ApplyCulture when the row is built.
		/// </summary>
		private string			m_Culture;
		private TAnnotation		m_objAnnotation;
		/// <summary>
		/// Copied to AnnotationRow.OriginalFont; the text box itself uses its own font.
		/// </summary>
		private System.Drawing.Font		m_Font;
		/// <summary>
		/// Start time in milliseconds, as FormatTime reads it; for example, 5000 shows as
		/// 00:00:05,000.
		/// </summary>
		private long			m_startPos;
		/// <summary>
		/// Length in milliseconds; the row's second time box shows StartPos + Duration, which is
		/// the end time, not this value alone.
		/// </summary>
		private long			m_Duration;

		public Control Parent
		{
			get {return m_Control_Source;}
			set {m_Control_Source = value;}
		}

		public long StartPos
		{
			get {return m_startPos;}
			set { m_startPos = value; }
		}

		public long Duration
		{
			get {return m_Duration;}
			set {m_Duration = value;}
		}

		public Size Size
		{
			get {return m_Size;}
			set {m_Size = value;}
		}

		public Image Image
		{
			get {return m_Image;}
			set {m_Image = value;}
		}

		public AnnotationRow View
		{
			get {return m_AnnoView;}
			set {m_AnnoView = value;}
		}

		public string Text
		{
			get {return m_Text;}
			set {m_Text = value;}
		}

		public string Rtf
		{
			get {return m_Rtf;}
			set {m_Rtf = value;}
		}
		
		public int Index
		{
			get {return m_int_index;}
			set {m_int_index = value;}
		}

		public System.IO.FileInfo ImageFile
		{
			get {return m_objImageFile;}
			set {m_objImageFile = value;}
		}

		public string Culture
		{
			get {return m_Culture;}
			set {m_Culture = value;}
		}

		public TAnnotation PlayerAnnotation
		{
			get { return m_objAnnotation; }
			set { m_objAnnotation = value;}
		}

		public System.Drawing.Font Font
		{
			get { return m_Font; }
			set { m_Font = value;}
		}

	}

	/// <summary>
	/// Row of controls that displays and edits one annotation.
	/// </summary>
	internal class AnnotationRow : IDisposable
	{
		#region Delegates and events

		/// <summary>
		/// The text argument depends on the key: the text after the caret for Return, the full text
		/// for Back, Delete and Left, and an empty string for Up, Down and Right.
		/// </summary>
		public delegate void KeyDownHandler(Keys key, String text, SubtitleAnnotation anno);
		/// <summary>
		/// Every event here except play is invoked without a null check, so the owner must
		/// subscribe before the user can type, focus, click the icon or edit a time.
		/// </summary>
		public event KeyDownHandler Delegate_KeyDown_Handler = null;

		public delegate void GotFocusHandler(SubtitleAnnotation anno);
		public event GotFocusHandler Delegate_GotFocus_Handler = null;

		public delegate void AddImageHandler(SubtitleAnnotation anno);
		public event AddImageHandler Delegate_AddImage_Handler = null;

		public delegate void RemoveImageHandler(SubtitleAnnotation anno);
		public event RemoveImageHandler Delegate_RemoveImage_Handler = null;

		public delegate void PlayAnnotationHandler(SubtitleAnnotation anno);
		public event PlayAnnotationHandler Delegate_PlayAnnotation_Handler = null;

		public delegate void ContentChangedHandler();
		/// <summary>
		/// Raised on every key down in the text box, including arrow keys, and after digit, plus or
		/// minus keys in a time box.
		/// </summary>
		public event ContentChangedHandler Delegate_ContentChanged_Handler = null;

		#endregion Delegates and events

		#region member variables
		/// <summary>
		/// Each row gets its own copy of the layout constants.
		/// </summary>
		private Subtitle.Constants objConstants						= new Subtitle.Constants();
		/// <summary>
		/// Initialized in BuildRow before ApplyCulture reads any strings from it.
		/// </summary>
		private StudentLocalization.Localization objLocalization	= new StudentLocalization.Localization();

		private bool	m_disposed = false;
		private bool	m_Highlight = false;

		private ToolTip	m_objToolTip = new ToolTip();

		public System.Windows.Forms.Panel			RowPanel;
		private System.Windows.Forms.CheckBox		m_Chk;
		public System.Windows.Forms.RichTextBox		AnnotationTextBox;
		/// <summary>
		/// Set from the annotation's Font in BuildRow; it is not applied to the text box here.
		/// </summary>
		public System.Drawing.Font					OriginalFont;
		private System.Windows.Forms.Panel			m_Pnl_Icon;
		private System.Windows.Forms.PictureBox		m_PbIcon;
		public System.Windows.Forms.MaskedTextBox	StartTimeBox;
		public System.Windows.Forms.MaskedTextBox	DurationBox;
		public System.Windows.Forms.PictureBox		PlayPictureBox;
		/// <summary>
		/// Full and faded play icons; Anno_Panel_Validated swaps between them, and Dispose frees
		/// both.
		/// </summary>
		private System.Drawing.Bitmap				m_BmpPlayOriginal;
		private System.Drawing.Bitmap				m_BmpPlayDisabled;
		/// <summary>
		/// Font created for the text box in BuildRow and disposed with the row.
		/// </summary>
		private System.Drawing.Font					m_TextFont;
		private System.Windows.Forms.MenuItem		m_MenuChangeImage		= new MenuItem();
		private System.Windows.Forms.MenuItem		m_MenuRemoveImage		= new MenuItem();
		private System.Windows.Forms.MenuItem		m_MenuPreviewImage		= new MenuItem();
		private System.Windows.Forms.ContextMenu	m_ContextMenu			= new ContextMenu();

		/// <summary>
		/// Set by a plain Return in textBox_KeyDown and cleared at the next key down, so
		/// textBox_KeyPress acts only on the character that this Return produces.
		/// </summary>
		private bool m_EscapeKeyPressed	= false;	
		/// <summary>
		/// Set by Shift+Return and cleared again by a plain Return.
		/// </summary>
		private bool m_ShiftKeyPressed	= false;	

		#endregion member variables

		#region public methods

				/// <summary>
				/// Returns a new bitmap, owned by the caller, in which each pixel's red, green and
				/// blue all become 0.8 times their sum, clamped to 255, with alpha unchanged. For
				/// example, (100, 50, 25) gives 0.8 × 175 = 140, so (140, 140, 140), while (200,
				/// 200, 200) gives 480 and clamps to white.
				/// </summary>
				public static System.Drawing.Bitmap CreateFadedImage(System.Drawing.Bitmap original)
				{
					//making image 
					System.Drawing.Bitmap newBitmap = new System.Drawing.Bitmap(original.Width, original.Height);
					
					// The Graphics and ImageAttributes are disposed in finally blocks, so only the
					// bitmap leaves the method even if drawing throws.
					System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newBitmap);
					try
					{
					//set the color matrix attributes
					System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(
						new float[][] 
							{
								new float[] {.80F, .80F, .80F, 0, 0},
								new float[] {.80F, .80F, .80F, 0, 0},
								new float[] {.80F, .80F, .80F, 0, 0},
								new float[] {0, 0, 0, 1, 0},
								new float[] {0, 0, 0, 0, 1}
							});

					//create some image attributes
					System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
					try
					{
					//set the color matrix to the one we just defined
					attributes.SetColorMatrix(colorMatrix);

					// Drawing the whole source rectangle into a destination of the same size
					// applies the matrix pixel for pixel, without scaling.
					g.DrawImage(original, new System.Drawing.Rectangle(0, 0, original.Width, original.Height),
							0, 0, original.Width, original.Height, System.Drawing.GraphicsUnit.Pixel, attributes);
					}
					finally
					{
						attributes.Dispose();
					}
					}
					finally
					{
					g.Dispose();
					}

					return newBitmap;
				}



		/// <summary>
		/// Builds the controls once: the RowPanel == null guard makes later calls do nothing, and
		/// anno.Parent and anno.Size must already be set. Columns are laid out left to right from
		/// the panel width. With a width of 600, the checkbox sits at 5 (20 wide), the text box at
		/// 25 is 600 - 80 - 22 - 60 - 80 - 25 = 333 wide, the icon panel is at 358, the start box
		/// at 358 + 22 + 3 = 383, the end box at 383 + 80 + 2 = 465 and the play icon at 600 - 30 -
		/// 8 = 562.
		/// </summary>
		public void BuildRow(SubtitleAnnotation anno)
		{
			if (RowPanel == null)
			{
				// Menu items are wired inside the guard, so a repeated BuildRow call never adds
				// duplicate click handlers.
				m_ContextMenu.MenuItems.Add(m_MenuChangeImage);
				m_MenuChangeImage.Click += new System.EventHandler(picIcon_Change_Click);
				m_ContextMenu.MenuItems.Add(m_MenuRemoveImage);
				m_MenuRemoveImage.Click += new System.EventHandler(picIcon_Remove_Click);
				m_ContextMenu.MenuItems.Add(m_MenuPreviewImage);
				m_MenuPreviewImage.Click += new System.EventHandler(picIcon_Preview_Click);

				RowPanel = new System.Windows.Forms.Panel();
				anno.Parent.Controls.Add(RowPanel);
				RowPanel.Parent = anno.Parent;
				RowPanel.Size = anno.Size;
				RowPanel.BorderStyle = BorderStyle.None;
				RowPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
				// Every handler later recovers the annotation from this Tag.
				RowPanel.Tag = anno;
				RowPanel.TabStop = true;

				m_Chk = new System.Windows.Forms.CheckBox();
				RowPanel.Controls.Add(m_Chk);
				m_Chk.Parent	= RowPanel;
				m_Chk.Text		= "";
				m_Chk.Width	= 20;
				// Vertically centered in the row; the text box and icon panel then align to the
				// checkbox's top.
				m_Chk.Location	= new System.Drawing.Point(5, (RowPanel.Height - m_Chk.Height)/2);
				m_Chk.TabStop = false;
				
				AnnotationTextBox = new System.Windows.Forms.RichTextBox();
				RowPanel.Controls.Add(AnnotationTextBox);
				AnnotationTextBox.Parent			= RowPanel;
				AnnotationTextBox.Text			= anno.Text;
				AnnotationTextBox.Font = m_TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.0F, System.Drawing.FontStyle.Regular);
				OriginalFont = anno.Font;

				AnnotationTextBox.Location	= new System.Drawing.Point(m_Chk.Left + m_Chk.Width, m_Chk.Top + 2);
				AnnotationTextBox.Size		= new System.Drawing.Size(AnnotationTextBox.Parent.Width - objConstants.COLWIDTH_DURATION - objConstants.COLWIDTH_ICON - objConstants.COLWIDTH_PLAY - objConstants.COLWIDTH_START - AnnotationTextBox.Left, m_Chk.Height - 4);
				AnnotationTextBox.BorderStyle 	= BorderStyle.FixedSingle;
				// Anchored left and right, so it absorbs any later change in row width while the
				// right-anchored columns keep their offsets from the right edge.
				AnnotationTextBox.Anchor		= AnchorStyles.Left | AnchorStyles.Right;
				// Multiline lets Shift+Return insert a line break; a plain Return is taken over by
				// textBox_KeyDown.
				AnnotationTextBox.Multiline		= true;
				AnnotationTextBox.KeyPress		+= new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
				AnnotationTextBox.KeyDown		+= new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
				AnnotationTextBox.GotFocus		+= new System.EventHandler(this.textBox_GotFocus);
				AnnotationTextBox.TextChanged	+=new EventHandler(textBox_TextChanged);
				// Tab slots come in threes per row: Index 4 gives 12 for the text, 13 for the
				// start box and 14 for the end box, so rows tab in order without sharing indexes.
				AnnotationTextBox.TabIndex		= anno.Index * 3;

				m_Pnl_Icon = new System.Windows.Forms.Panel();
				RowPanel.Controls.Add(m_Pnl_Icon);
				m_Pnl_Icon.Parent	= RowPanel;
				m_Pnl_Icon.Size		= new System.Drawing.Size(objConstants.COLWIDTH_ICON, 22);
				m_Pnl_Icon.Location	= new System.Drawing.Point(AnnotationTextBox.Left + AnnotationTextBox.Width, m_Chk.Top);
				// Light green marks an annotation that already has an image file.
				if(anno.ImageFile == null)
				{
					m_Pnl_Icon.BackColor = System.Drawing.Color.Transparent;
				}
				else 
				{
					m_Pnl_Icon.BackColor = System.Drawing.Color.LightGreen;
				}
				m_Pnl_Icon.Anchor		= AnchorStyles.Right;
				// Focus on any control of the row, not just the text box, reports the row's
				// annotation to the owner.
				m_Pnl_Icon.GotFocus += new System.EventHandler(this.textBox_GotFocus);
			
				{
					m_PbIcon = new System.Windows.Forms.PictureBox();
					m_Pnl_Icon.Controls.Add(m_PbIcon);				
					m_PbIcon.Parent			= m_Pnl_Icon;
					// Needs an embedded resource whose name ends in InsertPictureHS.png, since
					// GetResourceData matches by suffix.
					m_PbIcon.Image = new Bitmap(GetResourceData("InsertPictureHS.png"));
					m_PbIcon.SizeMode = PictureBoxSizeMode.AutoSize;
					// AutoSize has already sized the box to the image, so this centers it in the
					// icon panel.
					m_PbIcon.Location = new System.Drawing.Point((m_PbIcon.Parent.Width - m_PbIcon.Width)/2, (m_PbIcon.Parent.Height - m_PbIcon.Height)/2);
					m_PbIcon.BackColor = System.Drawing.Color.Transparent;
				}
				m_PbIcon.GotFocus += new System.EventHandler(this.textBox_GotFocus);
				m_PbIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.picIcon_Click);
				// Right clicks open this menu through the box's ContextMenu; left clicks go
				// through picIcon_Click.
				m_PbIcon.ContextMenu = m_ContextMenu;



				StartTimeBox = new System.Windows.Forms.MaskedTextBox();
				RowPanel.Controls.Add(StartTimeBox);
				StartTimeBox.Parent		= RowPanel;
				StartTimeBox.Size		= new System.Drawing.Size(objConstants.COLWIDTH_START, AnnotationTextBox.Height);
				StartTimeBox.Location	= new System.Drawing.Point(m_Pnl_Icon.Left + m_Pnl_Icon.Width + 3, 1);
				StartTimeBox.BorderStyle = BorderStyle.FixedSingle;
				StartTimeBox.Anchor		= AnchorStyles.Right;
				StartTimeBox.TabIndex	= AnnotationTextBox.TabIndex + 1;
				StartTimeBox.TextAlign   = System.Windows.Forms.HorizontalAlignment.Center;
				StartTimeBox.GotFocus	+= new System.EventHandler(this.textBox_GotFocus);
				// In this mask each 0 is a required digit, so the box holds hh:mm:ss,mmm as
				// FormatTime writes it. With '0' as the prompt, empty positions show as zeros, and
				// AllowPromptAsInput lets a typed 0 count as a digit.
				StartTimeBox.Mask = "00:00:00,000";
				StartTimeBox.PromptChar = System.Convert.ToChar("0");
				StartTimeBox.AllowPromptAsInput = true;
				// Overwrite mode makes each typed digit replace the one at the caret, which keeps
				// the fixed-width layout.
				StartTimeBox.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
				StartTimeBox.Text = FormatTime(anno.StartPos); // after the prompt: Mono's PromptChar drops the text already in the box
				// Digit, plus and minus keys are handled after the box has already applied the
				// key.
				StartTimeBox.KeyUp += new System.Windows.Forms.KeyEventHandler(Time_KeyUp);
                
				DurationBox = new System.Windows.Forms.MaskedTextBox();
				RowPanel.Controls.Add(DurationBox);
				DurationBox.Parent		= RowPanel;
				DurationBox.Size			= StartTimeBox.Size;
				DurationBox.Location		= new System.Drawing.Point(StartTimeBox.Left + StartTimeBox.Width + 2, StartTimeBox.Top);
				DurationBox.BorderStyle	= BorderStyle.FixedSingle;
				DurationBox.Anchor		= AnchorStyles.Right;
				DurationBox.TextAlign		= System.Windows.Forms.HorizontalAlignment.Center;
				DurationBox.TabIndex		= AnnotationTextBox.TabIndex + 2;
				DurationBox.GotFocus		+= new System.EventHandler(this.textBox_GotFocus);
				DurationBox.Mask = "00:00:00,000";
				DurationBox.PromptChar = System.Convert.ToChar("0");
				DurationBox.AllowPromptAsInput = true;
				DurationBox.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
				DurationBox.KeyUp += new System.Windows.Forms.KeyEventHandler(Time_KeyUp);


					// The play icon comes in a full copy and a faded copy; the row owns both until
					// Dispose.
					Bitmap bmp	= new Bitmap(GetResourceData("PlayHS.png"));
					m_BmpPlayOriginal	= bmp;
					Bitmap bmp1	= CreateFadedImage(bmp);
					m_BmpPlayDisabled	= bmp1;

				PlayPictureBox = new System.Windows.Forms.PictureBox();
				RowPanel.Controls.Add(PlayPictureBox);
				PlayPictureBox.Parent = RowPanel;
				// Starts faded until Anno_Panel_Validated checks the end time.
				PlayPictureBox.Image = m_BmpPlayDisabled;
				PlayPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
				// Placed from the panel's right edge, half the play column plus 8 pixels in, and
				// centered vertically on the end box.
				PlayPictureBox.Location = new System.Drawing.Point(PlayPictureBox.Parent.Width - (objConstants.COLWIDTH_PLAY/2) - 8, DurationBox.Top + (DurationBox.Height - PlayPictureBox.Height)/2);
				PlayPictureBox.BackColor = System.Drawing.Color.Transparent;
				PlayPictureBox.Anchor	= AnchorStyles.Right;
				PlayPictureBox.GotFocus	+= new System.EventHandler(this.textBox_GotFocus);
				PlayPictureBox.Click		+= new System.EventHandler(this.picPlay_Click);

				// The second box shows the end time, start plus duration: StartPos 5000 and
				// Duration 2500 display as 00:00:07,500.
				DurationBox.Text = FormatTime(anno.Duration + anno.StartPos);

				// Localization must be initialized before ApplyCulture, which reads all tooltip
				// and menu texts from it.
				objLocalization.Init("StudyLocalization", Application.StartupPath);
				ApplyCulture(anno.Culture);

				m_objToolTip.ShowAlways = true;

				anno.View = this;
				// The direct call sets the play icon for the initial end time; the TextChanged
				// subscription then keeps it current as the end box is edited.
				Anno_Panel_Validated(null, null);
				DurationBox.TextChanged +=new EventHandler(Anno_Panel_Validated);
			}
		}

		#region rtf editor events

		/// <summary>
		/// Acts only right after a plain Return: it removes the last character of the box and marks
		/// the key press handled, so the Return character is not inserted.
		/// </summary>
		private void textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(m_EscapeKeyPressed && (! m_ShiftKeyPressed))
			{
				string text = "";
				int len = AnnotationTextBox.TextLength;
				text = len > 0 ? AnnotationTextBox.Text.Substring(0, len - 1) : "";
				AnnotationTextBox.Text = text;
				
				e.Handled = true;

				m_ShiftKeyPressed = false;
			}
		}

		/// <summary>
		/// Enter in the rich text box
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
				// ContentChanged is raised for every key before the key is examined, so even arrow
				// keys mark the content as changed.
				this.Delegate_ContentChanged_Handler();

				string text = "";

				SubtitleAnnotation anno = (SubtitleAnnotation)RowPanel.Tag;

				// Clearing the flag here limits textBox_KeyPress's trimming to the key press that
				// follows the Return handled below.
				m_EscapeKeyPressed = false;
				switch(e.KeyCode)
				{
					case System.Windows.Forms.Keys.Return:
							// Any Return not carrying exactly Shift splits the row. For example,
							// with the text Hello world and the caret at 6, the owner receives
							// world, and the box keeps Hello with its trailing space.
							if(e.Modifiers != System.Windows.Forms.Keys.Shift)
							{
								text = AnnotationTextBox.Text.Substring(AnnotationTextBox.SelectionStart);
         
								this.Delegate_KeyDown_Handler(e.KeyCode, text, anno);

								if(AnnotationTextBox.TextLength > 0)
								{ 
									AnnotationTextBox.Text = AnnotationTextBox.Text.Substring(0, AnnotationTextBox.SelectionStart);
									// The caret is placed after the kept text.
									AnnotationTextBox.SelectionStart = AnnotationTextBox.TextLength;
								}

								m_EscapeKeyPressed = true;
								m_ShiftKeyPressed = false;
							}
							else
							{
								// Shift+Return is left to the multiline box, which inserts a line
								// break.
								m_ShiftKeyPressed = true;
							}
							return;
					// Back reaches the owner only with the caret at position 0, and Delete only
					// with the caret after the last character.
					case System.Windows.Forms.Keys.Back:
							text = AnnotationTextBox.Text; // send full text in back & delete key cases...
							if(AnnotationTextBox.SelectionStart == 0)
							{
								this.Delegate_KeyDown_Handler(e.KeyCode, text, anno);
							}
							return;
					case System.Windows.Forms.Keys.Delete:
						text = AnnotationTextBox.Text; // send full text in back & delete key cases...
						if(AnnotationTextBox.SelectionStart == AnnotationTextBox.TextLength)
						{
							this.Delegate_KeyDown_Handler(e.KeyCode, text, anno);
						}
						return;
					// Up and Down always reach the owner, with an empty text.
					case System.Windows.Forms.Keys.Up:
					case System.Windows.Forms.Keys.Down:
						this.Delegate_KeyDown_Handler(e.KeyCode, text, anno);
						return;
					// Left is passed on only at the start of the text and Right only at its end;
					// elsewhere they just move the caret inside the box.
					case System.Windows.Forms.Keys.Left:
						if(AnnotationTextBox.SelectionStart == 0)
						{
							text = AnnotationTextBox.Text; 
							this.Delegate_KeyDown_Handler(e.KeyCode, text, anno);
						}
						return;
					case System.Windows.Forms.Keys.Right:
						if(AnnotationTextBox.SelectionStart == AnnotationTextBox.TextLength)
						{
							this.Delegate_KeyDown_Handler(e.KeyCode, text, anno);
						}
						return;
				}
		}

		/// <summary>
		/// Keeps the annotation's Text equal to the box on every change, including the truncation
		/// after Return.
		/// </summary>
		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			SubtitleAnnotation anno = (SubtitleAnnotation)RowPanel.Tag;
			anno.Text = AnnotationTextBox.Text;
		}

		/// <summary>
		/// Shared GotFocus handler for the text box, icon, time boxes and play icon.
		/// </summary>
		private void textBox_GotFocus(object sender, System.EventArgs e)
		{
			SubtitleAnnotation anno = (SubtitleAnnotation)RowPanel.Tag;
			this.Delegate_GotFocus_Handler(anno);
		}

		#endregion rtf editor events

		#region time box event handlers
		/// <summary>
		/// Handles click event on Play button
		/// </summary>
		private void picPlay_Click(object sender, System.EventArgs e)
		{
			SubtitleAnnotation anno = (SubtitleAnnotation)RowPanel.Tag;
			// Play needs a non-zero end time; 00:00:00,000 gives 0 and the click is ignored.
			if(SubtitleForm.EditorView.TimeStringToLong(DurationBox.Text) != 0)
			{
				if(Delegate_PlayAnnotation_Handler != null)
				{
					Delegate_PlayAnnotation_Handler(anno);
				}
			}
		}


		/// <summary>
		/// Enables the play button when an end time is set
		/// </summary>
		private void Anno_Panel_Validated(object sender, System.EventArgs e)
		{
			// Uses the same non-zero test as picPlay_Click, so the full icon is shown whenever the
			// end time would allow play.
			if(SubtitleForm.EditorView.TimeStringToLong(DurationBox.Text) != 0)
			{
				PlayPictureBox.Image = m_BmpPlayOriginal;					
			}
			else
			{
				PlayPictureBox.Image = m_BmpPlayDisabled;					
			}
		}

		/// <summary>
		/// Only left clicks act here: with no image the owner is asked to add one, otherwise the
		/// change/remove/preview menu opens at the icon's Location.
		/// </summary>
		private void picIcon_Click(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			SubtitleAnnotation anno = (SubtitleAnnotation)RowPanel.Tag;

			if(anno.Image == null)
			{
				if (e.Button == MouseButtons.Left)
				{
					this.Delegate_AddImage_Handler(anno);
				}
			}
			else
			{
				if (e.Button == MouseButtons.Left)
				{
					m_ContextMenu.Show(m_PbIcon, m_PbIcon.Location);
				}
			}
		}

		/// <summary>
		/// Changing an image goes through the same add-image event as the first add.
		/// </summary>
		private void picIcon_Change_Click(object sender, System.EventArgs e)
		{
			SubtitleAnnotation anno = (SubtitleAnnotation)RowPanel.Tag;
			this.Delegate_AddImage_Handler(anno);
		}

		private void picIcon_Remove_Click(object sender, System.EventArgs e)
		{
			SubtitleAnnotation anno = (SubtitleAnnotation)RowPanel.Tag;
			// The annotation is cleared before UpdateIconBackground, which reads anno.Image to
			// pick the color and tooltip; the old image is disposed only afterwards, and the owner
			// is told last.
			System.Drawing.Image oldImage = anno.Image;
			anno.Image = null;
			anno.ImageFile = null;

			UpdateIconBackground();
			if(oldImage != null)
			{
				oldImage.Dispose();
			}

			this.Delegate_RemoveImage_Handler(anno);
		}

		private void picIcon_Preview_Click(object sender, System.EventArgs e)
		{
			SubtitleAnnotation anno = (SubtitleAnnotation)RowPanel.Tag;
			try
			{
				// Process.Start on a file path opens it with the program associated in the shell;
				// a null ImageFile or a failed start is only traced.
				System.Diagnostics.Process.Start(anno.ImageFile.FullName);
			}
			catch(Exception ex)
			{
				Trace.WriteLine("SubtitleEditor: ImagePreview caused exception: " + ex.Message);
			}

		}

		private void Time_Validation(object sender, System.Windows.Forms.TypeValidationEventArgs e)
		{
			System.Windows.Forms.MaskedTextBox txt = (System.Windows.Forms.MaskedTextBox)sender;

			txt.Text = txt.Text.Trim();

			int pos = txt.Text.IndexOf(System.Convert.ToChar(":"));
			string hh = txt.Text.Substring(0, pos);
            
			hh = hh.Trim();
			if(hh.Length < 2)
			{
				e.Cancel = true;
			}

			string ss = txt.Text.Substring(pos+1, txt.Text.Length-pos-1);
			if(ss.Length < 2)
			{
				e.Cancel = true;
			}
			if(SubtitleForm.EditorView.Val(ss) > 59)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Plus and minus here are the numeric keypad keys Keys.Add and Keys.Subtract.
		/// </summary>
		private void Time_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				System.Windows.Forms.MaskedTextBox txt = (System.Windows.Forms.MaskedTextBox)sender;

				// Casting the key code gives '0' to '9' for the top-row digit keys (codes 48 to
				// 57); keypad digits map to other characters and skip this branch.
				char keyChar = System.Convert.ToChar((int)e.KeyCode);
				if(Char.IsNumber(keyChar))
				{
				
					string time = txt.Text;
					
					time = time.Replace(" ", "0");
					
					if(time.Length < 9)
					{
						time = time.PadRight(5, System.Convert.ToChar("0"));
					}

					string ss = time.Substring(time.Length - 2, 1);
					// After a typed digit only ContentChanged is raised; the box text is left as
					// typed.
					this.Delegate_ContentChanged_Handler();
				}
				else
				{
					if(e.KeyCode == System.Windows.Forms.Keys.Add)
					{
						// Steps the shown time by one second: 00:00:05,250 parses to 5250, becomes
						// 6250 and is written back as 00:00:06,250.
						long ms = SubtitleForm.EditorView.TimeStringToLong(txt.Text);
						ms = ms + 1000;
						txt.Text = FormatTime(ms);
						this.Delegate_ContentChanged_Handler();
					}//add

					if(e.KeyCode == System.Windows.Forms.Keys.Subtract)
					{
						long ms = SubtitleForm.EditorView.TimeStringToLong(txt.Text);
						// Going below zero writes 00:00:00,000, since FormatTime turns every
						// negative part into zeros; for example, -500 ms gives Milliseconds -500,
						// which fails every > test.
						ms = ms - 1000;
						txt.Text = FormatTime(ms);
						this.Delegate_ContentChanged_Handler();
					}//subtract
				}
			}
			catch(Exception ex)
			{
				// Any exception is only traced.
				Trace.WriteLine("Subtitle timeInput_KeyUp() Exception occured: " + ex.ToString());
			}
		}
		#endregion time box event handlers

		#endregion public methods

		#region properties

		/// <summary>
		/// Moving a row also renumbers its tab slots from anno.Index, so Index must be set before
		/// Location when rows are reordered.
		/// </summary>
		public System.Drawing.Point Location
		{
			get { return RowPanel.Location;  }
			set 
			{
				RowPanel.Location = value;
				SubtitleAnnotation anno	= (SubtitleAnnotation)RowPanel.Tag;
				AnnotationTextBox.TabIndex = anno.Index * 3;
				StartTimeBox.TabIndex = AnnotationTextBox.TabIndex + 1;
				DurationBox.TabIndex = AnnotationTextBox.TabIndex + 2;
			}
		}

		/// <summary>
		/// Turning the highlight off sets the panel back to transparent, not to any earlier color.
		/// </summary>
		public bool Highlight
		{
			get
			{
				return m_Highlight;
			}
			set
			{
				m_Highlight = value;
				if(m_Highlight)
				{
					RowPanel.BackColor = objConstants.COLOR_ANNO_HILIGHT;
				}
				else
				{
					RowPanel.BackColor = System.Drawing.Color.Transparent;
				}
			}
		}

		/// <summary>
		/// Setting moves the caret and focuses the text box, which in turn raises the row's
		/// GotFocus event.
		/// </summary>
		public int TextSelectionStart
		{
			get { return AnnotationTextBox.SelectionStart; }
			set 
			{
				AnnotationTextBox.SelectionStart = value;
				AnnotationTextBox.Focus();
			}
		}

		public CheckBox CheckBoxSelect
		{
			get
			{
				return m_Chk;
			}
		}

		#endregion properties

		//load a resource data from the assembly
		private System.IO.Stream GetResourceData(string a_ResourceName)
		{
			//get all the embedded resources in the executing assembly.
			string[] theList = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();

			
			//find the resource we're looking for.
			for (int n=0; n<theList.Length; n++)
			{
				// Manifest names carry a namespace prefix, so a suffix match is used, and the
				// first name ending in the given text wins.
				if (theList[n].EndsWith(a_ResourceName))
				{
					//read the resource into a stream
					return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(theList[n]);
				}
			}
			// Returns null when no resource matches.
			return null;
		}


		/// <summary>
		/// Picks the icon tooltip from anno.Image: an add hint when there is no image, a
		/// change/remove/preview hint otherwise.
		/// </summary>
		private void SetPictureBoxToolTip()
		{
			SubtitleAnnotation anno	= (SubtitleAnnotation)RowPanel.Tag;
			if(anno.Image == null)
			{
				m_objToolTip.SetToolTip(m_PbIcon, objLocalization.GetString("picIcoTooltipAdd", "Click to Add an image"));
			}
			else
			{
				m_objToolTip.SetToolTip(m_PbIcon, objLocalization.GetString("picIcoTooltipChange", "Click to Change/Remove or Preview the image"));
			}
		}

		/// <summary>
		/// Sets the culture, then reloads every tooltip and menu text of the row, so it can be
		/// called again later to switch language.
		/// </summary>
		public void ApplyCulture(string a_Culture)
		{
			objLocalization.Culture = a_Culture;

			SetPictureBoxToolTip();
			m_objToolTip.SetToolTip(PlayPictureBox, objLocalization.GetString("picPlayTooltip", "Click to play from the start of this subtitle"));
			string strUpDown = objLocalization.GetString("txtIncreaseInfoTooltip", "Value can be increased by pressing + key and decreased by - key");
			// Both time-box tooltips add the plus/minus hint on a new line.
			m_objToolTip.SetToolTip(StartTimeBox, objLocalization.GetString("txtStartTooltip", "Click to edit start time") + "\n" + strUpDown);
			m_objToolTip.SetToolTip(DurationBox, objLocalization.GetString("txtDurationTooltip", "Click to edit duration time") + "\n" + strUpDown);
			m_objToolTip.SetToolTip(m_Chk, objLocalization.GetString("chkSelectTooltip", "Click to select"));

			m_MenuChangeImage.Text	= objLocalization.GetString("mnuImageChange", "Change image");
			m_MenuRemoveImage.Text	= objLocalization.GetString("mnuImageRemove", "Remove image");
			m_MenuPreviewImage.Text	= objLocalization.GetString("mnuImagePreview", "Preview image");
		}

		/// <summary>
		/// Call after the annotation's Image changes so the icon panel color and tooltip match it.
		/// </summary>
		public void UpdateIconBackground()
		{
			SubtitleAnnotation anno	= (SubtitleAnnotation)RowPanel.Tag;
			if(anno.Image == null)
			{
				m_Pnl_Icon.BackColor = System.Drawing.Color.Transparent;
			}
			else
			{
				m_Pnl_Icon.BackColor = System.Drawing.Color.LightGreen;
			}
			SetPictureBoxToolTip();
		}

		/// <summary>
		/// Turns milliseconds into hh:mm:ss,mmm, padding each part with zeros: 3723045 gives 1 h 2
		/// min 3 s 45 ms, so 01:02:03,045. TimeSpan.Hours drops whole days, so 90061001 ms (1 day
		/// plus 01:01:01,001) shows as 01:01:01,001, and any negative part shows as zeros.
		/// </summary>
		public string FormatTime(long time)
		{
			// longTime is expressed in milliseconds
			
			TimeSpan	ms	= new TimeSpan(time * TimeSpan.TicksPerMillisecond);

			string s;
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberDecimalDigits = 0;

			s = (ms.Hours > 9 ? ms.Hours.ToString(nfi) + ":":
						(ms.Hours > 0 ? "0" + ms.Hours.ToString(nfi) + ":": "00:"));
			s += (ms.Minutes > 9 ? ms.Minutes.ToString(nfi) + ":": 
						(ms.Minutes > 0 ? "0" + ms.Minutes.ToString(nfi) + ":": "00:"));
			s += (ms.Seconds > 9 ? ms.Seconds.ToString(nfi) + ",": 
						(ms.Seconds > 0 ? "0" + ms.Seconds.ToString(nfi) + ",": "00,"));
			// Milliseconds always get three digits: 45 becomes 045, and 5 becomes 005.
			s += (ms.Milliseconds > 99 ? ms.Milliseconds.ToString(nfi) : 
						(ms.Milliseconds > 9 ? "0" + ms.Milliseconds.ToString(nfi) :
						(ms.Milliseconds > 0 ? "00" + ms.Milliseconds.ToString(nfi): "000")));

			return s;
		}


		#region IDisposable members

        /// <summary>
        /// Frees the row's controls, fonts and bitmaps; repeated calls do nothing because of
        /// m_disposed.
        /// </summary>
        public void Dispose() 
		{
            Dispose(true);
            GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				if(disposing)
				{
					DurationBox.TypeValidationCompleted -= new System.Windows.Forms.TypeValidationEventHandler(this.Time_Validation);
					StartTimeBox.TypeValidationCompleted -= new System.Windows.Forms.TypeValidationEventHandler(this.Time_Validation);
					AnnotationTextBox.Dispose();
					if(m_TextFont != null)
					{
						m_TextFont.Dispose();
					}
					StartTimeBox.Dispose();
					DurationBox.Dispose();
					m_Chk.Dispose();
					// The icon bitmap was created by this row from a resource, so the row disposes
					// it.
					if(m_PbIcon.Image != null)
					{
						m_PbIcon.Image.Dispose();
					}
					m_PbIcon.Dispose();
					PlayPictureBox.Dispose();
					// Both play bitmaps are owned by the row; PlayPictureBox, which shows one of
					// them, has already been disposed above.
					if(m_BmpPlayOriginal != null)
					{
						m_BmpPlayOriginal.Dispose();
					}
					if(m_BmpPlayDisabled != null)
					{
						m_BmpPlayDisabled.Dispose();
					}

					m_objToolTip.Dispose();

					m_Pnl_Icon.Dispose();
					// The panel is detached from the owner's control and its Tag cleared before it
					// is disposed, so the parent no longer holds it and it drops its reference to
					// the annotation.
					RowPanel.Parent	= null;
					RowPanel.Tag		= null;
					RowPanel.Dispose();
				}
				// Indicate that the instance has been disposed.
				m_disposed = true;   
			}
		}

		#endregion IDisposable members

	}
}
