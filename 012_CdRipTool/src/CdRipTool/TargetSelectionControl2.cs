/*
 * A WinForms user control that gathers audio CD rip settings: which tracks to rip, the output
 * format, the target folder and a file name prefix. LoadTracks opens the drive through
 * CdRipNative, rebuilds the track panel with a Play link and a checked box for each track, then
 * closes the drive. The caller reads the choices back through the getter properties. Track boxes
 * and the Select All box update each other, and each side unhooks the other's handler while it
 * writes, so one change does not bounce back. The Localization setter must run before LoadTracks,
 * because LoadTracks reads the localization field for the Play link text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using StudentLocalization;
using System.Drawing;
using System.IO;
using NDxCdController;

namespace CdRipTool {
    public class TargetSelectionControl2 : UserControl {
        private char cdDrive;
        /// <summary>
        /// Stays -1 until LoadTracks runs. audioLink_Click passes it to CDDevice.ChangeDrive.
        /// </summary>
        private int cdDriveId = -1;
        private Localization localization;

        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBoxTargetSelections;
        private RadioButton radioButtonMP3;
        private RadioButton radioButtonWMA;
        private RadioButton radioButtonWAV;
        private RadioButton radioButtonMFF;
        private Label labelSaveFormat;
        private Button buttonBrowserFolder;
        private Label labelRipTargetFolderText;
        private Label labelSelectTracksToRip;
        private CheckBox checkBoxCreateBookmarks;
        private Label labelTrackPrefix;
        private TextBox textBoxPrefix;
        private CheckBox checkBoxSelectAllTracks;
        private CheckBox checkBoxRipToSingleFile;
        private Panel panelTracks;
        private Label labelRipTargetFolder;
        private ToolTip toolTip;

        /// <summary>
        /// Write-only. It updates the tooltip along with the label so that hovering shows the same
        /// path the label holds.
        /// </summary>
        public string TargetPath { set { labelRipTargetFolder.Text = value; toolTip.SetToolTip(labelRipTargetFolder, labelRipTargetFolder.Text); } }
        public bool MP3Support { set { radioButtonMP3.Enabled = value; } }

        /// <summary>
        /// The designer starts with MFF checked, so Unknown is returned only if every format button
        /// has been cleared.
        /// </summary>
        public RipFormat RipTargetFormat {
            get {
                if (radioButtonMFF.Checked)
                    return RipFormat.MFF;
                else if (radioButtonWAV.Checked)
                    return RipFormat.WAV;
                else if (radioButtonWMA.Checked)
                    return RipFormat.WMA;
                else if (radioButtonMP3.Checked)
                    return RipFormat.MP3;
                else
                    return RipFormat.Unknown;
            }
        }

        public bool RipToSingleFile { get { return checkBoxRipToSingleFile.Checked; } }
        public bool AutomaticBookmarks { get { return checkBoxCreateBookmarks.Checked; } }
        //Return path ending always in \
        public string RipFolder { get { if (labelRipTargetFolder.Text.EndsWith(Path.DirectorySeparatorChar.ToString())) return labelRipTargetFolder.Text; else return labelRipTargetFolder.Text + Path.DirectorySeparatorChar; } }
        public string RipFilePrefix { get { return textBoxPrefix.Text; } }

        //Return all tracks to rip as list.
        public List<int> TracksToRip {
            get {
                List<int> tList = new List<int>();

                foreach (Control c in panelTracks.Controls) {
                    // The exact type test skips the Play LinkLabels that share the panel. The
                    // checkbox Tag holds the zero-based index, so checking "Track 1" and "Track 3"
                    // returns [0, 2].
                    if (c.GetType().Equals(typeof(CheckBox))) {
                        CheckBox cb = (CheckBox)c;
                        if (cb.Checked)
                            tList.Add((int)cb.Tag);
                    }

                }

                return tList;
            }
        }

        public Localization Localization {
            set {
                localization = value;

                groupBoxTargetSelections.Text = localization.GetString("CDRIP_TARGETAUDIOCD_GROUPBOX_TARGETSELECTIONS", "Target Selections");
                labelSelectTracksToRip.Text = localization.GetString("CDRIP_TARGETAUDIOCD_LABEL_SELECTTRACKSTORIP", "Select track(s) to rip");
                checkBoxSelectAllTracks.Text = localization.GetString("MenuEditSelectAll", "Select All");
                labelRipTargetFolderText.Text = localization.GetString("CDRIP_TARGETAUDIOCD_LABEL_TARGET_FOLDER", "Target Folder");
                buttonBrowserFolder.Text = localization.GetString("homeworkBrowseButton", "Browse");
                labelTrackPrefix.Text = localization.GetString("CDRIP_TARGETAUDIOCD_TRACK_PREFIX", "Track prefix");
                labelSaveFormat.Text =  localization.GetString("CDRIP_TARGETAUDIOCD_SAVE_FORMAT", "Save format");
                checkBoxRipToSingleFile.Text = localization.GetString("CDRIP_TARGETAUDIOCD_RIPTOSINGLE", "Rip to single file");
                checkBoxCreateBookmarks.Text = localization.GetString("CDRIP_TARGETAUDIOCD_AUTOMATICBOOKMARKS", "Automatic track bookmarks");
            }
        }

        public TargetSelectionControl2() {
            InitializeComponent();
            // Replaces the designer's "C:\" with the user's Personal folder. This path may lack a
            // trailing separator, and RipFolder adds it.
            labelRipTargetFolder.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            toolTip.SetToolTip(labelRipTargetFolder, labelRipTargetFolder.Text);
        }

        public void LoadTracks(int driveId, char driveLetter) {
            cdDrive = driveLetter;
            cdDriveId = driveId;

            // The drive is open only while the track count is read. It is closed again at the end
            // of this method.
            CdRipNative.Open(driveLetter);
            // Disposes in reverse order because disposing a child removes it from the collection,
            // and a forward loop would skip entries.
            for (int c = panelTracks.Controls.Count - 1; c >= 0; c--)
                panelTracks.Controls[c].Dispose();
            panelTracks.Controls.Clear();

            for (int i = 0; i < CdRipNative.GetNumAudioTracks(); i++) {
                // Create play link
                LinkLabel audioLink = new LinkLabel();
                audioLink.AutoSize = true;
                audioLink.Text = localization.GetString("CDRIP_TARGETAUDIOCD_PLAY", "Play");
                // Each track takes a 20-pixel row. For index 2, the link sits at (0, 40) and the
                // checkbox at (50, 40).
                audioLink.Location = new System.Drawing.Point(0, i * 20);
                // One-based track number used for playback. The checkbox Tag below is zero-based
                // instead.
                audioLink.Tag = i + 1;
                audioLink.LinkColor = Color.FromArgb(62, 161, 225);
                audioLink.ActiveLinkColor = Color.FromArgb(162, 221, 255);
                audioLink.BackColor = Color.Transparent;
                audioLink.Click += new EventHandler(audioLink_Click);

                CheckBox trackCheck = new CheckBox();
                trackCheck.AutoSize = true;
                trackCheck.Text = "Track " + (i + 1);
                trackCheck.Location = new System.Drawing.Point(50, i * 20);
                // All tracks start checked to match the Select All box, which the designer also
                // checks.
                trackCheck.Checked = true;
                trackCheck.CheckedChanged += new EventHandler(trackCheck_CheckedChanged);
                trackCheck.Tag = i;

                panelTracks.Controls.Add(audioLink);
                panelTracks.Controls.Add(trackCheck);
            }

            CdRipNative.Close();
        }

        /// <summary>
        /// Sets Select All to true only if no track box is unchecked. The handler is detached while
        /// writing, because otherwise clearing Select All would run UncheckAllTracks and untick
        /// every track.
        /// </summary>
        void trackCheck_CheckedChanged(object sender, EventArgs e) {
            foreach (Control c in panelTracks.Controls) {
                if (c.GetType().Equals(typeof(CheckBox))) {
                    CheckBox cb = (CheckBox)c;
                    if (cb.Checked == false) {
                        checkBoxSelectAllTracks.CheckedChanged -= new EventHandler(checkBoxSelectAllTracks_CheckedChanged);
                        checkBoxSelectAllTracks.Checked = false;
                        checkBoxSelectAllTracks.CheckedChanged += new EventHandler(checkBoxSelectAllTracks_CheckedChanged);

                        return;
                    }
                }
            }

            checkBoxSelectAllTracks.CheckedChanged -= new EventHandler(checkBoxSelectAllTracks_CheckedChanged);
            checkBoxSelectAllTracks.Checked = true;
            checkBoxSelectAllTracks.CheckedChanged += new EventHandler(checkBoxSelectAllTracks_CheckedChanged);
        }

        /// <summary>
        /// Plays the one-based track from the link's Tag on the drive id saved by LoadTracks.
        /// ShowDialog blocks until the player dialog closes, and only then is playback stopped and
        /// the device disposed.
        /// </summary>
        void audioLink_Click(object sender, EventArgs e) {
            LinkLabel park = (LinkLabel)sender;
            int track = (int)park.Tag;

            NDxCdController.CDDevice cd = new CDDevice();
            cd.ChangeDrive(cdDriveId);
            cd.CurrentTrack = track;
            cd.Play();

            TrackPlayerDialog p = new TrackPlayerDialog(track, cd.TrackDurationMs);
            p.SetLocalization(this.localization);
            p.ShowDialog(this);
            p.Close();
            p.Dispose();

            cd.Stop();
            cd.Dispose();
        }

        /// <summary>
        /// Bookmarks can be chosen only when MFF is the selected format.
        /// </summary>
        private void radioButtonMFF_CheckedChanged(object sender, EventArgs e) {
            if (radioButtonMFF.Checked)
                checkBoxCreateBookmarks.Enabled = true;
            else
                checkBoxCreateBookmarks.Enabled = false;

            RadioButtonStateChanged();
        }

        private void radioButtonWAV_CheckedChanged(object sender, EventArgs e) {
            RadioButtonStateChanged();
        }

        private void radioButtonWMA_CheckedChanged(object sender, EventArgs e) {
            RadioButtonStateChanged();
        }

        private void radioButtonMP3_CheckedChanged(object sender, EventArgs e) {
            RadioButtonStateChanged();
        }

        /// <summary>
        /// MFF forces Rip to single file on and locks it. Other formats unlock the box but keep its
        /// current state, so switching from MFF to WAV leaves it checked but editable.
        /// </summary>
        private void RadioButtonStateChanged() {
            if (radioButtonMFF.Checked) {
                checkBoxRipToSingleFile.Enabled = false;
                checkBoxRipToSingleFile.Checked = true;
            } else
                checkBoxRipToSingleFile.Enabled = true;
        }

        private void checkBoxSelectAllTracks_CheckedChanged(object sender, EventArgs e) {
            if (checkBoxSelectAllTracks.Checked) {
                CheckAllTracks();
            } else
                UncheckAllTracks();
        }

        private void CheckAllTracks() {
            foreach (Control c in panelTracks.Controls) {
                if (c.GetType().Equals(typeof(CheckBox))) {
                    CheckBox cb = (CheckBox)c;
                    // Detached so that each box change does not rerun trackCheck_CheckedChanged,
                    // which would scan the whole panel and rewrite Select All.
                    cb.CheckedChanged -= new EventHandler(trackCheck_CheckedChanged);
                    cb.Checked = true;
                    cb.CheckedChanged += new EventHandler(trackCheck_CheckedChanged);
                }
            }
        }

        private void UncheckAllTracks() {
            foreach (Control c in panelTracks.Controls) {
                if (c.GetType().Equals(typeof(CheckBox))) {
                    CheckBox cb = (CheckBox)c;
                    // Detached for the same reason as in CheckAllTracks.
                    cb.CheckedChanged -= new EventHandler(trackCheck_CheckedChanged);
                    cb.Checked = false;
                    cb.CheckedChanged += new EventHandler(trackCheck_CheckedChanged);
                }
            }
        }

        private void labelRipTargetFolderButton_Click(object sender, EventArgs e) {
            //Open select folder dialog
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = true;
            // The dialog always opens at the Personal folder, not at the folder currently chosen.
            dlg.SelectedPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            DialogResult res = dlg.ShowDialog(this);
            // Cancelling leaves the current target folder as it was.
            if (res != DialogResult.OK) {
                dlg.Dispose();
                return;
            }

            // For example, "D:\Rips" becomes "D:\Rips\", while a drive root such as "D:\" already
            // ends in the separator.
            if (!dlg.SelectedPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                dlg.SelectedPath = dlg.SelectedPath + Path.DirectorySeparatorChar;

            labelRipTargetFolder.Text = dlg.SelectedPath;
            toolTip.SetToolTip(labelRipTargetFolder, labelRipTargetFolder.Text);
            dlg.Dispose();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                // components holds the ToolTip. The dynamically created track controls are
                // children of panelTracks and are released with the control tree by base.Dispose.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the initial state: MFF checked, and Rip to single file checked and disabled. This
        /// matches what RadioButtonStateChanged would produce for MFF, because the MFF handler is
        /// attached only after Checked is set and so does not run here.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.groupBoxTargetSelections = new System.Windows.Forms.GroupBox();
            this.panelTracks = new System.Windows.Forms.Panel();
            this.checkBoxRipToSingleFile = new System.Windows.Forms.CheckBox();
            this.checkBoxSelectAllTracks = new System.Windows.Forms.CheckBox();
            this.checkBoxCreateBookmarks = new System.Windows.Forms.CheckBox();
            this.labelTrackPrefix = new System.Windows.Forms.Label();
            this.textBoxPrefix = new System.Windows.Forms.TextBox();
            this.labelSelectTracksToRip = new System.Windows.Forms.Label();
            this.radioButtonMP3 = new System.Windows.Forms.RadioButton();
            this.radioButtonWMA = new System.Windows.Forms.RadioButton();
            this.radioButtonWAV = new System.Windows.Forms.RadioButton();
            this.radioButtonMFF = new System.Windows.Forms.RadioButton();
            this.labelSaveFormat = new System.Windows.Forms.Label();
            this.buttonBrowserFolder = new System.Windows.Forms.Button();
            this.labelRipTargetFolder = new System.Windows.Forms.Label();
            this.labelRipTargetFolderText = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxTargetSelections.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxTargetSelections
            // 
            this.groupBoxTargetSelections.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxTargetSelections.Controls.Add(this.panelTracks);
            this.groupBoxTargetSelections.Controls.Add(this.checkBoxRipToSingleFile);
            this.groupBoxTargetSelections.Controls.Add(this.checkBoxSelectAllTracks);
            this.groupBoxTargetSelections.Controls.Add(this.checkBoxCreateBookmarks);
            this.groupBoxTargetSelections.Controls.Add(this.labelTrackPrefix);
            this.groupBoxTargetSelections.Controls.Add(this.textBoxPrefix);
            this.groupBoxTargetSelections.Controls.Add(this.labelSelectTracksToRip);
            this.groupBoxTargetSelections.Controls.Add(this.radioButtonMP3);
            this.groupBoxTargetSelections.Controls.Add(this.radioButtonWMA);
            this.groupBoxTargetSelections.Controls.Add(this.radioButtonWAV);
            this.groupBoxTargetSelections.Controls.Add(this.radioButtonMFF);
            this.groupBoxTargetSelections.Controls.Add(this.labelSaveFormat);
            this.groupBoxTargetSelections.Controls.Add(this.buttonBrowserFolder);
            this.groupBoxTargetSelections.Controls.Add(this.labelRipTargetFolder);
            this.groupBoxTargetSelections.Controls.Add(this.labelRipTargetFolderText);
            this.groupBoxTargetSelections.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.groupBoxTargetSelections.Location = new System.Drawing.Point(3, 3);
            this.groupBoxTargetSelections.Name = "groupBoxTargetSelections";
            this.groupBoxTargetSelections.Size = new System.Drawing.Size(340, 479);
            this.groupBoxTargetSelections.TabIndex = 14;
            this.groupBoxTargetSelections.TabStop = false;
            this.groupBoxTargetSelections.Text = "Target Selections";
            // 
            // panelTracks
            // 
            this.panelTracks.AutoScroll = true;
            this.panelTracks.Location = new System.Drawing.Point(7, 33);
            this.panelTracks.Name = "panelTracks";
            this.panelTracks.Size = new System.Drawing.Size(327, 136);
            this.panelTracks.TabIndex = 45;
            // 
            // checkBoxRipToSingleFile
            // 
            this.checkBoxRipToSingleFile.AutoSize = true;
            this.checkBoxRipToSingleFile.Checked = true;
            this.checkBoxRipToSingleFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRipToSingleFile.Enabled = false;
            this.checkBoxRipToSingleFile.Location = new System.Drawing.Point(8, 437);
            this.checkBoxRipToSingleFile.Name = "checkBoxRipToSingleFile";
            this.checkBoxRipToSingleFile.Size = new System.Drawing.Size(100, 17);
            this.checkBoxRipToSingleFile.TabIndex = 44;
            this.checkBoxRipToSingleFile.Text = "Rip to single file";
            this.checkBoxRipToSingleFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxSelectAllTracks
            // 
            this.checkBoxSelectAllTracks.AutoSize = true;
            this.checkBoxSelectAllTracks.Checked = true;
            this.checkBoxSelectAllTracks.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSelectAllTracks.Location = new System.Drawing.Point(57, 175);
            this.checkBoxSelectAllTracks.Name = "checkBoxSelectAllTracks";
            this.checkBoxSelectAllTracks.Size = new System.Drawing.Size(70, 17);
            this.checkBoxSelectAllTracks.TabIndex = 43;
            this.checkBoxSelectAllTracks.Text = "Select All";
            this.checkBoxSelectAllTracks.UseVisualStyleBackColor = true;
            this.checkBoxSelectAllTracks.CheckedChanged += new System.EventHandler(this.checkBoxSelectAllTracks_CheckedChanged);
            // 
            // checkBoxCreateBookmarks
            // 
            this.checkBoxCreateBookmarks.AutoSize = true;
            this.checkBoxCreateBookmarks.Checked = true;
            this.checkBoxCreateBookmarks.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCreateBookmarks.Location = new System.Drawing.Point(9, 457);
            this.checkBoxCreateBookmarks.Name = "checkBoxCreateBookmarks";
            this.checkBoxCreateBookmarks.Size = new System.Drawing.Size(128, 17);
            this.checkBoxCreateBookmarks.TabIndex = 30;
            this.checkBoxCreateBookmarks.Text = "Automatic bookmarks";
            this.checkBoxCreateBookmarks.UseVisualStyleBackColor = true;
            // 
            // labelTrackPrefix
            // 
            this.labelTrackPrefix.AutoSize = true;
            this.labelTrackPrefix.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelTrackPrefix.Location = new System.Drawing.Point(5, 271);
            this.labelTrackPrefix.Name = "labelTrackPrefix";
            this.labelTrackPrefix.Size = new System.Drawing.Size(63, 13);
            this.labelTrackPrefix.TabIndex = 29;
            this.labelTrackPrefix.Text = "Track prefix";
            // 
            // textBoxPrefix
            // 
            this.textBoxPrefix.Location = new System.Drawing.Point(8, 287);
            this.textBoxPrefix.Name = "textBoxPrefix";
            this.textBoxPrefix.Size = new System.Drawing.Size(326, 20);
            this.textBoxPrefix.TabIndex = 28;
            // 
            // labelSelectTracksToRip
            // 
            this.labelSelectTracksToRip.AutoSize = true;
            this.labelSelectTracksToRip.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelSelectTracksToRip.Location = new System.Drawing.Point(6, 16);
            this.labelSelectTracksToRip.Name = "labelSelectTracksToRip";
            this.labelSelectTracksToRip.Size = new System.Drawing.Size(95, 13);
            this.labelSelectTracksToRip.TabIndex = 21;
            this.labelSelectTracksToRip.Text = "Select tracks to rip";
            // 
            // radioButtonMP3
            // 
            this.radioButtonMP3.AutoSize = true;
            this.radioButtonMP3.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.radioButtonMP3.Location = new System.Drawing.Point(9, 405);
            this.radioButtonMP3.Name = "radioButtonMP3";
            this.radioButtonMP3.Size = new System.Drawing.Size(47, 17);
            this.radioButtonMP3.TabIndex = 13;
            this.radioButtonMP3.Text = "MP3";
            this.radioButtonMP3.UseVisualStyleBackColor = true;
            this.radioButtonMP3.CheckedChanged += new System.EventHandler(this.radioButtonMP3_CheckedChanged);
            // 
            // radioButtonWMA
            // 
            this.radioButtonWMA.AutoSize = true;
            this.radioButtonWMA.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.radioButtonWMA.Location = new System.Drawing.Point(9, 382);
            this.radioButtonWMA.Name = "radioButtonWMA";
            this.radioButtonWMA.Size = new System.Drawing.Size(52, 17);
            this.radioButtonWMA.TabIndex = 12;
            this.radioButtonWMA.Text = "WMA";
            this.radioButtonWMA.UseVisualStyleBackColor = true;
            this.radioButtonWMA.CheckedChanged += new System.EventHandler(this.radioButtonWMA_CheckedChanged);
            // 
            // radioButtonWAV
            // 
            this.radioButtonWAV.AutoSize = true;
            this.radioButtonWAV.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.radioButtonWAV.Location = new System.Drawing.Point(9, 359);
            this.radioButtonWAV.Name = "radioButtonWAV";
            this.radioButtonWAV.Size = new System.Drawing.Size(50, 17);
            this.radioButtonWAV.TabIndex = 11;
            this.radioButtonWAV.Text = "WAV";
            this.radioButtonWAV.UseVisualStyleBackColor = true;
            this.radioButtonWAV.CheckedChanged += new System.EventHandler(this.radioButtonWAV_CheckedChanged);
            // 
            // radioButtonMFF
            // 
            this.radioButtonMFF.AutoSize = true;
            this.radioButtonMFF.Checked = true;
            this.radioButtonMFF.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.radioButtonMFF.Location = new System.Drawing.Point(9, 336);
            this.radioButtonMFF.Name = "radioButtonMFF";
            this.radioButtonMFF.Size = new System.Drawing.Size(46, 17);
            this.radioButtonMFF.TabIndex = 4;
            this.radioButtonMFF.TabStop = true;
            this.radioButtonMFF.Text = "MFF";
            this.radioButtonMFF.UseVisualStyleBackColor = true;
            this.radioButtonMFF.CheckedChanged += new System.EventHandler(this.radioButtonMFF_CheckedChanged);
            // 
            // labelSaveFormat
            // 
            this.labelSaveFormat.AutoSize = true;
            this.labelSaveFormat.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelSaveFormat.Location = new System.Drawing.Point(5, 320);
            this.labelSaveFormat.Name = "labelSaveFormat";
            this.labelSaveFormat.Size = new System.Drawing.Size(64, 13);
            this.labelSaveFormat.TabIndex = 4;
            this.labelSaveFormat.Text = "Save format";
            // 
            // buttonBrowserFolder
            // 
            this.buttonBrowserFolder.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonBrowserFolder.ForeColor = System.Drawing.Color.Black;
            this.buttonBrowserFolder.Location = new System.Drawing.Point(5, 237);
            this.buttonBrowserFolder.Name = "buttonBrowserFolder";
            this.buttonBrowserFolder.Size = new System.Drawing.Size(81, 24);
            this.buttonBrowserFolder.TabIndex = 10;
            this.buttonBrowserFolder.Text = "Browse...";
            this.buttonBrowserFolder.UseVisualStyleBackColor = false;
            this.buttonBrowserFolder.Click += new System.EventHandler(this.labelRipTargetFolderButton_Click);
            // 
            // labelRipTargetFolder
            // 
            this.labelRipTargetFolder.AutoSize = true;
            this.labelRipTargetFolder.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelRipTargetFolder.Location = new System.Drawing.Point(6, 221);
            this.labelRipTargetFolder.Name = "labelRipTargetFolder";
            this.labelRipTargetFolder.Size = new System.Drawing.Size(22, 13);
            this.labelRipTargetFolder.TabIndex = 9;
            this.labelRipTargetFolder.Text = "C:\\";
            // 
            // labelRipTargetFolderText
            // 
            this.labelRipTargetFolderText.AutoSize = true;
            this.labelRipTargetFolderText.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelRipTargetFolderText.Location = new System.Drawing.Point(5, 208);
            this.labelRipTargetFolderText.Name = "labelRipTargetFolderText";
            this.labelRipTargetFolderText.Size = new System.Drawing.Size(70, 13);
            this.labelRipTargetFolderText.TabIndex = 9;
            this.labelRipTargetFolderText.Text = "Target Folder";
            // 
            // TargetSelectionControl2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(35, 39, 43);
            this.Controls.Add(this.groupBoxTargetSelections);
            this.Name = "TargetSelectionForAudioCD";
            this.Size = new System.Drawing.Size(346, 489);
            this.groupBoxTargetSelections.ResumeLayout(false);
            this.groupBoxTargetSelections.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
