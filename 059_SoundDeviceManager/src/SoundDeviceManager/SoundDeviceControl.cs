/*
 * Builds a Windows Forms panel of device pickers and volume sliders for four audio roles
 * (playback, microphone, line-in and loopback) and keeps it in step with a Mixer. The caller sets
 * mixer, LOCAL and, if wanted, DevicesDisabled, then calls BuildLayout once. BuildLayout creates
 * the controls, fills each combo box from the mixer's device lists, loads the mixer configuration,
 * subscribes to its volume and sidetone events, and selects the devices already associated. Each
 * combo box and slider carries its StudyAudioDevice role in Tag, so shared handlers can route user
 * changes back to the mixer for the right role. Mixer events that arrive off the UI thread are
 * re-posted to the parent control before any slider is touched.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using StudentLocalization;
using Logger;

using MixerControl;

namespace SoundDeviceManager
{
    public class SoundDeviceControl : IDisposable
    {
        private Mixer currentMixer;
        /// <summary>
        /// Set at the start of BuildLayout. When true, loopback gets its own device list and a
        /// usable slider. Otherwise the loopback combo lists the playback devices, follows the
        /// playback selection, and its slider stays disabled.
        /// </summary>
        private bool isLegacyOs = false;
        /// <summary>
        /// Read only inside BuildLayout, so DevicesDisabled must be set before that call; later
        /// changes have no effect on the layout.
        /// </summary>
        private bool devicesDisabled = false;

        private Panel mainPanel;
        private Panel playbackPanel;
        private Panel lineInPanel;
        public ComboBox playbackComboBox, loopbackComboBox, lineInComboBox, micComboBox;
        public Label playbackLabel, loopbackLabel, lineInLabel, micLabel;
        /// <summary>
        /// Every volume slider runs 0 to 100, a linear percentage of the mixer's 0.0 to 1.0 float
        /// volume.
        /// </summary>
        public TrackBar playbackTrackBar,loopbackTrackBar,lineInTrackBar,micTrackBar, sidetoneTrackBar;
        public ToolTip toolTip;
        private CheckBox sidetoneCheckBox;

        private Localization localization;
        /// <summary>
        /// Both strings are filled by ApplyLocalizedText and swapped onto the sidetone checkbox
        /// depending on whether the mixer reports sidetone support.
        /// </summary>
        private string sidetoneEnabledText;
        private string sidetoneDisabledText;

        public void BuildLayout(Control parent)
        {
            // Windows versions before Vista report major version 5 or lower, so only those count
            // as legacy here.
            this.isLegacyOs = Environment.OSVersion.Version.Major <= 5;

            this.mainPanel = new Panel();
            this.mainPanel.Parent = parent;
            this.mainPanel.Dock = DockStyle.Fill;

            this.toolTip = new ToolTip();
            this.toolTip.ShowAlways = true;
            this.toolTip.UseFading = false;

            this.playbackPanel = new Panel();
            this.playbackPanel.Parent = this.mainPanel;
            this.playbackPanel.BackColor = Color.FromArgb(242, 250, 253);

            this.playbackLabel = new Label();
            this.playbackLabel.Parent = this.playbackPanel;
            this.playbackLabel.Location = new Point(20,15);
            this.playbackLabel.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold);
            this.playbackLabel.AutoSize = true;

            this.playbackComboBox = new ComboBox();
            this.playbackComboBox.Parent = this.playbackPanel;
            this.playbackComboBox.Location = new Point(playbackLabel.Left, playbackLabel.Top+playbackLabel.Height+3);
            this.playbackComboBox.Size = new Size(400, 30);
            this.playbackComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.playbackComboBox.Text = "";
            // Tag holds the role that device_SelectedValueChanged and setDevice use to pick the
            // matching slider and mixer association.
            this.playbackComboBox.SelectedValueChanged += new EventHandler(device_SelectedValueChanged);
            this.playbackComboBox.Tag = StudyAudioDevice.PLAYBACKMASTER;
            this.playbackComboBox.TabStop = false;
            // The hidden combo box is moved up by its own height, so the slider placed below it at
            // Top+Height+3 lands where the box would have been.
            if (this.devicesDisabled)
            {
                this.playbackComboBox.Visible = false;
                this.playbackComboBox.Top -= this.playbackComboBox.Height;
            }

            this.playbackTrackBar = new TrackBar();
            this.playbackTrackBar.Parent = this.playbackPanel;
            this.playbackTrackBar.Location = new Point(playbackComboBox.Left, playbackComboBox.Top+playbackComboBox.Height+3);
            this.playbackTrackBar.Size = new Size(playbackComboBox.Width, 8);
            this.playbackTrackBar.Minimum = 0;
            this.playbackTrackBar.Maximum = 100;
            this.playbackTrackBar.TickFrequency = 10;
            this.playbackTrackBar.Scroll += new EventHandler(this.OnVolumeTrackBarScroll);
            this.playbackTrackBar.Tag = StudyAudioDevice.PLAYBACKMASTER;
            // Sliders start disabled and are enabled by setDevice only once a device is associated
            // for their role.
            this.playbackTrackBar.Enabled = false;
            this.playbackTrackBar.TabStop = false;
            if (this.devicesDisabled)
            {
                this.playbackTrackBar.Width = 300;
            }

            this.sidetoneCheckBox = new CheckBox();
            this.sidetoneCheckBox.Parent = this.playbackPanel;
            this.sidetoneCheckBox.Location = new Point(playbackTrackBar.Left, playbackTrackBar.Bottom);
            this.sidetoneCheckBox.AutoSize = true;
            // The final checkbox text is chosen by ApplyLocalizedText at the end of BuildLayout,
            // from the enabled or disabled wording.
            this.sidetoneCheckBox.Text = sidetoneEnabledText;
            this.sidetoneCheckBox.CheckedChanged += new EventHandler(this.OnSidetoneCheckedChanged);

            this.sidetoneTrackBar = new TrackBar();
            this.sidetoneTrackBar.Parent = this.playbackPanel;
            this.sidetoneTrackBar.Location = new Point(playbackTrackBar.Left+10, sidetoneCheckBox.Top+sidetoneCheckBox.Height+3);
            this.sidetoneTrackBar.Size = new Size(playbackTrackBar.Width-10, 10);
            this.sidetoneTrackBar.Minimum = 0;
            this.sidetoneTrackBar.Maximum = 100;
            this.sidetoneTrackBar.TickFrequency = 10;
            this.sidetoneTrackBar.Scroll += new EventHandler(OnSidetoneTrackBarScroll);
            this.sidetoneTrackBar.TabStop = false;
            // Hidden until the sidetone checkbox is checked; OnSidetoneCheckedChanged toggles it.
            this.sidetoneTrackBar.Visible = false;
            // The panel ends exactly at the sidetone slider's bottom, so the microphone section
            // placed below it starts right after the shaded band.
            this.playbackPanel.Size = new Size(mainPanel.Width, this.sidetoneTrackBar.Bottom);

            this.micLabel = new Label();
            this.micLabel.Parent = this.mainPanel;
            // Each control is positioned from the bottom of the one above, so changing any size
            // here shifts every control below it.
            this.micLabel.Location = new Point(playbackComboBox.Left, playbackPanel.Bottom + 5);
            this.micLabel.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold);
            this.micLabel.AutoSize = true;

            this.micComboBox = new ComboBox();
            this.micComboBox.Parent = this.mainPanel;
            this.micComboBox.Location = new Point(micLabel.Left, micLabel.Top+micLabel.Height+3);
            this.micComboBox.Size = new Size(400, 30);
            this.micComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.micComboBox.Text = "";
            this.micComboBox.SelectedValueChanged += new EventHandler(device_SelectedValueChanged);
            this.micComboBox.Tag = StudyAudioDevice.RECORDINGMASTER;
            this.micComboBox.TabStop = false;
            this.micComboBox.Enabled = !this.devicesDisabled;
            if (this.devicesDisabled)
            {
                this.micComboBox.Visible = false;
                this.micComboBox.Top -= this.micComboBox.Height;
            }

            this.micTrackBar = new TrackBar();
            this.micTrackBar.Parent = this.mainPanel;
            this.micTrackBar.Location = new Point(micComboBox.Left, micComboBox.Top+micComboBox.Height+3);
            // Copies the playback slider's size, so the 300-pixel width used when devices are
            // disabled carries over.
            this.micTrackBar.Size = playbackTrackBar.Size;
            this.micTrackBar.Minimum = 0;
            this.micTrackBar.Maximum = 100;
            this.micTrackBar.TickFrequency = 10;
            this.micTrackBar.Scroll += new EventHandler(this.OnVolumeTrackBarScroll);
            this.micTrackBar.Tag = StudyAudioDevice.RECORDINGMASTER;
            this.micTrackBar.Enabled = false;
            this.micTrackBar.TabStop = false;

            this.lineInPanel = new Panel();
            this.lineInPanel.Parent = this.mainPanel;
            this.lineInPanel.BackColor = this.playbackPanel.BackColor;
            // Uses the same shading as the playback panel, giving alternating coloured and plain
            // bands down the form.
            this.lineInPanel.Location = new Point(0, micTrackBar.Bottom + 5);

            this.lineInLabel = new Label();
            this.lineInLabel.Parent = this.lineInPanel;
            this.lineInLabel.Location = new Point(micComboBox.Left, 10);
            this.lineInLabel.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold);
            this.lineInLabel.AutoSize = true;

            this.lineInComboBox = new ComboBox();
            this.lineInComboBox.Parent = this.lineInPanel;
            this.lineInComboBox.Location = new Point(lineInLabel.Left, lineInLabel.Top+lineInLabel.Height+3);
            this.lineInComboBox.Size = new Size(400, 30);
            this.lineInComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.lineInComboBox.Text = "";
            this.lineInComboBox.SelectedValueChanged += new EventHandler(device_SelectedValueChanged);
            this.lineInComboBox.Tag = StudyAudioDevice.LINEIN;
            this.lineInComboBox.TabStop = false;
            this.lineInComboBox.Enabled = !this.devicesDisabled;
            if (this.devicesDisabled)
            {
                this.lineInComboBox.Visible = false;
                this.lineInComboBox.Top -= this.lineInComboBox.Height;
            }

            this.lineInTrackBar = new TrackBar();
            this.lineInTrackBar.Parent = this.lineInPanel;
            this.lineInTrackBar.Location = new Point(lineInComboBox.Left, lineInComboBox.Top+lineInComboBox.Height+3);
            this.lineInTrackBar.Size = playbackTrackBar.Size;
            this.lineInTrackBar.Minimum = 0;
            this.lineInTrackBar.Maximum = 100;
            this.lineInTrackBar.TickFrequency = 10;
            this.lineInTrackBar.Scroll += new EventHandler(this.OnVolumeTrackBarScroll);
            this.lineInTrackBar.Tag = StudyAudioDevice.LINEIN;
            this.lineInTrackBar.Enabled = false;
            this.lineInTrackBar.TabStop = false;
            this.lineInPanel.Size = new Size(mainPanel.Width, lineInTrackBar.Bottom + 10);

            this.loopbackLabel = new Label();
            this.loopbackLabel.Parent = this.mainPanel;
            this.loopbackLabel.Location = new Point(lineInComboBox.Left, lineInPanel.Bottom + 15);
            this.loopbackLabel.Font = playbackLabel.Font;
            this.loopbackLabel.AutoSize = playbackLabel.AutoSize;
            // Loopback controls are only usable on a legacy OS; elsewhere they display the device
            // mirrored from playback.
            this.loopbackLabel.Enabled = this.isLegacyOs;

            this.loopbackComboBox = new ComboBox();
            this.loopbackComboBox.Parent = this.mainPanel;
            this.loopbackComboBox.Location = new Point(loopbackLabel.Left, loopbackLabel.Top+loopbackLabel.Height+3);
            this.loopbackComboBox.Size = this.playbackComboBox.Size;
            this.loopbackComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.loopbackComboBox.SelectedValueChanged += new EventHandler(device_SelectedValueChanged);
            this.loopbackComboBox.Tag = StudyAudioDevice.LOOPBACK;
            this.loopbackComboBox.Enabled = this.isLegacyOs;
            this.loopbackComboBox.TabStop = false;
            if (this.devicesDisabled)
            {
                this.loopbackComboBox.Visible = false;
                this.loopbackComboBox.Top -= this.loopbackComboBox.Height;
            }

            this.loopbackTrackBar = new TrackBar();
            this.loopbackTrackBar.Parent = this.mainPanel;
            this.loopbackTrackBar.Location = new Point(loopbackComboBox.Left, loopbackComboBox.Top+loopbackComboBox.Height+3);
            this.loopbackTrackBar.Size = playbackTrackBar.Size;
            this.loopbackTrackBar.Minimum = 0;
            this.loopbackTrackBar.Maximum = 100;
            this.loopbackTrackBar.TickFrequency = 10;
            this.loopbackTrackBar.Scroll += new EventHandler(this.OnVolumeTrackBarScroll);
            this.loopbackTrackBar.Tag = StudyAudioDevice.LOOPBACK;
            this.loopbackTrackBar.Enabled = false;
            this.loopbackTrackBar.TabStop = false;

            if (this.devicesDisabled)
            {
                this.loopbackComboBox.Visible = false;
                this.loopbackComboBox.Top -= this.loopbackComboBox.Height;
            }

            // A default-constructed AudioDevice is the first line-in entry, so the user can pick
            // no device. setDevice treats an entry whose FullName is null as clearing the
            // association. Adding items does not change the selection, so no change event fires
            // here.
            this.lineInComboBox.Items.Add(new AudioDevice());

            List<AudioDevice> lst;
            try
            {
                // Each role's list is fetched in its own try block, so a failure for one role
                // leaves the other combo boxes filled. A null list is skipped.
                lst = mixer.GetAudioDevices(StudyAudioDevice.PLAYBACKMASTER);
                if (lst != null)
                {
                    foreach (AudioDevice de in lst)
                    {
                        this.playbackComboBox.Items.Add(de);
                        // On a newer OS the loopback combo holds the same device objects as
                        // playback, which lets device_SelectedValueChanged find a playback device
                        // in the loopback list by IndexOf.
                        if (!this.isLegacyOs)
                        {
                            this.loopbackComboBox.Items.Add(de);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("SoundDeviceManager", "SoundDeviceManager: Exception when getting Playback audiodevices from mixer. Exception: " + ex.ToString());
            }

            try
            {
                lst = mixer.GetAudioDevices(StudyAudioDevice.RECORDINGMASTER);
                if (lst != null)
                {
                    foreach (AudioDevice de in lst)
                    {
                        this.micComboBox.Items.Add(de);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("SoundDeviceManager", "SoundDeviceManager: Exception when getting Microphone audiodevices from mixer. Exception: " + ex.ToString());
            }

            try
            {
                lst = mixer.GetAudioDevices(StudyAudioDevice.LINEIN);
                if (lst != null)
                {
                    foreach (AudioDevice de in lst)
                    {
                        this.lineInComboBox.Items.Add(de);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("SoundDeviceManager", "SoundDeviceManager: Exception when getting LineIn audiodevices from mixer. Exception: " + ex.ToString());
            }

            // Only a legacy OS has a separate loopback device list to query.
            if (this.isLegacyOs)
            {
                try
                {
                    lst = mixer.GetAudioDevices(StudyAudioDevice.LOOPBACK);
                    if (lst != null)
                    {
                        foreach (AudioDevice de in lst)
                        {
                            this.loopbackComboBox.Items.Add(de);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerClient.Log.LogError("SoundDeviceManager", "SoundDeviceManager: Exception when getting Loopback audiodevices from mixer. Exception: " + ex.ToString());
                }
            }

            try
            {
                // The mixer's Tag is cast to string and passed as the configuration to load. The
                // event subscriptions are in the same try block, so if loading throws, the form
                // gets no mixer events.
                this.mixer.LoadConfiguration((string)this.mixer.Tag);
                this.currentMixer.VolumeChanged += new Mixer.VolumeChangedHandler(new_VolumeChanged);
                this.currentMixer.SidetoneChanged += new Mixer.SidetoneChangedHandler(new_SidetoneChanged);
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("SoundDeviceManager", "SoundDeviceManager: Exception when Loading configuration from mixer. Exception: " + ex.ToString());
            }

            // This runs after the change handlers are wired. Selecting each associated device
            // therefore fires device_SelectedValueChanged, which enables the sliders and reads
            // their current volumes.
            this.setCurrentDevices();
            try
            {
                // The checkbox is the inverse of the mixer's mute state; an
                // InvalidOperationException from the mixer is shown as unchecked. Setting Checked
                // raises OnSidetoneCheckedChanged, which writes the mute state back and shows or
                // hides the sidetone slider.
                this.sidetoneCheckBox.Checked = !this.mixer.GetSidetoneMute();
            }
            catch (System.InvalidOperationException ex)
            {
                this.sidetoneCheckBox.Checked = false;
            }

            this.ApplyLocalizedText();

        }

        /// <summary>
        /// Selects, in each combo box, the device the mixer already has associated with that role.
        /// IndexOf relies on AudioDevice equality. A device missing from the list gives -1, which
        /// clears the selection. A null association leaves the box untouched.
        /// </summary>
        private void setCurrentDevices()
        {
            AudioDevice device;

            device = this.mixer.GetAssociatedDevice(StudyAudioDevice.PLAYBACKMASTER);
            AudioDevice device2 = this.mixer.GetAssociatedDevice(StudyAudioDevice.RECORDINGMASTER);
            AudioDevice device3 = this.mixer.GetAssociatedDevice(StudyAudioDevice.LINEIN);
            AudioDevice device4 = this.mixer.GetAssociatedDevice(StudyAudioDevice.LOOPBACK);

            if (device != null)
            {
                this.playbackComboBox.SelectedIndex = this.playbackComboBox.Items.IndexOf(device);
            }

            if (device2 != null)
            {
                this.micComboBox.SelectedIndex = this.micComboBox.Items.IndexOf(device2);
            }

            if (device3 != null)
            {
                this.lineInComboBox.SelectedIndex = this.lineInComboBox.Items.IndexOf(device3);
            }

            if (device4 != null)
            {
                this.loopbackComboBox.SelectedIndex = this.loopbackComboBox.Items.IndexOf(device4);
            }
        }

        /// <summary>
        /// Applies a combo-box choice. The role picks the slider. An entry with a null FullName
        /// disables and zeroes the slider and removes the mixer association. Otherwise the device
        /// is associated and its volume is read back. For example, 0.756 becomes (int)75.6 = 75 by
        /// truncation. TrackBar.Value rejects values outside 0 to 100, so GetVolume must return 0.0
        /// to 1.0.
        /// </summary>
        private void setDevice(AudioDevice audioDevice, StudyAudioDevice studyAudioDevice)
        {
            bool enabled = true;
            TrackBar trackBar = null;
            switch (studyAudioDevice)
            {
                case StudyAudioDevice.PLAYBACKMASTER: trackBar = this.playbackTrackBar; break;
                case StudyAudioDevice.RECORDINGMASTER: trackBar = this.micTrackBar; break;
                case StudyAudioDevice.LINEIN: trackBar = this.lineInTrackBar; break;
                // Loopback is associated in the mixer on every OS, but its slider is enabled only
                // on a legacy OS.
                case StudyAudioDevice.LOOPBACK: trackBar = this.loopbackTrackBar; enabled = this.isLegacyOs; break;
            }

            if (audioDevice.FullName == null)
            {
                trackBar.Enabled = false;
                trackBar.Value = 0;

                this.mixer.AssociateDevice(studyAudioDevice, null);
                return;

            }

            trackBar.Enabled = enabled;
            this.mixer.AssociateDevice(studyAudioDevice, audioDevice);

            float f = this.mixer.GetVolume(studyAudioDevice);
            trackBar.Value = (int)(f * 100f);
            this.toolTip.SetToolTip(trackBar, trackBar.Value.ToString());
        }

        /// <summary>
        /// Requires LOCAL to be set. It can be called again to relabel the controls; the second
        /// argument of each GetString call is the fallback text. The checkbox wording follows its
        /// current Enabled state, which new_SidetoneChanged sets.
        /// </summary>
        public void ApplyLocalizedText()
        {
            this.playbackLabel.Text = LOCAL.GetString("DEVICE_PLAYBACK", "Playback device");
            this.sidetoneEnabledText = LOCAL.GetString("CHK_SIDETONE_ENABLED", "Use sidetone");
            this.sidetoneDisabledText = LOCAL.GetString("CHK_SIDETONE_DISABLED", "Use sidetone (Not available)");
            this.sidetoneCheckBox.Text = this.sidetoneCheckBox.Enabled ? this.sidetoneEnabledText : this.sidetoneDisabledText;
            this.micLabel.Text = LOCAL.GetString("DEVICE_MIC", "Microphone device");
            this.lineInLabel.Text = LOCAL.GetString("DEVICE_LINEIN", "LineIn device");
            this.loopbackLabel.Text = LOCAL.GetString("DEVICE_LOOPBACK", "Loopback device");
        }

        /// <summary>
        /// Shows the sidetone slider only while checked and sets mute to the inverse of Checked. An
        /// InvalidOperationException from the mixer is ignored, so an unsupported sidetone leaves
        /// the checkbox usable without an error.
        /// </summary>
        private void OnSidetoneCheckedChanged(object sender, EventArgs e)
        {
            this.sidetoneTrackBar.Visible = this.sidetoneCheckBox.Checked;
            try
            {
                this.mixer.SetSidetoneMute(!this.sidetoneCheckBox.Checked);
            }
            catch (System.InvalidOperationException)
            {

            }
        }

        /// <summary>
        /// May be raised on a mixer thread. It returns early if the layout has not been built or
        /// the panel is detached. Otherwise BeginInvoke posts the same handler with the same
        /// arguments onto the parent's thread without blocking the caller; there InvokeRequired is
        /// false and the slider is updated.
        /// </summary>
        private void new_VolumeChanged(object sender, VolumeChangedEventArgs arg)
        {
            if (this.mainPanel == null || this.mainPanel.Parent == null)
            {
                return;
            }

            // Perform an invoke from the UI to update the volume sliders in the mixer UI 
            if (this.mainPanel.Parent.InvokeRequired)
            {
                this.mainPanel.Parent.BeginInvoke(new Mixer.VolumeChangedHandler(new_VolumeChanged), new object[] { sender, arg });
                return;
            }

            // Scales the mixer volume to the slider range; for example, 0.5 gives 50.
            int value = (int)(arg.Volume*100);
            TrackBar trackBar = null;

            switch (arg.Device)
            {
                case StudyAudioDevice.PLAYBACKMASTER: trackBar = this.playbackTrackBar; break;
                case StudyAudioDevice.RECORDINGMASTER: trackBar = this.micTrackBar; break;
                case StudyAudioDevice.LINEIN: trackBar = this.lineInTrackBar; break;
                case StudyAudioDevice.LOOPBACK: trackBar = this.loopbackTrackBar; break;
            }

            trackBar.Value = value;
            this.toolTip.SetToolTip(trackBar, value.ToString());
        }

        /// <summary>
        /// Runs under the same threading rules as new_VolumeChanged. If sidetone is unsupported,
        /// the checkbox is unchecked, disabled and relabelled; unchecking raises
        /// OnSidetoneCheckedChanged, whose mute call swallows InvalidOperationException. If
        /// supported, the checkbox is re-enabled before the slider volume and check state are
        /// applied.
        /// </summary>
        private void new_SidetoneChanged(object sender, SidetoneChangedEventArgs arg)
        {
            if (this.mainPanel == null || this.mainPanel.Parent == null)
            {
                return;
            }

            // Perform an invoke from the UI to update the volume sliders in the mixer UI 
            if (this.mainPanel.Parent.InvokeRequired)
            {
                this.mainPanel.Parent.BeginInvoke(new Mixer.SidetoneChangedHandler(new_SidetoneChanged), new object[] { sender, arg });
                return;
            }

            if (!arg.IsSidetoneSupported)
            {
                this.sidetoneCheckBox.Checked = false;
                this.sidetoneCheckBox.Enabled = false;
                this.sidetoneCheckBox.Text = this.sidetoneDisabledText;
                return;
            }

            this.sidetoneCheckBox.Text = this.sidetoneEnabledText;
            this.sidetoneCheckBox.Enabled = true;

            this.sidetoneTrackBar.Value = (int)(arg.Volume * 100f);
            this.sidetoneCheckBox.Checked = !arg.IsMuted;

        }

        /// <summary>
        /// Shared by all four volume sliders; the role comes from the slider's Tag. The mixer is
        /// written only when a device is associated for that role. A failed SetVolume is logged,
        /// and the tooltip is still refreshed with the new value.
        /// </summary>
        public void OnVolumeTrackBarScroll(object sender, EventArgs e)
        {
            TrackBar trackBar = (TrackBar)sender;

            StudyAudioDevice studyAudioDevice = (StudyAudioDevice)trackBar.Tag;
            AudioDevice device = this.mixer.GetAssociatedDevice(studyAudioDevice);

            if (device != null)
            {
                // Dividing by the double 100.0 keeps the fraction; integer division would turn
                // every value below 100 into 0. For example, 37 becomes 0.37.
                float f = (float)(trackBar.Value / 100.0);

                // Ignore exceptions when set volume is occuring due to the event not being handled properly for Microphone.
                try
                {
                    this.mixer.SetVolume(studyAudioDevice, f);
                }
                catch (Exception ex)
                {
                    LoggerClient.Log.LogError("SoundDeviceManager", "trackbar_Scroll: " + ex.ToString());
                }

                this.toolTip.SetToolTip(trackBar, trackBar.Value.ToString());
            }
        }

        /// <summary>
        /// Converts the slider to 0.0 to 1.0 with float division, so 25 gives 0.25. The tooltip
        /// update sits inside the try block, so it is skipped if the mixer throws
        /// InvalidOperationException.
        /// </summary>
        private void OnSidetoneTrackBarScroll(object sender, EventArgs e)
        {
            try
            {
                this.mixer.SetSidetoneVolume(sidetoneTrackBar.Value/100f);
                this.toolTip.SetToolTip(sidetoneTrackBar, sidetoneTrackBar.Value.ToString());
            }
            catch (System.InvalidOperationException)
            {

            }
        }

        /// <summary>
        /// Shared by all four combo boxes. The role from Tag and the selected AudioDevice are
        /// passed to setDevice. On a newer OS, a playback change also selects the same device in
        /// the loopback combo. That selection raises this handler again for the loopback role, so
        /// loopback is associated with the playback device.
        /// </summary>
        private void device_SelectedValueChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            StudyAudioDevice studyAudioDevice = (StudyAudioDevice)comboBox.Tag;
            AudioDevice device = (AudioDevice)comboBox.SelectedItem;

            try
            {
                setDevice(device, studyAudioDevice);


                if (!this.isLegacyOs)
                {
                    if (studyAudioDevice == StudyAudioDevice.PLAYBACKMASTER)
                    {
                        AudioDevice audioDevice = this.mixer.GetAssociatedDevice(StudyAudioDevice.PLAYBACKMASTER);
                        studyAudioDevice = (StudyAudioDevice)this.loopbackComboBox.Tag;
                        this.loopbackComboBox.SelectedIndex = this.loopbackComboBox.Items.IndexOf(audioDevice);
                    }
                }
            }
            catch (System.InvalidOperationException ex)
            {
                LoggerClient.Log.LogError("SoundDeviceManager", "MixerView.cboMixers_SelectedValueChanged: " + ex.ToString());
            }
        }

        /// <summary>
        /// Must be set before BuildLayout, which loads its configuration and subscribes to its
        /// events through the backing field.
        /// </summary>
        public Mixer mixer
        {
            get
            {
                return this.currentMixer;
            }
            set
            {
                this.currentMixer = value;
            }
        }

        /// <summary>
        /// Must be set before BuildLayout or ApplyLocalizedText, which read every label text
        /// through it.
        /// </summary>
        public Localization LOCAL
        {
            get
            {
                return this.localization;
            }
            set
            {
                this.localization = value;
            }
        }

        /// <summary>
        /// Write-only; its value is read only by BuildLayout.
        /// </summary>
        public bool DevicesDisabled
        {
            set
            {
                this.devicesDisabled = value;
            }
        }

        /// <summary>
        /// Disposes the listed controls directly. Disposing mainPanel also disposes its remaining
        /// child controls, such as the sub-panels, the sidetone checkbox and the sidetone slider.
        /// The mixer is treated as owned by this object: it is disposed and the reference cleared.
        /// </summary>
        public void Dispose()
        {
            this.playbackComboBox.Dispose();
            this.loopbackComboBox.Dispose();
            this.lineInComboBox.Dispose();
            this.micComboBox.Dispose();
            this.playbackLabel.Dispose();
            this.loopbackLabel.Dispose();
            this.lineInLabel.Dispose();
            this.micLabel.Dispose();
            this.playbackTrackBar.Dispose();
            this.loopbackTrackBar.Dispose();
            this.lineInTrackBar.Dispose();
            this.micTrackBar.Dispose();
            this.toolTip.Dispose();
            this.mainPanel.Dispose();

            this.localization = null;
            this.currentMixer.Dispose();
            this.currentMixer = null;
        }
    }

}
