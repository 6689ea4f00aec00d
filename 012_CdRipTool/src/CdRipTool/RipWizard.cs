using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MixerControl;
using NCommon;
using NDxShHelper;
using Pridelio.Speech;
using StudentLocalization;
using WIN32API.CORE.WinMM;

namespace CdRipTool {
    /// <summary>
    /// The tool's window. It steps from the source selection to the target selection of the audio CD, the loopback
    /// or the line-in, then rips the chosen tracks, or records the source, to the chosen files.
    /// </summary>
    public class RipWizard : Form {
        private Localization localization;
        private Mixer mixer;
        private WizardStep step;
        private Thread worker;
        private volatile bool recording;
        // The ripper calls these back while it runs: the fields keep them alive as long as the wizard.
        private CdRipNative.TrackProgressHandler progressHandler;
        private CdRipNative.TrackProgressHandler trackProgressHandler;
        private int[][] ripJobs;
        private int ripJob;
        private int ripPercent;

        private System.ComponentModel.IContainer components = null;
        private SourceSelectionControl sourceSelection;
        private TargetSelectionControl2 targetSelectionForAudioCD;
        private TargetSelectionControl targetSelectionForRecording;
        private ProgressBar progressBar;
        private Label labelStatus;
        private Button buttonBack;
        private Button buttonNext;
        private Button buttonCancel;

        public RipWizard() {
            InitializeComponent();

            localization = new Localization();
            localization.Init("StudyLocalization", Application.StartupPath);
            Text = localization.GetString("CDRIP_TITLE", "CD Ripper");
            buttonBack.Text = localization.GetString("CDRIP_WIZARD_BACK", "< Back");
            buttonCancel.Text = localization.GetString("CDRIP_WIZARD_CANCEL", "Cancel");
            sourceSelection.Localization = localization;
            targetSelectionForAudioCD.Localization = localization;
            targetSelectionForRecording.Localization = localization;

            // Loopback and line-in record from the devices bound to them in the sound settings.
            mixer = new Mixer();
            mixer.LoadConfiguration();
            sourceSelection.LineInSupport = mixer.GetAssociatedDevice(StudyAudioDevice.LineIn) != null;
            sourceSelection.LoopbackSupport = mixer.GetAssociatedDevice(StudyAudioDevice.Loopback) != null;
            CDxShHelper encoder = new CDxShHelper();
            bool mp3 = encoder.CheckMp3() == TError.ENoError;
            encoder.Dispose();
            targetSelectionForAudioCD.MP3Support = mp3;
            targetSelectionForRecording.MP3Support = mp3;

            progressHandler = new CdRipNative.TrackProgressHandler(OnProgress);
            trackProgressHandler = new CdRipNative.TrackProgressHandler(OnTrackProgress);
            ShowStep(WizardStep.SourceSelection);
        }

        private void ShowStep(WizardStep newStep) {
            step = newStep;
            sourceSelection.Visible = step == WizardStep.SourceSelection;
            targetSelectionForAudioCD.Visible = step == WizardStep.TargetSelectionForAudioCD;
            targetSelectionForRecording.Visible = step == WizardStep.TargetSelectionForLoopback || step == WizardStep.TargetSelectionForLineIn;
            buttonBack.Enabled = step != WizardStep.SourceSelection;
            if (step == WizardStep.SourceSelection)
                buttonNext.Text = localization.GetString("CDRIP_WIZARD_NEXT", "Next >");
            else if (step == WizardStep.TargetSelectionForAudioCD)
                buttonNext.Text = localization.GetString("CDRIP_WIZARD_RIP", "Rip");
            else
                buttonNext.Text = localization.GetString("CDRIP_WIZARD_RECORD", "Record");
            progressBar.Value = 0;
            labelStatus.Text = "";
        }

        private void buttonNext_Click(object sender, EventArgs e) {
            switch (step) {
                case WizardStep.SourceSelection:
                    if (sourceSelection.SourceSelection == SourceType.CDAudio) {
                        if (!sourceSelection.CDInserted) {
                            MessageBox.Show(this, localization.GetString("CDRIP_WIZARD_NOCD", "Insert an audio CD in the drive."), Text);
                            return;
                        }
                        targetSelectionForAudioCD.LoadTracks(sourceSelection.SelectedDriveId, sourceSelection.SelectedDrive);
                        ShowStep(WizardStep.TargetSelectionForAudioCD);
                    } else if (sourceSelection.SourceSelection == SourceType.InternetAudio)
                        ShowStep(WizardStep.TargetSelectionForLoopback);
                    else if (sourceSelection.SourceSelection == SourceType.LineIn)
                        ShowStep(WizardStep.TargetSelectionForLineIn);
                    break;
                case WizardStep.TargetSelectionForAudioCD:
                    StartRip();
                    break;
                default:
                    if (recording)
                        recording = false;
                    else
                        StartRecording();
                    break;
            }
        }

        private void buttonBack_Click(object sender, EventArgs e) {
            ShowStep(WizardStep.SourceSelection);
        }

        private void buttonCancel_Click(object sender, EventArgs e) {
            if (worker != null && worker.IsAlive) {
                recording = false;
                CdRipNative.StopExtractTrack();
            } else
                Close();
        }

        private void SetWorking(bool working) {
            buttonBack.Enabled = !working;
            buttonNext.Enabled = !working || recording;
            buttonCancel.Text = working ? localization.GetString("CDRIP_WIZARD_STOP", "Stop") : localization.GetString("CDRIP_WIZARD_CANCEL", "Cancel");
            if (recording)
                buttonNext.Text = localization.GetString("CDRIP_WIZARD_STOP", "Stop");
            else if (step != WizardStep.TargetSelectionForAudioCD)
                buttonNext.Text = localization.GetString("CDRIP_WIZARD_RECORD", "Record");
        }

        private void Finish(string status) {
            BeginInvoke(new MethodInvoker(delegate {
                SetWorking(false);
                labelStatus.Text = status;
            }));
        }

        private void StartRip() {
            List<int> tracks = targetSelectionForAudioCD.TracksToRip;
            if (tracks.Count == 0)
                return;
            RipFormat format = targetSelectionForAudioCD.RipTargetFormat;
            string prefix = targetSelectionForAudioCD.RipFilePrefix;
            string name = targetSelectionForAudioCD.RipFolder + (prefix.Length > 0 ? prefix : "Track");
            bool bookmarks = targetSelectionForAudioCD.AutomaticBookmarks;
            char drive = sourceSelection.SelectedDrive;

            // One file a track, or one file for all of them; an MFF holds the tracks' audio one a track.
            bool single = targetSelectionForAudioCD.RipToSingleFile && format != RipFormat.MFF;
            List<int[]> jobs = new List<int[]>();
            if (single)
                jobs.Add(tracks.ToArray());
            else
                foreach (int track in tracks)
                    jobs.Add(new int[] { track });
            ripJobs = jobs.ToArray();
            ripPercent = 0;
            progressBar.Value = 0;

            SetWorking(true);
            worker = new Thread(delegate() { Rip(drive, format, name, !single, bookmarks); });
            worker.IsBackground = true;
            worker.Start();
        }

        private void Rip(char drive, RipFormat format, string name, bool perTrack, bool bookmarks) {
            List<string> files = new List<string>();
            int error = 0;
            CdRipNative.SetProgressCallBack(progressHandler);
            CdRipNative.SetTrackProgressCallBack(trackProgressHandler);
            if (!CdRipNative.Open(drive)) {
                Finish(localization.GetString("CDRIP_WIZARD_NOCD", "Insert an audio CD in the drive."));
                return;
            }
            try {
                for (ripJob = 0; ripJob < ripJobs.Length && error == 0; ripJob++) {
                    string file = name + (perTrack ? (ripJobs[ripJob][0] + 1).ToString("00") : "") + ".WAV";
                    if (format != RipFormat.WAV)
                        file = Path.Combine(Path.GetTempPath(), Path.GetFileName(file));
                    files.Add(file);
                    error = CdRipNative.ExtractTracks(ripJobs[ripJob], ripJobs[ripJob].Length, file);
                }
            } finally {
                CdRipNative.Close();
            }
            if (error != 0) {
                Finish(localization.GetString("CDRIP_WIZARD_RIP_FAILED", "Ripping failed, error") + " " + error);
                return;
            }
            string status = format == RipFormat.WAV ? null : Encode(format, files, name, bookmarks);
            if (status != null) {
                Finish(status);
                return;
            }
            int count = 0;
            foreach (int[] job in ripJobs)
                count += job.Length;
            Finish(localization.GetString("CDRIP_WIZARD_RIP_DONE", "Tracks ripped:") + " " + count);
        }

        private void OnProgress(int sector, int sectors) {
            int percent = (int)((ripJob + (double)sector / Math.Max(sectors, 1)) * 100 / ripJobs.Length);
            if (percent == ripPercent)
                return;
            ripPercent = percent;
            BeginInvoke(new MethodInvoker(delegate { progressBar.Value = Math.Min(percent, 100); }));
        }

        private void OnTrackProgress(int track, int count) {
            int number = ripJobs[ripJob][track] + 1;
            BeginInvoke(new MethodInvoker(delegate { labelStatus.Text = localization.GetString("CDRIP_WIZARD_RIPPING", "Ripping track") + " " + number; }));
        }

        private void StartRecording() {
            AudioDevice device = mixer.GetAssociatedDevice(step == WizardStep.TargetSelectionForLineIn ? StudyAudioDevice.LineIn : StudyAudioDevice.Loopback);
            RipFormat format = targetSelectionForRecording.ripFormat;
            string target = targetSelectionForRecording.TargetFilename;

            recording = true;
            SetWorking(true);
            worker = new Thread(delegate() { Record(device.DeviceName, format, target); });
            worker.IsBackground = true;
            worker.Start();
        }

        // Records until Stop, or until the device has no more to give.
        private void Record(string device, RipFormat format, string target) {
            string file = format == RipFormat.WAV ? target : Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(target) + ".WAV");
            string recorded = localization.GetString("CDRIP_WIZARD_RECORDED", "Recorded");
            string status = null;
            try {
                using (WaveReader input = SoundDevices.OpenCapture(device))
                using (WaveWriter output = new WaveWriter(file, input.SampleRate, input.Channels, input.BitsPerSample, false)) {
                    byte[] buffer = new byte[Math.Max(input.BytesPerSecond / 10, 1)];
                    long bytes = 0;
                    int read;
                    while (recording && (read = input.Read(buffer, 0, buffer.Length)) > 0) {
                        output.Write(buffer, 0, read);
                        bytes += read;
                        long seconds = bytes / input.BytesPerSecond;
                        BeginInvoke(new MethodInvoker(delegate { labelStatus.Text = recorded + " " + (seconds / 60) + ":" + (seconds % 60).ToString("00"); }));
                    }
                }
                recording = false;
                if (format != RipFormat.WAV)
                    status = Encode(format, new List<string>(new string[] { file }), Path.ChangeExtension(target, null), false);
            } catch (Exception ex) {
                status = localization.GetString("CDRIP_WIZARD_RECORD_FAILED", "Recording failed:") + " " + ex.Message;
            }
            recording = false;
            Finish(status ?? recorded + ": " + target);
        }

        // Encodes the ripped or recorded WAV files: into one MFF lesson named after name, one audio track (and
        // bookmark) a file, or into a WMA or MP3 file each. The WAV files go. Gives the error, if any.
        private string Encode(RipFormat format, List<string> files, string name, bool bookmarks) {
            string failed = localization.GetString("CDRIP_WIZARD_ENCODE_FAILED", "Encoding failed:") + " ";
            try {
                if (format == RipFormat.MFF) {
                    Sentence[] sentences = new Sentence[files.Count];
                    TimeSpan start = TimeSpan.Zero;
                    for (int i = 0; i < files.Count; i++) {
                        sentences[i] = new Sentence();
                        sentences[i].Text = "";
                        sentences[i].FileName = files[i];
                        sentences[i].StartTime = start;
                        using (WaveReader wave = new WaveReader(files[i], false))
                            sentences[i].Duration = TimeSpan.FromMilliseconds(wave.Length * 1000.0 / wave.BytesPerSecond);
                        start += sentences[i].Duration;
                    }
                    MffBuilder builder = new MffBuilder(name + ".MFF", sentences);
                    builder.Bookmarks = bookmarks;
                    builder.Subtitles = false;
                    bool aborted = true;
                    builder.Completed += delegate(MffBuilder sender, MffBuilder.MffCompletedEventArgs args) { aborted = args.Aborted; };
                    try {
                        builder.Build();
                    } finally {
                        foreach (string file in files)
                            File.Delete(file);
                    }
                    return aborted ? failed + name + ".MFF" : null;
                }
                foreach (string file in files) {
                    string target = Path.Combine(Path.GetDirectoryName(name), Path.GetFileNameWithoutExtension(file) + "." + format);
                    CDxShHelper encoder = new CDxShHelper();
                    TError error = format == RipFormat.WMA ? encoder.GenerateWma(file, target) : encoder.GenerateMp3(file, target);
                    encoder.Dispose();
                    if (error != TError.ENoError)
                        return failed + target + " (" + error + ")";
                }
                return null;
            } catch (Exception ex) {
                return failed + ex.Message;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            recording = false;
            CdRipNative.StopExtractTrack();
            if (worker != null)
                worker.Join();
            mixer.Dispose();
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.sourceSelection = new CdRipTool.SourceSelectionControl();
            this.targetSelectionForAudioCD = new CdRipTool.TargetSelectionControl2();
            this.targetSelectionForRecording = new CdRipTool.TargetSelectionControl();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // sourceSelection
            // 
            this.sourceSelection.Location = new System.Drawing.Point(5, 5);
            this.sourceSelection.Name = "sourceSelection";
            this.sourceSelection.TabIndex = 0;
            // 
            // targetSelectionForAudioCD
            // 
            this.targetSelectionForAudioCD.Location = new System.Drawing.Point(5, 5);
            this.targetSelectionForAudioCD.Name = "targetSelectionForAudioCD";
            this.targetSelectionForAudioCD.TabIndex = 1;
            // 
            // targetSelectionForRecording
            // 
            this.targetSelectionForRecording.Location = new System.Drawing.Point(5, 5);
            this.targetSelectionForRecording.Name = "targetSelectionForRecording";
            this.targetSelectionForRecording.TabIndex = 2;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(8, 500);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(340, 16);
            this.progressBar.TabIndex = 3;
            // 
            // labelStatus
            // 
            this.labelStatus.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelStatus.Location = new System.Drawing.Point(6, 520);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(342, 26);
            this.labelStatus.TabIndex = 4;
            // 
            // buttonBack
            // 
            this.buttonBack.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonBack.ForeColor = System.Drawing.Color.Black;
            this.buttonBack.Location = new System.Drawing.Point(95, 552);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(81, 24);
            this.buttonBack.TabIndex = 5;
            this.buttonBack.UseVisualStyleBackColor = false;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonNext.ForeColor = System.Drawing.Color.Black;
            this.buttonNext.Location = new System.Drawing.Point(181, 552);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(81, 24);
            this.buttonNext.TabIndex = 6;
            this.buttonNext.UseVisualStyleBackColor = false;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonCancel.ForeColor = System.Drawing.Color.Black;
            this.buttonCancel.Location = new System.Drawing.Point(267, 552);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(81, 24);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // RipWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(35, 39, 43);
            this.ClientSize = new System.Drawing.Size(356, 584);
            this.Controls.Add(this.sourceSelection);
            this.Controls.Add(this.targetSelectionForAudioCD);
            this.Controls.Add(this.targetSelectionForRecording);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "RipWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
