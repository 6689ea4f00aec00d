using System;
using System.Drawing;
using System.Windows.Forms;
using StudentLocalization;

namespace CdRipTool {
    /// <summary>
    /// Shown while a CD track plays: the track, the time played of its duration and a Stop button. It closes itself
    /// when the track's time is over.
    /// </summary>
    public class TrackPlayerDialog : Form {
        private int track;
        private int durationMs;
        private DateTime started;

        private System.ComponentModel.IContainer components = null;
        private Label labelTrack;
        private Label labelTime;
        private ProgressBar progressBarPlayed;
        private Button buttonStop;
        private Timer timer;

        public TrackPlayerDialog(int track, int durationMs) {
            InitializeComponent();
            this.track = track;
            this.durationMs = durationMs;
            labelTrack.Text = "Track " + track;
            progressBarPlayed.Maximum = Math.Max(durationMs, 1);
            started = DateTime.Now;
            timer.Start();
        }

        public void SetLocalization(Localization localization) {
            Text = localization.GetString("CDRIP_TARGETAUDIOCD_PLAY", "Play");
            labelTrack.Text = localization.GetString("CDRIP_TRACKPLAYER_TRACK", "Track") + " " + track;
            buttonStop.Text = localization.GetString("CDRIP_TRACKPLAYER_STOP", "Stop");
        }

        private static string Time(int ms) {
            return (ms / 60000) + ":" + (ms / 1000 % 60).ToString("00");
        }

        private void timer_Tick(object sender, EventArgs e) {
            int played = (int)(DateTime.Now - started).TotalMilliseconds;
            progressBarPlayed.Value = Math.Min(played, progressBarPlayed.Maximum);
            labelTime.Text = Time(Math.Min(played, durationMs)) + " / " + Time(durationMs);
            if (played >= durationMs) {
                timer.Stop();
                Close();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.labelTrack = new System.Windows.Forms.Label();
            this.labelTime = new System.Windows.Forms.Label();
            this.progressBarPlayed = new System.Windows.Forms.ProgressBar();
            this.buttonStop = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelTrack
            // 
            this.labelTrack.AutoSize = true;
            this.labelTrack.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelTrack.Location = new System.Drawing.Point(9, 12);
            this.labelTrack.Name = "labelTrack";
            this.labelTrack.TabIndex = 0;
            // 
            // labelTime
            // 
            this.labelTime.AutoSize = true;
            this.labelTime.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelTime.Location = new System.Drawing.Point(180, 12);
            this.labelTime.Name = "labelTime";
            this.labelTime.TabIndex = 1;
            // 
            // progressBarPlayed
            // 
            this.progressBarPlayed.Location = new System.Drawing.Point(12, 36);
            this.progressBarPlayed.Name = "progressBarPlayed";
            this.progressBarPlayed.Size = new System.Drawing.Size(246, 16);
            this.progressBarPlayed.TabIndex = 2;
            // 
            // buttonStop
            // 
            this.buttonStop.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonStop.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonStop.ForeColor = System.Drawing.Color.Black;
            this.buttonStop.Location = new System.Drawing.Point(177, 62);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(81, 24);
            this.buttonStop.TabIndex = 3;
            this.buttonStop.Text = "Stop";
            this.buttonStop.UseVisualStyleBackColor = false;
            // 
            // timer
            // 
            this.timer.Interval = 100;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // TrackPlayerDialog
            // 
            this.AcceptButton = this.buttonStop;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(35, 39, 43);
            this.CancelButton = this.buttonStop;
            this.ClientSize = new System.Drawing.Size(270, 96);
            this.Controls.Add(this.labelTrack);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.progressBarPlayed);
            this.Controls.Add(this.buttonStop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrackPlayerDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Play";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
