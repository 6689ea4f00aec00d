using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using App.Localization;

namespace App.Host
{
    partial class ApplicationHost
    {
        /// <summary>
        /// The tutor's poll form: the question and up to ten choices (A-J) are written and sent,
        /// the students' answers are counted per choice, and the correct answer can be sent back.
        /// </summary>
        internal class TutorView : Form
        {
            internal delegate void PollQueryCreatedHandler(SortedList oPollData);
            internal delegate void PollQueryRemovedHandler();
            internal delegate void TutorViewCreatedHandler();
            internal delegate void CorrectAnswerSetHandler(string sCorrectAnswer);

            internal event PollQueryCreatedHandler PollQueryCreated;
            internal event PollQueryRemovedHandler PollQueryRemoved;
            internal event TutorViewCreatedHandler ViewCreated;
            internal event CorrectAnswerSetHandler CorrectAnswerSetToStudents;

            private LocalizationManager oLang = new LocalizationManager();
            private string msCulture;
            private string msUserName = "";
            private TextBox txtQuestion = new TextBox();
            private TextBox[] txtChoices = new TextBox[10];
            private Label[] lblCounts = new Label[10];
            private Label lblNoAnswer = new Label();
            private ComboBox cboCorrect = new ComboBox();
            private Button btnSend = new Button();
            private Button btnRemove = new Button();
            private Button btnCorrect = new Button();

            public TutorView(string Culture, Point pLocation)
            {
                msCulture = Culture == null ? "en" : Culture;
                oLang.Initialize(msCulture, Application.StartupPath);
                StartPosition = FormStartPosition.Manual;
                Location = pLocation;
                ClientSize = new Size(420, 400);
                FormBorderStyle = FormBorderStyle.FixedSingle;
                MaximizeBox = false;
                BackColor = PollQuery.Constants.LightBackground;
                txtQuestion.SetBounds(10, 10, 400, 20);
                Controls.Add(txtQuestion);
                for (int i = 0; i < txtChoices.Length; i++)
                {
                    Label lblChoice = new Label();
                    lblChoice.Text = PollQuery.Constants.AnswerChoices[i];
                    lblChoice.SetBounds(10, 42 + i * 26, 20, 20);
                    txtChoices[i] = new TextBox();
                    txtChoices[i].SetBounds(30, 40 + i * 26, 300, 20);
                    lblCounts[i] = new Label();
                    lblCounts[i].SetBounds(340, 42 + i * 26, 70, 20);
                    Controls.Add(lblChoice);
                    Controls.Add(txtChoices[i]);
                    Controls.Add(lblCounts[i]);
                }
                lblNoAnswer.SetBounds(10, 306, 400, 20);
                cboCorrect.DropDownStyle = ComboBoxStyle.DropDownList;
                cboCorrect.Items.AddRange(PollQuery.Constants.AnswerChoices);
                cboCorrect.SetBounds(200, 336, 50, 20);
                btnSend.SetBounds(10, 366, 90, 24);
                btnRemove.SetBounds(105, 366, 90, 24);
                btnCorrect.SetBounds(260, 334, 150, 24);
                btnSend.Click += delegate { SendPoll(); };
                btnRemove.Click += delegate { if (PollQueryRemoved != null) PollQueryRemoved(); };
                btnCorrect.Click += delegate { if (cboCorrect.SelectedItem != null && CorrectAnswerSetToStudents != null) CorrectAnswerSetToStudents((string)cboCorrect.SelectedItem); };
                Controls.AddRange(new Control[] { lblNoAnswer, cboCorrect, btnSend, btnRemove, btnCorrect });
                Shown += delegate { if (ViewCreated != null) ViewCreated(); };
                RefreshCaption();
            }

            public string UserName
            {
                get { return msUserName; }
                set { msUserName = value; SetCulture(msCulture); }
            }

            public void SetCulture(string sNewCulture)
            {
                if (InvokeRequired)
                {
                    BeginInvoke((MethodInvoker)delegate { SetCulture(sNewCulture); });
                    return;
                }
                msCulture = sNewCulture;
                oLang.SetCulture(sNewCulture);
                RefreshCaption();
            }

            public void SetLocation(Point pLocation)
            {
                if (InvokeRequired)
                {
                    BeginInvoke((MethodInvoker)delegate { SetLocation(pLocation); });
                    return;
                }
                Location = pLocation;
            }

            private void RefreshCaption()
            {
                string caption = oLang.GetText("TUT_FORM_CAPTION", "Poll query");
                Text = msUserName.Length == 0 ? caption : msUserName + " - " + caption;
                btnSend.Text = oLang.GetText("TUT_BTN_SEND", "Send");
                btnRemove.Text = oLang.GetText("TUT_BTN_REMOVE", "Remove");
                btnCorrect.Text = oLang.GetText("TUT_BTN_CORRECT", "Send correct answer");
            }

            /// <summary>The question under "Q" and each written choice under its letter.</summary>
            private void SendPoll()
            {
                SortedList oPollData = new SortedList();
                oPollData.Add(PollQuery.Constants.QuestionMarker, txtQuestion.Text);
                for (int i = 0; i < txtChoices.Length; i++)
                {
                    if (txtChoices[i].Text.Length > 0)
                        oPollData.Add(PollQuery.Constants.AnswerChoices[i], txtChoices[i].Text);
                    lblCounts[i].Text = "";
                }
                if (oPollData.Count > 1 && PollQueryCreated != null)
                    PollQueryCreated(oPollData);
            }

            /// <summary>Shows the answers per choice and how many have not answered (from any thread).</summary>
            public void UpdateTabulatedResults(SortedList oResults)
            {
                if (InvokeRequired)
                {
                    BeginInvoke((MethodInvoker)delegate { UpdateTabulatedResults(oResults); });
                    return;
                }
                for (int i = 0; i < lblCounts.Length; i++)
                {
                    object count = oResults[PollQuery.Constants.AnswerChoices[i]];
                    lblCounts[i].Text = txtChoices[i].Text.Length == 0 ? "" : Convert.ToString(count == null ? 0 : count);
                }
                lblNoAnswer.Text = oLang.GetText("TUT_LBL_NOANSWER", "No answer") + ": " + Convert.ToString(oResults[PollQuery.Constants.NoAnswer] ?? 0)
                    + " / " + Convert.ToString(oResults[PollQuery.Constants.CountKey]);
            }
        }
    }
}
