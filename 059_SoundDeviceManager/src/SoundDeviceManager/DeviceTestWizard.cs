/*
 * Walks the user through testing each audio device selected in a SoundDeviceControl, one device
 * per step, so its volume can be adjusted while audio plays or records. On load it collects the
 * mixer combo boxes that have a selection into m_controls, lays out the form, loads localized
 * strings and shows step zero. Each combo box's Tag, read as a StudyAudioDevice, picks the test
 * for that step. Start drives a small state machine (Idle, Recording, Playing) advanced by the
 * tiPlayback timer, which grows coloured progress labels inside pnlProgressBG and calls
 * AudioTester.Tester to play a sample file or to record and then play. HandleStates keeps the
 * buttons in line with that state, and moving between steps replaces the tester with a fresh one.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using StudentLocalization;
using static Logger.LoggerClient;

namespace SoundDeviceManager
{
	/// <summary>
	/// Test form.
	/// </summary>
	public partial class DeviceTestWizard : Form
	{
        /// <summary>
        /// Idle means no test runs and Previous/Next follow the step position; Recording and
        /// Playing lock Next, Previous and Close until the timer or Stop returns the state to Idle.
        /// </summary>
        enum TestState { Idle, Recording, Playing };

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public DeviceTestWizard() {
			// Created before any test so that Next, Previous and the stop calls always have an
			// instance to act on.
			m_audioTester = new AudioTester.Tester();
            InitializeComponent();
		}
		#endregion

		#region Properties
		
		/// <summary>
		/// Mixer passed from caller.
		/// </summary>
		public SoundDeviceControl MixerView {
			// Must be set before the form loads, because OnLoad and GetDevices read its combo
			// boxes, track bars and labels straight away.
			get { return m_mixerView; }
			set { m_mixerView = value; }
		}

		/// <summary>
		/// Localization passed from caller.
		/// </summary>
		public Localization LOCAL {
			// Must also be set before loading; OnLoad uses it for its error messages and
			// InitMembers for every visible string.
			get { return m_local; }
			set { m_local = value; }
		}

		#endregion

		#region Event Handling Methods
		
		/// <summary>
		/// Track bar scrolled.
		/// </summary>
		private void OnVolumeScroll( object sender, EventArgs e ) {
            // The wizard has one shared track bar; this copies its value onto the mixer track bar
            // for the current step's device type and then calls the mixer's own scroll handler
            // with that bar, so the mixer applies the level just as if its control had been moved.
            TrackBar tb = ( TrackBar )sender;
            ComboBox device = ( ComboBox )m_controls[m_step];
            MixerControl.StudyAudioDevice not = ( MixerControl.StudyAudioDevice )device.Tag;
            switch ( not ) {
                case MixerControl.StudyAudioDevice.Speech:
				MixerView.playbackTrackBar.Value = tb.Value;
				MixerView.OnVolumeTrackBarScroll(MixerView.playbackTrackBar, e);
                break;
                case MixerControl.StudyAudioDevice.VoiceChat:
				MixerView.micTrackBar.Value = tb.Value;
				MixerView.OnVolumeTrackBarScroll(MixerView.micTrackBar, e);
                break;
                case MixerControl.StudyAudioDevice.GeneralAudio:
				MixerView.lineInTrackBar.Value = tb.Value;
				MixerView.OnVolumeTrackBarScroll(MixerView.lineInTrackBar, e);
                break;
                case MixerControl.StudyAudioDevice.GeneralAudio2:
				MixerView.loopbackTrackBar.Value = tb.Value;
				MixerView.OnVolumeTrackBarScroll(MixerView.loopbackTrackBar, e);
                break;
			}
			// Shows the numeric level, 0 to 100 as set in OnLoad, as a tooltip on the wizard's
			// track bar.
			MixerView.toolTip.SetToolTip( tb, tb.Value.ToString() );
		}

		/// <summary>
		/// Close clicked.
		/// </summary>
		private void OnCloseClick( object sender, EventArgs e ) {
            Close();
		}

		/// <summary>
		/// Next clicked.
		/// </summary>
		private void OnNextClick( object sender, EventArgs e ) {
			// Re-shows the test for the new step, then disposes and recreates the tester so no
			// recording or playback state carries over to the next device.
			Activate( 1 );			 
			m_audioTester.Dispose();
			m_audioTester = new AudioTester.Tester();
		}

		/// <summary>
		/// Back clicked.
		/// </summary>
		private void OnPrevClick( object sender, EventArgs e ) {
			// Same as Next, one step back; Previous is disabled at step zero, which keeps m_step
			// from going below zero.
			Activate( -1 );
			m_audioTester.Dispose();
			m_audioTester = new AudioTester.Tester();
		}

		/// <summary>
		/// Timer tick.
		/// </summary>
		private void OnPlaybackTick( object sender, EventArgs e ) {
            // Runs every 110 ms while a test is active; each tick grows one progress label and
            // then, unless it returns early, calls HandleStates.
            ComboBox device = ( ComboBox )m_controls[m_step];
            MixerControl.StudyAudioDevice not = ( MixerControl.StudyAudioDevice )device.Tag;
            // Integer division: the 400-pixel panel set in OnLoad gives 4 pixels per tick, while a
            // panel narrower than 100 pixels would give 0.
            int offset = pnlProgressBG.Width / 100;
            switch ( not ) {
                case MixerControl.StudyAudioDevice.Speech:
                // Speech test: the green bar starts at width 1 and must pass the full panel width;
                // after 100 ticks it is 401, above 400, so playback runs about 11 seconds.
                lblPlayed.Width = lblPlayed.Width + offset;
                lblExtraInfo.Text = STR_TEST_LISTEN_ADJUST;
                // Playback done?
				if ( lblPlayed.Width > pnlProgressBG.Width ) {
					tiPlayback.Enabled = false;
					lblPlayed.Text = STR_TEST_WAITING;
					lblExtraInfo.Text = "";
                    // Both stop calls run before the state returns to Idle; HandleStates at the
                    // end of this tick then re-enables the buttons.
                    m_status = TestState.Idle;
					StopPlay();
					StopRecord();
				}
				break;
                case MixerControl.StudyAudioDevice.VoiceChat:
                case MixerControl.StudyAudioDevice.GeneralAudio:
                case MixerControl.StudyAudioDevice.GeneralAudio2:
                    // Record-then-play tests use the left half for recording: the red bar grows
                    // from 1 by 4 per tick and passes 200, half of 400, after 50 ticks, about 5.5
                    // seconds.
                    if ( m_status == TestState.Recording ) {
                    lblRecorded.Width = lblRecorded.Width + offset;
                    lblRecorded.BringToFront();
                    if ( not == MixerControl.StudyAudioDevice.VoiceChat ) {
						lblExtraInfo.Text = STR_TEST_SPEAK_ADJUST;
                    }
                    else {
						lblExtraInfo.Text = STR_TEST_START_ADJUST;
                    }
                    // Record done?
				    if ( lblRecorded.Width > pnlProgressBG.Width / 2 ) {
					    lblRecorded.Text = STR_TEST_DONE;
					    lblPlay.Text = STR_TEST_PLAYING;
                        m_status = TestState.Playing;
					    StopRecord();
					    StartPlay();
					    return;
                    }
                }
                // Play done?
                if ( m_status == TestState.Playing ) {
                    lblPlayed.Width = lblPlayed.Width + offset;
                    lblExtraInfo.Text = STR_TEST_LISTEN;
				    if ( lblPlayed.Width > pnlProgressBG.Width / 2 ) {
					    tiPlayback.Enabled = false;
					    lblPlayed.Text = STR_TEST_DONE;
                        lblPlayed.BringToFront();
                        m_status = TestState.Idle;
                        lblExtraInfo.Text = "";
					    StopRecord();
					    StopPlay();
				    }
                    else if(lblPlayed.Width >= pnlProgressBG.Width) {
                        StopPlay();
                        m_status = TestState.Idle;
                    }
                }
                break;
            }
            // In Idle this calls Activate(0), which re-runs ShowTest and so hides the progress
            // bars and resets the waiting texts after a finished test.
            HandleStates();
		}

		/// <summary>
		/// Start test clicked.
		/// </summary>
		private void OnStartTestClick( object sender, EventArgs e ) {
			// One button both starts and stops a test; while a test runs its text is Stop.
			if(m_status == TestState.Idle) {
				btnStartTest.Text = STR_BTN_STOP;
				// This path does not call HandleStates, so Next, Previous and Close are disabled
				// only by the HandleStates call at the end of the first tick.
				tiPlayback.Enabled = true;
			}
            else {
                // Stop: the timer goes off first so no further tick advances the state, then
                // HandleStates restores the Idle layout before the tester is stopped.
                tiPlayback.Enabled = false;
                m_status = TestState.Idle;
                HandleStates();
                StopRecord();
                StopPlay();	
                return;
            }
            // The current step's combo box Tag decides which test runs.
            ComboBox device = ( ComboBox )m_controls[m_step];
            MixerControl.StudyAudioDevice not = ( MixerControl.StudyAudioDevice )device.Tag;
            switch ( not )
            {
                case MixerControl.StudyAudioDevice.Speech:
                    // Anything left running from an earlier attempt is stopped and the buffer
                    // cleared before the sample file is read and played.
                    StopRecord();
                    StopPlay();
                    ClearBuffer();
                    if ( !Play( "test.wav" ) ) {
                        tiPlayback.Enabled = false;
                        m_status = TestState.Idle;
                        HandleStates();
                        return;
                    }
                    m_status = TestState.Playing;
                    lblPlay.Text = STR_TEST_PLAYING;
                    // Reset to width 1 at the panel's left edge; OnPlaybackTick grows it from here
                    // across the whole panel.
                    lblPlayed.Size = new System.Drawing.Size( 1, pnlProgressBG.Height );
                    lblPlayed.Location = new System.Drawing.Point( 0, 0 );
                    lblPlayed.BackColor = Color.FromArgb(65, 226, 65);
                    lblPlayed.Text = "";
                    lblPlayed.Visible = true;
                    StartPlay();
                    break;
                case MixerControl.StudyAudioDevice.VoiceChat:
                case MixerControl.StudyAudioDevice.GeneralAudio:
                case MixerControl.StudyAudioDevice.GeneralAudio2:
                    // The recording bar starts at the left edge and the playback bar at the
                    // midpoint, both width 1, so the two halves fill side by side.
                    m_status = TestState.Recording;
                    lblRecord.Text = STR_TEST_RECORDING;
                    lblRecorded.Size = new System.Drawing.Size( 1, pnlProgressBG.Height );
                    lblRecorded.Location = new System.Drawing.Point( 0, 0 );
                    lblRecorded.BackColor = Color.FromArgb(255, 89, 114);
                    lblRecorded.Text = "";
                    lblRecorded.Visible = true;
                    lblPlayed.Size = new System.Drawing.Size( 1, pnlProgressBG.Height );
                    // Half the panel width, 200 with the layout from OnLoad.
                    lblPlayed.Location = new System.Drawing.Point( pnlProgressBG.Width / 2, 0 );
                    lblPlayed.BackColor = Color.FromArgb(65, 226, 65);
                    lblPlayed.Text = "";
                    lblPlayed.Visible = true;
                    lblPlay.Text = "";
					// Playback is stopped and the tester's buffer cleared before recording begins.
					StopPlay();
					ClearBuffer();
					StartRecording();
					break;
			}
		}

		/// <summary>
		/// Open test dialog forms.
		/// </summary>
		private void OnLoad( object sender, EventArgs e ) {
			// GetDevices fills m_controls; with no selected device the form throws before any
			// layout work.
			if ( GetDevices() == false ) {
				throw new Exception( LOCAL.GetString( "TEST_ERR_NODEVICES", "No devices to test!" ) );
			}
			// Requiring a playback selection also makes m_controls[0] the playback combo box,
			// since GetDevices adds it first; StartPlay relies on that entry.
			if ( MixerView.playbackComboBox.Text.Length == 0 ) {
				throw new Exception( LOCAL.GetString( "TEST_ERR_NOPLAYBACK", "Playback device must be selected before starting the test!" ) );
			}
			// Panels
			BackColor = m_theme.ControlBackColor;
			// Layout is recomputed from the form size, replacing the designer positions: the
			// caption panel spans the top 80 pixels and the bottom panel sits near the bottom
			// edge.
			pnlCaption.Height = 80;
			pnlCaption.Width = this.Width;
			pnlCaption.Location = new Point( 0, 0 );
			pnlCaption.BackColor = m_theme.PanelColor;
			pnlCaption.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// Items
			lblTestCaption.Location = new Point( 15, 15 );
			lblTestInfo.Location = new Point( lblTestCaption.Left + 11, lblTestCaption.Top + lblTestCaption.Height + 10 );
			picLogo.Location = new Point( this.Width - picLogo.Width - 20, 25 );
			lblTestDeviceCaption.Location = new Point( lblTestCaption.Left, pnlCaption.Height + 10 );
			lblTestDeviceName.Location = new Point( lblTestDeviceCaption.Left + lblTestDeviceCaption.Width + 15, lblTestDeviceCaption.Top + 3 );
			// SeekBar: TrackBar
			m_trackScroll = new TrackBar();
			m_trackScroll.Parent = this;
			m_trackScroll.Location = new Point( lblTestDeviceCaption.Left, lblTestDeviceCaption.Top + lblTestDeviceCaption.Height + 8 );
			m_trackScroll.Size = new System.Drawing.Size( 400, 10 );
			m_trackScroll.Minimum = 0;
			m_trackScroll.Maximum = 100;
			m_trackScroll.TickFrequency = 10;
			m_trackScroll.Scroll += new System.EventHandler( this.OnVolumeScroll );
			pnlProgressBG.Location = new Point( lblTestDeviceCaption.Left, m_trackScroll.Top + m_trackScroll.Height + 5 );
			// The progress panel takes the track bar's 400-pixel width, the width all tick
			// arithmetic in OnPlaybackTick divides.
			pnlProgressBG.Size = new Size( m_trackScroll.Width, btnStartTest.Height );
			pnlProgressBG.BackColor = Color.LightGreen;
            
			lblItemCaption.Location = new Point( pnlProgressBG.Left + pnlProgressBG.Width + 40, lblTestDeviceCaption.Top );
			lblItemInfo.Location = new Point( lblItemCaption.Left, lblItemCaption.Top + lblItemCaption.Height );
			lblItemInfo.Width = 220;
			btnStartTest.Width = 200;
			btnStartTest.Location = new Point( lblItemCaption.Left, pnlProgressBG.Top );
            // Layout
			pnlBottom.Height = 50;
			pnlBottom.Width = this.Width;
			pnlBottom.Location = new Point( 0, this.Height - pnlBottom.Height - 25 );
			pnlBottom.BackColor = m_theme.PanelColor;
			pnlBottom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Extra info
            lblExtraInfo.Location = new Point( m_trackScroll.Left, pnlBottom.Top - lblExtraInfo.Height - 3 );
			lblExtraInfo.Width = m_trackScroll.Width;
			lblExtraInfo.Text = "";

			// Bottom buttons
			btnTestClose.Location = new Point( btnTestClose.Parent.Width - btnTestClose.Width - 20, ( btnTestClose.Parent.Height - btnTestClose.Height ) / 2 );
			// Close is wired here rather than in the designer.
			btnTestClose.Click += new System.EventHandler( this.OnCloseClick );
			btnNext.Location = new Point( 250, btnTestClose.Top );
			btnPrev.Location = new Point( btnNext.Left - btnPrev.Width - 5, btnTestClose.Top );
			// Step zero is shown first, so Previous starts disabled; Activate updates it
			// afterwards.
			btnPrev.Enabled = false;
			lblStatus.Location = new Point( 10, ( lblStatus.Parent.Height - lblStatus.Height ) / 2 );
			lblStatus.Visible = true;
			lblStatus.ForeColor = m_theme.BorderColor;
			// Playback timer.
			tiPlayback.Interval = 110;

			// The timer interval set just above overrides the designer's 500 ms, and the test
			// durations assume 110 ms per tick; strings must be loaded before ShowTest, which
			// reads the STR_ fields.
			InitMembers();
			ShowTest();
            this.Visible = true;
		}

		/// <summary>
		/// Get devices visible to this form.
		/// </summary>
		private bool GetDevices() {
			// Order sets the step order: playback, mic, line-in, then loopback, which is added
			// only when its combo box is also enabled.
			if ( MixerView.playbackComboBox.Text.Length > 0 ) {
				m_controls.Add( MixerView.playbackComboBox );
			}
			if ( MixerView.micComboBox.Text.Length > 0 ) {
				m_controls.Add( MixerView.micComboBox );
			}
			if ( MixerView.lineInComboBox.Text.Length > 0 ) {
				m_controls.Add( MixerView.lineInComboBox );
			}
			if ( MixerView.loopbackComboBox.Text.Length > 0 && MixerView.loopbackComboBox.Enabled ) {
				m_controls.Add( MixerView.loopbackComboBox );
			}
			// True when at least one device has a selection.
			return ( m_controls.Count > 0 );
		}

		/// <summary>
		/// Show test controls.
		/// </summary>
		private void Activate( int offset ) {
			// No bounds check here; m_step stays in range only because Previous and Next are
			// disabled at the first and last step. Activate(0) just refreshes the current step.
			m_step += offset;
			ShowTest();
			btnPrev.Enabled = !m_step.Equals( 0 );
			// With a single device both buttons end up disabled.
			btnNext.Enabled = !m_step.Equals( m_controls.Count - 1 );
		}

		/// <summary>
		/// Show test name and volume level.
		/// </summary>
		private void ShowTest() {
			// Resets the form for the current step: volume, device caption and name, help text and
			// the progress labels for its test type.
			ComboBox device = ( ComboBox )m_controls[m_step];
			MixerControl.StudyAudioDevice not = ( MixerControl.StudyAudioDevice )device.Tag;
			// Hide testlabels, they have to be visible depending current test
            lblRecord.Visible = false;
            lblRecorded.Visible = false;
            lblPlayed.Visible = false;
            MixerControl.StudyAudioDevice audioType = not;
            switch (audioType) {
                case MixerControl.StudyAudioDevice.Speech:
                    // The shared track bar starts from the matching mixer track bar's level, so
                    // adjusting it continues from the mixer's value.
                    m_trackScroll.Value = MixerView.playbackTrackBar.Value;
                    lblTestDeviceCaption.Text = MixerView.playbackLabel.Text + ":";
                    lblTestDeviceName.Text = MixerView.playbackComboBox.Text;
                    // Speech uses the whole panel for a single label; the other tests split the
                    // panel below.
                    lblPlay.Dock = DockStyle.Fill;
                    lblPlay.Visible = true;
                    lblPlay.Enabled = false;
                    lblItemInfo.Text = STR_TEST_PLAYBACK_INFO_1 + " " + STR_TEST_PLAYBACK_INFO_2;
                    lblPlay.Text = STR_TEST_WAITING_START;
                    break;
                case MixerControl.StudyAudioDevice.VoiceChat:
                    m_trackScroll.Value = MixerView.micTrackBar.Value;
                    lblTestDeviceCaption.Text = MixerView.micLabel.Text + ":";
                    lblTestDeviceName.Text = MixerView.micComboBox.Text;
                    lblItemInfo.Text = STR_TEST_MIC_INFO + " " + STR_TEST_ADJUST_DURING_REC;
                    break;
                case MixerControl.StudyAudioDevice.GeneralAudio:
                    m_trackScroll.Value = MixerView.lineInTrackBar.Value;
                    lblTestDeviceCaption.Text = MixerView.lineInLabel.Text + ":";
                    lblTestDeviceName.Text = MixerView.lineInComboBox.Text;
                    lblItemInfo.Text = STR_TEST_PROVIDE_AUDIO + " " + STR_TEST_ADJUST_DURING_REC;
                    break;
                case MixerControl.StudyAudioDevice.GeneralAudio2:
                    m_trackScroll.Value = MixerView.loopbackTrackBar.Value;
                    lblTestDeviceCaption.Text = MixerView.loopbackLabel.Text + ":";
                    lblTestDeviceName.Text = MixerView.loopbackComboBox.Text;
                    lblItemInfo.Text = STR_TEST_PROVIDE_AUDIO + " " + STR_TEST_ADJUST_DURING_REC;
                    break;
			}
			
			// Make progress bar visible only if real test
			MixerControl.StudyAudioDevice progType = not;
			switch (progType) {
				case MixerControl.StudyAudioDevice.VoiceChat:
				case MixerControl.StudyAudioDevice.GeneralAudio:
				case MixerControl.StudyAudioDevice.GeneralAudio2:
					// Record-then-play tests split the panel: lblPlay docks to the right half as
					// the playback area and lblRecord, sized the same, to the left half.
					lblPlay.Dock = DockStyle.Right;
					lblPlay.Width = pnlProgressBG.Width / 2;
					lblPlay.Text = "";
					lblPlay.Visible = true;
					lblRecord.Dock = DockStyle.Left;
					lblRecord.Size = lblPlay.Size;
					lblRecord.BackColor = Color.LightPink;
					lblRecord.Text = STR_TEST_WAITING_START;
					lblRecord.Enabled = false;
					lblRecord.Visible = true;
					break;
			}

			// Change record device to proper type
			if ( not != MixerControl.StudyAudioDevice.Speech ) {
				// Switches the mixer's active capture device to this step's type; a failure is
				// only logged and the step is shown anyway.
				try {
					m_mixerView.mixer.SelectActiveCaptureDevice( not );
				} catch ( System.Exception ex ) {
					Log.LogError( LOG_ID, "AssociateTestControls: " + ex.Message + " " + ex.StackTrace );
				}
			}
			lblItemCaption.Text = STR_TEST_INFO_CAPTION;
			lblTestDeviceName.Location = new Point( lblTestDeviceCaption.Left + lblTestDeviceCaption.Width + 15, lblTestDeviceCaption.Top + 3 );
            // For example, the second of three devices shows Step 2/3.
            lblStatus.Text = STR_TEST_STEP + " " + ( m_step + 1 ) + "/" + m_controls.Count;
			
            MixerView.toolTip.SetToolTip(m_trackScroll, m_trackScroll.Value.ToString());
        }

		/// <summary>
		/// Update the buttons depending on the test state.
		/// </summary>
		private void HandleStates() {
			// Idle re-enables Close and Start and, through Activate(0), restores Previous/Next by
			// position; Playing and Recording disable navigation and Close so the user cannot
			// leave mid-test.
			switch ( m_status ) {
				case TestState.Idle:
					Activate( 0 );
					btnTestClose.Enabled = true;
					btnStartTest.Enabled = true;
					btnStartTest.Text = STR_BTN_START;
					lblExtraInfo.Text = "";
					break;
				case TestState.Playing:
				case TestState.Recording:
					btnNext.Enabled = false;
					btnPrev.Enabled = false;
					btnTestClose.Enabled = false;
					btnStartTest.Text = STR_BTN_STOP;
					break;
			}
		}
		#endregion

		#region Localization

        /// <summary>
        /// Fills the form texts and the STR_ fields from LOCAL, each key paired with the English
        /// text given as the second argument.
        /// </summary>
        private void InitMembers()
        {
            this.Text = LOCAL.GetString("APP_TITLE", "Pridelio Sound Device Manager");
            lblTestCaption.Text = LOCAL.GetString("TEST_CAPTION", "Testing associated device volumes");
            lblTestInfo.Text = LOCAL.GetString("TEST_PROCEDURE_INFO", "Start the test and listen the device volume. Adjust if needed. When you are satisfied with the volume level then click the 'Next' button to continue.");
            btnNext.Text = LOCAL.GetString( "BTN_NEXT", "Next" );
            btnPrev.Text = LOCAL.GetString( "BTN_PREV", "Previous" );
            btnTestClose.Text = LOCAL.GetString( "BTN_CLOSE", "Close" );
            btnStartTest.Text = LOCAL.GetString( "BTN_START", "Start" );
            //
            // Strings
            //
            STR_BTN_START = LOCAL.GetString( "BTN_START", "Start" );
            STR_BTN_STOP = LOCAL.GetString( "BTN_STOP", "Stop" );
            // STR_TEST_WAITING and STR_TEST_WAITING_START are read from the same key.
            STR_TEST_WAITING = LOCAL.GetString( "TEST_WAITING_START", "Waiting for start..." );
            STR_TEST_ADJUST_DURING_REC = LOCAL.GetString( "TEST_ADJUST_DURING_REC", "Adjust volume during recording." );
            STR_TEST_DONE = LOCAL.GetString( "TEST_DONE", "Done" );
            STR_TEST_INFO_CAPTION = LOCAL.GetString( "TEST_INFO_CAPTION", "Test info" );
            STR_TEST_MIC_INFO = LOCAL.GetString( "TEST_MIC_INFO", "Speak to the microphone and listen to the recording." );
            STR_TEST_PLAYBACK_INFO_1 = LOCAL.GetString( "TEST_PLAYBACK_INFO_1", "A sample audio will be played." );
            STR_TEST_PLAYBACK_INFO_2 = LOCAL.GetString( "TEST_PLAYBACK_INFO_2", "Adjust volume during playing." );
            STR_TEST_PLAYING = LOCAL.GetString( "TEST_PLAYING", "Playing..." );
            STR_TEST_RECORDING = LOCAL.GetString( "TEST_RECORDING", "Recording..." );
            STR_TEST_STEP = LOCAL.GetString( "TEST_STEP", "Step" );
            STR_TEST_WAITING_START = LOCAL.GetString( "TEST_WAITING_START", "Waiting for start..." );
            STR_TEST_PROVIDE_AUDIO = LOCAL.GetString( "TEST_PROVIDE_AUDIO", "Provide audio to the device and listen to the recording." );
            STR_TEST_SPEAK_ADJUST = LOCAL.GetString( "TEST_SPEAK_ADJUST", "Speak and adjust" );
            STR_TEST_LISTEN_ADJUST = LOCAL.GetString( "TEST_LISTEN_ADJUST", "Listen and adjust" );
            STR_TEST_LISTEN = LOCAL.GetString( "TEST_LISTEN", "Listen the recording" );
            STR_TEST_START_ADJUST = LOCAL.GetString("TEST_START_ADJUST", "Start audio and adjust");
        }
		#endregion

        /// <summary>
        /// Open the playback device.
        /// </summary>
        private bool Play(string filename)
        {
            // Loads the named wave file into the tester ahead of StartPlay.
            m_audioTester.ReadWave(filename);
            return true;
        }

		/// <summary>
		/// Initiate the playback.
		/// </summary>
		private void StartPlay() {
            // Uses m_controls[0], the playback combo box, rather than the current step, so every
            // test plays through the device associated with the playback selection.
            ComboBox device = ( ComboBox )m_controls[0];
            MixerControl.StudyAudioDevice not = ( MixerControl.StudyAudioDevice )device.Tag;
            // The associated device's DeviceName is what the tester receives as the device
            // identifier.
            string deviceId = m_mixerView.mixer.GetAssociatedDevice( not ).DeviceName;
            Log.LogInformation( LOG_ID, "Playback with \"" + deviceId + "\"" );
            m_audioTester.StartPlayback( deviceId );
        }

		/// <summary>
		/// End the playback.
		/// </summary>
		private void StopPlay() {
            m_audioTester.StopPlayback();
        }

		/// <summary>
		/// End the recording.
		/// </summary>
		private void StopRecord() {
            m_audioTester.StopRecord();
        }

		/// <summary>
		/// Initiate the recording.
		/// </summary>
		private void StartRecording() {
			// Unlike StartPlay, recording uses the current step's device type.
			ComboBox device = ( ComboBox )m_controls[m_step];
			MixerControl.StudyAudioDevice not = ( MixerControl.StudyAudioDevice )device.Tag;
 			string deviceId = m_mixerView.mixer.GetAssociatedDevice( not ).DeviceName;
            Log.LogInformation( LOG_ID, "Recording with " + deviceId );
            m_audioTester.StartRecord( deviceId );
        }

		/// <summary>
		/// Clear local buffer for recorded stuff.
		/// </summary>
		private void ClearBuffer() {
            m_audioTester.ClearBuffer();
        }

		/// <summary>
		/// Identifier passed with every log entry from this form.
		/// </summary>
		private const string LOG_ID = "SoundDeviceManager";
        
		/// <summary>
		/// Wizard components.
		/// </summary>
		private TrackBar m_trackScroll;
		private SoundDeviceControl m_mixerView;
		/// <summary>
		/// ComboBox entries taken from the mixer in the order GetDevices adds them; m_step indexes
		/// into it.
		/// </summary>
		private ArrayList m_controls = new ArrayList();
		/// <summary>
		/// Index of the current step, starting at 0.
		/// </summary>
		private int m_step;
		private Localization m_local;
		private ThemeColors m_theme = new ThemeColors();
		
		/// <summary>
		/// Test recording/playback process.
		/// </summary>
        TestState m_status;
		/// <summary>
		/// Replaced on every Next and Previous click; the play, record and stop helpers act on
		/// whichever instance is current.
		/// </summary>
		AudioTester.Tester m_audioTester;

		/// <summary>
		/// Localization: Strings
		/// </summary>
		private string STR_BTN_START = "";
		/// <summary>
		/// These STR_ fields stay empty until InitMembers fills them during OnLoad.
		/// </summary>
		private string STR_BTN_STOP = "";
		private string STR_TEST_WAITING = "";
		private string STR_TEST_ADJUST_DURING_REC = "";
		private string STR_TEST_DONE = "";
		private string STR_TEST_INFO_CAPTION = "";
		private string STR_TEST_MIC_INFO = "";
		private string STR_TEST_PLAYBACK_INFO_1 = "";
		private string STR_TEST_PLAYBACK_INFO_2 = "";
		private string STR_TEST_PLAYING = "";
		private string STR_TEST_RECORDING = "";
		private string STR_TEST_STEP = "";
		private string STR_TEST_WAITING_START = "";
		private string STR_TEST_PROVIDE_AUDIO = "";
		private string STR_TEST_SPEAK_ADJUST = "";
		private string STR_TEST_LISTEN_ADJUST = "";
		private string STR_TEST_LISTEN = "";
		private string STR_TEST_START_ADJUST = "";
    }
}
