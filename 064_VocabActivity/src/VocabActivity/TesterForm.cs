using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VocabActivity.Common;

namespace VocabActivity
{
	/// <summary>
	/// The student's test: the instructions and each word with a box for its answer. Closing the
	/// form (Hand in, or the test's time running out) hands the answers in.
	/// </summary>
	public class TesterForm : Form
	{
		private TestInfo info;
		private DateTime finish;
		private Label labelInstructions = new Label();
		private Label labelTime = new Label();
		private DataGridView listWords = new DataGridView();
		private Button buttonHandIn = new Button();
		private Timer timer = new Timer();

		public TesterForm()
		{
			ClientSize = new Size(420, 380);
			BackColor = Colors.DarkGrey;
			ForeColor = Color.White;
			labelInstructions.SetBounds(10, 10, 400, 50);
			labelTime.SetBounds(10, 345, 250, 20);
			listWords.SetBounds(10, 65, 400, 270);
			listWords.AllowUserToAddRows = false;
			listWords.AllowUserToDeleteRows = false;
			listWords.RowHeadersVisible = false;
			listWords.ForeColor = Color.Black;
			listWords.Columns.Add("Vocab", Texts.Localization.GetString("VOCAB_WORD", "Word"));
			listWords.Columns.Add("Answer", Texts.Localization.GetString("VOCAB_ANSWER", "Answer"));
			listWords.Columns[0].ReadOnly = true;
			listWords.Columns[0].Width = 180;
			listWords.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			buttonHandIn.SetBounds(300, 343, 110, 25);
			buttonHandIn.BackColor = Color.White;
			buttonHandIn.ForeColor = Color.Black;
			buttonHandIn.Text = Texts.Localization.GetString("VOCAB_HANDIN", "Hand in");
			buttonHandIn.Click += delegate { Close(); };
			timer.Interval = 1000;
			timer.Tick += new EventHandler(timer_Tick);
			Controls.AddRange(new Control[] { labelInstructions, labelTime, listWords, buttonHandIn });
		}

		public TestInfo Info
		{
			get { return info; }
		}

		public void SetTestInfo(TestInfo test)
		{
			info = test;
			Text = test.Name;
			labelInstructions.Text = test.Instructions;
			listWords.Rows.Clear();
			foreach (TestEntry word in test.Words)
				listWords.Rows.Add(word.Vocab, "");
			if (test.Time > TimeSpan.Zero)
			{
				finish = DateTime.Now + test.Time;
				timer_Tick(null, null);
				timer.Start();
			}
		}

		void timer_Tick(object sender, EventArgs e)
		{
			TimeSpan rem = finish - DateTime.Now;
			if (rem <= TimeSpan.Zero)
			{
				timer.Stop();
				Close();
				return;
			}
			labelTime.Text = string.Format(Texts.Localization.GetString("VOCAB_TIME_LEFT", "{0}min {1}sec left"), (int)rem.TotalMinutes, rem.Seconds);
		}

		/// <summary>The test's words with the student's answers.</summary>
		public TestResult GetTestResult()
		{
			listWords.EndEdit();
			TestResult result = new TestResult(info.Id);
			result.Words = new List<TestEntry>();
			for (int i = 0; i < info.Words.Count; i++)
			{
				TestEntry word = new TestEntry();
				word.id = info.Words[i].id;
				word.Vocab = info.Words[i].Vocab;
				word.Answers = info.Words[i].Answers;
				word.Answer = Convert.ToString(listWords.Rows[i].Cells[1].Value).Trim();
				result.Words.Add(word);
			}
			return result;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			timer.Stop();
			base.OnFormClosed(e);
		}
	}
}
