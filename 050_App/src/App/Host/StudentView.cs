/*
 * Shows a poll question with one radio button per answer choice, sized and laid out in code when
 * the form loads, and raises PollAnswerAccepted with the chosen choice's tag when Send is clicked.
 * The caller passes a sorted list whose "Q" entry is the question and whose other entries are the
 * choices, along with a culture and a start location. After the load, a one-shot timer raises
 * ViewCreated. SetCulture and SetLocation can be called from other threads because they marshal onto
 * the UI thread. SetCorrectAnswer disables every choice and highlights the one whose tag matches.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using App.Localization;

namespace App.Host
{
    partial class ApplicationHost
    {
    internal class StudentView : Form
    {

        private System.ComponentModel.IContainer components;
        [AccessedThroughProperty("lblQuestion")] private Label _lblQuestion;

        [AccessedThroughProperty("lblTopLine")] private Label _lblTopLine;

        [AccessedThroughProperty("lblBottomLine")] private Label _lblBottomLine;

        [AccessedThroughProperty("lblQuestionIcon")] private Label _lblQuestionIcon;

        [AccessedThroughProperty("tmrUpdate")] private Timer _tmrUpdate;
        internal delegate void PollAnswerAcceptedHandler(string sAnswer);
        internal delegate void StudentViewCreatedHandler();

        [AccessedThroughProperty("ilstButton75_20")] private ImageList _ilstButton75_20;

        private delegate void CultureChangeHandler(string sNewCulture);

        private delegate void LocationChangeHandler(System.Drawing.Point pLocation);

        /// <summary>
        /// Holds the question under key "Q" plus the choices, in key order; loading removes "Q", so
        /// only the choices remain.
        /// </summary>
        private SortedList msPollOptions;
        /// <summary>
        /// Tag of the selected radio button, the choice's key; it stays
        /// empty until a choice is changed.
        /// </summary>
        private string msAnswer;
        private string msCulture;
        private string msUserName;
        /// <summary>
        /// Screen position applied at the end of loading, after layout, since StartPosition is
        /// Manual.
        /// </summary>
        private Point mpLocation;

        [AccessedThroughProperty("btnSend")] private CmdButton.CmdButton _btnSend;

        private RadioButton rbOption;
        private LocalizationManager oLang;
        public StudentView()
        {
            Load += frmStudentView_Load;
            msPollOptions = new SortedList();
            msAnswer = "";
            msCulture = "en";
            msUserName = "";
            // Assigning through the property runs its setter, which attaches the click handler to
            // the new button.
            btnSend = new CmdButton.CmdButton();
            oLang = new LocalizationManager();
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        internal virtual Label lblQuestion
        {
            get
            {
                return _lblQuestion;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblQuestion = value;
            }
        }

        internal virtual Label lblTopLine
        {
            get
            {
                return _lblTopLine;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblTopLine = value;
            }
        }

        internal virtual Label lblBottomLine
        {
            get
            {
                return _lblBottomLine;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblBottomLine = value;
            }
        }

        internal virtual Label lblQuestionIcon
        {
            get
            {
                return _lblQuestionIcon;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblQuestionIcon = value;
            }
        }

        internal virtual Timer tmrUpdate
        {
            get
            {
                return _tmrUpdate;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Detaching from the old timer before attaching to the new one keeps Tick from
                // being handled twice when the timer is replaced.
                EventHandler TickEventHandler = tmrUpdate_Tick;
                if (_tmrUpdate != null)
                    _tmrUpdate.Tick -= TickEventHandler;
                _tmrUpdate = value;
                if (_tmrUpdate != null)
                    _tmrUpdate.Tick += TickEventHandler;
            }
        }

        internal virtual ImageList ilstButton75_20
        {
            get
            {
                return _ilstButton75_20;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ilstButton75_20 = value;
            }
        }

        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(StudentView));
            lblQuestion = new Label();
            lblTopLine = new Label();
            lblBottomLine = new Label();
            lblQuestionIcon = new Label();
            ilstButton75_20 = new ImageList(components);
            tmrUpdate = new Timer(components);
            SuspendLayout();
            lblQuestion.BackColor = Color.Transparent;
            lblQuestion.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            Label withBlock = lblQuestion;
            System.Drawing.Point location = new System.Drawing.Point(104, 24);
            withBlock.Location = location;
            lblQuestion.Name = "lblQuestion";
            Label withBlock1 = lblQuestion;
            System.Drawing.Size size = new System.Drawing.Size(184, 18);
            withBlock1.Size = size;
            lblQuestion.TabIndex = 9;
            lblQuestion.Text = "lblQuestion";
            lblTopLine.BackColor = Color.Blue;
            Label withBlock2 = lblTopLine;
            location = new System.Drawing.Point(24, 64);
            withBlock2.Location = location;
            lblTopLine.Name = "lblTopLine";
            Label withBlock3 = lblTopLine;
            size = new System.Drawing.Size(496, 4);
            withBlock3.Size = size;
            lblTopLine.TabIndex = 10;
            lblBottomLine.BackColor = Color.Blue;
            Label withBlock4 = lblBottomLine;
            location = new System.Drawing.Point(24, 136);
            withBlock4.Location = location;
            lblBottomLine.Name = "lblBottomLine";
            Label withBlock5 = lblBottomLine;
            size = new System.Drawing.Size(496, 4);
            withBlock5.Size = size;
            lblBottomLine.TabIndex = 11;
            lblQuestionIcon.BackColor = Color.Transparent;
            lblQuestionIcon.Font = new Font("Microsoft Sans Serif", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblQuestionIcon.Image = (Image)resources.GetObject("lblQuestionIcon.Image");
            Label withBlock6 = lblQuestionIcon;
            location = new System.Drawing.Point(32, 16);
            withBlock6.Location = location;
            lblQuestionIcon.Name = "lblQuestionIcon";
            Label withBlock7 = lblQuestionIcon;
            size = new System.Drawing.Size(32, 32);
            withBlock7.Size = size;
            lblQuestionIcon.TabIndex = 12;
            lblQuestionIcon.TextAlign = ContentAlignment.TopCenter;
            ilstButton75_20.ImageStream = (ImageListStreamer)resources.GetObject("ilstButton75_20.ImageStream");
            ilstButton75_20.TransparentColor = Color.Transparent;
            ilstButton75_20.Images.SetKeyName(0, "");
            ilstButton75_20.Images.SetKeyName(1, "");
            ilstButton75_20.Images.SetKeyName(2, "");
            ilstButton75_20.Images.SetKeyName(3, "");
            ilstButton75_20.Images.SetKeyName(4, "");
            ilstButton75_20.Images.SetKeyName(5, "");
            tmrUpdate.Interval = 1000;
            Form withBlock8 = this;
            size = new System.Drawing.Size(5, 13);
            withBlock8.AutoScaleBaseSize = size;
            Form withBlock9 = this;
            size = new System.Drawing.Size(592, 286);
            withBlock9.ClientSize = size;
            ControlBox = false;
            Controls.Add(lblQuestionIcon);
            Controls.Add(lblBottomLine);
            Controls.Add(lblTopLine);
            Controls.Add(lblQuestion);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmStudentView";
            StartPosition = FormStartPosition.Manual;
            Text = "frmStudentView";
            ResumeLayout(false);
        }

        private CmdButton.CmdButton btnSend
        {
            get
            {
                return _btnSend;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                CmdButton.CmdButton.ButtonMouseClickEventHandler ButtonMouseClickEventHandler = btnSend_ButtonMouseClick;
                if (_btnSend != null)
                    _btnSend.ButtonMouseClick -= ButtonMouseClickEventHandler;
                _btnSend = value;
                if (_btnSend != null)
                    _btnSend.ButtonMouseClick += ButtonMouseClickEventHandler;
            }
        }

        internal event PollAnswerAcceptedHandler PollAnswerAccepted;

        internal event StudentViewCreatedHandler ViewCreated;

        /// <summary>
        /// Runs the parameterless constructor first so the controls exist, then replaces its
        /// defaults; a null culture falls back to "en".
        /// </summary>
        public StudentView(SortedList oPollData, string Culture, Point pLocation) : this()
        {
            msCulture = Culture;
            if (ReferenceEquals(msCulture, null))
            {
                msCulture = "en";
            }

            // Keeps the caller's list itself, so removing "Q" during load also changes the
            // caller's copy.
            msPollOptions = oPollData;
            mpLocation = pLocation;
        }

        /// <summary>
        /// Lays out top to bottom, with each control placed from the one above. With the icon at
        /// Left 15, Top 16 and 32 by 32, the question starts at 15+32+10 = 57 and its Top is
        /// 16+(32-18)/2 = 23, which centres it on the icon. The top line then sits at 23+18+15 = 56
        /// and the first choice at 16+32+15 = 63.
        /// </summary>
        private void frmStudentView_Load(object sender, EventArgs e)
        {
            oLang.Initialize(msCulture, Application.StartupPath);
            BackColor = PollQuery.Constants.LightBackground;
            lblQuestionIcon.Left = 15;
            int i;
            int J;
            Label WithBlock;
            WithBlock = lblQuestion;
            WithBlock.Text = Conversions.ToString(msPollOptions["Q"]);
            WithBlock.Left = lblQuestionIcon.Left + lblQuestionIcon.Width + 10;
            WithBlock.Width = Width - WithBlock.Left;
            WithBlock.Top = Convert.ToInt32(Math.Round((lblQuestionIcon.Top + (lblQuestionIcon.Height - WithBlock.Height) / 2d)));
            WithBlock.Refresh();
            WithBlock = null;
            // Removed before the loop so that Count and the indexes cover only the answer choices.
            msPollOptions.Remove("Q");
            Label WithBlock1;
            WithBlock1 = lblTopLine;
            WithBlock1.Left = lblQuestionIcon.Left;
            WithBlock1.Width = Width - WithBlock1.Left * 2;
            WithBlock1.Top = lblQuestion.Top + lblQuestion.Height + 15;
            WithBlock1.BackColor = PollQuery.Constants.AccentColor;
            WithBlock1 = null;
            J = lblQuestionIcon.Top + lblQuestionIcon.Height + 15;
            var loopTo = msPollOptions.Count - 1;
            for (i = 0; i <= loopTo; i++)
            {
                // rbOption is reused for every button, so after the loop it refers to the last
                // one, which positions the bottom line.
                rbOption = new RadioButton();
                RadioButton WithBlock2;
                WithBlock2 = rbOption;
                Controls.Add(rbOption);
                WithBlock2.Parent = this;
                WithBlock2.Location = new Point(20, J);
                WithBlock2.Width = lblTopLine.Width - (WithBlock2.Left - lblTopLine.Left);
                // The key and its value are joined by spaces, so each caption shows the sorted key
                // followed by the choice text.
                WithBlock2.Text = Conversions.ToString(msPollOptions.GetKey(i)) + "        " + Conversions.ToString(msPollOptions.GetByIndex(i));
                WithBlock2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
                // The tag is the choice's own key, so a choice left blank moves no answer to another letter.
                WithBlock2.Tag = msPollOptions.GetKey(i);
                WithBlock2 = null;
                // Each button is placed 3 pixels below the previous one.
                J = J + (rbOption.Height + 3);
                rbOption.CheckedChanged += OptionState_Change;
            }

            Label WithBlock3;
            WithBlock3 = lblBottomLine;
            WithBlock3.Left = lblTopLine.Left;
            WithBlock3.Width = lblTopLine.Width;
            WithBlock3.Top = rbOption.Top + rbOption.Height + 10;
            WithBlock3.BackColor = PollQuery.Constants.AccentColor;
            WithBlock3 = null;
            CmdButton.CmdButton WithBlock4;
            WithBlock4 = btnSend;
            Controls.Add(btnSend);
            WithBlock4.ButtonImageList = ilstButton75_20;
            WithBlock4.Location = new Point(lblBottomLine.Left, lblBottomLine.Top + lblBottomLine.Height + 10);
            // Send stays disabled until a choice is made.
            WithBlock4.Enabled = false;
            WithBlock4 = null;
            // The form's height fits the Send button plus 50 pixels, and MinimumSize then fixes
            // that size as the smallest allowed.
            Height = btnSend.Top + btnSend.Height + 50;
            MinimumSize = Size;
            Location = mpLocation;
            RefreshCaption();
            // A short interval lets loading finish before the tick raises ViewCreated.
            tmrUpdate.Interval = 50;
            tmrUpdate.Enabled = true;
        }

        public string UserName
        {
            get
            {
                return msUserName;
            }

            // Reapplies the current culture so that the caption shows the new name at once.
            set
            {
                msUserName = value;
                SetCulture(msCulture);
            }
        }

        /// <summary>
        /// When called from another thread, the call is queued with BeginInvoke and returns before
        /// the change happens; it then runs again on the UI thread.
        /// </summary>
        public void SetCulture(string sNewCulture)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new CultureChangeHandler(SetCulture), new object[] { sNewCulture });
                return;
            }

            oLang.SetCulture(sNewCulture);
            RefreshCaption();
            BringToFront();
        }

        public void RefreshCaption()
        {
            // An empty name shows only the localized caption; otherwise the caption reads "name -
            // caption". The second GetText argument is the text used when no translation is found.
            if (UserName.Length == 0)
            {
                Text = oLang.GetText("STU_FORM_CAPTION", "Poll query");
            }
            else
            {
                Text = UserName + " - " + oLang.GetText("STU_FORM_CAPTION", "Poll query");
            }

            btnSend.ButtonText = oLang.GetText("STU_BTN_SEND", "Send");
        }

        /// <summary>
        /// Only controls whose type is exactly RadioButton are handled, because the check compares
        /// types by reference. Each is disabled, and the one whose tag equals sCorrectAnswer turns
        /// light green. Every control is refreshed so that the change shows immediately.
        /// </summary>
        public void SetCorrectAnswer(string sCorrectAnswer)
        {
            btnSend.Enabled = false;
            Control oControl;
            RadioButton oRb = new RadioButton();
            oControl = new Control();
            foreach (Control oControl_loopVariable in Controls)
            {
                oControl = oControl_loopVariable;
                if (ReferenceEquals(oControl.GetType(), oRb.GetType()))
                {
                    if (sCorrectAnswer.Equals(RuntimeHelpers.GetObjectValue(oControl.Tag)))
                    {
                        oControl.BackColor = Color.LightGreen;
                    }

                    oControl.Enabled = false;
                }

                oControl.Refresh();
            }
        }

        /// <summary>
        /// Marshals onto the UI thread the same way SetCulture does.
        /// </summary>
        public void SetLocation(Point pLocation)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new LocationChangeHandler(SetLocation), new object[] { pLocation });
                return;
            }

            Location = pLocation;
        }

        /// <summary>
        /// CheckedChanged fires both when a button is checked and when one is unchecked, so
        /// msAnswer keeps the tag of whichever button raised the event last.
        /// </summary>
        private void OptionState_Change(object sender, EventArgs e)
        {
            btnSend.Enabled = true;
            RadioButton oRb = (RadioButton)sender;
            msAnswer = Conversions.ToString(oRb.Tag);
        }

        /// <summary>
        /// Copying the event to a local first keeps it from turning null between the check and the
        /// call. Afterwards the choices are locked, so the answer can be sent only once.
        /// </summary>
        private void btnSend_ButtonMouseClick(object sender)
        {
            PollAnswerAcceptedHandler PollAnswerAcceptedEvent = PollAnswerAccepted;
            if (PollAnswerAcceptedEvent != null)
            {
                PollAnswerAcceptedEvent.Invoke(msAnswer);
            }

            // Passing "NA" locks everything, and only a choice tagged "NA" would be highlighted.
            SetCorrectAnswer("NA");
        }

        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            // The timer is disabled first, so ViewCreated is raised only once per load.
            tmrUpdate.Enabled = false;
            StudentViewCreatedHandler ViewCreatedEvent = ViewCreated;
            if (ViewCreatedEvent != null)
            {
                ViewCreatedEvent.Invoke();
            }
        }
    }
}
}
