/*
 * Shows the results of a vocabulary test in one window, either on the teacher side or on a student
 * side, and collects per-student results as they arrive one at a time. On the teacher side the
 * form first shows a ready counter. When the test has a time limit, a countdown timer refreshes
 * that counter each second. The form switches to the results grid once the number of received
 * results equals StudentCount, or when the End test button is pressed. Each AddTestResult call is
 * marshalled to the UI thread, scores the answers, stores the result (and, for the teacher, the
 * sender) and appends one grid block per student. The teacher can flip the verdict on a word row,
 * which updates the stored TeacherMarked flag, the cell colour and the score row; saving and
 * printing then read the stored results.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using VocabActivity.Common;
using ActivityData;
using IXVIRO.Objects;

namespace VocabActivity
{
    public class ResultsForm : Form
    {

        /// <summary>
        /// The public handler types carry the test to subscribers of the events below;
        /// delegateAddTestResult and the three private delegates let BeginInvoke re-enter the
        /// matching method on the UI thread.
        /// </summary>
        public delegate void ShowToStudentsHandler(TestInfo test);
        public delegate void EndTestHandler(TestInfo test);
        public delegate void EndActivityHandler(TestInfo test);
        public delegate void delegateAddTestResult(IUser a_pFrom, TestResult result);
        delegate void StudentCountAction(int count);
        delegate void CloseAction();
        delegate void RefreshAction();

        public event ShowToStudentsHandler ShowToStudents;
        /// <summary>
        /// EndTest is raised only by buttonClose_Click, which is reached from the End test button
        /// and from EndTestPublic; EndActivity is raised there and also by the bottom close button.
        /// </summary>
        public event EndTestHandler EndTest;
        public event EndActivityHandler EndActivity;

        private TestInfo testInfo;
        private bool studentSide;
        /// <summary>
        /// Absolute deadline, computed once in the constructor as the current time plus test.Time;
        /// each timer tick subtracts the current time from it.
        /// </summary>
        private DateTime dtFinishTime;
        /// <summary>
        /// Created only on the teacher side for a test with a non-zero time, so it stays null
        /// otherwise.
        /// </summary>
        private System.Windows.Forms.Timer countDownTimer;
        /// <summary>
        /// Expected number of students. The constructor sets it to -1, and it stays so until a
        /// caller sets StudentCount, so the readyStudents == StudentCount check cannot switch views
        /// before then.
        /// </summary>
        private int studentCount;
        /// <summary>
        /// Counts results accepted by AddTestResult; a result with no words returns early and is
        /// never counted.
        /// </summary>
        private int readyStudents;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;

        /// <summary>
        /// Zavře okno. Invoke 
        /// </summary>
        public new void Close()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new CloseAction(Close));
            }
            else
            {
                base.Close();
            }
        }

        /// <summary>
        /// Public property pro získání resp. nastavení počtu žáků
        /// </summary>
        public int StudentCount
        {
            get
            {
                return studentCount;
            }
            set
            {
                // The field is written inside StudentCountChanged, possibly later on the UI
                // thread, so reading StudentCount right after setting it from another thread can
                // still return the old value.
                StudentCountChanged(value);
            }
        }

        /// <summary>
        /// V závisloti na InvokeRequired nastaví text buď přímo, nebo použije Invoke
        /// </summary>       
        void StudentCountChanged(int count)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new StudentCountAction(StudentCountChanged), new object[]{ count });
            }
            else
            {
                studentCount = count;

                // Shows only ready/expected; on a timed test the next timer tick replaces this
                // with the text that includes the remaining time.
                readyStudentsLabel.Text = string.Format(Texts.Localization.GetString("VOCAB_READY", "{0}/{1} students ready"), readyStudents, studentCount);
                // Vycentruje label
                readyStudentsLabel.Location = new System.Drawing.Point((groupBoxStudentList.Width - readyStudentsLabel.Width) / 2, readyStudentsLabel.Location.Y);
            }
        }

        /// <summary>
        /// Switches from the waiting view to the results grid; the teacher-only buttons are shown
        /// only when studentSide is false, and otherwise left as they are.
        /// </summary>
        void EndTestView()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new RefreshAction(EndTestView));
            }
            else
            {
                readyStudentsLabel.Visible = false;
                buttonEndTest.Visible = false;
                listResult.Visible = true;
                // Tlačítka pro učitele
                if (!studentSide)
                {
                    buttonShowResults.Visible = true;
                    buttonSave.Visible = true;
                    buttonPrint.Visible = true;
                    buttonClose.Visible = true;
                    buttonSwitchAnswer.Visible = true;
                }
            }
        }

        /// <summary>
        /// Reverse of EndTestView, used by the teacher constructor: the counter and End test button
        /// are visible, while the grid and every action button stay hidden until results are shown.
        /// </summary>
        void ShowTestView()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new RefreshAction(ShowTestView));
            }
            else
            {
                readyStudentsLabel.Visible = true;
                buttonEndTest.Visible = true;
                listResult.Visible = false;
                // Tlačítka pro učitele
                buttonShowResults.Visible = false;
                buttonSave.Visible = false;
                buttonPrint.Visible = false;
                buttonClose.Visible = false;
                buttonSwitchAnswer.Visible = false;
            }
        }

        /// <summary>
        /// One entry per accepted result in arrival order; Index holds the correct-answer count and
        /// Code holds the word count, and saving and printing iterate this list.
        /// </summary>
        private List<StudentResult> results = new List<StudentResult>();
        /// <summary>
        /// Filled only on the teacher side, in the same arrival order as results, so SwitchAnswer
        /// can turn a grid block number into users[who].
        /// </summary>
        private List<IUser> users = new List<IUser>();

        public ResultsForm(TestInfo test, bool studentSide)
        {
            this.studentSide = studentSide;
            InitializeComponent();
            // This goes through StudentCountChanged(int), which reads only readyStudents and
            // studentCount, so it is safe to run before testInfo is assigned.
            StudentCount = -1;
            readyStudents = 0;
            testInfo = test;

            buttonShowResults.Visible = false;
            if (studentSide)
            {
                // EndTestView leaves the teacher buttons untouched on this side, so the following
                // lines set each one explicitly; ControlBox is switched on here because the
                // designer turns it off.
                EndTestView();
                buttonPrint.Visible = false;
                buttonSave.Visible = true;
                buttonClose.Visible = true;
                buttonClose.Text = Texts.Localization.GetString("VOCAB_CLOSE", "Close");
                ControlBox = true;
                buttonSwitchAnswer.Visible = false;
            }
            else
            {
                if (test != null && test.Time != new TimeSpan(0))
                {
                    dtFinishTime = System.DateTime.Now + test.Time;
                    // Adding the timer to components means Dispose frees it together with the
                    // form.
                    countDownTimer = new System.Windows.Forms.Timer(components);
                    countDownTimer.Tick += new EventHandler(countDownTimer_Tick);
                    countDownTimer.Interval = 1000;
                    countDownTimer.Start();
                }
                ShowTestView();
            }

        }

        /// <summary>
        /// Fires each second; StudentCountChanged stops the timer once the deadline has passed.
        /// </summary>
        void countDownTimer_Tick(object sender, EventArgs e)
        {
            StudentCountChanged();
        }

        /// <summary>
        /// Callable from any thread. The empty check runs before marshalling, so a result with no
        /// words is neither stored nor counted. On the UI thread the method scores each word,
        /// appends a grid block and may switch to the results view.
        /// </summary>
        public void AddTestResult(IUser a_pFrom, TestResult result)
        {
            if (result.Words.Count == 0)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new delegateAddTestResult(AddTestResult), new object[]{a_pFrom, result});
            }
            else
            {
                StudentResult studentResult = new StudentResult();
                studentResult.Result = result;
                results.Add(studentResult);

                // A word counts as correct when any accepted answer equals the student's answer,
                // ignoring case; for example, accepted {"House","home"} with the answer "HOME" is
                // correct.
                bool[] cor = new bool[result.Words.Count];
                int correctCount = 0;
                for (int a = 0; a < result.Words.Count; a++)
                {
                    cor[a] = false;
                    for (int i = 0; i < result.Words[a].Answers.Length; i++)
                    {
                        if (result.Words[a].Answers[i].ToLowerInvariant().Equals(result.Words[a].Answer.ToLowerInvariant()))
                        {
                            cor[a] = true;
                            correctCount++;
                            break;
                        }
                    }

                    // Pokud učitel odpověď přeznačil, výsledek se obrátí
                    if ((result.Words[a].TeacherMarked))
                    {
                        // TeacherMarked inverts the verdict and keeps correctCount in step. For
                        // example, a matching word that the teacher marked lowers the count by one
                        // and is shown red. This is the same rule as cor ^ TeacherMarked in
                        // buttonSave_Click.
                        if (cor[a]) correctCount--;
                        else correctCount++;
                        cor[a] = !cor[a];
                    }
                }
                studentResult.Index = correctCount;
                studentResult.Code = result.Words.Count;
                studentResult.User = a_pFrom;

                // Block layout relied on by SwitchAnswer and the selection handlers: the first row
                // carries the student name and the second the score "correct/total". Later rows
                // have an empty first cell, and a blank separator row closes the block. Each
                // student therefore takes Words.Count + 1 rows; with 3 words, rows 0-3 and row 3
                // is blank.
                AddToListResult(result.StudentName, result.Words[0].Vocab, result.Words[0].Answer, Texts.JoinWithCommas(result.Words[0].Answers), cor[0]);
                if (result.Words.Count > 1) AddToListResult(correctCount + "/" + result.Words.Count, result.Words[1].Vocab, result.Words[1].Answer, Texts.JoinWithCommas(result.Words[1].Answers), cor[1]);
                for (int a = 2; a < result.Words.Count; a++)
                {
                    AddToListResult("", result.Words[a].Vocab, result.Words[a].Answer, Texts.JoinWithCommas(result.Words[a].Answers), cor[a]);
                }
                // The separator row is the one where (index + 1) is a multiple of the block size,
                // which the switch button and the context menu exclude.
                this.listResult.Rows.Add(new string[]{"", "", "", ""});
                readyStudents++;
                // The counter text is refreshed only while the waiting view is visible.
                if (readyStudentsLabel.Visible == true) StudentCountChanged();

                // A StudentCount of -1 never matches, so the automatic switch happens only after a
                // real count is set and that many results have arrived.
                if (readyStudents == StudentCount) EndTestView();
                if (!studentSide) users.Add(a_pFrom);
            }
        }

        /// <summary>
        /// IsDisposed is checked before queueing and again on the UI thread, because a timer tick
        /// or result can be processed after the form has been closed. For a timed test the
        /// remaining time is clamped to zero, which also stops the timer. For example, 125 s left
        /// shows 2min 5sec, since TotalMinutes is truncated to 2 and Seconds is 5.
        /// </summary>
        void StudentCountChanged()
        {
            if (IsDisposed) return;

            if (InvokeRequired)
            {
                BeginInvoke(new RefreshAction(StudentCountChanged));
            }
            else
            {
                if (IsDisposed) return;

                if (testInfo.Time != new TimeSpan(0))
                {
                    TimeSpan rem = dtFinishTime - System.DateTime.Now;
                    if (rem < new TimeSpan(0)) { rem = new TimeSpan(0); countDownTimer.Stop(); }
                    readyStudentsLabel.Text = string.Format(Texts.Localization.GetString("VOCAB_READY_TIMED", "{0}/{1} students ready. {2}min {3}sec left"), readyStudents, StudentCount, (int) rem.TotalMinutes, rem.Seconds);
                }
                else
                    readyStudentsLabel.Text = string.Format(Texts.Localization.GetString("VOCAB_READY", "{0}/{1} students ready"), readyStudents, StudentCount);
                // Vycentruje label
                readyStudentsLabel.Location = new System.Drawing.Point((groupBoxStudentList.Width - readyStudentsLabel.Width) / 2, readyStudentsLabel.Location.Y);
            }
        }

        /// <summary>
        /// Only the answer column (cell 2) is coloured, and its selection colour is set to the same
        /// value so the verdict stays visible on a selected row; other methods read this cell's
        /// BackColor as the current verdict.
        /// </summary>
        void AddToListResult(string info, string vocab, string answer, string correct, bool iscorrect)
        {
            int i = listResult.Rows.Add(info, vocab, answer, correct);
            if (iscorrect)
            {
                listResult.Rows[i].Cells[2].Style.BackColor = VocabActivity.Common.Colors.LightGreen;
                listResult.Rows[i].Cells[2].Style.SelectionBackColor = VocabActivity.Common.Colors.LightGreen;
            }
            else
            {
                listResult.Rows[i].Cells[2].Style.BackColor = VocabActivity.Common.Colors.LightRed;
                listResult.Rows[i].Cells[2].Style.SelectionBackColor = VocabActivity.Common.Colors.LightRed;
            }
        }

        /// <summary>
        /// Prints only the summary line (score and name) per student from results, not the single
        /// words; cancelling the dialog prints nothing.
        /// </summary>
        void buttonPrint_Click(object sender, EventArgs e)
        {
            PrintDialog p = new PrintDialog();
            DialogResult result = p.ShowDialog();
            if (result != DialogResult.OK)
                return;

            System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
            pd.PrinterSettings = p.PrinterSettings;
            pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(pd_PrintPage);
            // spustí tisk
            pd.Print();
        }

        /// <summary>
        /// All lines are drawn on a single page, since HasMorePages is set to false.
        /// </summary>
        void pd_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            System.Drawing.Rectangle pageBounds = e.MarginBounds;
            System.Drawing.PointF point = new System.Drawing.PointF(pageBounds.Left, e.MarginBounds.Top);
            System.Drawing.Font textFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 10);
            System.Drawing.Font titleFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14);

            PrintPageOutputLineF("Pridelio vocabulary test \"" + testInfo.Name + "\" results:", titleFont, ref point, e);
            PrintPageOutputLineF("Date: " + DateTime.Now.ToString(), textFont, ref point, e);
            PrintPageOutputLineF(" ", textFont, ref point, e);
            PrintPageOutputLineF(" ", textFont, ref point, e);
            foreach (StudentResult st in results)
            {
                PrintPageOutputLineF(st.Index + " / " + st.Code + " \t" + st.Result.StudentName, textFont, ref point, e);
            }
            e.HasMorePages = false;
            textFont.Dispose();
            titleFont.Dispose();
        }

        void PrintPageOutputLineF(string line, System.Drawing.Font f, ref System.Drawing.PointF point, System.Drawing.Printing.PrintPageEventArgs e)
        {
            System.Drawing.SizeF size = e.Graphics.MeasureString(line, f);
            e.Graphics.DrawString(line, f, System.Drawing.Brushes.Black, point);
            point = new System.Drawing.PointF(point.X, (float)(point.Y + (size.Height * 1.2)));
        }

        /// <summary>
        /// Only raises ShowToStudents with the current test; sending anything to the students is
        /// left to the subscriber.
        /// </summary>
        void buttonShowResults_Click(object sender, EventArgs e)
        {
            if (ShowToStudents != null)
                ShowToStudents(testInfo);
        }


        void ResultsForm_Shown(object sender, EventArgs e)
        {
            BringToFront();
        }

        /// <summary>
        /// Wired to the End test button and also reached through EndTestPublic with null arguments;
        /// raises EndTest and then EndActivity, and then switches this form to the results view.
        /// </summary>
        void buttonClose_Click(object sender, EventArgs e)
        {
            if (this.EndTest != null)
                EndTest(testInfo);
            if (this.EndActivity != null)
                EndActivity(testInfo);
            this.EndTestView();
        }

        /// <summary>
        /// Ukončí test
        /// </summary>
        public void EndTestPublic()
        {
            buttonClose_Click(null, null);
        }

        /// <summary>
        /// Wired to the bottom close button: it closes the form first and raises EndActivity
        /// afterwards.
        /// </summary>
        void buttonClose_Click2(object sender, EventArgs e)
        {
            Close();
            // Pust event pro ukončení
            if (this.EndActivity != null)
                EndActivity(testInfo);
        }

        /// <summary>
        /// Returns silently when called off the UI thread. The dialog is created once and reused,
        /// but its start folder is reset from Storing on every save.
        /// </summary>
        void buttonSave_Click(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
                return;

            if (saveFileDialog == null)
            {
                saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Title = Texts.Localization.GetString("VOCAB_SAVETESTRES", "Save vocabulary test results");

                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.Filter = Texts.Localization.GetString("VOCAB_SAVERESFILTER", "Text document|*.txt");
            }
            saveFileDialog.InitialDirectory = Storing.GetStoreFolder();
            DialogResult dialogResult = saveFileDialog.ShowDialog();

            if (dialogResult == DialogResult.OK)
            {
                try
                {
                    using (System.IO.FileStream stream = new System.IO.FileStream(saveFileDialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(stream))
                    {
                    sw.Write(Texts.Localization.GetString("VOCAB_RESULTSFILE_TEST", "Pridelio vocabulary test") + " ");
                    // The test name is written only on the teacher side.
                    if (!studentSide) sw.Write("\"" + testInfo.Name + "\" ");
                    sw.WriteLine(Texts.Localization.GetString("VOCAB_RESULTSFILE_RESULTS", "results:"));
                    sw.WriteLine(Texts.Localization.GetString("VOCAB_RESULTSFILE_DATE", "Date:") + " " + DateTime.Now.ToString());
                    sw.WriteLine();
                    sw.WriteLine();

                    string s;
                    bool cor;
                    foreach (StudentResult st in results)
                    {
                        // Each student section holds the score line, a blank line and a
                        // tab-separated header. Then comes one line per word: id, word, answer,
                        // Correct or Incorrect, and every accepted answer, tab-separated.
                        sw.WriteLine(st.Index + " / " + st.Code + " \t" + st.Result.StudentName);
                        sw.WriteLine();
                        sw.WriteLine("ID\t" + Texts.Localization.GetString("VOCAB_RESULTSFILE_VOCAB", "Vocab") + "\t" + Texts.Localization.GetString("VOCAB_RESULTSFILE_MYANSWER", "MyAnswer") + "\t" + Texts.Localization.GetString("VOCAB_RESULTSFILE_ISCORRECT", "IsCorrect") + "\t" + Texts.Localization.GetString("VOCAB_RESULTSFILE_CORRECTANSWERS", "Correct Answers"));
                        foreach (TestEntry ent in st.Result.Words)
                        {
                            sw.Write(ent.id + ".\t" + ent.Vocab + " \t" + ent.Answer);

                            s = "";
                            cor = false;
                            foreach (string buf in ent.Answers)
                            {
                                if (buf.ToLowerInvariant().Equals(ent.Answer.ToLowerInvariant()))
                                    cor = true;
                                s += "\t" + buf;
                            }
                            // Same verdict as the grid: a case-insensitive match toggled by
                            // TeacherMarked, so a match with TeacherMarked set is written as
                            // Incorrect.
                            if (cor ^ ent.TeacherMarked) sw.Write("\t" + Texts.Localization.GetString("VOCAB_RESULTSFILE_CORRECT", "Correct"));
                            else sw.Write("\t" + Texts.Localization.GetString("VOCAB_RESULTSFILE_INCORRECT", "Incorrect"));
                            sw.Write(s);
                            sw.WriteLine();
                        }
                    }
                    sw.Flush();
                    stream.Flush();
                    sw.Close();
                    sw.Dispose();
                    stream.Dispose();
                    }
                }
                catch (Exception) { MessageBox.Show(Texts.Localization.GetString("VOCAB_RESSAVEFAIL", "Result saving failed!"), Texts.Localization.GetString("VOCAB_ERROR", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
            }

        }


        /// <summary>
        /// Sets the localized texts; the close button reads Close for a student and End for the
        /// teacher. The cell style below replaces the designer's default style, whose text colour
        /// is white.
        /// </summary>
        private void ResultsForm_Load(object sender, EventArgs e)
        {
            groupBoxStudentList.Text = Texts.Localization.GetString("VOCAB_RESULTS", "Results");
            buttonEndTest.Text = Texts.Localization.GetString("VOCAB_ENDTEST", "End test");
            buttonClose.Text = studentSide ? Texts.Localization.GetString("VOCAB_CLOSE", "Close") : Texts.Localization.GetString("VOCAB_END", "End");
            buttonSave.Text = Texts.Localization.GetString("VOCAB_SAVE", "Save");
            buttonShowResults.Text = Texts.Localization.GetString("VOCAB_SHARE_INDIVIDUAL", "Share individual results");
            buttonPrint.Text = Texts.Localization.GetString("VOCAB_PRINT", "Print");
            this.Text = Texts.Localization.GetString("VOCAB_TESTRESULTS", "Vocabulary test results");
            buttonSwitchAnswer.Text = Texts.Localization.GetString("VOCAB_MARKCORRECT", "Mark as correct");

            Column1.HeaderText = Texts.Localization.GetString("VOCAB_STUDNAME", "Student name");
            Column2.HeaderText = Texts.Localization.GetString("VOCAB_VOCAB", "Vocab");
            Column3.HeaderText = Texts.Localization.GetString("VOCAB_ANSWER2", "Answer");
            Column4.HeaderText = Texts.Localization.GetString("VOCAB_RESULTSFILE_CORRECT", "Correct");

            #region Nastaví barvu datové mřížky na černou
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.listResult.DefaultCellStyle = dataGridViewCellStyle2;
            #endregion

        }

        #region Změna odpovědi žáka
        
        /// <summary>
        /// Keeps a selected answer cell showing its green or red verdict instead of the system
        /// highlight, on the teacher side only. The switch button is disabled when there is no
        /// current row or when the current row is a separator; with 3 words the block size is 4, so
        /// rows 3, 7 and 11 are disabled. The extra index != 0 test only matters when
        /// testInfo.Words.Count is 0.
        /// </summary>
        void listResult_SelectionChanged(object sender, EventArgs e)
        {
            // Barva pozadí se mění jen na straně učitele
            if (studentSide) return;

            // Zbarví barvou označení buňky
            foreach (DataGridViewCell cell in ((DataGridView)sender).SelectedCells)
            {
                cell.Style.SelectionForeColor = SystemColors.HighlightText;
                if (cell.Style.BackColor == Colors.LightGreen)
                    cell.Style.SelectionBackColor = Colors.LightGreen;
                else if (cell.Style.BackColor == Colors.LightRed)
                    cell.Style.SelectionBackColor = Colors.LightRed;
                else cell.Style.SelectionBackColor = SystemColors.Highlight;
            }

            if (listResult.CurrentRow == null || (((listResult.CurrentRow.Index + 1) % (testInfo.Words.Count + 1)) == 0 && listResult.CurrentRow.Index != 0))
                buttonSwitchAnswer.Enabled = false;
            else
                buttonSwitchAnswer.Enabled = true;

            if (listResult.CurrentRow != null) ButtonColourSwitcher();
        }

        /// <summary>
        /// Ignored on the student side, without a test, or with no current row.
        /// </summary>
        private void buttonSwitchAnswer_Click(object sender, EventArgs e)
        {
            if (testInfo == null || studentSide || listResult.CurrentRow == null) return;

            SwitchAnswer();
        }

        /// <summary>
        /// Provede opravu - pokud byla odpověď označena jako dobře, označí se jako špatně a naopak. Také upraví počet správných odpovědí
        /// </summary>
        void SwitchAnswer()
        {
            // Maps the current row back to a student and a word, assuming every block has
            // testInfo.Words.Count + 1 rows. With 3 words, row 5 gives who = floor(6/4) = 1 and
            // pos = 6 % 4 - 1 = 1, the second student's second word. The score cell then sits at 5
            // - 1 + 1 = 5.
            int pos;
            int who = (int)Math.Floor((double)(listResult.CurrentRow.Index+1) / (double)(testInfo.Words.Count + 1)); // na kterého žáka se kliklo
            pos = ((listResult.CurrentRow.Index + 1) % (testInfo.Words.Count + 1)) - 1; // určí pozici v rámci jednoho žáka (odečte 1 protože listResult.CurrentRow.Index+1 začíná na 1)
            // The result is looked up by the user object that users stores at block position who,
            // so users must keep the same order as the grid blocks.
            StudentResult n = results.Find(r => r.User == users[who]);
            n.Result.Words[pos].TeacherMarked = !n.Result.Words[pos].TeacherMarked;

            // Zamění
            if (listResult.CurrentRow.Cells[2].Style.BackColor == Colors.LightGreen)
            {
                // The current cell colour decides which way the flip goes, so the colour,
                // TeacherMarked and Index change together here.
                listResult.CurrentRow.Cells[2].Style.BackColor = Colors.LightRed;
                listResult.CurrentRow.Cells[2].Style.SelectionBackColor = Colors.LightRed;
                n.Index--;
            }
            else
            {
                listResult.CurrentRow.Cells[2].Style.BackColor = Colors.LightGreen;
                listResult.CurrentRow.Cells[2].Style.SelectionBackColor = Colors.LightGreen;
                n.Index++;
            }
            // Změní ve verzi pro učitele správný počet odpovědí (v názvu žáka)
            listResult.Rows[listResult.CurrentRow.Index - pos + 1].Cells[0].Value = n.Index.ToString() + "/" + n.Result.Words.Count.ToString();

            // Refreshes the button so it offers the opposite of the new verdict.
            ButtonColourSwitcher();
        }

        // Změní barvu a text tlačítka
        void ButtonColourSwitcher()
        {
            // Reads the verdict from the answer cell of the current row, and callers make sure
            // CurrentRow is not null. The button and the menu item offer the opposite action,
            // coloured as the result it would produce. An uncoloured cell only whitens the button
            // and leaves the texts unchanged.
            if (listResult.CurrentRow.Cells[2].Style.BackColor == Colors.LightGreen)
            {
                switchOK.Text = Texts.Localization.GetString("VOCAB_MARKINCORRECT", "Mark as incorrect");
                buttonSwitchAnswer.Text = Texts.Localization.GetString("VOCAB_MARKINCORRECT", "Mark as incorrect");
                buttonSwitchAnswer.BackColor = Colors.LightRed;
            }
            else if (listResult.CurrentRow.Cells[2].Style.BackColor == Colors.LightRed)
            {
                switchOK.Text = Texts.Localization.GetString("VOCAB_MARKCORRECT", "Mark as correct");
                buttonSwitchAnswer.Text = Texts.Localization.GetString("VOCAB_MARKCORRECT", "Mark as correct");
                buttonSwitchAnswer.BackColor = Colors.LightGreen;
            }
            else
                buttonSwitchAnswer.BackColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// A right-click on a word row enables the context menu and makes that row current, so the
        /// menu item acts on it; any other click disables the menu. HitTest returns -1 outside
        /// rows, and (-1 + 1) % n is 0, so such clicks also go to the else branch.
        /// </summary>
        void listResult_MouseDown(object sender, MouseEventArgs e)

        {
            int index = listResult.HitTest(e.X, e.Y).RowIndex; // -1 pokud nebyly zkliknuty na řádek

            if (e.Button == System.Windows.Forms.MouseButtons.Right && (((index + 1) % (testInfo.Words.Count + 1)) != 0))
            {
                listResultContextMenuStrip.Enabled = true;
                if (index >= 0)
                {
                    listResult.Rows[index].Selected = true;
                    listResult.CurrentCell = listResult[0, index];
                    ButtonColourSwitcher();
                }
            }
            else listResultContextMenuStrip.Enabled = false;
        }

        /// <summary>
        /// Applies the same flip as the button, on the row that listResult_MouseDown made current.
        /// </summary>
        void switchOK_Click(object sender, EventArgs e)
        {
            SwitchAnswer();
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The components container holds the countdown timer and the context menu, so disposing it
        /// frees both.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The End test button is wired to buttonClose_Click and the Close button to
        /// buttonClose_Click2; the grid starts hidden, read-only and with single full-row
        /// selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.groupBoxStudentList = new System.Windows.Forms.GroupBox();
            this.buttonEndTest = new System.Windows.Forms.Button();
            this.readyStudentsLabel = new System.Windows.Forms.Label();
            this.listResult = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.listResultContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.switchOK = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonShowResults = new System.Windows.Forms.Button();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.buttonSwitchAnswer = new System.Windows.Forms.Button();
            this.groupBoxStudentList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listResult)).BeginInit();
            this.listResultContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxStudentList
            // 
            this.groupBoxStudentList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxStudentList.Controls.Add(this.buttonEndTest);
            this.groupBoxStudentList.Controls.Add(this.readyStudentsLabel);
            this.groupBoxStudentList.Controls.Add(this.listResult);
            this.groupBoxStudentList.ForeColor = System.Drawing.Color.White;
            this.groupBoxStudentList.Location = new System.Drawing.Point(12, 12);
            this.groupBoxStudentList.Name = "groupBox1";
            this.groupBoxStudentList.Size = new System.Drawing.Size(697, 344);
            this.groupBoxStudentList.TabIndex = 4;
            this.groupBoxStudentList.TabStop = false;
            this.groupBoxStudentList.Text = "Results";
            // 
            // buttonEndTest
            // 
            this.buttonEndTest.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonEndTest.BackColor = System.Drawing.Color.White;
            this.buttonEndTest.ForeColor = System.Drawing.Color.Black;
            this.buttonEndTest.Location = new System.Drawing.Point(289, 157);
            this.buttonEndTest.Name = "buttonEndTest";
            this.buttonEndTest.Size = new System.Drawing.Size(123, 23);
            this.buttonEndTest.TabIndex = 9;
            this.buttonEndTest.Text = "End test";
            this.buttonEndTest.UseVisualStyleBackColor = false;
            this.buttonEndTest.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // readyStudentsLabel
            // 
            this.readyStudentsLabel.AutoSize = true;
            this.readyStudentsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.readyStudentsLabel.ForeColor = System.Drawing.Color.White;
            this.readyStudentsLabel.Location = new System.Drawing.Point(238, 129);
            this.readyStudentsLabel.Name = "labelWaiting";
            this.readyStudentsLabel.Size = new System.Drawing.Size(0, 25);
            this.readyStudentsLabel.TabIndex = 2;
            this.readyStudentsLabel.Visible = false;
            // 
            // listResult
            // 
            this.listResult.AllowUserToAddRows = false;
            this.listResult.AllowUserToDeleteRows = false;
            this.listResult.AllowUserToResizeRows = false;
            this.listResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listResult.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.listResult.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.listResult.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.listResult.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            this.listResult.ContextMenuStrip = this.listResultContextMenuStrip;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.listResult.DefaultCellStyle = dataGridViewCellStyle2;
            this.listResult.GridColor = System.Drawing.Color.White;
            this.listResult.Location = new System.Drawing.Point(6, 19);
            this.listResult.MultiSelect = false;
            this.listResult.Name = "listResult";
            this.listResult.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.listResult.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.listResult.RowHeadersVisible = false;
            this.listResult.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.listResult.ShowEditingIcon = false;
            this.listResult.Size = new System.Drawing.Size(684, 319);
            this.listResult.TabIndex = 1;
            this.listResult.Visible = false;
            this.listResult.SelectionChanged += new System.EventHandler(this.listResult_SelectionChanged);
            this.listResult.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listResult_MouseDown);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
            this.Column1.DefaultCellStyle = dataGridViewCellStyle4;
            this.Column1.FillWeight = 40F;
            this.Column1.HeaderText = "Student name";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.ForeColor = System.Drawing.Color.Black;
            this.Column2.DefaultCellStyle = dataGridViewCellStyle5;
            this.Column2.FillWeight = 30F;
            this.Column2.HeaderText = "Vocab";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle6.ForeColor = System.Drawing.Color.Black;
            this.Column3.DefaultCellStyle = dataGridViewCellStyle6;
            this.Column3.FillWeight = 30F;
            this.Column3.HeaderText = "Answer";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column4.FillWeight = 30F;
            this.Column4.HeaderText = "Correct";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // listResultContextMenuStrip
            // 
            this.listResultContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.switchOK});
            this.listResultContextMenuStrip.Name = "contextMenuStrip1";
            this.listResultContextMenuStrip.Size = new System.Drawing.Size(181, 26);
            // 
            // switchOK
            // 
            this.switchOK.Name = "toolStripMenuItem1";
            this.switchOK.Size = new System.Drawing.Size(180, 22);
            this.switchOK.Text = "toolStripMenuItem1";
            this.switchOK.Click += new System.EventHandler(this.switchOK_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.BackColor = System.Drawing.Color.White;
            this.buttonClose.ForeColor = System.Drawing.Color.Black;
            this.buttonClose.Location = new System.Drawing.Point(627, 362);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 5;
            this.buttonClose.Text = "End";
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click2);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.BackColor = System.Drawing.Color.White;
            this.buttonSave.ForeColor = System.Drawing.Color.Black;
            this.buttonSave.Location = new System.Drawing.Point(546, 362);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 6;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = false;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonShowResults
            // 
            this.buttonShowResults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonShowResults.BackColor = System.Drawing.Color.White;
            this.buttonShowResults.ForeColor = System.Drawing.Color.Black;
            this.buttonShowResults.Location = new System.Drawing.Point(12, 362);
            this.buttonShowResults.Name = "buttonShowResults";
            this.buttonShowResults.Size = new System.Drawing.Size(178, 23);
            this.buttonShowResults.TabIndex = 7;
            this.buttonShowResults.Text = "Share results";
            this.buttonShowResults.UseVisualStyleBackColor = false;
            this.buttonShowResults.Click += new System.EventHandler(this.buttonShowResults_Click);
            // 
            // buttonPrint
            // 
            this.buttonPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonPrint.BackColor = System.Drawing.Color.White;
            this.buttonPrint.ForeColor = System.Drawing.Color.Black;
            this.buttonPrint.Location = new System.Drawing.Point(465, 362);
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Size = new System.Drawing.Size(75, 23);
            this.buttonPrint.TabIndex = 8;
            this.buttonPrint.Text = "Print";
            this.buttonPrint.UseVisualStyleBackColor = false;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonSwitchAnswer
            // 
            this.buttonSwitchAnswer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSwitchAnswer.BackColor = System.Drawing.Color.LightGreen;
            this.buttonSwitchAnswer.ForeColor = System.Drawing.Color.Black;
            this.buttonSwitchAnswer.Location = new System.Drawing.Point(196, 362);
            this.buttonSwitchAnswer.Name = "buttonSwitchAnswer";
            this.buttonSwitchAnswer.Size = new System.Drawing.Size(113, 23);
            this.buttonSwitchAnswer.TabIndex = 9;
            this.buttonSwitchAnswer.Text = "Mark as correct";
            this.buttonSwitchAnswer.UseVisualStyleBackColor = false;
            this.buttonSwitchAnswer.Click += new System.EventHandler(this.buttonSwitchAnswer_Click);
            // 
            // ResultsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(35)))), ((int)(((byte)(39)))), ((int)(((byte)(43)))));
            this.ClientSize = new System.Drawing.Size(721, 416);
            this.ControlBox = false;
            this.Controls.Add(this.buttonSwitchAnswer);
            this.Controls.Add(this.buttonPrint);
            this.Controls.Add(this.buttonShowResults);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.groupBoxStudentList);
            this.ForeColor = System.Drawing.Color.White;
            this.MaximumSize = new System.Drawing.Size(1599, 1424);
            this.MinimumSize = new System.Drawing.Size(729, 424);
            this.Name = "ResultsForm";
            this.ShowIcon = false;
            this.Text = "Vocabulary test results";
            this.Load += new System.EventHandler(this.ResultsForm_Load);
            this.Shown += new System.EventHandler(this.ResultsForm_Shown);
            this.groupBoxStudentList.ResumeLayout(false);
            this.groupBoxStudentList.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listResult)).EndInit();
            this.listResultContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBoxStudentList;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonShowResults;
        private System.Windows.Forms.Button buttonPrint;
        /// <summary>
        /// Holds the per-student row blocks built by AddTestResult; SwitchAnswer maps row positions
        /// in this grid back to results and users.
        /// </summary>
        private System.Windows.Forms.DataGridView listResult;
        private System.Windows.Forms.Label readyStudentsLabel;
        private System.Windows.Forms.Button buttonEndTest;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.Button buttonSwitchAnswer;
        private System.Windows.Forms.ContextMenuStrip listResultContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem switchOK;

        #endregion

    }
}
