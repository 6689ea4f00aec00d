/*
 * A Windows Forms user control for picking the source of a rip: audio CD, internet audio or
 * line-in, chosen by radio buttons. For audio CD, a combo box lists the drives that CdRipNative
 * reports, one CdDriveEntry each. The list is rebuilt on construction and on every CDDriveSelected
 * read, and it keeps the previous selection by drive letter. The Localization setter replaces the
 * designer texts and moves the combo box beside the Audio CD button.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using StudentLocalization;

namespace CdRipTool {
    public class SourceSelectionControl : UserControl {
        private Localization localization;

        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBoxSelectSource;
        private ComboBox comboBoxCDDrives;
        private Label labelSelectSourceInfo;
        private Label labelSelectSource;
        private RadioButton radioButtonAudioCD;
        private RadioButton radioButtonInternetAudio;
        private RadioButton radioButtonLineIn;

        /// <summary>
        /// Checks line-in, then internet audio, then audio CD, and returns Unknown when none of the
        /// three is checked.
        /// </summary>
        public SourceType SourceSelection {
            get {
                if (radioButtonLineIn.Checked)
                    return SourceType.LineIn;
                else if (radioButtonInternetAudio.Checked)
                    return SourceType.InternetAudio;
                else if (radioButtonAudioCD.Checked)
                    return SourceType.CDAudio;
                else
                    return SourceType.Unknown;
            }
        }

        /// <summary>
        /// True or False will enable or disable line-in source line
        /// </summary>
        public bool LineInSupport {set { radioButtonLineIn.Enabled = value; } }

        /// <summary>
        /// True or False will enable or disable internet audio source line
        /// </summary>
        public bool LoopbackSupport {set { radioButtonInternetAudio.Enabled = value; } }

        /// <summary>
        /// Each read queries the native drive list again and rebuilds the combo, so this getter has
        /// side effects and may change the selection.
        /// </summary>
        public bool CDDriveSelected { get {
                LoadDriveCombo();
                return (comboBoxCDDrives.Items.Count > 0); } }

        /// <summary>
        /// The drive list is refreshed first, so the letter passed to IsCDReady comes from the
        /// current drive list.
        /// </summary>
        public bool CDInserted { get { if (!this.CDDriveSelected) return false;
                                       if (!CDSelectionDone) return false;
                                       return CdRipNative.IsCDReady(((CdDriveEntry)comboBoxCDDrives.SelectedItem).Letter);
                                    }}

        public bool CDSelectionDone { get { return (comboBoxCDDrives.SelectedIndex > -1); } }

        /// <summary>
        /// Throws when nothing is selected, because SelectedItem is then null; check
        /// CDSelectionDone first.
        /// </summary>
        public char SelectedDrive { get { return ((CdDriveEntry)comboBoxCDDrives.SelectedItem).Letter; } }

        private delegate char LetterGetter();

        /// <summary>
        /// When called from a thread other than the UI thread, the call is marshalled through
        /// Invoke, and the boxed char it returns is unboxed.
        /// </summary>
        public char GetSelectedDriveLetter() {
            if (InvokeRequired)
                return (char)Invoke(new LetterGetter(GetSelectedDriveLetter));

            return ((CdDriveEntry)comboBoxCDDrives.SelectedItem).Letter;
        }

        public int SelectedDriveId { get { return  ((CdDriveEntry)comboBoxCDDrives.SelectedItem).Id; } }

        public Localization Localization {
            set {
                localization = value;

                groupBoxSelectSource.Text = localization.GetString("CDRIP_SOURCESELECTIONCONTROL_SOURCE_SELECTION_GROUPBOX", "Source Selection");
                labelSelectSourceInfo.Text = localization.GetString("CDRIP_SOURCESELECTIONCONTROL_INFO", "Select source for the ripping operation");
                labelSelectSource.Text = localization.GetString("CDRIP_SOURCESELECTIONCONTROL_SELECT_SOURCE", "Select source");

                radioButtonAudioCD.Text = localization.GetString("CDRIP_SOURCESELECTIONCONTROL_AUDIOCD", "Audio CD");
                radioButtonInternetAudio.Text = localization.GetString("CDRIP_SOURCESELECTIONCONTROL_INTERNET_AUDIO", "Internet Audio");
                radioButtonLineIn.Text = localization.GetString("CDRIP_SOURCESELECTIONCONTROL_LINEIN", "Line-in");

                // The AutoSize button's width follows its new text, so the combo box is moved 10
                // pixels past its right edge. For example, a button at X 9 that grows to 100 wide
                // gets the combo box at X 119.
                comboBoxCDDrives.Location = new System.Drawing.Point(radioButtonAudioCD.Right + 10, comboBoxCDDrives.Top);
            }
        }

        public SourceSelectionControl() {
            InitializeComponent();
            // Clears the empty placeholder item the designer adds, so every item the other members
            // cast is a CdDriveEntry.
            LoadDriveCombo();
        }

        /// <summary>
        /// Matches the old selection by letter, not by id, because ids are list positions. For
        /// example, if E was selected and the drives are now D, E, F, index 1 is selected. If E is
        /// gone, index 0 is selected.
        /// </summary>
        private void LoadDriveCombo() {
            CdDriveEntry previous = comboBoxCDDrives.SelectedItem as CdDriveEntry;
            int selectIndex = 0;
            comboBoxCDDrives.Items.Clear();
            for (int i = 0; i < CdRipNative.GetCDDriveCount(); i++) {
                CdDriveEntry d = new CdDriveEntry(i, CdRipNative.GetCDDriveLetter(i));
                if (previous != null && d.Letter == previous.Letter)
                    selectIndex = i;
                comboBoxCDDrives.Items.Add(d);
            }

            if (comboBoxCDDrives.Items.Count > 0)
                comboBoxCDDrives.SelectedIndex = selectIndex;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceSelectionControl));
            this.groupBoxSelectSource = new System.Windows.Forms.GroupBox();
            this.comboBoxCDDrives = new System.Windows.Forms.ComboBox();
            this.labelSelectSourceInfo = new System.Windows.Forms.Label();
            this.labelSelectSource = new System.Windows.Forms.Label();
            this.radioButtonAudioCD = new System.Windows.Forms.RadioButton();
            this.radioButtonInternetAudio = new System.Windows.Forms.RadioButton();
            this.radioButtonLineIn = new System.Windows.Forms.RadioButton();
            this.groupBoxSelectSource.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSelectSource
            // 
            this.groupBoxSelectSource.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxSelectSource.Controls.Add(this.comboBoxCDDrives);
            this.groupBoxSelectSource.Controls.Add(this.labelSelectSourceInfo);
            this.groupBoxSelectSource.Controls.Add(this.labelSelectSource);
            this.groupBoxSelectSource.Controls.Add(this.radioButtonAudioCD);
            this.groupBoxSelectSource.Controls.Add(this.radioButtonInternetAudio);
            this.groupBoxSelectSource.Controls.Add(this.radioButtonLineIn);
            this.groupBoxSelectSource.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.groupBoxSelectSource.Location = new System.Drawing.Point(3, 3);
            this.groupBoxSelectSource.Name = "groupBoxSelectSource";
            this.groupBoxSelectSource.Size = new System.Drawing.Size(323, 173);
            this.groupBoxSelectSource.TabIndex = 15;
            this.groupBoxSelectSource.TabStop = false;
            this.groupBoxSelectSource.Text = "Source Selection";
            // 
            // comboBoxCDDrives
            // 
            this.comboBoxCDDrives.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCDDrives.FormattingEnabled = true;
            this.comboBoxCDDrives.Items.AddRange(new object[] {
            ""});
            this.comboBoxCDDrives.Location = new System.Drawing.Point(86, 94);
            this.comboBoxCDDrives.Name = "comboBoxCDDrives";
            this.comboBoxCDDrives.Size = new System.Drawing.Size(32, 21);
            this.comboBoxCDDrives.TabIndex = 5;
            // 
            // labelSelectSourceInfo
            // 
            this.labelSelectSourceInfo.AutoSize = true;
            this.labelSelectSourceInfo.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelSelectSourceInfo.Location = new System.Drawing.Point(6, 16);
            this.labelSelectSourceInfo.Name = "labelSelectSourceInfo";
            this.labelSelectSourceInfo.Size = new System.Drawing.Size(262, 52);
            this.labelSelectSourceInfo.TabIndex = 4;
            this.labelSelectSourceInfo.Text = resources.GetString("labelSelectSourceInfo.Text");
            // 
            // labelSelectSource
            // 
            this.labelSelectSource.AutoSize = true;
            this.labelSelectSource.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.labelSelectSource.Location = new System.Drawing.Point(6, 81);
            this.labelSelectSource.Name = "labelSelectSource";
            this.labelSelectSource.Size = new System.Drawing.Size(72, 13);
            this.labelSelectSource.TabIndex = 0;
            this.labelSelectSource.Text = "Select source";
            // 
            // radioButtonAudioCD
            // 
            this.radioButtonAudioCD.AutoSize = true;
            this.radioButtonAudioCD.Checked = true;
            this.radioButtonAudioCD.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.radioButtonAudioCD.Location = new System.Drawing.Point(9, 98);
            this.radioButtonAudioCD.Name = "radioButtonAudioCD";
            this.radioButtonAudioCD.Size = new System.Drawing.Size(70, 17);
            this.radioButtonAudioCD.TabIndex = 1;
            this.radioButtonAudioCD.TabStop = true;
            this.radioButtonAudioCD.Text = "Audio CD";
            this.radioButtonAudioCD.UseVisualStyleBackColor = true;
            // 
            // radioButtonInternetAudio
            // 
            this.radioButtonInternetAudio.AutoSize = true;
            this.radioButtonInternetAudio.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.radioButtonInternetAudio.Location = new System.Drawing.Point(9, 121);
            this.radioButtonInternetAudio.Name = "radioButtonInternetAudio";
            this.radioButtonInternetAudio.Size = new System.Drawing.Size(91, 17);
            this.radioButtonInternetAudio.TabIndex = 2;
            this.radioButtonInternetAudio.Text = "Internet Audio";
            this.radioButtonInternetAudio.UseVisualStyleBackColor = true;
            // 
            // radioButtonLineIn
            // 
            this.radioButtonLineIn.AutoSize = true;
            this.radioButtonLineIn.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.radioButtonLineIn.Location = new System.Drawing.Point(9, 144);
            this.radioButtonLineIn.Name = "radioButtonLineIn";
            this.radioButtonLineIn.Size = new System.Drawing.Size(56, 17);
            this.radioButtonLineIn.TabIndex = 3;
            this.radioButtonLineIn.Text = "Line-in";
            this.radioButtonLineIn.UseVisualStyleBackColor = true;
            // 
            // SourceSelectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(35, 39, 43);
            this.Controls.Add(this.groupBoxSelectSource);
            this.Name = "SourceSelectionControl";
            this.Size = new System.Drawing.Size(331, 178);
            this.groupBoxSelectSource.ResumeLayout(false);
            this.groupBoxSelectSource.PerformLayout();
            this.ResumeLayout(false);
        }
    }

    #region HelperClasses
    /// <summary>
    /// A simple class that holds drive id and drive char.
    /// </summary>
    public class CdDriveEntry {
        char driveName;
        int driveId;

        public char Letter { get { return driveName; } }
        public int Id { get { return driveId; } }

        /// <summary>
        /// Constructor which takes the drives name as param.
        /// Drive number shall be passed as parm also, since drive letter based
        /// access is more rebust than drive number access.
        /// </summary>
        public CdDriveEntry(int id, char letter) {
            driveName = letter;
            driveId = id;
        }

        /// <summary>
        /// The combo box shows this text, so each entry is displayed as its bare drive letter.
        /// </summary>
        public override string ToString() {
            return driveName.ToString();
        }
    }
    #endregion
}
