/*
 * Provides a WinForms editor in which the user edits timed subtitle lines and optional images,
 * imports and exports them as files, and times them against a media player. On Load the form lays
 * out its controls, localizes them, creates one empty row, subscribes to the player events of
 * Subtitle.Client and asks the player for its existing annotations. The reply is marshalled onto
 * the UI thread with BeginInvoke and then converted, sorted, merged and inserted at the active
 * row. All rows live in m_Annotations, and each row's Index must equal its list position.
 * m_ActiveAnno is the highlighted row that imports and "Set Subtitle" work from. SaveChanges turns
 * the rows into one subtitle annotation plus one image annotation per image row and raises
 * m_eSubtitlesReady, while m_bContentChanged tracks unsaved edits and decides whether closing asks
 * first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SubtitleForm
{
    /// <summary>
    /// A row enters the editor in a fixed order: CreateAnnotation, then SetAnnotationHandles to
    /// build its view and wire its events, then insertion into m_Annotations, then OrganizeViews to
    /// renumber and stack the rows, then SetActiveAnnotation. Most members below reach a row
    /// through anno.View, so skipping a step leaves a row without a view or with a stale Index.
    /// </summary>
    public class EditorView: System.Windows.Forms.Form
    {
        /// <summary>
        /// Raised synchronously by SaveChanges with the assembled annotation list. With no
        /// subscriber, SaveChanges still saves the separators and font and disables the OK buttons,
        /// but it builds nothing and leaves m_bContentChanged set.
        /// </summary>
        public event delegateSubtitlesReady m_eSubtitlesReady;

        private System.Windows.Forms.Panel    pnlBottom;
        private System.Windows.Forms.Button   btnApply;
        private System.Windows.Forms.Button   btnOK;
        private System.Windows.Forms.TabControl   tabCtrl;
        private System.Windows.Forms.TabPage      tabPage1;
        private System.Windows.Forms.TabPage      tabPage2;
        private System.Windows.Forms.Button       btnDelete;
        private System.Windows.Forms.Button       btnSetSubtitle;
        private System.Windows.Forms.Button       btnClearSelected;
        private System.Windows.Forms.Button       btnAddFileText;

        private System.Windows.Forms.Panel  pnlAnnotationsBG;
        private System.Windows.Forms.Panel  pnlTitle;
        /// <summary>
        /// Header labels over the row columns, positioned right-aligned in OnFormLoad and realigned
        /// in OnResizedSubtitlesPanel.
        /// </summary>
        private System.Windows.Forms.Label  lblPlay;
        private System.Windows.Forms.Label  lblDuration;
        private System.Windows.Forms.Label  lblStart;
        /// <summary>
        /// Header "select all" box; its state mirrors the row checkboxes through OnSelectClick and
        /// drives them through OnSelectAllChanged.
        /// </summary>
        private System.Windows.Forms.CheckBox   chkSubtitleTitle;
        private System.Windows.Forms.Panel      pnlCaption;
        private System.Windows.Forms.Label      lblInfo;
        private System.Windows.Forms.Label      lblCaption;

        

        /// <summary>
        /// Source of the culture and of m_PlayerInterface, which this form uses to query
        /// annotations, play and stop, and to receive list, position and update events.
        /// </summary>
        private Subtitle.Client     m_Model;
        /// <summary>
        /// Supplies colors, the column widths COLWIDTH_*, the row height VIEW_HEIGHT and
        /// DefaultSeparators for the layout and import code.
        /// </summary>
        private Subtitle.Constants  m_Constants = new Subtitle.Constants();

        /// <summary>
        /// Rows in display order. OrganizeViews rewrites each row's Index to its position after
        /// every insert or removal, and the keyboard, Set Subtitle and import code look up
        /// neighbours through m_Annotations[Index ± 1], so the two must agree.
        /// </summary>
        private System.Collections.ArrayList    m_Annotations = new System.Collections.ArrayList();
        
        private System.Windows.Forms.Panel pnlAnnotations;
        /// <summary>
        /// Re-entrancy guard. OnSelectAllChanged sets every row checkbox, which fires
        /// OnSelectClick, and OnSelectClick sets the header's CheckState, which can fire
        /// OnSelectAllChanged. Whichever handler runs first sets the flag so the other one returns
        /// at once.
        /// </summary>
        private bool m_bCheckStateChangedInternal = false;

        /// <summary>
        /// Holds the tooltips that SetLocale attaches, which matter most on the icon-only buttons
        /// whose Text is cleared.
        /// </summary>
        private System.Windows.Forms.ToolTip m_ToolTip = new System.Windows.Forms.ToolTip();

        private System.Windows.Forms.GroupBox gbSeparator;
        private System.Windows.Forms.GroupBox gbFont;

        private StudentLocalization.Localization m_Localization = new StudentLocalization.Localization();

        /// <summary>
        /// Backing value for Culture. OnFormLoad localizes from m_Model.Culture instead, so this
        /// only changes when the property is set.
        /// </summary>
        private string m_Culture = "en";

        private System.Windows.Forms.Button btnFont;
        private System.Windows.Forms.Label lblFont;
        private System.Windows.Forms.Label lblStatus;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtSeparator;
        private System.Windows.Forms.Label lblSeparator;
        
        private System.Windows.Forms.FontDialog fontDialog1;
        /// <summary>
        /// Separator specification parsed by GetSeparatorCharacters for text imports. It is filled
        /// from settings on load and replaced only when SaveChanges accepts the text box, so edits
        /// to txtSeparator affect imports only after a save.
        /// </summary>
        private string m_strSeparators = "";

        private System.Windows.Forms.Button btnInsertFromFile;
        
        /// <summary>
        /// Off-screen RichTextBox used purely as a converter: setting Rtf and reading Text strips
        /// formatting, while setting Font and Text and reading Rtf produces RTF in that font.
        /// </summary>
        private System.Windows.Forms.RichTextBox m_TextBox = new RichTextBox();
        
        /// <summary>
        /// The highlighted row. Only the SetActiveAnnotation overloads assign it, and imports, list
        /// loading and Set Subtitle read its Index as their insertion point.
        /// </summary>
        private SubtitleEditor.SubtitleAnnotation m_ActiveAnno;
        /// <summary>
        /// Loaded from settings, replaced by the font dialog, written back by SaveChanges, given to
        /// new rows by CreateAnnotation and to existing rows as OriginalFont by SetFont.
        /// </summary>
        private System.Drawing.Font m_CurrentFont;

        /// <summary>
        /// Last list received from the player; it is only stored here.
        /// </summary>
        private System.Collections.Generic.List<NCommon.TAnnotation>
            m_CurrentLanguageAnnotations;

        /// <summary>
        /// Latest player position reported through OnPlayerPositionChanged, compared directly with
        /// the millisecond values from TimeStringToLong.
        /// </summary>
        private long m_Position;
        /// <summary>
        /// Point at which single-row playback stops, taken from the row's End box by On_Play. Zero
        /// means no stop is pending.
        /// </summary>
        private long m_EndPosition;

        /// <summary>
        /// Created in OnFormLoad with a 500 ms interval and used as a one-shot: Set Subtitle starts
        /// it after disabling its button, and OnCheckTimer stops it and re-enables the button.
        /// </summary>
        private System.Windows.Forms.Timer m_PositionCheckTimer;
        /// <summary>
        /// Clears the status label 3000 ms after SetStatusLabel enables it.
        /// </summary>
        private System.Windows.Forms.Timer m_StatusTimer;

        /// <summary>
        /// Only stores the model. All runtime layout, localization and player subscriptions happen
        /// in OnFormLoad, which uses m_Model and so needs it non-null.
        /// </summary>
        public EditorView(Subtitle.Client a_Model)
        {
            InitializeComponent();
            m_Model = a_Model;
        }

        /// <summary>
        /// Lets SetCulture re-run itself on the UI thread through Invoke.
        /// </summary>
        private delegate void CultureChangedHandler( string a_Culture);

        /// <summary>
        /// Lets m_PlayerInterface_OnAnnotationsUpdated post On_subtitlesUpdated to the UI thread.
        /// </summary>
        private delegate void SaveCompletedHandler();

        /// <summary>
        /// Lets m_PlayerInterface_OnAnnotationListComplete post On_subtitlesReady with its list to
        /// the UI thread.
        /// </summary>
        private delegate void AnnotationListHandler( System.Collections.Generic.List<NCommon.TAnnotation> annotations);

        /// <summary>
        /// Signature of m_eSubtitlesReady: receives the image annotations and, if any row has text,
        /// one trailing subtitle annotation.
        /// </summary>
        public delegate void delegateSubtitlesReady( System.Collections.Generic.List<NCommon.TAnnotation> a_Annotations);

        /// <summary>
        /// Setting this re-localizes the form and every row immediately through SetCulture.
        /// </summary>
        public string Culture
        {
            get
            {
                return m_Culture;
            }
            set
            {
                m_Culture = value;
                SetCulture( m_Culture);
            }
        }

        /// <summary>
        /// True from the first edit until a save that reaches a subscriber, or until the user
        /// confirms discarding on close.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                return m_bContentChanged;
            }
        }

        
        /// <summary>
        /// Set by edits, imports, font and separator changes, deletions and image changes. It is
        /// cleared in SaveChanges after the event is raised and in OnFormClosing after the user
        /// agrees to discard.
        /// </summary>
        private bool m_bContentChanged;
        /// <summary>
        /// Set only by Close(bool); when true, OnFormClosing skips the unsaved-changes prompt.
        /// </summary>
        private bool m_bDiscardChanges;

        /// <summary>
        /// Runs the same save as Apply without first reapplying m_CurrentFont to the rows.
        /// </summary>
        public void Save()
        {
            SaveChanges();
        }

        /*
         * Closes the view so that changes are either discarded or saved.
         * */
        public void Close( bool a_bDiscardChanges)
        {
            // Must be stored before Close() because OnFormClosing reads it while the close is in
            // progress.
            m_bDiscardChanges = a_bDiscardChanges;
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing)
        {
            // The designer container owns only m_StatusTimer here; m_PositionCheckTimer is created
            // without it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( EditorView));
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tabCtrl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.btnInsertFromFile = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.pnlAnnotationsBG = new System.Windows.Forms.Panel();
            this.pnlAnnotations = new System.Windows.Forms.Panel();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.lblPlay = new System.Windows.Forms.Label();
            this.lblDuration = new System.Windows.Forms.Label();
            this.lblStart = new System.Windows.Forms.Label();
            this.chkSubtitleTitle = new System.Windows.Forms.CheckBox();
            this.btnSetSubtitle = new System.Windows.Forms.Button();
            this.btnClearSelected = new System.Windows.Forms.Button();
            this.btnAddFileText = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.gbSeparator = new System.Windows.Forms.GroupBox();
            this.txtSeparator = new System.Windows.Forms.TextBox();
            this.lblSeparator = new System.Windows.Forms.Label();
            this.gbFont = new System.Windows.Forms.GroupBox();
            this.btnFont = new System.Windows.Forms.Button();
            this.lblFont = new System.Windows.Forms.Label();
            this.pnlCaption = new System.Windows.Forms.Panel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            this.m_StatusTimer = new System.Windows.Forms.Timer( this.components);
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.pnlBottom.SuspendLayout();
            this.tabCtrl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.pnlAnnotationsBG.SuspendLayout();
            this.pnlTitle.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.gbSeparator.SuspendLayout();
            this.gbFont.SuspendLayout();
            this.pnlCaption.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add( this.lblStatus);
            this.pnlBottom.Controls.Add( this.btnApply);
            this.pnlBottom.Controls.Add( this.btnOK);
            this.pnlBottom.Location = new System.Drawing.Point( 12, 389);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size( 529, 60);
            this.pnlBottom.TabIndex = 0;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
                                                           System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point( 27, 17);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size( 56, 13);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "lblStatus";
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point( 208, 17);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size( 102, 26);
            this.btnApply.TabIndex = 1;
            this.btnApply.Text = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler( this.OnApplyBtnClick);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point( 316, 17);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size( 102, 26);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // tabCtrl
            // 
            this.tabCtrl.Controls.Add( this.tabPage1);
            this.tabCtrl.Controls.Add( this.tabPage2);
            this.tabCtrl.Location = new System.Drawing.Point( 12, 63);
            this.tabCtrl.Name = "tabCtrl";
            this.tabCtrl.SelectedIndex = 0;
            this.tabCtrl.Size = new System.Drawing.Size( 529, 320);
            this.tabCtrl.TabIndex = 1;
            this.tabCtrl.Visible = false;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add( this.btnInsertFromFile);
            this.tabPage1.Controls.Add( this.btnDelete);
            this.tabPage1.Controls.Add( this.pnlAnnotationsBG);
            this.tabPage1.Controls.Add( this.pnlTitle);
            this.tabPage1.Controls.Add( this.btnSetSubtitle);
            this.tabPage1.Controls.Add( this.btnClearSelected);
            this.tabPage1.Controls.Add( this.btnAddFileText);
            this.tabPage1.Location = new System.Drawing.Point( 4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding( 3);
            this.tabPage1.Size = new System.Drawing.Size( 521, 294);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // btnInsertFromFile
            // 
            this.btnInsertFromFile.Location = new System.Drawing.Point( 110, 27);
            this.btnInsertFromFile.Name = "btnSaveFileText";
            this.btnInsertFromFile.Size = new System.Drawing.Size( 88, 22);
            this.btnInsertFromFile.TabIndex = 9;
            this.btnInsertFromFile.Text = "btnSaveFileText";
            this.btnInsertFromFile.UseVisualStyleBackColor = true;
            this.btnInsertFromFile.Click += new System.EventHandler( this.OnSaveBtnClick);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point( 260, 27);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size( 56, 22);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler( this.OnDelete);
            // 
            // pnlAnnotationsBG
            // 
            this.pnlAnnotationsBG.AutoScroll = true;
            this.pnlAnnotationsBG.Controls.Add( this.pnlAnnotations);
            this.pnlAnnotationsBG.Location = new System.Drawing.Point( 12, 94);
            this.pnlAnnotationsBG.Name = "pnlAnnotationsBG";
            this.pnlAnnotationsBG.Size = new System.Drawing.Size( 482, 190);
            this.pnlAnnotationsBG.TabIndex = 4;
            // 
            // pnlAnnotations
            // 
            this.pnlAnnotations.Location = new System.Drawing.Point( 11, 13);
            this.pnlAnnotations.Name = "pnlAnnotations";
            this.pnlAnnotations.Size = new System.Drawing.Size( 418, 160);
            this.pnlAnnotations.TabIndex = 0;
            this.pnlAnnotations.TabStop = true;
            // 
            // pnlTitle
            // 
            this.pnlTitle.Controls.Add( this.lblPlay);
            this.pnlTitle.Controls.Add( this.lblDuration);
            this.pnlTitle.Controls.Add( this.lblStart);
            this.pnlTitle.Controls.Add( this.chkSubtitleTitle);
            this.pnlTitle.Location = new System.Drawing.Point( 12, 59);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size( 482, 24);
            this.pnlTitle.TabIndex = 3;
            // 
            // lblPlay
            // 
            this.lblPlay.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
                                                         System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPlay.Location = new System.Drawing.Point( 391, 5);
            this.lblPlay.Name = "lblPlay";
            this.lblPlay.Size = new System.Drawing.Size( 68, 13);
            this.lblPlay.TabIndex = 3;
            this.lblPlay.Text = "lblPlay";
            this.lblPlay.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblDuration
            // 
            this.lblDuration.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
                                                             System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDuration.Location = new System.Drawing.Point( 308, 5);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new System.Drawing.Size( 74, 13);
            this.lblDuration.TabIndex = 2;
            this.lblDuration.Text = "lblDuration";
            // 
            // lblStart
            // 
            this.lblStart.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
                                                          System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStart.Location = new System.Drawing.Point( 245, 7);
            this.lblStart.Name = "lblStart";
            this.lblStart.Size = new System.Drawing.Size( 78, 16);
            this.lblStart.TabIndex = 1;
            this.lblStart.Text = "lblStart";
            // 
            // chkSubtitleTitle
            // 
            this.chkSubtitleTitle.AutoSize = true;
            this.chkSubtitleTitle.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
                                                                  System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSubtitleTitle.Location = new System.Drawing.Point( 11, 4);
            this.chkSubtitleTitle.Name = "chkSubtitleTitle";
            this.chkSubtitleTitle.Size = new System.Drawing.Size( 115, 17);
            this.chkSubtitleTitle.TabIndex = 0;
            this.chkSubtitleTitle.TabStop = false;
            this.chkSubtitleTitle.Text = "chkSubtitleTitle";
            this.chkSubtitleTitle.UseVisualStyleBackColor = true;
            // 
            // btnSetSubtitle
            // 
            this.btnSetSubtitle.Location = new System.Drawing.Point( 322, 27);
            this.btnSetSubtitle.Name = "btnSetSubtitle";
            this.btnSetSubtitle.Size = new System.Drawing.Size( 172, 22);
            this.btnSetSubtitle.TabIndex = 2;
            this.btnSetSubtitle.Text = "btnSetSubtitle";
            this.btnSetSubtitle.UseVisualStyleBackColor = true;
            // 
            // btnClearSelected
            // 
            this.btnClearSelected.Location = new System.Drawing.Point( 204, 27);
            this.btnClearSelected.Name = "btnClearSelected";
            this.btnClearSelected.Size = new System.Drawing.Size( 56, 22);
            this.btnClearSelected.TabIndex = 1;
            this.btnClearSelected.Text = "btnClearSelected";
            this.btnClearSelected.UseVisualStyleBackColor = true;
            this.btnClearSelected.Click += new System.EventHandler( this.OnClear);
            // 
            // btnAddFileText
            // 
            this.btnAddFileText.Location = new System.Drawing.Point( 12, 27);
            this.btnAddFileText.Name = "btnAddFileText";
            this.btnAddFileText.Size = new System.Drawing.Size( 88, 22);
            this.btnAddFileText.TabIndex = 0;
            this.btnAddFileText.Text = "btnAddFileText";
            this.btnAddFileText.UseVisualStyleBackColor = true;
            this.btnAddFileText.Click += new System.EventHandler( this.OnAddFileText);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add( this.gbSeparator);
            this.tabPage2.Controls.Add( this.gbFont);
            this.tabPage2.Location = new System.Drawing.Point( 4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding( 3);
            this.tabPage2.Size = new System.Drawing.Size( 521, 294);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // gbSeparator
            // 
            this.gbSeparator.Controls.Add( this.txtSeparator);
            this.gbSeparator.Controls.Add( this.lblSeparator);
            this.gbSeparator.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F,
                                                             System.Drawing.FontStyle.Bold,
                                                             System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbSeparator.Location = new System.Drawing.Point( 29, 120);
            this.gbSeparator.Name = "gbSeparator";
            this.gbSeparator.Size = new System.Drawing.Size( 466, 84);
            this.gbSeparator.TabIndex = 1;
            this.gbSeparator.TabStop = false;
            this.gbSeparator.Text = "gbSeparator";
            // 
            // txtSeparator
            // 
            this.txtSeparator.Location = new System.Drawing.Point( 265, 34);
            this.txtSeparator.Name = "txtSeparator";
            this.txtSeparator.Size = new System.Drawing.Size( 170, 20);
            this.txtSeparator.TabIndex = 1;
            this.txtSeparator.Text = "txtSeparator";
            // 
            // lblSeparator
            // 
            this.lblSeparator.AutoSize = true;
            this.lblSeparator.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F,
                                                              System.Drawing.FontStyle.Regular,
                                                              System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSeparator.Location = new System.Drawing.Point( 18, 37);
            this.lblSeparator.Name = "lblSeparator";
            this.lblSeparator.Size = new System.Drawing.Size( 63, 13);
            this.lblSeparator.TabIndex = 0;
            this.lblSeparator.Text = "lblSeparator";
            // 
            // gbFont
            // 
            this.gbFont.Controls.Add( this.btnFont);
            this.gbFont.Controls.Add( this.lblFont);
            this.gbFont.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold,
                                                        System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbFont.Location = new System.Drawing.Point( 29, 33);
            this.gbFont.Name = "gbFont";
            this.gbFont.Size = new System.Drawing.Size( 466, 69);
            this.gbFont.TabIndex = 0;
            this.gbFont.TabStop = false;
            this.gbFont.Text = "gbFont";
            // 
            // btnFont
            // 
            this.btnFont.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                                                         System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFont.Location = new System.Drawing.Point( 318, 27);
            this.btnFont.Name = "btnFont";
            this.btnFont.Size = new System.Drawing.Size( 117, 23);
            this.btnFont.TabIndex = 1;
            this.btnFont.Text = "btnFont";
            this.btnFont.UseVisualStyleBackColor = true;
            this.btnFont.Click += new System.EventHandler( this.OnSelectFont);
            // 
            // lblFont
            // 
            this.lblFont.AutoSize = true;
            this.lblFont.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F,
                                                         System.Drawing.FontStyle.Regular,
                                                         System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFont.Location = new System.Drawing.Point( 18, 32);
            this.lblFont.Name = "lblFont";
            this.lblFont.Size = new System.Drawing.Size( 38, 13);
            this.lblFont.TabIndex = 0;
            this.lblFont.Text = "lblFont";
            // 
            // pnlCaption
            // 
            this.pnlCaption.Controls.Add( this.lblInfo);
            this.pnlCaption.Controls.Add( this.lblCaption);
            this.pnlCaption.Location = new System.Drawing.Point( 16, 9);
            this.pnlCaption.Name = "pnlCaption";
            this.pnlCaption.Size = new System.Drawing.Size( 521, 51);
            this.pnlCaption.TabIndex = 2;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point( 26, 23);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size( 35, 13);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "lblInfo";
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold,
                                                            System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption.Location = new System.Drawing.Point( 23, 0);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size( 72, 15);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = "lblCaption";
            // 
            // m_StatusTimer
            // 
            this.m_StatusTimer.Interval = 3000;
            this.m_StatusTimer.Tick += new System.EventHandler( this.OnStatusTimerTick);
            // 
            // EditorView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size( 569, 475);
            this.Controls.Add( this.pnlCaption);
            this.Controls.Add( this.tabCtrl);
            this.Controls.Add( this.pnlBottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject( "$this.Icon")));
            this.Name = "EditorView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "EditorView";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.OnFormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.OnFormClosed);
            this.Load += new System.EventHandler( this.OnFormLoad);
            this.LocationChanged += new System.EventHandler( this.OnFormLocationChanged);
            this.pnlBottom.ResumeLayout( false);
            this.pnlBottom.PerformLayout();
            this.tabCtrl.ResumeLayout( false);
            this.tabPage1.ResumeLayout( false);
            this.pnlAnnotationsBG.ResumeLayout( false);
            this.pnlTitle.ResumeLayout( false);
            this.pnlTitle.PerformLayout();
            this.tabPage2.ResumeLayout( false);
            this.gbSeparator.ResumeLayout( false);
            this.gbSeparator.PerformLayout();
            this.gbFont.ResumeLayout( false);
            this.gbFont.PerformLayout();
            this.pnlCaption.ResumeLayout( false);
            this.pnlCaption.PerformLayout();
            this.ResumeLayout( false);
        }

        #region Event handlers

        /**
         * Window handling
         * */
        private void OnFormLoad( object sender, System.EventArgs e)
        {
            // Opaque light grey; the caption, bottom and title panels set their own color from
            // m_Constants.
            BackColor = System.Drawing.Color.FromArgb( 255, 0xF0, 0xF0, 0xF0);

            pnlCaption.Height = 60;
            // The caption panel spans the full form width at the top and stretches with it through
            // the anchor.
            pnlCaption.Width = Width;
            pnlCaption.Location = new System.Drawing.Point( 0, 0);
            pnlCaption.BackColor = m_Constants.COLOR_BOTTOM_BG;
            pnlCaption.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;


            // Caption and info stay hidden, like the tabs and OK/Apply buttons, until
            // On_subtitlesReady shows them once the player's list has arrived.
            lblCaption.Visible = false;
            lblInfo.Visible = false;
            lblCaption.Location = new System.Drawing.Point( 15, 15);
            // Info label sits 11 px right of the caption and 5 px below its bottom edge.
            lblInfo.Location = new System.Drawing.Point( lblCaption.Left + 11, lblCaption.Top + lblCaption.Height + 5);

            pnlBottom.Height = 45;
            pnlBottom.Width = Width;
            // Measured from the outer Height, so the bottom panel sits 35 px plus its own height
            // above the window's outer bottom edge.
            pnlBottom.Location = new System.Drawing.Point( 0, Height - pnlBottom.Height - 35);
            pnlBottom.BackColor = m_Constants.COLOR_BOTTOM_BG;
            pnlBottom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            tabCtrl.Location = new System.Drawing.Point( 10, pnlCaption.Height + 10);
            // The tab control fills the space between the caption panel (10 px gap) and the bottom
            // panel (20 px gap), and 35 px narrower than the form.
            tabCtrl.Size = new System.Drawing.Size( Width - 35, pnlBottom.Top - 20 - tabCtrl.Top);

            tabCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabCtrl.SelectedIndex = 0;

            btnAddFileText.Location = new System.Drawing.Point( 10, 30);
            // Button icons come from embedded resources found by name suffix through
            // GetManifestResourceStream.
            btnAddFileText.Image = new System.Drawing.Bitmap( GetManifestResourceStream( "openHS.png"));
            btnAddFileText.Width = 40;

            btnClearSelected.Width = 40;
            // Add is at x 10 and 40 px wide, so Clear starts at 10 + 40 + 45 = 95, leaving the
            // 50–90 slot for btnInsertFromFile.
            btnClearSelected.Location = new System.Drawing.Point( btnAddFileText.Left + btnAddFileText.Width + 45, btnAddFileText.Top);
            btnClearSelected.Image = new System.Drawing.Bitmap( GetManifestResourceStream( "DocumentHS.png"));

            btnDelete.Width = btnClearSelected.Width;
            // Delete abuts Clear, so with a width of 40 it starts at x 135.
            btnDelete.Location = new System.Drawing.Point( btnClearSelected.Left + btnClearSelected.Width, btnClearSelected.Top);
            btnDelete.Image = new System.Drawing.Bitmap( GetManifestResourceStream( "DeleteHS.png"));

            btnSetSubtitle.Width = 150;
            // Places the button's left edge 3 px before the Start column header, the same formula
            // the no-scrollbar branch of OnResizedSubtitlesPanel uses.
            btnSetSubtitle.Location = new System.Drawing.Point( this.btnSetSubtitle.Parent.Width - m_Constants.COLWIDTH_DURATION -
                                                        m_Constants.COLWIDTH_PLAY - m_Constants.COLWIDTH_START - 3,
                                                        btnAddFileText.Top);
            // The final width covers the Start and End columns, replacing the 150 set above.
            btnSetSubtitle.Width = m_Constants.COLWIDTH_DURATION + m_Constants.COLWIDTH_START;

            btnSetSubtitle.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Wired here rather than in the designer; each click runs OnClickedSetSubtitleButton.
            btnSetSubtitle.Click += new System.EventHandler( this.OnClickedSetSubtitleButton);

            // Despite its field name, this button's Click runs OnSaveBtnClick, the export. It
            // fills the gap between Add and Clear.
            btnInsertFromFile.Location = new Point( 50, 30);
            btnInsertFromFile.Width = 40;
            btnInsertFromFile.Image = new System.Drawing.Bitmap( GetManifestResourceStream( "saveHS.png"));
            btnInsertFromFile.Text = "";


            // Subtitle column titles
            pnlTitle.Size = new System.Drawing.Size( pnlTitle.Parent.Width - 10, m_Constants.VIEW_HEIGHT);
            // Title row sits 15 px below the button row and spans the tab page minus 10 px.
            pnlTitle.Location = new System.Drawing.Point( 5, btnAddFileText.Top + btnAddFileText.Height + 15);
            pnlTitle.BackColor = m_Constants.COLOR_BOTTOM_BG;
            pnlTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;



            // Vertically centred in the title row.
            chkSubtitleTitle.Location = new System.Drawing.Point( 5, ( chkSubtitleTitle.Parent.Height - chkSubtitleTitle.Height)/ 2);
            chkSubtitleTitle.TabStop = false;

            chkSubtitleTitle.CheckedChanged += new System.EventHandler( this.OnSelectAllChanged);


            lblPlay.Width = m_Constants.COLWIDTH_PLAY;
            // Columns are laid out right to left: Play flush with the right edge, End overlapping
            // Play by 3 px, and Start 1 px left of End.
            lblPlay.Location = new System.Drawing.Point( lblPlay.Parent.Width - m_Constants.COLWIDTH_PLAY, chkSubtitleTitle.Top);
            lblPlay.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            lblDuration.Width = m_Constants.COLWIDTH_DURATION;
            lblDuration.Location = new System.Drawing.Point( lblPlay.Left - m_Constants.COLWIDTH_DURATION + 3, chkSubtitleTitle.Top);
            lblDuration.Anchor = lblPlay.Anchor;

            lblStart.Width = m_Constants.COLWIDTH_START;
            lblStart.Location = new System.Drawing.Point( lblDuration.Left - m_Constants.COLWIDTH_START - 1, chkSubtitleTitle.Top);
            lblStart.Anchor = lblPlay.Anchor;


            // Subtitle area BG
            pnlAnnotationsBG.Size = new System.Drawing.Size( pnlTitle.Width, pnlAnnotationsBG.Parent.Height - pnlTitle.Top - pnlTitle.Height - 10);
            pnlAnnotationsBG.Location = new System.Drawing.Point( pnlTitle.Left, pnlTitle.Top + pnlTitle.Height + 3);
            pnlAnnotationsBG.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Headers must shift whenever a vertical scrollbar appears in this panel, because rows
            // then get narrower.
            pnlAnnotationsBG.SizeChanged += new System.EventHandler( this.OnResizedSubtitlesPanel);

            // Subtitle area FG
            pnlAnnotations.Size = new System.Drawing.Size( pnlAnnotationsBG.Width, m_Constants.VIEW_HEIGHT);
            pnlAnnotations.Location = new System.Drawing.Point( 0, 0);
            pnlAnnotations.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // Hidden until the player list arrives in On_subtitlesReady.
            btnApply.Visible = false;
            btnOK.Visible = false;

            // OK is right-aligned 20 px from the panel edge and vertically centred; Apply sits 10
            // px to its left.
            btnOK.Location = new System.Drawing.Point( btnOK.Parent.Width - btnOK.Width - 20,
                                                  ( btnOK.Parent.Height - btnOK.Height) / 2);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Click += new System.EventHandler( this.OnOKBtnClick);

            btnApply.Location = new System.Drawing.Point( btnOK.Left - btnApply.Width - 10, btnOK.Top);
            btnApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            lblStatus.Text = "";
            lblStatus.Location = new System.Drawing.Point( 10, (lblStatus.Parent.Height - lblStatus.Height) / 2);

            // Localization must be initialized before SetCulture asks it for strings.
            m_Localization.Init( "StudyLocalization", Application.StartupPath);
            SetCulture( m_Model.Culture);



            MinimumSize = new System.Drawing.Size( 520, 370);

            // Ensures a row and an active annotation exist before anything inserts at
            // m_ActiveAnno.Index. m_CurrentFont is not loaded yet, so this row's Font is null
            // until the SetFont call at the end of this method assigns OriginalFont to every row.
            CreateFirstAnnotation();

            m_strSeparators = Subtitle.Settings.GetSeparatorString();
            // Only null falls back to the default; an empty stored string is kept as it is.
            if (m_strSeparators == null)
                m_strSeparators = m_Constants.DefaultSeparators;

            txtSeparator.Text = m_strSeparators;
            // Subscribed after the initial assignment so that loading the saved text does not mark
            // the content as changed.
            txtSeparator.TextChanged += new System.EventHandler( this.OnSeparatorsTextChanged);

            m_CurrentFont = Subtitle.Settings.GetFont();

            lblFont.Text = m_CurrentFont.Name + " " + m_CurrentFont.Size;

            // The separator box lines up with the font button column and the font label's row.
            txtSeparator.Location = new System.Drawing.Point( btnFont.Left, lblFont.Top);
            txtSeparator.Width = btnFont.Width;

            // These three subscriptions are undone in OnFormClosing with new delegates for the
            // same target and method, which delegate equality matches.
            m_Model.m_PlayerInterface.OnAnnotationListComplete += new Subtitle.delegateAnnotationListComplete(
                this.m_PlayerInterface_OnAnnotationListComplete);

            m_Model.m_PlayerInterface.OnPlayerPositionChanged += new Subtitle.delegatePlayerPositionChanged(
                OnPlayerPositionChanged);

            m_Model.m_PlayerInterface.OnAnnotationsUpdated += new Subtitle.delegateAnnotationsUpdated(
                this.m_PlayerInterface_OnAnnotationsUpdated);

            // Editing stays disabled until On_subtitlesReady has merged the player's annotations.
            SetEnableOKButtons( false);

            SetStatusLabel( m_Localization.GetString( "statusLoading", "Loading subtitles, please wait..."), false, false);
            // The reply arrives asynchronously through OnAnnotationListComplete.
            m_Model.m_PlayerInterface.QuerySubtitleAnnotations();

            System.Diagnostics.Trace.WriteLine( "SubtitleEditor: View loaded");

            m_PositionCheckTimer = new Timer();
            m_PositionCheckTimer.Interval = 500;
            m_PositionCheckTimer.Tick += new EventHandler( OnCheckTimer);

            // Gives every row, the first empty one included, the loaded font as OriginalFont.
            SetFont( m_CurrentFont);
        }

        private void OnFormClosing( object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Prompts only for unsaved changes that Close(true) did not mark for discarding.
            if (m_bContentChanged && !m_bDiscardChanges)
            {
                System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(
                    m_Localization.GetString( "dlgContentChanged",
                                              "Subtitle contents or options has been changed. Would you like to close the editor and discard the changes?"),
                    this.Text, System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (res == System.Windows.Forms.DialogResult.No)
                {
                    // Cancelling keeps the form and its player subscriptions intact.
                    e.Cancel = true;
                    return;
                }
                else
                {
                    // Clears the flag so HasChanged reports false once the discard is confirmed.
                    m_bContentChanged = false;
                }
            }

            System.Diagnostics.Trace.WriteLine( "SubtitleEditor: Closing view...");

            // Detaches from the player so its events no longer reach this closing form.
            m_Model.m_PlayerInterface.OnAnnotationListComplete -= new Subtitle.delegateAnnotationListComplete(
                this.m_PlayerInterface_OnAnnotationListComplete);

            m_Model.m_PlayerInterface.OnPlayerPositionChanged -= new Subtitle.delegatePlayerPositionChanged(
                OnPlayerPositionChanged);

            m_Model.m_PlayerInterface.OnAnnotationsUpdated -= new Subtitle.delegateAnnotationsUpdated(
                this.m_PlayerInterface_OnAnnotationsUpdated);

            // Disposes every row view and image and empties m_Annotations before the panels are
            // released.
            DeleteAllViews();

            pnlAnnotations.Controls.Clear();
            pnlAnnotationsBG.Controls.Clear();

            pnlAnnotations = null;
            pnlAnnotationsBG = null;
        }

        private void OnFormClosed( object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine( "SubtitleEditor: View closed");
        }

        private void OnFormLocationChanged( object sender, System.EventArgs e)
        {
            int iX, iY;
            iX = this.Location.X;
            iY = this.Location.Y;
            this.Location = new Point( iX, iY);
        }

        private void OnOKBtnClick( object sender, System.EventArgs e)
        {
            // Reapplies the current font to the rows before saving. If SaveChanges leaves
            // m_bContentChanged set (separator warning answered No, or no subscriber), the
            // following Close shows the discard prompt.
            SetFont( m_CurrentFont);
            SaveChanges();
            Close();
        }

        private void OnApplyBtnClick( object sender, System.EventArgs e)
        {
            // Same as OK but keeps the editor open.
            SetFont( m_CurrentFont);
            SaveChanges();
        }

        private void OnCheckTimer( object sender, System.EventArgs e)
        {
            // Makes the timer one-shot: the Set Subtitle button comes back 500 ms after a click.
            m_PositionCheckTimer.Stop();
            btnSetSubtitle.Enabled = true;
        }

        /// <summary>
        /// Writes the player position captured at the click into the active row's Start box and the
        /// previous row's End box, so consecutive subtitles meet without a gap, then advances to
        /// the next row or appends an empty one.
        /// </summary>
        private void OnClickedSetSubtitleButton( object sender, System.EventArgs e)
        {
            long pos = m_Position;

            SubtitleEditor.SubtitleAnnotation currentAnnotation = m_ActiveAnno;

            // Disabled until OnCheckTimer fires 500 ms later, so one click cannot time two rows.
            btnSetSubtitle.Enabled = false;

            currentAnnotation.View.StartTimeBox.Focus();
            // For example, a position of 65000 is written as FormatTime(65000) into this row's
            // start box.
            currentAnnotation.View.StartTimeBox.Text = currentAnnotation.View.FormatTime( pos);

            if (currentAnnotation.Index > 0)
            {
                SubtitleEditor.SubtitleAnnotation prev = ( SubtitleEditor.SubtitleAnnotation)m_Annotations[currentAnnotation.Index - 1];

                TimeStringToLong( prev.View.StartTimeBox.Text);

                // The previous row ends where this one starts, for example both showing
                // FormatTime(65000).
                prev.View.DurationBox.Text = prev.View.FormatTime( pos);
            }

            // On the last row a new empty row is appended after it, so repeated clicks keep moving
            // down the list.
            if (currentAnnotation.Index < m_Annotations.Count - 1)
            {
                SubtitleEditor.SubtitleAnnotation next = ( SubtitleEditor.SubtitleAnnotation)m_Annotations[currentAnnotation.Index + 1];
                SetActiveAnnotation( next);
            }
            else
            {
                SubtitleEditor.SubtitleAnnotation firstAnno = CreateAnnotation();
                firstAnno.Text = "";
                SetAnnotationHandles( firstAnno);
                // Inserted at Index + 1; OrganizeViews then renumbers every row and restacks the
                // views.
                m_Annotations.Insert( currentAnnotation.Index + 1, firstAnno);
                OrganizeViews();
                SetActiveAnnotation( firstAnno);
            }

            // Moves the caret to the newly active row so the user can type its text while playback
            // continues.
            m_ActiveAnno.View.AnnotationTextBox.Focus();

            m_PositionCheckTimer.Start();
        }

        private void OnClear( object sender, System.EventArgs e)
        {
            // Rows stay in place; only their content is cleared (see ClearSelectedAnnotations).
            ClearSelectedAnnotations();
            SetStatusLabel( m_Localization.GetString( "statusContentsCleared", "Subtitle contents cleared"), false, true);
        }

        private void OnDelete( object sender, System.EventArgs e)
        {
            DeleteSelectedAnnotations();
            SetStatusLabel( m_Localization.GetString( "statusSubtitlesRemoved", "Subtitles removed"), false, true);
        }

        /// <summary>
        /// A visible vertical scrollbar narrows the rows, so the headers and Set Subtitle move 15
        /// px further left. In that branch End also drops the 3 px overlap with Play. The other
        /// branch repeats the OnFormLoad layout.
        /// </summary>
        private void OnResizedSubtitlesPanel( object sender, System.EventArgs e)
        {
            if (pnlAnnotationsBG.VerticalScroll.Visible)
            {
                lblPlay.Location = new System.Drawing.Point( lblPlay.Parent.Width - m_Constants.COLWIDTH_PLAY - 15,
                                                        chkSubtitleTitle.Top);

                lblDuration.Location = new System.Drawing.Point( lblPlay.Left - m_Constants.COLWIDTH_DURATION,
                                                            chkSubtitleTitle.Top);

                lblStart.Location = new System.Drawing.Point( lblDuration.Left - m_Constants.COLWIDTH_START - 1,
                                                         chkSubtitleTitle.Top);


                btnSetSubtitle.Location = new System.Drawing.Point( this.btnSetSubtitle.Parent.Width -
                                                            m_Constants.COLWIDTH_DURATION - m_Constants.COLWIDTH_PLAY -
                                                            m_Constants.COLWIDTH_START - 18, btnAddFileText.Top);
            }
            else
            {
                lblPlay.Location = new System.Drawing.Point( lblPlay.Parent.Width - m_Constants.COLWIDTH_PLAY,
                                                        chkSubtitleTitle.Top);

                lblDuration.Location = new System.Drawing.Point( lblPlay.Left - m_Constants.COLWIDTH_DURATION + 3,
                                                            chkSubtitleTitle.Top);

                lblStart.Location = new System.Drawing.Point( lblDuration.Left - m_Constants.COLWIDTH_START - 1,
                                                         chkSubtitleTitle.Top);


                btnSetSubtitle.Location = new System.Drawing.Point( this.btnSetSubtitle.Parent.Width -
                                                            m_Constants.COLWIDTH_DURATION - m_Constants.COLWIDTH_PLAY -
                                                            m_Constants.COLWIDTH_START - 3, btnAddFileText.Top);
            }
        }

        private void OnSelectAllChanged( object sender, System.EventArgs e)
        {
            // Ignore changes caused by OnSelectClick setting the header state.
            if (m_bCheckStateChangedInternal)
                return;

            m_bCheckStateChangedInternal = true;

            foreach (SubtitleEditor.SubtitleAnnotation anno in m_Annotations)
            {
                // Each assignment fires OnSelectClick, which returns at once because of the guard
                // flag.
                anno.View.CheckBoxSelect.Checked = chkSubtitleTitle.Checked;
            }

            // Indeterminate counts as a selection here, so only Unchecked disables Delete and
            // Clear.
            if (chkSubtitleTitle.CheckState == CheckState.Unchecked)
            {
                btnDelete.Enabled = false;
            }
            else
            {
                btnDelete.Enabled = true;
            }

            btnClearSelected.Enabled = btnDelete.Enabled;

            m_bCheckStateChangedInternal = false;
        }

        private void OnSelectFont( object sender, System.EventArgs e)
        {
            // A fresh dialog on each click, preset to the current font.
            fontDialog1 = new FontDialog();

            fontDialog1.Font = m_CurrentFont;
            System.Windows.Forms.DialogResult dr = fontDialog1.ShowDialog();

            if (dr == DialogResult.OK)
            {
                m_CurrentFont = fontDialog1.Font;
                lblFont.Text = m_CurrentFont.Name + " " + m_CurrentFont.Size;

                // Only an accepted choice marks the content as changed; on cancel the SetFont call
                // below just reapplies the same font.
                m_bContentChanged = true;
            }

            SetFont( m_CurrentFont);
        }

        private void OnAddFileText( object sender, System.EventArgs e)
        {
            // Cancelling the dialog returns null and only reports the cancellation.
            System.IO.FileInfo fi = OpenFile( false);
            if (fi == null)
            {
                SetStatusLabel( m_Localization.GetString( "statusAddFromFileCanceled", "Adding texts from file canceled"),
                                false, true);
                return;
            }

            SetStatusLabel( m_Localization.GetString( "statusAddingFromFile", "Adding texts from file, please wait..."),
                            false, true);

            SetEnableOKButtons( false);

            // The folder is remembered before parsing, so the next dialog opens there even if the
            // import fails.
            Subtitle.Settings.SaveSubtitleFolder( fi.DirectoryName);

            // SubRip files are parsed as timed subtitles; any other extension goes through the
            // separator-based text import.
            if (fi.Extension.Equals( ".srt", StringComparison.InvariantCultureIgnoreCase))
            {
                // New rows are inserted starting at the active row's position, pushing it and the
                // rows below it down. For example, with the active row at index 2 and three
                // subtitles, the new rows take indexes 2–4, the old row moves to 5, and index 2
                // (the first imported row) becomes active.
                int iStartIndex = m_ActiveAnno.Index;
                int iCurrentAnnotationIndex = m_ActiveAnno.Index;

                NSubtitles.CSubtitles subtitles = new NSubtitles.CSubtitles( fi.FullName);

                for (int i = 0; i < subtitles.Count; i++)
                {
                    NSubtitles.Subtitle anno = subtitles[i];

                    SubtitleEditor.SubtitleAnnotation newAnno = CreateAnnotation();
                    newAnno.Text = anno.Text;
                    newAnno.Index = iStartIndex;
                    newAnno.StartPos = anno.Begin.Time;
                    // The row stores a length rather than an end time: a subtitle from 1000 to
                    // 3500 gives StartPos 1000 and Duration 2500.
                    newAnno.Duration = anno.End.Time - anno.Begin.Time;
                    SetAnnotationHandles( newAnno);
                    m_Annotations.Insert( newAnno.Index, newAnno);

                    iStartIndex++;
                }

                OrganizeViews();
                SetActiveAnnotation( iCurrentAnnotationIndex);

                SetEnableOKButtons( true);
            }
            else
            {
                bool bOK = AddTextsFromFileToActiveAnnotation( fi);

                // Buttons come back whether or not the import succeeded.
                SetEnableOKButtons( true);

                if (!bOK)
                {
                    SetStatusLabel( m_Localization.GetString( "statusAddFromFileFailed", "Adding texts from file failed"), true,
                                    true);
                    return;
                }
            }

            // Reached after an SRT import and after a successful text import; a failed text import
            // returns above without marking the content as changed.
            m_bContentChanged = true;
        }

        /// <summary>
        /// Exports the rows to a user-chosen file without touching m_bContentChanged or the player.
        /// </summary>
        private void OnSaveBtnClick( object sender, System.EventArgs e)
        {
            System.IO.FileInfo fi = OpenFile( true);

            if (fi == null)
            {
                return;
            }

            NSubtitles.CSubtitles annotation = new NSubtitles.CSubtitles();

            foreach (SubtitleEditor.SubtitleAnnotation anno in m_Annotations)
            {
                // Rows with empty text, image-only rows included, are left out of the export.
                if (anno.Text.Length > 0)
                {
                    // The second value is read from the End box, so each exported entry carries a
                    // start and an end time, both in milliseconds from TimeStringToLong.
                    annotation.Add(
                        TimeStringToLong( anno.View.StartTimeBox.Text ),
                        TimeStringToLong( anno.View.DurationBox.Text ),
                        anno.Text );
                }
            }

            // A .srt name goes through the SubRip exporter; any other name gets only the texts,
            // one WriteLine per subtitle, with no timing.
            if (fi.Extension.Equals( ".srt", StringComparison.InvariantCultureIgnoreCase))
            {
                annotation.ExportToSubRipFile( fi.FullName );
            }
            else
            {
                // Create a file to write to.
                using (System.IO.TextWriter writer = new System.IO.StreamWriter( fi.FullName))
                {
                    for (int i = 0; i < annotation.Count; i++)
                    {
                        writer.WriteLine( annotation[i].Text );
                    }

                    writer.Close();
                }
            }
        }

        private void OnSeparatorsTextChanged( object sender, System.EventArgs e)
        {
            // Validation only colours the box; the parsed m_strSeparators is replaced only when
            // SaveChanges succeeds.
            if (!VerifyAndSaveSeparators())
            {
                txtSeparator.BackColor = System.Drawing.Color.Pink;
            }
            else
            {
                txtSeparator.BackColor = System.Drawing.SystemColors.Window;
            }

            // Any edit, valid or not, counts as a change.
            m_bContentChanged = true;
        }

        /// <summary>
        /// Recomputes the header's three-state box and the Delete and Clear buttons from the row
        /// checkboxes. ClearSelectedAnnotations also calls it directly with null arguments.
        /// </summary>
        private void OnSelectClick( object sender, System.EventArgs e)
        {
            if (m_bCheckStateChangedInternal)
                return;

            m_bCheckStateChangedInternal = true;

            int selectCount = 0;

            foreach (SubtitleEditor.SubtitleAnnotation anno in m_Annotations)
            {
                if (anno.View.CheckBoxSelect.Checked)
                {
                    selectCount++;
                }
            }

            btnClearSelected.Enabled = true;

            // Starts from Indeterminate and narrows it: no checked rows gives Unchecked, all
            // checked gives Checked. For example, one of three checked stays Indeterminate with
            // Delete and Clear enabled.
            chkSubtitleTitle.CheckState = CheckState.Indeterminate;
            if (selectCount == 0)
            {
                chkSubtitleTitle.CheckState = CheckState.Unchecked;
                btnClearSelected.Enabled = false;
            }

            if (selectCount == m_Annotations.Count)
            {
                chkSubtitleTitle.CheckState = CheckState.Checked;
            }

            btnDelete.Enabled = btnClearSelected.Enabled;

            m_bCheckStateChangedInternal = false;
        }

        /// <summary>
        /// Applies editing and navigation keys that a row reports, together with the text the row
        /// passes and the row itself, across row boundaries: Enter splits, Backspace and Delete
        /// join rows, and the arrow keys move the active row.
        /// </summary>
        private void On_AnnotationKeyDown( System.Windows.Forms.Keys key, string text, SubtitleEditor.SubtitleAnnotation anno)
        {
            SubtitleEditor.SubtitleAnnotation prev = new SubtitleEditor.SubtitleAnnotation();
            string strTotalText;
            SubtitleEditor.SubtitleAnnotation next;
            string strTotalCurrentString;
            int iCaretPos;

            switch (key)
            {
            case System.Windows.Forms.Keys.Enter:
                {
                    SubtitleEditor.SubtitleAnnotation lineAnno = CreateAnnotation();
                    lineAnno.Text = text;
                    SetAnnotationHandles( lineAnno);
                    // The new row holds the passed text and goes directly below the current row,
                    // with its caret at the start.
                    m_Annotations.Insert( anno.Index + 1, lineAnno);
                    OrganizeViews();
                    SetActiveAnnotation( lineAnno);
                    lineAnno.View.TextSelectionStart = 0;
                }
                break;

            case System.Windows.Forms.Keys.Back:
                if (anno.Index > 0)
                {
                    prev = ( SubtitleEditor.SubtitleAnnotation)m_Annotations[anno.Index - 1];
                    // Appends the passed text to the previous row. For example, "Hello " plus
                    // "world" gives "Hello world", and the caret goes to 11 − 5 = 6, at the join.
                    strTotalText = prev.View.AnnotationTextBox.Text += text;
                    prev.View.AnnotationTextBox.Text = strTotalText;
                    prev.View.TextSelectionStart = prev.View.AnnotationTextBox.Text.Length - text.Length;

                    // Only rows without an image are removed; a row with an image keeps its place
                    // and timing and just loses its text.
                    if (anno.Image == null)
                    {
                        m_Annotations.RemoveAt( anno.Index);
                        anno.View.Dispose();
                        anno = null;
                        OrganizeViews();
                        SetActiveAnnotation( prev);
                    }
                    else
                    {
                        anno.View.AnnotationTextBox.Text = "";
                    }
                }
                break;

            case System.Windows.Forms.Keys.Delete:

                if (anno.Index < m_Annotations.Count - 1)
                {
                    next = ( SubtitleEditor.SubtitleAnnotation)m_Annotations[anno.Index + 1];

                    // Pulls the next row's text into this one with the caret at the join: "ab"
                    // plus "cd" gives "abcd" with the caret at 4 − 2 = 2.
                    strTotalCurrentString = anno.View.AnnotationTextBox.Text + next.Text;
                    iCaretPos = next.Text.Length;

                    // As with Backspace, a next row that carries an image stays and is only
                    // emptied.
                    if (next.Image == null)
                    {
                        m_Annotations.RemoveAt( next.Index);
                        next.View.Dispose();
                        next = null;
                        OrganizeViews();
                        SetActiveAnnotation( anno);
                    }
                    else
                    {
                        next.View.AnnotationTextBox.Text = "";
                    }

                    anno.View.AnnotationTextBox.Text = strTotalCurrentString;
                    anno.View.TextSelectionStart = strTotalCurrentString.Length - iCaretPos;
                }
                break;

            case System.Windows.Forms.Keys.Left:
                if (anno.Index > 0)
                {
                    prev = ( SubtitleEditor.SubtitleAnnotation)m_Annotations[anno.Index - 1];
                    SetActiveAnnotation( prev);
                    // Left moves to the end of the previous row's text; Up keeps the same caret
                    // offset.
                    prev.View.TextSelectionStart = prev.View.AnnotationTextBox.Text.Length;
                }
                break;

            case System.Windows.Forms.Keys.Up:
                if (anno.Index > 0)
                {
                    prev = ( SubtitleEditor.SubtitleAnnotation)m_Annotations[anno.Index - 1];
                    SetActiveAnnotation( prev);
                    prev.View.TextSelectionStart = anno.View.TextSelectionStart;
                }
                break;

            case System.Windows.Forms.Keys.Right:
            // Right and Down both move to the next row and keep the caret offset.
            case System.Windows.Forms.Keys.Down:
                if (anno.Index < m_Annotations.Count - 1)
                {
                    next = ( SubtitleEditor.SubtitleAnnotation)m_Annotations[anno.Index + 1];
                    SetActiveAnnotation( next);
                    next.View.TextSelectionStart = anno.View.TextSelectionStart;
                }
                break;
            }
        }

        private void On_AnnotationGotFocus( SubtitleEditor.SubtitleAnnotation anno)
        {
            SetActiveAnnotation( anno);
        }

        private void On_AddImage( SubtitleEditor.SubtitleAnnotation anno)
        {
            System.IO.FileInfo fi = OpenImageFile();
            if (fi == null)
            {
                return;
            }

            // The folder is remembered even if loading the image fails below.
            Subtitle.Settings.SaveImageFolder( fi.DirectoryName);

            try
            {
                // The old image is disposed only after the new one loads, so a failed load leaves
                // the row's previous image in place.
                System.Drawing.Image oldImage = anno.Image;
                anno.Image = System.Drawing.Image.FromFile( fi.FullName);
                anno.ImageFile = fi;
                anno.View.UpdateIconBackground();
                if (oldImage != null)
                    oldImage.Dispose();

                SetStatusLabel( m_Localization.GetString( "statusImageAdded", "Image added"), false, true);
            }
            catch (Exception e)  // File was not an image file
            {
                System.Diagnostics.Trace.WriteLine( "SubtitleEditor: Image from file caused exception: " + e.Message);
                SetStatusLabel( m_Localization.GetString( "statusImageAddingFailed", "Adding image failed"), true,
                                true);
            }

            // Reached after success and after a failed load alike; only a cancelled dialog returns
            // without marking a change.
            m_bContentChanged = true;
        }

        /// <summary>
        /// Only posts the status message; no row state changes here.
        /// </summary>
        private void On_RemoveImage( SubtitleEditor.SubtitleAnnotation anno)
        {
            SetStatusLabel( m_Localization.GetString( "statusImageRemoved", "Image removed"), false, true);
        }

        private void On_Play( SubtitleEditor.SubtitleAnnotation anno)
        {
            // Plays from the row's Start box and sets the stop point to its End box. An End of
            // zero leaves m_EndPosition at 0, so playback runs on without an automatic stop.
            long longTime = TimeStringToLong( anno.View.StartTimeBox.Text );
            m_EndPosition = TimeStringToLong( anno.View.DurationBox.Text );

            m_Model.m_PlayerInterface.PlayerPlay( longTime );
        }

        private void On_ContentChanged()
        {
            m_bContentChanged = true;
        }

        #endregion Event handlers


        /**
         * Subtitle annotation and localization updating, and status label handling
         * */

        private void On_subtitlesReady( System.Collections.Generic.List<NCommon.TAnnotation> annotations)
        {
            // Runs on the UI thread after the player's list arrives. The loaded rows go in at the
            // active row's position, so on the first load, with one empty row at 0 and five loaded
            // entries, the loaded rows take 0–4, the empty row moves to 5, and row 0 becomes
            // active.
            SetStatusLabel( m_Localization.GetString( "statusLoading", "Loading subtitles, please wait..."), false, false);

            m_CurrentLanguageAnnotations = annotations;

            int iCurrentAnnotationIndex = m_ActiveAnno.Index;

            // Order matters: sorting first puts entries with equal timing next to each other,
            // which MergeImageAnnotations needs before InsertAnnotations gives them views and
            // indexes.
            System.Collections.Generic.List<SubtitleEditor.SubtitleAnnotation> tmpAnnotations = CreateAnnotationsFromPlayer( annotations);
            SortByStartPosition( tmpAnnotations);
            MergeImageAnnotations( tmpAnnotations);
            InsertAnnotations( tmpAnnotations, m_ActiveAnno.Index);

            OrganizeViews();
            SetActiveAnnotation( iCurrentAnnotationIndex);

            SetEnableOKButtons( true);
            // An empty text leaves the status timer off, so the label simply clears.
            SetStatusLabel( "", false, true);

            // The editing UI becomes visible only now that the player's data is in place.
            tabCtrl.Visible = true;
            btnApply.Visible = true;
            btnOK.Visible = true;
            lblCaption.Visible = true;
            lblInfo.Visible = true;
        }

        /// <summary>
        /// Gives each prepared row a consecutive Index starting at index, builds its view, and
        /// inserts it at that position. The caller must run OrganizeViews afterwards to renumber
        /// the rows that were pushed down.
        /// </summary>
        private void InsertAnnotations( System.Collections.Generic.List<SubtitleEditor.SubtitleAnnotation> tmpAnnotations, int index)
        {
            for (int i = 0; i < tmpAnnotations.Count; i++)
            {
                tmpAnnotations[i].Index = index++;
                SetAnnotationHandles( tmpAnnotations[i]);
                m_Annotations.Insert( tmpAnnotations[i].Index, tmpAnnotations[i]);
            }
        }

        /*
         * Subtitles and images with the same timing are shown on one line
         * */
        private void MergeImageAnnotations( System.Collections.Generic.List<SubtitleEditor.SubtitleAnnotation> tmpAnnotations)
        {
            // Collapses an adjacent pair with equal StartPos and Duration into one row when one of
            // them has an image: the image moves to the other entry and the image entry is
            // dropped. When both have images, the earlier entry's image replaces the later one's.
            // Pairs where neither has an image are both kept.
            for (int i = 0; i < tmpAnnotations.Count - 1; i++)
            {
                if (tmpAnnotations[i].StartPos == tmpAnnotations[i + 1].StartPos &&
                    tmpAnnotations[i].Duration == tmpAnnotations[i + 1].Duration)
                {
                    if (tmpAnnotations[i].Image != null)
                    {
                        tmpAnnotations[i + 1].Image = tmpAnnotations[i].Image;
                        tmpAnnotations[i + 1].ImageFile = tmpAnnotations[i].ImageFile;
                        tmpAnnotations.RemoveAt( i);
                    }
                    else if (tmpAnnotations[i + 1].Image != null)
                    {
                        tmpAnnotations[i].Image = tmpAnnotations[i + 1].Image;
                        tmpAnnotations[i].ImageFile = tmpAnnotations[i + 1].ImageFile;
                        tmpAnnotations.RemoveAt( i + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Bubble sort that repeats full passes until one makes no swap. Swapping only on a strict
        /// greater-than keeps entries with equal StartPos in their original order, which keeps the
        /// text/image pairing stable for MergeImageAnnotations.
        /// </summary>
        private void SortByStartPosition( System.Collections.Generic.List<SubtitleEditor.SubtitleAnnotation> tmpAnnotations)
        {
            bool bSorted = false;

            while (!bSorted)
            {
                bSorted = true;

                for (int i = 0; i < tmpAnnotations.Count - 1; i++)
                {
                    if (tmpAnnotations[i].StartPos > tmpAnnotations[i + 1].StartPos)
                    {
                        SubtitleEditor.SubtitleAnnotation tmp = tmpAnnotations[i + 1];
                        tmpAnnotations[i + 1] = tmpAnnotations[i];
                        tmpAnnotations[i] = tmp;
                        bSorted = false;
                    }
                }
            }
        }

        /// <summary>
        /// Converts player annotations into rows without views. Image annotations become one row
        /// each; subtitle annotations become one row per contained subtitle; any other type is
        /// skipped.
        /// </summary>
        private System.Collections.Generic.List<SubtitleEditor.SubtitleAnnotation> CreateAnnotationsFromPlayer(
            System.Collections.Generic.List<NCommon.TAnnotation> annotations)
        {
            System.Collections.Generic.List<SubtitleEditor.SubtitleAnnotation> result =
                new System.Collections.Generic.List<SubtitleEditor.SubtitleAnnotation>();

            foreach (NCommon.TAnnotation playerAnno in annotations)
            {
                switch (playerAnno.iType)
                {
                case NCommon.TAnnotationType.AT_USERIMAGE:
                    {
                        SubtitleEditor.SubtitleAnnotation imageAnno = CreateAnnotation();
                        // The RTF is kept on the row as is, and the off-screen box converts it to
                        // the plain text shown for editing.
                        m_TextBox.Rtf = playerAnno.iData;
                        imageAnno.Rtf = playerAnno.iData;
                        imageAnno.Text = m_TextBox.Text;
                        imageAnno.StartPos = playerAnno.iStartPos;
                        imageAnno.Duration = playerAnno.iPeriod;

                        System.IO.FileInfo fi = new System.IO.FileInfo( playerAnno.iFilename);
                        // An image entry whose file no longer exists is dropped entirely, its text
                        // included.
                        if (fi.Exists)
                        {
                            imageAnno.ImageFile = fi;
                            imageAnno.Image = new System.Drawing.Bitmap( fi.FullName);
                            result.Add( imageAnno);
                        }
                    }
                    break;

                case NCommon.TAnnotationType.AT_SUBTITLE:
                    for (int i = 0; i < playerAnno.iSubtitles.Count; i++)
                    {
                        NSubtitles.Subtitle sub = playerAnno.iSubtitles[i];

                        SubtitleEditor.SubtitleAnnotation subAnno = CreateAnnotation();
                        m_TextBox.Rtf = sub.Text;
                        subAnno.Rtf = sub.Text;
                        subAnno.Text = m_TextBox.Text;
                        subAnno.StartPos = sub.Begin.Time;
                        // Converts begin and end into a length; for example, 2000 to 4500 gives
                        // Duration 2500.
                        subAnno.Duration = sub.End.Time - sub.Begin.Time;
                        result.Add( subAnno);
                    }
                    break;
                }
            }

            return result;
        }

        private void m_PlayerInterface_OnAnnotationListComplete( System.Collections.Generic.List<NCommon.TAnnotation> annotations)
        {
            System.Diagnostics.Trace.WriteLine( "m_PlayerInterface_OnAnnotationListComplete with thread " +
                                                System.Threading.Thread.CurrentThread.Name);

            // Always posts asynchronously, so the player's thread is not blocked while the UI
            // merges the list.
            this.BeginInvoke(
                new AnnotationListHandler( On_subtitlesReady),
                new object[]
                {annotations}
                );
        }

        private void m_PlayerInterface_OnAnnotationsUpdated()
        {
            // Marshals only when called off the UI thread; otherwise runs directly.
            if (this.InvokeRequired)
            {
                this.BeginInvoke( new SaveCompletedHandler( On_subtitlesUpdated));
            }
            else
            {
                this.On_subtitlesUpdated();
            }
        }

        /// <summary>
        /// Completes the save round trip: SaveChanges disables the buttons and raises
        /// m_eSubtitlesReady, and the player's update notification lands here to re-enable them.
        /// </summary>
        private void On_subtitlesUpdated()
        {
            SetEnableOKButtons( true);
            SetStatusLabel( m_Localization.GetString( "statusChangesSaved", "Changes saved"), false, true);
        }

        /*
        * Current playing position to be used for automatic start time asignment when playing
        * */
        private void OnPlayerPositionChanged( long currentPos)
        {
            m_Position = currentPos;

            // For example, an End of 12000 and a report of 12040 stop the player once; resetting
            // m_EndPosition to 0 keeps later reports from calling PlayerStop again.
            if( m_EndPosition != 0 && m_Position >= m_EndPosition )
            {
                m_EndPosition = 0;
                m_Model.m_PlayerInterface.PlayerStop();
            }
        }


        /*
         * View and localization related
         * */

        private System.IO.Stream GetManifestResourceStream( string a_ResourceName)
        {
            // Manifest names carry a namespace or folder prefix, so the first name ending in the
            // requested file name is used. Returns null when none matches.
            string[] rr;

            rr = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
            for (int i = 0; i < rr.Length; i++)
                if (rr[i].EndsWith( a_ResourceName))
                    return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( rr[i]);

            return null;
        }

        private void SetEnableOKButtons( bool a_Enable)
        {
            // Disabling the tab control also disables every row and option inside it.
            tabCtrl.Enabled = a_Enable;
            btnApply.Enabled = a_Enable;
            btnOK.Enabled = a_Enable;
        }

        private void SaveChanges()
        {
            // With nothing changed, only the status message is shown and the player is not
            // contacted.
            if (m_bContentChanged == false)
            {
                SetStatusLabel( m_Localization.GetString( "statusChangesSaved", "Changes saved"), false, true);
                return;
            }

            bool bOK = true;

            // Playback is stopped before the rows are read and handed over.
            m_Model.m_PlayerInterface.PlayerStop();

            // Invalid separators: Yes continues the save without storing them, and No abandons the
            // whole save, leaving m_bContentChanged set.
            if (!VerifyAndSaveSeparators())
            {
                if (OnShowWarningMessage() == DialogResult.Yes)
                {
                    bOK = false;
                }
                else
                {
                    return;
                }
            }

            if (bOK)
            {
                Subtitle.Settings.SaveSeparatorString( txtSeparator.Text);
                // Imports use the saved specification from now on.
                m_strSeparators = txtSeparator.Text;
            }

            Subtitle.Settings.SaveFont( m_CurrentFont);

            SetStatusLabel( m_Localization.GetString( "statusSavingChanges", "Saving changes, please wait..."), false, false);

            // Re-enabled by On_subtitlesUpdated when the player reports that the update has been
            // applied.
            SetEnableOKButtons( false);

            if (m_eSubtitlesReady != null)
            {
                // A single AT_SUBTITLE annotation collects every text row, with start 0 and period
                // −1; it is sent only if at least one row has text.
                NCommon.TAnnotation upAn = NCommon.CCommon.AnnotationConstruct();
                NSubtitles.CSubtitles upSubs = new NSubtitles.CSubtitles();

                upAn.iType = NCommon.TAnnotationType.AT_SUBTITLE;
                upAn.iStartPos = 0;
                upAn.iPeriod = -1;
                upAn.iFilename = string.Empty;
                upAn.iEffect = NCommon.TAnnotationEffect.AE_NONE;
                upAn.iLabel = string.Empty;
                upAn.iData = string.Empty;
                upAn.iGuiSlot = 0;
                upAn.iSubtitles = upSubs;

                System.Collections.Generic.List<NCommon.TAnnotation> toRet = new System.Collections.Generic.List<NCommon.TAnnotation>();

                foreach (SubtitleEditor.SubtitleAnnotation anno in m_Annotations)
                {
                    if (anno.Text.Length > 0)
                    {
                        // Trailing CR, LF and spaces are trimmed on the row itself, not only in
                        // the output.
                        anno.Text = anno.Text.TrimEnd( '\r', '\n', ' ' );

                        // The off-screen box converts the plain text into RTF in the row's
                        // OriginalFont, so SetFont must have run for the chosen font to be used.
                        m_TextBox.Font = anno.View.OriginalFont;
                        m_TextBox.Text = anno.Text;

                        long Start = TimeStringToLong( anno.View.StartTimeBox.Text );
                        long End = TimeStringToLong( anno.View.DurationBox.Text );
                        // A blank End box parses to 0 and defaults to three seconds. For example,
                        // a Start of "00:00:05,000" (5000) with an empty End gives an End of 8000.
                        if( End == 0 )
                        {
                            End = Start + 3000;
                        }

                        upAn.iSubtitles.Add(
                            Start,
                            End,
                            m_TextBox.Rtf );
                    }

                    NCommon.TAnnotation pa = NCommon.CCommon.AnnotationConstruct();

                    // Each row with an image also becomes its own AT_USERIMAGE annotation. Its
                    // period is End − Start (for example 7500 − 5000 = 2500), or 3000 when End is
                    // zero.
                    if (anno.ImageFile != null)
                    {
                        pa.iStartPos = TimeStringToLong( anno.View.StartTimeBox.Text );
                        if (TimeStringToLong( anno.View.DurationBox.Text ) == 0)
                        {
                            pa.iPeriod = 3000;
                        }
                        else
                        {
                            pa.iPeriod = TimeStringToLong( anno.View.DurationBox.Text ) - TimeStringToLong( anno.View.StartTimeBox.Text );
                        }

                        pa.iFilename = anno.ImageFile.FullName;
                        pa.iType = NCommon.TAnnotationType.AT_USERIMAGE;

                        // The row keeps a reference to the annotation it produced.
                        anno.PlayerAnnotation = pa;
                        toRet.Add( pa );
                    }
                }

                // The subtitle collection goes after all image annotations and only if it holds at
                // least one entry.
                if( upAn.iSubtitles.Count > 0)
                {
                    toRet.Add(upAn);
                }

                m_eSubtitlesReady( toRet);

                // Cleared only after the subscriber has received the list.
                m_bContentChanged = false;
            }
        }

        /// <summary>
        /// Parses "HH:MM:SS,mmm" by fixed positions (0, 3, 6 and 9), ignoring the characters at 2,
        /// 5 and 8. Spaces become zeros, shorter input is right-padded with '0', and longer input
        /// gives 0. For example, "01:02:03,456" gives (3600 + 120 + 3) × 1000 + 456 = 3723456, and
        /// "00:01" pads to "00:010000000", which gives 60000.
        /// </summary>
        public static long TimeStringToLong( string uistring)
        {
            uistring = uistring.Replace( " ", "0");

            if (uistring.Length < 12)
                uistring = uistring.PadRight( 12, System.Convert.ToChar( "0"));

            if (uistring == null)
                return 0;

            if (uistring.Length != 12)
                return 0;

            // Val drops non-digits inside each field, so "1a" counts as 1.
            int iH = Val( uistring.Substring( 0, 2));
            int iM = Val( uistring.Substring( 3, 2));
            int iS = Val( uistring.Substring( 6, 2));
            int iMilli = Val( uistring.Substring( 9, 3));

            // The largest possible input, "99:99:99,999", gives 362439999, which still fits in int
            // before widening to long.
            return ( iH * 3600 + iM * 60 + iS) * 1000 + iMilli;
        }

        private System.Windows.Forms.DialogResult OnShowWarningMessage()
        {
            System.Windows.Forms.DialogResult dr;

            // Yes means "continue without saving the separators" to SaveChanges; No cancels the
            // save.
            dr = System.Windows.Forms.MessageBox.Show(
                m_Localization.GetString(
                    "dlgUnacceptableChars",
                    "There are unacceptable separator characters! Would you like to continue without saving separator characters?"
                ),
                m_Localization.GetString( "dlgInvalidInput", "Invalid input"),
                System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            return dr;
        }

        private void SetFont( System.Drawing.Font fnt)
        {
            foreach (SubtitleEditor.SubtitleAnnotation anno in m_Annotations)
            {
                // Sets only the font SaveChanges uses when building each row's RTF; new rows get
                // m_CurrentFont through CreateAnnotation.
                anno.View.OriginalFont = fnt;
            }
        }

        /// <summary>
        /// Used on load and whenever DeleteSelectedAnnotations would leave the list empty, so at
        /// least one row always exists after those paths.
        /// </summary>
        private SubtitleEditor.SubtitleAnnotation CreateFirstAnnotation()
        {
            SubtitleEditor.SubtitleAnnotation an = CreateAnnotation();
            SetAnnotationHandles( an);
            m_Annotations.Add( an);
            OrganizeViews();
            SetActiveAnnotation( an);
            an.View.TextSelectionStart = 0;

            return an;
        }

        /// <summary>
        /// Builds the AnnotationRow view for an annotation and routes its key, focus, checkbox,
        /// image, play and change events to this form. Every path that adds a row to m_Annotations
        /// calls this first, and the rest of the form reaches the row through anno.View.
        /// </summary>
        private void SetAnnotationHandles( SubtitleEditor.SubtitleAnnotation anno)
        {
            SubtitleEditor.AnnotationRow row = new SubtitleEditor.AnnotationRow();
            row.BuildRow( anno);

            row.Delegate_KeyDown_Handler += new SubtitleEditor.AnnotationRow.KeyDownHandler( On_AnnotationKeyDown);
            row.Delegate_GotFocus_Handler += new SubtitleEditor.AnnotationRow.GotFocusHandler( On_AnnotationGotFocus);
            row.CheckBoxSelect.CheckedChanged += new System.EventHandler( this.OnSelectClick);

            row.Delegate_AddImage_Handler += new SubtitleEditor.AnnotationRow.AddImageHandler( this.On_AddImage);
            row.Delegate_RemoveImage_Handler += new SubtitleEditor.AnnotationRow.RemoveImageHandler( On_RemoveImage);
            row.Delegate_PlayAnnotation_Handler += new SubtitleEditor.AnnotationRow.PlayAnnotationHandler( On_Play);
            row.Delegate_ContentChanged_Handler += new SubtitleEditor.AnnotationRow.ContentChangedHandler( On_ContentChanged);

            System.Diagnostics.Trace.WriteLine( "SubtitleEditor: Created annotation view. Text: " + anno.Text);
        }

        /// <summary>
        /// Prepares a row model sized to the current layout without adding it to m_Annotations or
        /// giving it a view.
        /// </summary>
        private SubtitleEditor.SubtitleAnnotation CreateAnnotation()
        {
            SubtitleEditor.SubtitleAnnotation anno = new SubtitleEditor.SubtitleAnnotation();
            anno.Parent = pnlAnnotations;
            anno.Culture = m_Model.Culture;
            anno.Font = m_CurrentFont;

            if (pnlAnnotationsBG.VerticalScroll.Visible)
            {
                // The expression reduces to pnlAnnotations.ClientSize.Width, so with a scrollbar
                // showing the row takes the inner width of the scrolling panel.
                anno.Size = new System.Drawing.Size( pnlTitle.Width - ( pnlTitle.Width - pnlAnnotations.ClientSize.Width), pnlTitle.Height);
            }
            else
            {
                anno.Size = new System.Drawing.Size( pnlTitle.Width, pnlTitle.Height);
            }

            return anno;
        }

        private void SetCulture( string a_Culture)
        {
            if (InvokeRequired)
            {
                // Runs synchronously on the UI thread, so the caller waits until the texts have
                // been updated.
                Invoke(
                    new CultureChangedHandler( this.SetCulture),
                    new object[]
                    {a_Culture}
                    );
                return;
            }

            System.Diagnostics.Trace.WriteLine( "Subtitle CultureChanged " + a_Culture);
            m_Localization.Culture = a_Culture;

            SetLocale();

            // Existing rows are re-localized too; new rows get m_Model.Culture from
            // CreateAnnotation.
            foreach (SubtitleEditor.SubtitleAnnotation anno in m_Annotations)
            {
                anno.Culture = a_Culture;
                anno.View.ApplyCulture( a_Culture);
            }
        }

        private void SetLocale()
        {
            Text = m_Localization.GetString( "TitleText", "Subtitles");
            lblCaption.Text = m_Localization.GetString( "CaptionText", "Subtitle editor");
            lblInfo.Text = m_Localization.GetString( "EditorInfo", "Add, edit or remove subtitles and images.");
            btnApply.Text = m_Localization.GetString( "btnApplyText", "Apply");
            btnOK.Text = m_Localization.GetString( "btnOKText", "OK");

            btnAddFileText.Text = "";
            m_ToolTip.SetToolTip(
                this.btnAddFileText, m_Localization.GetString( "btnAddFromFileTooltip", "Add subtitles from a text file. Adding starts from the active subtitle line"));

            btnClearSelected.Text = "";
            // Every culture change resets Clear and Delete to disabled, even if rows are still
            // checked.
            btnClearSelected.Enabled = false;
            m_ToolTip.SetToolTip(
                this.btnClearSelected,  m_Localization.GetString( "btnClearAnnotationsTooltip", "Clear selected subtitles"));

            btnDelete.Text = "";
            btnDelete.Enabled = false;
            m_ToolTip.SetToolTip(
                this.btnDelete, m_Localization.GetString( "btnRemoveAnnotationsTooltip", "Remove selected subtitles"));

            btnSetSubtitle.Text = m_Localization.GetString( "btnSetSubtitleText", "Set Subtitle");
            m_ToolTip.SetToolTip(
                this.btnSetSubtitle, m_Localization.GetString( "btnSetSubtitleTooltip", "Click to set the start time to an active annotation"));

            tabCtrl.TabPages[0].Text = m_Localization.GetString( "TabSubtitlesText", "Edit subtitles");
            tabCtrl.TabPages[1].Text = m_Localization.GetString( "TabOptionsText", "Options");
            chkSubtitleTitle.Text = m_Localization.GetString( "chkSubtitleText", "Subtitle");
            m_ToolTip.SetToolTip(
                this.chkSubtitleTitle, m_Localization.GetString( "chkSubtitleTextTooltip", "Click to select/deselect all subtitles"));

            lblPlay.Text = m_Localization.GetString( "lblPlayText", "Play");
            lblDuration.Text = m_Localization.GetString( "lblDurationText", "End");
            lblStart.Text = m_Localization.GetString( "lblStartText", "Start");

            gbFont.Text = m_Localization.GetString( "gbFontText", "Current font");
            lblFont.Text = ( m_CurrentFont == null) ? "" : m_CurrentFont.Name + " " + m_CurrentFont.Size;
            btnFont.Text = m_Localization.GetString( "btnSelectFontText", "Select font");
            gbSeparator.Text = m_Localization.GetString( "gbSeparatorText", "Text file import");
            lblSeparator.Text = m_Localization.GetString( "lblSeparatorText", "Characters that separate subtitles within text files");
            // During OnFormLoad this runs before the font is loaded, so the separator box is
            // emptied here and then filled from settings later in the load.
            if (m_CurrentFont == null)
                txtSeparator.Text = "";
        }

        private void OrganizeViews()
        {
            // Grows the scrolled panel to fit every row so that the background panel's scrollbar
            // covers them all.
            pnlAnnotations.Height = m_Annotations.Count * m_Constants.VIEW_HEIGHT;
            pnlAnnotationsBG.Refresh();

            int iPosY = 0;
            int iIndex = 0;

            foreach (SubtitleEditor.SubtitleAnnotation anno in m_Annotations)
            {
                // Renumbers the rows 0..n-1 and stacks them; for example, the third row gets Index
                // 2 and y = 2 × VIEW_HEIGHT.
                anno.Index = iIndex;
                anno.View.Location = new System.Drawing.Point( 0, iPosY);
                iPosY += m_Constants.VIEW_HEIGHT;
                iIndex++;
            }
        }

        /// <summary>
        /// Highlights exactly the given row and scrolls it into view. If the row is not in the
        /// list, every row loses its highlight and m_ActiveAnno keeps its previous value.
        /// </summary>
        private void SetActiveAnnotation( SubtitleEditor.SubtitleAnnotation anno)
        {
            foreach (SubtitleEditor.SubtitleAnnotation item in m_Annotations)
            {
                if (anno.Equals( item))
                {
                    item.View.Highlight = true;
                    m_ActiveAnno = anno;
                }
                else
                {
                    item.View.Highlight = false;
                }
            }

            pnlAnnotationsBG.ScrollControlIntoView( m_ActiveAnno.View.RowPanel);
        }

        /// <summary>
        /// Matches on Index, so it must run after OrganizeViews has renumbered the rows. If no row
        /// has that index, m_ActiveAnno is unchanged.
        /// </summary>
        private void SetActiveAnnotation( int index)
        {
            foreach (SubtitleEditor.SubtitleAnnotation item in m_Annotations)
            {
                if (item.Index == index)
                {
                    item.View.Highlight = true;
                    m_ActiveAnno = item;
                }
                else
                {
                    item.View.Highlight = false;
                }
            }

            pnlAnnotationsBG.ScrollControlIntoView( m_ActiveAnno.View.RowPanel);
        }

        /// <summary>
        /// Releases every row view and image and empties the list; used while closing.
        /// </summary>
        private void DeleteAllViews()
        {
            foreach (SubtitleEditor.SubtitleAnnotation item in m_Annotations)
            {
                item.View.Dispose();
                item.View = null;
                if (item.Image != null)
                    item.Image.Dispose();
            }

            m_Annotations.Clear();
        }

        /// <summary>
        /// Disposes the checked rows and keeps the others in order. The next active row is a kept
        /// row that is still highlighted, otherwise the first kept row, or a fresh row if none are
        /// left.
        /// </summary>
        private void DeleteSelectedAnnotations()
        {
            System.Collections.ArrayList toKeep = new System.Collections.ArrayList();

            foreach (SubtitleEditor.SubtitleAnnotation item in m_Annotations)
            {
                if (item.View.CheckBoxSelect.Checked)
                {
                    item.View.Dispose();
                    item.View = null;
                    if (item.Image != null)
                        item.Image.Dispose();
                }
                else
                {
                    toKeep.Add( item);
                }
            }

            m_Annotations.Clear();

            SubtitleEditor.SubtitleAnnotation nextActiveAnnotation = null;

            foreach (SubtitleEditor.SubtitleAnnotation item in toKeep)
            {
                m_Annotations.Add( item);
                if (item.View.Highlight)
                {
                    nextActiveAnnotation = item;
                }
            }

            if (m_Annotations.Count == 0)
            {
                // There always should be at least one annotation
                nextActiveAnnotation = CreateFirstAnnotation();
            }
            else if (nextActiveAnnotation == null)
            {
                // set the first annotation active
                nextActiveAnnotation = ( SubtitleEditor.SubtitleAnnotation)m_Annotations[0];
            }

            // Unchecking the header runs OnSelectAllChanged, which unticks the remaining rows and
            // disables Delete and Clear.
            chkSubtitleTitle.Checked = false;
            OrganizeViews();
            SetActiveAnnotation( nextActiveAnnotation);

            m_bContentChanged = true;
        }

        /// <summary>
        /// Empties the checked rows in place: text, image and file reference are removed and both
        /// times are set to FormatTime(0). The checkboxes stay ticked.
        /// </summary>
        private void ClearSelectedAnnotations()
        {
            foreach (SubtitleEditor.SubtitleAnnotation item in m_Annotations)
            {
                if (item.View.CheckBoxSelect.Checked)
                {
                    item.View.AnnotationTextBox.Text = "";
                    System.Drawing.Image oldImage = item.Image;
                    item.Image = null;
                    item.ImageFile = null;
                    item.View.UpdateIconBackground();
                    // Each old image is disposed only after the row no longer refers to it.
                    if (oldImage != null)
                        oldImage.Dispose();

                    // Start time and duration will be cleared as well
                    item.View.StartTimeBox.Text = item.View.FormatTime( 0);
                    item.View.DurationBox.Text = item.View.FormatTime( 0);
                }
            }

            // Refreshes the header state and the buttons; since the rows remain checked, Delete
            // and Clear stay enabled.
            OnSelectClick( null, null);

            m_bContentChanged = true;
        }

        /// <summary>
        /// Shows an open or save dialog with a SubRip filter and a text/RTF filter, starting in the
        /// saved subtitle folder. Returns null on Cancel, otherwise the chosen path.
        /// </summary>
        private System.IO.FileInfo OpenFile( bool OpenForSave)
        {
            System.Windows.Forms.FileDialog dlgOpen;

            if (OpenForSave == false)
            {
                dlgOpen = new System.Windows.Forms.OpenFileDialog();
            }
            else
            {
                dlgOpen = new System.Windows.Forms.SaveFileDialog();
            }

            System.Windows.Forms.DialogResult dr;
            string strTxtFiles = m_Localization.GetString( "dlgSubRipFiles", "SubRip Files") + " (*.SRT;*)|*.SRT|" + m_Localization.GetString( "dlgTextFiles",
                                      "Text Files") + " (*.TXT;*.RTF;*)|*.TXT;*.RTF;";
            string strDefaultName = "";

            dlgOpen.InitialDirectory = Subtitle.Settings.GetSubtitleFolder();
            dlgOpen.Title = m_Localization.GetString( "dlgSelectSubtitleFile", "Select subtitle file");
            dlgOpen.FileName = strDefaultName;

            if (OpenForSave == false)
                ( ( System.Windows.Forms.OpenFileDialog)dlgOpen).Multiselect = false;

            dlgOpen.Filter = strTxtFiles;

            if (OpenForSave == false)
            {
                // Only the open dialog requires an existing file; the save dialog accepts a new
                // name.
                dlgOpen.CheckFileExists = true;
            }

            dr = dlgOpen.ShowDialog();

            if (dr == DialogResult.Cancel)
                return null;

            System.IO.FileInfo fi = new System.IO.FileInfo( dlgOpen.FileName);

            return fi;
        }

        /// <summary>
        /// Like OpenFile but for a single existing image, starting in the saved image folder.
        /// </summary>
        private System.IO.FileInfo OpenImageFile()
        {
            System.Windows.Forms.OpenFileDialog dlgOpen;
            dlgOpen = new System.Windows.Forms.OpenFileDialog();

            System.Windows.Forms.DialogResult dr;
            string strTxtFiles = m_Localization.GetString( "dlgImageFiles", "Image Files") +
                                 " (*.BMP;*.JPG;*.GIF;*.PNG;*.ICO)|*.BMP;*.JPG;*.GIF;*.PNG;*.ICO";

            string strDefaultName = "";

            dlgOpen.InitialDirectory = Subtitle.Settings.GetImageFolder();
            dlgOpen.Title = m_Localization.GetString( "dlgSelectImageFile", "Select image file");
            dlgOpen.FileName = strDefaultName;
            dlgOpen.Multiselect = false;
            dlgOpen.Filter = strTxtFiles;
            dlgOpen.CheckFileExists = true;

            dr = dlgOpen.ShowDialog();

            if (dr == DialogResult.Cancel)
                return null;

            System.IO.FileInfo fi = new System.IO.FileInfo( dlgOpen.FileName);

            return fi;
        }

        /// <summary>
        /// Reads the whole file, turns RTF into plain text, splits the text at the configured
        /// separators, and inserts one row per piece starting at the active row's position, in the
        /// same way as the SRT import. Returns false when the file is missing or unreadable, or
        /// when its text is empty.
        /// </summary>
        private bool AddTextsFromFileToActiveAnnotation( System.IO.FileInfo fi)
        {
            if (fi == null)
            {
                System.Diagnostics.Trace.WriteLine( "SubtitleEditor: Object null exception in AddTextsFromFileToActiveAnnotation");
                return false;
            }

            if (!fi.Exists)
            {
                System.Diagnostics.Trace.WriteLine( "SubtitleEditor: File not found exception in AddTextsFromFileToActiveAnnotation");
                return false;
            }

            string a_Text = "";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.IO.StreamReader sr = null;

            try
            {
                // File.OpenText reads the file as UTF-8.
                using (sr = System.IO.File.OpenText( fi.FullName))
                {
                    a_Text = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                if (sr != null)
                {
                    sr.Close();
                }

                System.Diagnostics.Trace.WriteLine( "SubtitleEditor: Opening file caused exception: " + e.Message);

                return false;
            }

            if (fi.Extension.Equals( ".rtf", StringComparison.InvariantCultureIgnoreCase))
            {
                // The off-screen box turns the RTF into plain text before splitting.
                m_TextBox.Rtf = a_Text;
                a_Text = m_TextBox.Text;
                // Removing CR leaves LF alone as the line break, so a separator set to LF matches
                // once per line.
                a_Text = a_Text.Replace( "\r", "");
            }

            if (fi.Extension.Equals( ".txt", StringComparison.InvariantCultureIgnoreCase))
            {
                a_Text = a_Text.Replace( "\r", "");
            }

            // An empty file, or an RTF file with no text, counts as a failure and shows the red
            // status.
            if (a_Text.Length == 0)
            {
                return false;
            }

            string[] strArray = SplitTextUsingSeparators( a_Text);

            if (strArray.Length == 0)
            {
                return false;
            }

            int iStartIndex = m_ActiveAnno.Index;
            int iCurrentAnnotationIndex = m_ActiveAnno.Index;

            foreach (string str in strArray)
            {
                SubtitleEditor.SubtitleAnnotation anno = CreateAnnotation();
                anno.Text = str;
                anno.Index = iStartIndex;
                SetAnnotationHandles( anno);

                m_Annotations.Insert( anno.Index, anno);

                iStartIndex++;
            }

            OrganizeViews();
            // The index now points at the first inserted piece, which becomes the active row.
            SetActiveAnnotation( iCurrentAnnotationIndex);

            return true;
        }

        /// <summary>
        /// Splits the text after each separator character, keeping the separator at the end of its
        /// piece, and always appends the remainder, even if it is empty. With '.' as separator,
        /// "Hi. Bye" gives "Hi." and " Bye", and "A.B." gives "A.", "B." and "".
        /// </summary>
        private string[] SplitTextUsingSeparators( string text)
        {
            System.Collections.Generic.List<string> strArray = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<char> SplitCharacters = new System.Collections.Generic.List<char>();
            SplitCharacters = GetSeparatorCharacters();

            int iStart = 0;
            int iCurrentPos = 0;
            string strCurStr = "";
            string strTemp = "";

            foreach (char c in text)
            {
                if (SplitCharacters.Contains( c))
                {
                    // The substring runs from the start of the piece up to and including the
                    // separator.
                    strCurStr = text.Substring( iStart, iCurrentPos - iStart + 1);
                    iStart = iCurrentPos + 1;
                    strArray.Add( strCurStr);
                    strTemp = "";
                }
                else
                    strTemp += c.ToString();

                iCurrentPos++;
            }

            strArray.Add( strTemp);

            return strArray.ToArray();
        }

        /// <summary>
        /// Parses m_strSeparators into distinct characters. The string is split at '%'. In each
        /// token, characters after the first two are taken literally. The first two are read as a
        /// hex code when both are hex digits and the value is non-zero; otherwise they are taken as
        /// two literal characters. Tokens shorter than two characters are dropped.
        /// </summary>
        private System.Collections.Generic.List<char> GetSeparatorCharacters()
        {
            System.Collections.Generic.List<char> SplitCharacters = new System.Collections.Generic.List<char>();
            long nChar;
            int iStart = 0;
            int iSubStart = 0;

            // Text before the first '%' is a token too, so a leading "ab" is read as hex AB.
            string[] strArr = m_strSeparators.Split( "%".ToCharArray());

            for (iStart = 0; iStart < strArr.Length; iStart++)
            {
                if (strArr[iStart].Length > 2)
                {
                    for (iSubStart = 2; iSubStart < strArr[iStart].Length; iSubStart++)
                    {
                        char strTmp = System.Convert.ToChar( strArr[iStart][iSubStart]);
                        if (!SplitCharacters.Contains( strTmp))
                            SplitCharacters.Add( strTmp);
                    }
                    // For example, the token "2Cab" contributes 'a' and 'b' here and is cut to
                    // "2C", which then yields ','.
                    strArr[iStart] = strArr[iStart].Substring( 0, 2);
                }

                switch (strArr[iStart].Length)
                {
                case 0:
                case 1:
                    System.Diagnostics.Trace.WriteLine( "SubtitleEditor: Delimeter discarded, length < 2 ");
                    continue;

                case 2:
                    break;

                default:
                    continue;
                }

                nChar = _hexValue( strArr[iStart]);

                // Non-hex pairs such as "zz" and the pair "00" both give 0, so their two
                // characters are used literally.
                if (nChar == 0)
                {
                    foreach (char c in strArr[iStart])
                        if (!SplitCharacters.Contains( c))
                            SplitCharacters.Add( c);
                }
                else
                {
                    char strTxtChar = System.Convert.ToChar( nChar);
                    if (!SplitCharacters.Contains( strTxtChar))
                        SplitCharacters.Add( strTxtChar);
                }
            }

            return SplitCharacters;
        }

        /// <summary>
        /// Only validates: returns false if any '%' is not followed by two more characters that are
        /// digits or hex letters. For example, "%2C" passes, while "%2" and "%G1" fail.
        /// Char.IsNumber also accepts numeric characters other than 0–9; such a pair passes here
        /// and is later taken literally by GetSeparatorCharacters.
        /// </summary>
        private bool VerifyAndSaveSeparators()
        {
            string strText = txtSeparator.Text;
            int iTests = 0;

            foreach (char c in strText)
            {
                if (c.Equals( '%'))
                {
                    // Ensures two characters follow the '%'; for "%2", 0 + 2 > 1 fails the check.
                    if (iTests + 2 > strText.Length - 1)
                    {
                        return false;
                    }

                    string tst = strText.Substring( iTests + 1, 2);

                    char[] m = tst.ToCharArray();
                    if (!System.Char.IsNumber( m[0]) && !Uri.IsHexDigit( m[0]))
                    {
                        return false;
                    }

                    if (!System.Char.IsNumber( m[1]) && !Uri.IsHexDigit( m[1]))
                    {
                        return false;
                    }
                }

                iTests++;
            }

            return true;
        }

        /// <summary>
        /// Concatenates every run of digits and parses the result: "1a2" gives 12, and input with
        /// no digits gives 0.
        /// </summary>
        public static int Val( string value)
        {
            string strResult = string.Empty;
            System.Text.RegularExpressions.MatchCollection res = System.Text.RegularExpressions.Regex.Matches( value, @"\d+");
            foreach (System.Text.RegularExpressions.Match match in res)
                strResult += match.ToString();

            if (strResult == string.Empty)
                return 0;

            return int.Parse( strResult);
        }

        /// <summary>
        /// Returns 0 when any character is not a hex digit, which callers read as "use the
        /// characters literally"; otherwise returns the hex value, for example "2C" gives 44.
        /// </summary>
        private int _hexValue( string value)
        {
            foreach (char charToTest in value)
            {
                if (!Uri.IsHexDigit( charToTest))
                {
                    return 0;
                }
            }

            long nLong = Int64.Parse( value, System.Globalization.NumberStyles.HexNumber);

            return ( int)nLong;
        }

        private void SetStatusLabel( string Text, bool Hilight, bool bClearAutomaticly)
        {
            // Stops any pending clear so that an earlier timer cannot wipe this new message early;
            // re-enabling it below restarts the full 3 s interval.
            m_StatusTimer.Enabled = false;

            lblStatus.Text = Text;

            if (Hilight)
                lblStatus.ForeColor = System.Drawing.Color.Red;
            else
                lblStatus.ForeColor = m_Constants.COLOR_STATUS;

            // Only non-empty messages that ask for it are cleared automatically; loading and
            // saving messages stay until replaced.
            if (lblStatus.Text.Length > 0)
            {
                if (bClearAutomaticly)
                    m_StatusTimer.Enabled = true;
            }

            // Paints at once, because the calls that follow, such as imports or saves, keep the UI
            // thread busy.
            lblStatus.Refresh();
        }

        private void OnStatusTimerTick( object sender, EventArgs e)
        {
            // One-shot: the label clears once and the timer waits for the next SetStatusLabel.
            m_StatusTimer.Stop();
            lblStatus.Text = "";
        }
    }
}
