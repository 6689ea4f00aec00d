/*
 * Implements a fixed-size dialog where the user enters or loads text, picks a voice and a speech
 * rate, previews the speech, and hands the result back to the owner through two events. The
 * constructor keeps a reference to the settings object it is given. Load fills the voice list from
 * DefaultVoiceProvider and copies the settings into the controls. Play creates a TextToSpeech
 * instance and disables the rest of the form until the completion callback re-enables it. The
 * playback field doubles as the is-playing flag, and mffOptionsEnabled decides whether the
 * bookmark and subtitle boxes can ever be enabled. Next writes the controls back into the
 * settings, raises eSettingsChanged and then eSpeechGenerationRequest, and closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Pridelio.Speech;

namespace TTSSettings
{
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class frmTTSSettings : System.Windows.Forms.Form
    {
        /// <summary>
        /// Raised by btnNext_Click with the current text of tbText, after the settings have been
        /// saved.
        /// </summary>
        public delegate void eSpeechGenerationRequestEventHandler(string text);

        /// <summary>
        /// The settings are passed by ref, so a handler may replace the object; SaveFormSettings
        /// passes its own field, so a replacement becomes the form's mySettings.
        /// </summary>
        public delegate void eSettingsChangedEventHandler(ref Pridelio.Speech.TTSSetting settings);

        /// <summary>
        /// Signature used with BeginInvoke to re-enter Speech_Completed on the UI thread.
        /// </summary>
        private delegate void SpeechCompletedCallback(TextToSpeech.SpeechCompletedEventArgs args);

        //Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The container holds ContextMenuStrip1, which InitializeComponent created with
                // it, so the menu is disposed here along with the container.
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                // Runs in finally, so the base form is disposed even if disposing the container
                // throws.
                base.Dispose(disposing);
            }
        }

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnPaste = new System.Windows.Forms.Button();
            this.btnPlay = new System.Windows.Forms.Button();
            this.lblVoiceSelection = new System.Windows.Forms.Label();
            this.cboVoices = new System.Windows.Forms.ComboBox();
            this.lblRate = new System.Windows.Forms.Label();
            this.tbPlaybackRate = new System.Windows.Forms.TrackBar();
            this.btnNext = new System.Windows.Forms.Button();
            this.chkAutomaticBookmarks = new System.Windows.Forms.CheckBox();
            this.chkAutomaticSubtitles = new System.Windows.Forms.CheckBox();
            this.btnAdvanced = new System.Windows.Forms.Button();
            this.tbText = new System.Windows.Forms.RichTextBox();
            this.ContextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.PasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.tbPlaybackRate)).BeginInit();
            this.ContextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            //btnOpen
            //
            this.btnOpen.AutoSize = true;
            this.btnOpen.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnOpen.BackColor = System.Drawing.SystemColors.Control;
            this.btnOpen.Location = new System.Drawing.Point(13, 13);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(74, 23);
            this.btnOpen.TabIndex = 1;
            this.btnOpen.Text = "btnOpenFile";
            this.btnOpen.UseVisualStyleBackColor = false;
            //btnPaste
            //
            this.btnPaste.AutoSize = true;
            this.btnPaste.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnPaste.BackColor = System.Drawing.SystemColors.Control;
            this.btnPaste.Location = new System.Drawing.Point(95, 13);
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Size = new System.Drawing.Size(59, 23);
            this.btnPaste.TabIndex = 2;
            this.btnPaste.Text = "btnPaste";
            this.btnPaste.UseVisualStyleBackColor = false;
            //btnPlay
            //
            this.btnPlay.BackColor = System.Drawing.SystemColors.Control;
            this.btnPlay.Location = new System.Drawing.Point(477, 12);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(99, 23);
            this.btnPlay.TabIndex = 3;
            this.btnPlay.Text = "btnPlay";
            this.btnPlay.UseVisualStyleBackColor = false;
            //lblVoiceSelection
            //
            this.lblVoiceSelection.AutoSize = true;
            this.lblVoiceSelection.Location = new System.Drawing.Point(10, 286);
            this.lblVoiceSelection.Name = "lblVoiceSelection";
            this.lblVoiceSelection.Size = new System.Drawing.Size(44, 13);
            this.lblVoiceSelection.TabIndex = 4;
            this.lblVoiceSelection.Text = "lblVoice";
            //cboVoices
            //
            this.cboVoices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVoices.FormattingEnabled = true;
            this.cboVoices.Location = new System.Drawing.Point(13, 302);
            this.cboVoices.Name = "cboVoices";
            this.cboVoices.Size = new System.Drawing.Size(257, 21);
            this.cboVoices.TabIndex = 5;
            //lblRate
            //
            this.lblRate.AutoSize = true;
            this.lblRate.Location = new System.Drawing.Point(294, 281);
            this.lblRate.Name = "lblRate";
            this.lblRate.Size = new System.Drawing.Size(40, 13);
            this.lblRate.TabIndex = 6;
            this.lblRate.Text = "lblRate";
            //tbPlaybackRate
            //
            this.tbPlaybackRate.Location = new System.Drawing.Point(297, 302);
            this.tbPlaybackRate.Minimum = -10;
            this.tbPlaybackRate.Name = "tbPlaybackRate";
            this.tbPlaybackRate.Size = new System.Drawing.Size(280, 45);
            this.tbPlaybackRate.TabIndex = 7;
            //btnNext
            //
            this.btnNext.BackColor = System.Drawing.SystemColors.Control;
            this.btnNext.Location = new System.Drawing.Point(502, 349);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 8;
            this.btnNext.Text = "btnNext";
            this.btnNext.UseVisualStyleBackColor = false;
            //chkAutomaticBookmarks
            //
            this.chkAutomaticBookmarks.AutoSize = true;
            this.chkAutomaticBookmarks.Location = new System.Drawing.Point(13, 330);
            this.chkAutomaticBookmarks.Name = "chkAutomaticBookmarks";
            this.chkAutomaticBookmarks.Size = new System.Drawing.Size(144, 17);
            this.chkAutomaticBookmarks.TabIndex = 9;
            this.chkAutomaticBookmarks.Text = "chkAutomaticBookmarks";
            this.chkAutomaticBookmarks.UseVisualStyleBackColor = true;
            //chkAutomaticSubtitles
            //
            this.chkAutomaticSubtitles.AutoSize = true;
            this.chkAutomaticSubtitles.Location = new System.Drawing.Point(13, 353);
            this.chkAutomaticSubtitles.Name = "chkAutomaticSubtitles";
            this.chkAutomaticSubtitles.Size = new System.Drawing.Size(131, 17);
            this.chkAutomaticSubtitles.TabIndex = 10;
            this.chkAutomaticSubtitles.Text = "chkAutomaticSubtitles";
            this.chkAutomaticSubtitles.UseVisualStyleBackColor = true;
            //btnAdvanced
            //
            this.btnAdvanced.AutoSize = true;
            this.btnAdvanced.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnAdvanced.BackColor = System.Drawing.SystemColors.Control;
            this.btnAdvanced.Location = new System.Drawing.Point(12, 246);
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.Size = new System.Drawing.Size(81, 23);
            this.btnAdvanced.TabIndex = 11;
            this.btnAdvanced.Text = "btnAdvanced";
            this.btnAdvanced.UseVisualStyleBackColor = false;
            //tbText
            //
            this.tbText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbText.ContextMenuStrip = this.ContextMenuStrip1;
            this.tbText.Location = new System.Drawing.Point(13, 43);
            this.tbText.Name = "tbText";
            this.tbText.Size = new System.Drawing.Size(564, 197);
            this.tbText.TabIndex = 12;
            this.tbText.Text = "rtbText";
            //ContextMenuStrip1
            //
            this.ContextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.PasteToolStripMenuItem });
            this.ContextMenuStrip1.Name = "ContextMenuStrip1";
            this.ContextMenuStrip1.Size = new System.Drawing.Size(209, 48);
            //PasteToolStripMenuItem
            //
            this.PasteToolStripMenuItem.Name = "PasteToolStripMenuItem";
            this.PasteToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
            this.PasteToolStripMenuItem.Text = "Paste text from Clipboard";
            //btnCancel
            //
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.Location = new System.Drawing.Point(421, 349);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            //frmTTSSettings
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(589, 380);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tbText);
            this.Controls.Add(this.btnAdvanced);
            this.Controls.Add(this.chkAutomaticSubtitles);
            this.Controls.Add(this.chkAutomaticBookmarks);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.tbPlaybackRate);
            this.Controls.Add(this.lblRate);
            this.Controls.Add(this.cboVoices);
            this.Controls.Add(this.lblVoiceSelection);
            this.Controls.Add(this.btnPlay);
            this.Controls.Add(this.btnPaste);
            this.Controls.Add(this.btnOpen);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "frmTTSSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "frmTTSSettings";
            ((System.ComponentModel.ISupportInitialize)(this.tbPlaybackRate)).EndInit();
            this.ContextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Owner of designer components that are not controls (here the context menu); it is
        /// disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Each wrapper property below with a Click handler unhooks the handler from the old
        /// control and hooks it to the new one, so the assignment in InitializeComponent is what
        /// wires up the event.
        /// </summary>
        internal virtual System.Windows.Forms.Button btnOpen
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _btnOpen;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Detaching first prevents a replaced button from still calling btnOpen_Click.
                if (_btnOpen != null)
                {
                    _btnOpen.Click -= btnOpen_Click;
                }
                _btnOpen = value;
                if (_btnOpen != null)
                {
                    _btnOpen.Click += btnOpen_Click;
                }
            }
        }

        private System.Windows.Forms.Button _btnOpen;
        /// <summary>
        /// Same rewiring pattern as btnOpen, bound to btnPaste_Click.
        /// </summary>
        internal virtual System.Windows.Forms.Button btnPaste
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _btnPaste;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnPaste != null)
                {
                    _btnPaste.Click -= btnPaste_Click;
                }
                _btnPaste = value;
                if (_btnPaste != null)
                {
                    _btnPaste.Click += btnPaste_Click;
                }
            }
        }

        private System.Windows.Forms.Button _btnPaste;
        /// <summary>
        /// Same rewiring pattern, bound to btnPlay_Click, which both starts and stops playback.
        /// </summary>
        internal virtual System.Windows.Forms.Button btnPlay
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _btnPlay;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnPlay != null)
                {
                    _btnPlay.Click -= btnPlay_Click;
                }
                _btnPlay = value;
                if (_btnPlay != null)
                {
                    _btnPlay.Click += btnPlay_Click;
                }
            }
        }

        private System.Windows.Forms.Button _btnPlay;
        /// <summary>
        /// Plain wrapper with no event wiring; its text is set in CultureChanged.
        /// </summary>
        internal virtual System.Windows.Forms.Label lblVoiceSelection
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _lblVoiceSelection;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _lblVoiceSelection = value;
            }
        }

        private System.Windows.Forms.Label _lblVoiceSelection;
        /// <summary>
        /// Voice list; Load binds it to a DataTable, so SelectedValue holds a voice Id and the
        /// visible text is the voice Name.
        /// </summary>
        internal virtual System.Windows.Forms.ComboBox cboVoices
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _cboVoices;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _cboVoices = value;
            }
        }

        private System.Windows.Forms.ComboBox _cboVoices;
        internal virtual System.Windows.Forms.Label lblRate
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _lblRate;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _lblRate = value;
            }
        }

        private System.Windows.Forms.Label _lblRate;
        /// <summary>
        /// TrackBar range is -10 to 10: the designer sets Minimum to -10 and Maximum keeps its
        /// default of 10; Load copies PlaybackRate into it, and a value outside that range makes
        /// the TrackBar throw.
        /// </summary>
        internal virtual System.Windows.Forms.TrackBar tbPlaybackRate
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _tbPlaybackRate;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _tbPlaybackRate = value;
            }
        }

        private System.Windows.Forms.TrackBar _tbPlaybackRate;
        /// <summary>
        /// Same rewiring pattern, bound to btnNext_Click.
        /// </summary>
        internal virtual System.Windows.Forms.Button btnNext
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _btnNext;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnNext != null)
                {
                    _btnNext.Click -= btnNext_Click;
                }
                _btnNext = value;
                if (_btnNext != null)
                {
                    _btnNext.Click += btnNext_Click;
                }
            }
        }

        private System.Windows.Forms.Button _btnNext;
        /// <summary>
        /// Enabled only when mffOptionsEnabled is true (see Load and SetControlsEnabled).
        /// </summary>
        internal virtual System.Windows.Forms.CheckBox chkAutomaticBookmarks
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _chkAutomaticBookmarks;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _chkAutomaticBookmarks = value;
            }
        }

        private System.Windows.Forms.CheckBox _chkAutomaticBookmarks;
        internal virtual System.Windows.Forms.CheckBox chkAutomaticSubtitles
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _chkAutomaticSubtitles;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _chkAutomaticSubtitles = value;
            }
        }

        private System.Windows.Forms.CheckBox _chkAutomaticSubtitles;
        /// <summary>
        /// Same rewiring pattern, bound to btnAdvanced_Click, which toggles the form height.
        /// </summary>
        internal virtual System.Windows.Forms.Button btnAdvanced
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _btnAdvanced;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnAdvanced != null)
                {
                    _btnAdvanced.Click -= btnAdvanced_Click;
                }
                _btnAdvanced = value;
                if (_btnAdvanced != null)
                {
                    _btnAdvanced.Click += btnAdvanced_Click;
                }
            }
        }

        private System.Windows.Forms.Button _btnAdvanced;
        /// <summary>
        /// Holds the text that is previewed and sent in eSpeechGenerationRequest.
        /// </summary>
        internal virtual System.Windows.Forms.RichTextBox tbText
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _tbText;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _tbText = value;
            }
        }

        private System.Windows.Forms.RichTextBox _tbText;
        /// <summary>
        /// Same rewiring pattern, bound to btnCancel_Click.
        /// </summary>
        internal virtual System.Windows.Forms.Button btnCancel
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _btnCancel;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnCancel != null)
                {
                    _btnCancel.Click -= btnCancel_Click;
                }
                _btnCancel = value;
                if (_btnCancel != null)
                {
                    _btnCancel.Click += btnCancel_Click;
                }
            }
        }

        private System.Windows.Forms.Button _btnCancel;
        /// <summary>
        /// Context menu for tbText; its only item forwards to the paste button logic.
        /// </summary>
        internal virtual System.Windows.Forms.ContextMenuStrip ContextMenuStrip1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _ContextMenuStrip1;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _ContextMenuStrip1 = value;
            }
        }

        private System.Windows.Forms.ContextMenuStrip _ContextMenuStrip1;
        /// <summary>
        /// Same rewiring pattern, bound to PasteToolStripMenuItem_Click.
        /// </summary>
        internal virtual System.Windows.Forms.ToolStripMenuItem PasteToolStripMenuItem
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _PasteToolStripMenuItem;
            }

            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_PasteToolStripMenuItem != null)
                {
                    _PasteToolStripMenuItem.Click -= PasteToolStripMenuItem_Click;
                }
                _PasteToolStripMenuItem = value;
                if (_PasteToolStripMenuItem != null)
                {
                    _PasteToolStripMenuItem.Click += PasteToolStripMenuItem_Click;
                }
            }
        }

        private System.Windows.Forms.ToolStripMenuItem _PasteToolStripMenuItem;
        /// <summary>
        /// Raised by btnNext_Click; the handler receives the text to be spoken.
        /// </summary>
        public event eSpeechGenerationRequestEventHandler eSpeechGenerationRequest;

        /// <summary>
        /// Raised from SaveFormSettings with the updated settings object.
        /// </summary>
        public event eSettingsChangedEventHandler eSettingsChanged;

        /// <summary>
        /// Non-null only while a preview is running; btnPlay_Click uses it to choose between start
        /// and stop.
        /// </summary>
        private TextToSpeech playback;
        /// <summary>
        /// The same object the caller passed to the constructor, or a new one, so SaveFormSettings
        /// changes are visible to the caller.
        /// </summary>
        private TTSSetting mySettings;
        /// <summary>
        /// When false, the bookmark and subtitle boxes stay unchecked and disabled regardless of
        /// the saved settings.
        /// </summary>
        private bool mffOptionsEnabled;
        /// <summary>
        /// Start folder for the open-file dialog; it may be null.
        /// </summary>
        private string fileOpenPath;

        /// <summary>
        /// Filled by CultureChanged; GetString is called with a key and a default text throughout
        /// the form.
        /// </summary>
        private StudentLocalization.Localization localization;

        /// <summary>
        /// Handles the initialization of the form and its controls
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void frmTTSSettings_Load(object sender, EventArgs e)
        {
            //Set styles for the form
            this.BackColor = Color.FromArgb(35, 39, 43);
            // The other labels and the check boxes copy this colour, so changing this one line
            // recolours all of them.
            lblRate.ForeColor = Color.FromArgb(204, 204, 204);
            // Shares lblRate's colour; see the line above.
            lblVoiceSelection.ForeColor = lblRate.ForeColor;
            // Shares lblRate's colour as well.
            chkAutomaticBookmarks.ForeColor = lblRate.ForeColor;
            // Shares lblRate's colour as well.
            chkAutomaticSubtitles.ForeColor = lblRate.ForeColor;

            //Update form height depending on advanced options visibility and set controls' positions accordingly
            this.Height = btnAdvanced.Location.Y + btnAdvanced.Height + 35;
            // In the collapsed layout, Next and Cancel share btnAdvanced's row; btnAdvanced_Click
            // uses the same formula to tell which state the form is in.
            btnNext.Location = new System.Drawing.Point(btnNext.Location.X, btnAdvanced.Location.Y);
            // Cancel moves to the same row as Next.
            btnCancel.Location = new System.Drawing.Point(btnCancel.Location.X, btnAdvanced.Location.Y);

            //this is required for the datasource:
            DataTable data = new DataTable();
            // Shown text column, bound through DisplayMember.
            data.Columns.Add("Display");
            // Value column holding the voice Id, bound through ValueMember; SaveFormSettings reads
            // it back from SelectedValue.
            data.Columns.Add("Value");

            //to see the correct voices and languages. 

            DefaultVoiceProvider voiceProvider = new DefaultVoiceProvider();
            // A fresh provider is queried on each load; btnPlay_Click queries again, so the list
            // there can differ from the one shown here.
            Voice[] voices = voiceProvider.GetAvailableVoices();

            foreach (Voice v in voices)
            {
                // One row per voice, in the order the provider returns them.
                data.Rows.Add(v.Name, v.Id);
            }

            // DisplayMember and ValueMember are set after DataSource, and SelectedValue is
            // assigned only after both.
            cboVoices.DataSource = data;
            cboVoices.DisplayMember = "Display";
            cboVoices.ValueMember = "Value";

            // With no saved voice, the combo keeps whatever item binding selected by default.
            if (mySettings.Voice != null)
            {
                cboVoices.SelectedValue = mySettings.Voice;
            }

            cboVoices.Visible = true;

            // Throws if the saved rate lies outside -10 to 10.
            tbPlaybackRate.Value = mySettings.PlaybackRate;

            // The saved Bookmarks and Subtitles flags are shown only when the options are
            // available; otherwise both boxes are forced off.
            if (mffOptionsEnabled)
            {
                //Update control state depending on whether bookmarks/subtitles are available
                chkAutomaticBookmarks.Enabled = true;
                chkAutomaticSubtitles.Enabled = true;
                chkAutomaticBookmarks.Checked = mySettings.Bookmarks;
                chkAutomaticSubtitles.Checked = mySettings.Subtitles;
            }
            else
            {
                chkAutomaticBookmarks.Enabled = false;
                chkAutomaticSubtitles.Enabled = false;
                // Forcing these off means SaveFormSettings later writes false for both flags when
                // the options are unavailable.
                chkAutomaticBookmarks.Checked = false;
                chkAutomaticSubtitles.Checked = false;
            }

            // Loaded last, after the voice and rate, from the shared settings object.
            tbText.Text = mySettings.Text;
        }

        /// <summary>
        /// Applies the culture to every visible text. Each GetString call takes a key and the
        /// English text used as its default.
        /// </summary>
        public void CultureChanged(string culture)
        {
            // Init runs on every call, before Culture is set, so the strings below are looked up
            // with the new culture.
            localization.Init("StudyLocalization", Application.StartupPath);
            localization.Culture = culture;
            this.Text = localization
                .GetString("TTS_DIALOG_TITLE", "Text-to-speech settings");
            btnOpen.Text = localization
                .GetString("TTS_OPEN_TEXT_FILE", "Open text file...");
            btnPaste.Text = localization.GetString("TTS_PASTE_TEXT",
                "Paste text from Clipboard");
            btnNext.Text = localization.GetString("TTS_NEXT", "Next");
            btnCancel.Text = localization.GetString("mwCancelButtonText",
                "Cancel");
            btnPlay.Text = localization.GetString("tooltipPlay",
                "Play");
            btnAdvanced.Text = localization.GetString("TTS_SHOWHIDE_ADVANCED",
                "Show/Hide advanced settings");
            lblRate.Text = localization.GetString("PREFS_SETTINGS_LBL_SPEECHRATE",
                "Speech rate");
            lblVoiceSelection.Text = localization
                .GetString("PREFS_SETTINGS_LBL_VOICE", "Voice for speech");
            // The box label joins two strings: the option name plus a parenthesised note; the
            // subtitles box uses the same note.
            chkAutomaticBookmarks.Text = localization
                .GetString("PREFS_SETTINGS_TTS_CHK_BOOKMARKS",
                    "Bookmarks for sentences") + " (" +
                localization.GetString(
                    "PREFS_SETTINGS_TTS_STREAMING_DISABLE_REQUIRED",
                    "This option requires Stream Tutor media files to be disabled") +
                ")";
            chkAutomaticSubtitles.Text = localization.GetString(
                "PREFS_SETTINGS_TTS_CHK_SUBTITLES",
                "Subtitles for sentences ") + " (" + localization.GetString(
                "PREFS_SETTINGS_TTS_STREAMING_DISABLE_REQUIRED",
                "This option requires Stream Tutor media files to be disabled") +
                ")";
            // btnOpen auto-sizes to its new text, so btnPaste is placed 5 pixels after its right
            // edge; with btnOpen at X 13 and width 74 the paste button moves to X 92.
            btnPaste.Location = new System.Drawing.Point(
                btnOpen.Location.X + btnOpen.Width + 5, btnPaste.Location.Y);
            // The context-menu item reuses the paste button's key so both show the same wording.
            PasteToolStripMenuItem.Text = localization.GetString("TTS_PASTE_TEXT",
                "Paste text from Clipboard");
        }

        /// <summary>
        /// Pass the text for playback to the form and close it for playback
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // Saving runs first, so eSettingsChanged handlers finish before the speech request is
            // raised.
            SaveFormSettings();
            // The delegate is copied to a local and checked for null, so no call is made when
            // nobody subscribed.
            eSpeechGenerationRequestEventHandler handler = eSpeechGenerationRequest;
            if (handler != null)
            {
                handler.Invoke(tbText.Text);
            }

            // Closing triggers frmTTSSettings_FormClosing; the form is then disposed, so it cannot
            // be shown again.
            Close();
            Dispose(true);
        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Leaves the settings object untouched: SaveFormSettings is not called on this path.
            Close();
            Dispose(true);
        }

        /// <summary>
        /// Hide/show advanced options controller.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void btnAdvanced_Click(object sender, EventArgs e)
        {
            // The collapsed height is btnAdvanced's bottom plus 35; with the designer values, 246
            // + 23 + 35 = 304. Any larger height means the advanced options are shown, so this
            // click hides them.
            if (this.Height > btnAdvanced.Location.Y + btnAdvanced.Height + 35)
            {
                //hide subtitles and bookmarks
                this.Height = btnAdvanced.Location.Y + btnAdvanced.Height + 35;
                // Moves the buttons up to btnAdvanced's row, the same placement Load uses.
                btnNext.Location = new System.Drawing.Point(btnNext.Location.X,
                    btnAdvanced.Location.Y);
                btnCancel.Location = new System.Drawing.Point(btnCancel.Location.X,
                    btnAdvanced.Location.Y);
            }
            else
            {
                //show subtitle and bookmark options
                this.Height = chkAutomaticSubtitles.Location.Y +
                              chkAutomaticSubtitles.Height + btnNext.Height + 35;
                // Expanded height with designer values: 353 + 17 + 23 + 35 = 428, and Next and
                // Cancel sit at Y 370, just below the subtitles box.
                btnNext.Location = new System.Drawing.Point(btnNext.Location.X,
                    chkAutomaticSubtitles.Location.Y + chkAutomaticSubtitles.Height);
                btnCancel.Location = new System.Drawing.Point(btnCancel.Location.X,
                    chkAutomaticSubtitles.Location.Y + chkAutomaticSubtitles.Height);
            }
        }

        /// <summary>
        /// Play or stop text playback.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void btnPlay_Click(object sender, EventArgs e)
        {
            // Initiate text playback
            if (playback == null)
            {
                // Disables everything, then re-enables only the play button so it can act as Stop.
                SetControlsEnabled(false);
                btnPlay.Enabled = true;
                btnPlay.Text = localization.GetString("tooltipStop", "Stop");

                // Voice is chosen by matching each provider voice's Id to the combo's
                // SelectedValue, converted to a string.
                Voice voice;
                DefaultVoiceProvider voiceProvider = new DefaultVoiceProvider();
                Voice[] voices = voiceProvider.GetAvailableVoices();

                voice = null;
                foreach (var availableVoice in voices)
                {
                    if (availableVoice.Id.Equals(Convert.ToString(cboVoices.SelectedValue)))
                    {
                        voice = availableVoice;
                        break;
                    }
                }

                // True only when voices exist and none matched the selection; the first voice is
                // then used as a fallback.
                if (!(voices.Length <= 0 || voice != null))
                {
                    voice = voices[0];
                }

                // When there is no voice or no text, the controls are restored and no TextToSpeech
                // is created, so playback stays null.
                if (voice == null || tbText.Text == null || tbText.Text.Equals(""))
                {
                    // Nothing to play. Return.
                    SetControlsEnabled(true);
                    btnPlay.Text = localization.GetString("tooltipPlay", "Play");
                }
                else
                {
                    // Assigning playback here marks the form as playing; the next click takes the
                    // stop branch.
                    playback = new TextToSpeech();

                    // Apply playback speed if possible.
                    voice.Rate = tbPlaybackRate.Value;
                    playback.Voice = voice;
                    // Leaves a 1000 ms (one second) pause between sentences during the preview.
                    playback.GapBetweenSentencesMs = 1000;
                    // Starts playback without blocking; Speech_Completed resets the form when it
                    // finishes.
                    playback.PlayTextAsync(tbText.Text, Speech_ProgressChanged,
                        Speech_Completed);
                }
            }
            // Stop playback if already playing
            else
            {
                // The button stays disabled, showing the stopping text, until
                // SetControlsEnabled(true) runs; in this form that happens in Speech_Completed or
                // in the nothing-to-play branch.
                btnPlay.Enabled = false;
                btnPlay.Text = localization.GetString("TTS_STOPPING_PLAYBACK",
                    "Stopping...");
                playback.StopAsyncPlayText();
                // Cleared at once, so a later click would start a new playback rather than stop
                // this one.
                playback = null;
            }
        }

        /// <summary>
        /// Speech playback progress event handler.
        /// </summary>
        /// <param name="args">The <see cref="SpeechProgressEventArgs"/> instance containing the event data.</param>
        private void Speech_ProgressChanged(TextToSpeech.SpeechProgressEventArgs args)
        {
        }

        /// <summary>
        /// Playback complete event handler. Used for resetting controls etc. after playback is concluded.
        /// </summary>
        private void Speech_Completed(TextToSpeech.SpeechCompletedEventArgs args)
        {
            // The completion callback may arrive on another thread; it is then re-posted to the UI
            // thread with the same args.
            if (this.InvokeRequired)
            {
                // BeginInvoke takes the arguments as an object array matching the
                // SpeechCompletedCallback signature.
                object[] blah = {args};
                this.BeginInvoke(new SpeechCompletedCallback(Speech_Completed),
                    blah);
            }
            else
            {
                // Clears the playing flag and restores the controls, including the Play caption.
                playback = null;
                SetControlsEnabled(true);
            }
        }

        /// <summary>
        /// Sets the form controls enabled or disabled
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> enabled.</param>
        private void SetControlsEnabled(bool enabled)
        {
            // Only the enabling path resets the caption; while disabling, btnPlay_Click sets the
            // Stop or stopping text itself.
            if (enabled)
            {
                btnPlay.Text = localization.GetString("tooltipPlay", "Play");
            }

            btnPlay.Enabled = enabled;
            btnNext.Enabled = enabled;
            btnCancel.Enabled = enabled;
            btnOpen.Enabled = enabled;
            btnPaste.Enabled = enabled;
            cboVoices.Enabled = enabled;
            tbPlaybackRate.Enabled = enabled;
            tbText.Enabled = enabled;

            // Disabling always affects the check boxes. Enabling affects them only when
            // mffOptionsEnabled is true; otherwise they stay disabled as set in Load.
            if (mffOptionsEnabled || !enabled)
            {
                chkAutomaticBookmarks.Enabled = enabled;
                chkAutomaticSubtitles.Enabled = enabled;
            }
        }

        /// <summary>
        /// Next and Cancel are disabled during playback, so a running preview is stopped here when
        /// the window is closed some other way, such as its close box.
        /// </summary>
        private void frmTTSSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            //Handle X button click
            if (playback != null)
            {
                btnPlay.Enabled = false;
                btnPlay.Text = localization.GetString("TTS_STOPPING_PLAYBACK",
                    "Stopping...");
                // Stops the preview the same way the stop branch of btnPlay_Click does.
                playback.StopAsyncPlayText();
                playback = null;
            }
        }

        /// <summary>
        /// Saves the form settings to TTSSettings object.
        /// </summary>
        private void SaveFormSettings()
        {
            // Writes the control values into the shared settings object.
            mySettings.Bookmarks = chkAutomaticBookmarks.Checked;
            mySettings.Subtitles = chkAutomaticSubtitles.Checked;
            mySettings.Text = tbText.Text;

            // The saved voice is replaced only when the combo has a selection; otherwise the
            // previous value is kept.
            if (!(cboVoices.SelectedValue == null | cboVoices.SelectedValue == (object)""))
            {
                mySettings.Voice = Convert.ToString(cboVoices.SelectedValue);
            }

            // Always a value from -10 to 10, the TrackBar range.
            mySettings.PlaybackRate = tbPlaybackRate.Value;

            eSettingsChangedEventHandler handler = eSettingsChanged;
            if (handler != null)
            {
                // Passing the field by ref lets a handler swap in another settings object, which
                // the form then keeps.
                handler.Invoke(ref mySettings);
            }
        }

        /// <summary>
        /// Shows the open text file dialogue and puts the file's text into the textbox if possible
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            // Starts as Cancel, so nothing is loaded unless the dialog returns OK.
            DialogResult dr = DialogResult.Cancel;
            OpenFileDialog ofd = new OpenFileDialog();
            string path = fileOpenPath;

            //Show dialogue
            OpenFileDialog _openFileDialog1 = ofd;
            // The filter has one entry with two extensions; its visible name comes from
            // localization.
            _openFileDialog1.Filter = localization.GetString("dlgTextFiles", "Text files") + "|*.txt;*.stxt";
            _openFileDialog1.DereferenceLinks = false;
            // Opens in fileOpenPath; when that is null the dialog uses its own default folder.
            _openFileDialog1.InitialDirectory = path;
            _openFileDialog1.Title = localization
                .GetString("TTS_SELECT_TEXT_FILE",
                    "Select text file for speech");
            _openFileDialog1.Multiselect = true;
            dr = _openFileDialog1.ShowDialog();
            _openFileDialog1 = null;

            if (dr == DialogResult.OK)
            {
                // The file is read with the system default encoding unless a byte-order mark is
                // found, since detectEncodingFromByteOrderMarks is true.
                var sr = new StreamReader(ofd.FileName, Encoding.Default, true);
                // Loaded file text replaces the text box contents completely.
                tbText.Text = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                sr = null;
            }
        }

        /// <summary>
        /// Handles pasting of text from Clipboard into speech text textbox
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void btnPaste_Click(object sender, EventArgs e)
        {
            // Check if clipboard contains text that can be pasted.
            if (Clipboard.ContainsText(TextDataFormat.Text) |
                Clipboard.ContainsText(TextDataFormat.UnicodeText))
            {
                //Check if text is currently in the textbox..
                if (tbText.Text == null | Operators.CompareString(tbText.Text, "", false) == 0)
                {
                    //..and if it's not, just copy the text from clipboard to textbox..
                    tbText.Text = Clipboard.GetText(TextDataFormat.UnicodeText);
                }
                else
                {
                    //..but if it is, ask what to do:
                    var dr = DialogResult.Cancel;
                    //Show message box
                    dr = MessageBox.Show(localization
                                .GetString("TTS_TEXT_ALREADY_PRESENT",
                                    "There already is speech text present. By selecting Yes, the text is overwritten with the one on the clipboard, and by selecting No, the text is inserted to the current caret location.") + "\r\n" +
                            localization.GetString("TTS_WANT_TO_OVERRIDE",
                                "Do you want to overwrite the text?"),
                        localization.GetString("", "Text-to-speech"),
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    // Yes overwrites and No inserts at the caret; Cancel matches no case, so
                    // nothing changes.
                    switch (dr)
                    {
                        case DialogResult.Yes:
                            {
                                // Replaces the whole existing text with the clipboard text.
                                tbText.Text = Clipboard.GetText(TextDataFormat.UnicodeText);
                                break;
                            }

                        case DialogResult.No:
                            {
                                // Inserts at SelectionStart: "Hello world" with the caret at 6 and
                                // clipboard "big " becomes "Hello big world".
                                string pasteText = Clipboard.GetText(TextDataFormat.UnicodeText);
                                int insertPosition = tbText.SelectionStart;
                                tbText.Text = tbText.Text.Insert(insertPosition, pasteText);
                                tbText.SelectionStart += pasteText.Length;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Constructor for the form.
        /// </summary>
        /// <param name="settings">TTS settings</param>
        /// <param name="mffOptionsEnabled">Is MFF connection established.</param>
        /// <param name="fileOpenPath">File system dialogues should open at this path.</param>
        public frmTTSSettings(ref TTSSetting settings, bool mffOptionsEnabled,
            string fileOpenPath)
        {
            // Both constructors attach the same Load and FormClosing handlers before
            // InitializeComponent runs.
            Load += frmTTSSettings_Load;
            FormClosing += frmTTSSettings_FormClosing;

            playback = null;
            mySettings = null;
            this.mffOptionsEnabled = false;
            this.fileOpenPath = null;

            localization = new StudentLocalization.Localization();

            // InitializeComponent assigns the control properties, whose setters wire up the Click
            // handlers.
            InitializeComponent();

            this.mffOptionsEnabled = mffOptionsEnabled;
            this.fileOpenPath = fileOpenPath;
            // When the caller passes null, a new TTSSetting is created and written back through
            // ref, so the caller and the form share the same object.
            if (settings != null)
            {
                mySettings = settings;
            }
            else
            {
                settings = new TTSSetting();
                mySettings = settings;
            }
        }

        /// <summary>
        /// Parameterless form: options unavailable, no start folder, and a fresh settings object
        /// that the caller cannot see except through eSettingsChanged.
        /// </summary>
        public frmTTSSettings()
        {
            Load += frmTTSSettings_Load;
            FormClosing += frmTTSSettings_FormClosing;

            playback = null;
            mySettings = null;
            mffOptionsEnabled = false;
            fileOpenPath = null;

            localization = new StudentLocalization.Localization();

            InitializeComponent();

            mySettings = new TTSSetting();
        }

        /// <summary>
        /// Handles the Click event of the PasteToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reuses the paste button's logic, including the overwrite-or-insert prompt.
            btnPaste_Click(sender, e);
        }
    }
}
