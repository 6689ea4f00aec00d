/*
 * Builds the main window that lets the user associate audio devices and set their volumes for each
 * installed user, then saves the result as one association file per user. On load, it starts a
 * driver update helper and lays out the controls by code. It then reads the user names from the
 * registry subkeys, creates one Mixer per user, and builds one SoundDeviceControl per shown tab,
 * adding mixers, tabs and views in the same order. Culture changes, refreshes and audio device
 * events all rebuild text or views on the GUI thread. Saving writes the mixers' configurations and
 * can stop running student processes in the same session before the application exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Globalization;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using StudentLocalization;
using MixerControl;

namespace SoundDeviceManager
{

	/// <summary>
	/// Colors that can be set to all controls
	/// </summary>
	class ThemeColors
	{
		/// <summary>
		/// Used as the back color of the caption and bottom panels.
		/// </summary>
		public Color PanelColor =  Color.FromArgb(202,224,244);
		public Color ControlBackColor = Color.FromArgb(255, 240, 240, 240);
		public Color BorderColor = Color.FromArgb(85,141,194);
		/// <summary>
		/// Used for highlighted status text; BorderColor is used for normal status text.
		/// </summary>
		public Color ErrorColor = Color.Red;
	}

	/// <summary>
	/// Summary description for frmMain.	
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Used to marshal SwitchCulture and RefreshAudioDevices onto the GUI thread when they are
		/// called from another thread.
		/// </summary>
		private delegate void CultureChangedHandler(string a_Culture);
		private delegate void RefreshHandler();

		private const string StudyRegistryKey = "SOFTWARE\\Pridelio\\Study"; // alaavaimen polku
		private const string SharedComponentsRegistryKey = "Software\\Pridelio\\Shared Components"; // alaavaimen polku
		private const string TutorSettingsRegistryKey = "Software\\Pridelio\\Study\\Tutor\\Settings";
		private const string CultureValueName = "Culture"; // kieli
		private const string InstallationTypeValueName = "InstallationType"; // asennuksen tyyppi
		private const string AudioDeviceAssociationsSuffix = "_AudioDeviceAssociations.xml";
		private const string NoSaveSwitch = "/NOSAVE";
		/// <summary>
		/// Set as the process exit code on save when the caller passed /fromstudent.
		/// </summary>
		public static readonly int RestartExitCode = 100;

		#region Variables

		StudentLocalization.Localization localization = new StudentLocalization.Localization();

		/// <summary>
		/// Registry subkey names, one per user; CreateStructureToOrderUsers rewrites the STUDENT
		/// entries in place, so later reads see the rewritten names.
		/// </summary>
		private string[] installedUsers;

		/// <summary>
		/// Map of installed users indexed by sortable username since we want to keep the order
		/// </summary>
		SortedList userNames = new SortedList();
		/// <summary>
		/// True unless a TUTOR user exists and the installation type is MULTIPOINT; when true, only
		/// the TUTOR tab is built and its settings are copied to every other user on save.
		/// </summary>
		private bool quickInstallation;
		private bool devicesDisabled;
		/// <summary>
		/// Non-null only while the test dialog is open, which blocks a second start.
		/// </summary>
		private DeviceTestWizard testWizard;

		private ContextMenu languageMenu;

		/// <summary>
		/// One view per tab page, added in the same order as the tabs, so a tab index can be used
		/// to find its view.
		/// </summary>
		private List<SoundDeviceControl> mixerViews = new List<SoundDeviceControl>();


		#endregion

		private ThemeColors colors = new ThemeColors();
		private MixerControl.Mixer deviceMixer;
		private System.ComponentModel.IContainer components;
		private Panel pnlCaption;
		private Label lblInfo;
		private Label lblCaption;
		private Panel pnlBottom;
		private Label lblStatus;
		private Button btnClose;
		private Button btnSaveExit;
		private TabControl tabMixers;
		private TabPage tabPage1;
		private Timer statusTimer;
		private Label lblWizCaption;
		private Label lblWizInfo;
		private Button btnStartWiz;
		private PictureBox picLogo;
		private ToolTip toolTip;
		private Button buttonSetHeadsetDefaults;
		private Button btnRefresh;
		private Button btnLanguage;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The layout below sets sizes in order: the caption panel first, then the tab control
		/// under it, then the form height from the tab control, and the bottom bar from that
		/// height.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			// Check and update drivers
			if (System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == "x86")
			{
				// Started without waiting for it to finish; on architectures other than x86 and
				// AMD64, no installer is run.
				Process p = new Process();
				p.StartInfo.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\DriverInstaller.exe";
				p.StartInfo.Arguments = "UPDATE";
				p.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				p.Start();
			}
			else if (System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == "AMD64")
			{
				Process p = new Process();
				p.StartInfo.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\DriverInstaller_x64.exe";
				p.StartInfo.Arguments = "UPDATE";
				p.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				p.Start();
			}		

			// This mixer is only used to get device change events, which trigger a full rebuild of
			// the views.
			deviceMixer = new MixerControl.Mixer();
			deviceMixer.AudioDeviceEventOccured += new EventHandler(OnAudioDeviceEvent);

			this.BackColor = colors.ControlBackColor;
			// The check looks for the switch anywhere in the raw command line and is
			// case-sensitive.
			devicesDisabled = Environment.CommandLine.Contains(NoSaveSwitch);

			// Adjust relative sizes and positions of controls in the form based on formsize
			pnlCaption.Height = 70;
			// Anchoring left and right keeps the panel at full form width if the form is resized.
			pnlCaption.Width = Width;
			pnlCaption.Location = new Point(0, 0);
			pnlCaption.BackColor = colors.PanelColor;
			pnlCaption.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);

			lblCaption.Location = new Point(15, 15);

			lblInfo.Location = new Point(lblCaption.Left + 11, lblCaption.Top + lblCaption.Height + 10);

			// Keeps the logo 30 pixels from the right edge of the form.
			picLogo.Location = new Point(this.Width - picLogo.Width - 30, 25);

			// Adjust tab control and test controls position according to formsize
			tabMixers.Location = new Point(20, pnlCaption.Height + 15);
			tabMixers.Size = new Size(450, 500);
			// Puts the refresh button at the top right corner of the tab control, just above its
			// top edge.
			btnRefresh.Location = new Point(tabMixers.Left + tabMixers.Width - btnRefresh.Width - 5, tabMixers.Top - 3);
			lblWizCaption.Location = new Point(tabMixers.Left + tabMixers.Width + 20, tabMixers.Top + 20);
			lblWizCaption.Width = Width - lblWizCaption.Left - 25;
			lblWizInfo.Location = new Point(lblWizCaption.Left, lblWizCaption.Top + lblWizCaption.Height);
			lblWizInfo.Width = lblWizCaption.Width;
			btnStartWiz.Location = new Point(lblWizInfo.Left + 10, lblWizInfo.Top + lblWizInfo.Height);
			buttonSetHeadsetDefaults.Location = new Point(btnStartWiz.Left, btnStartWiz.Bottom + btnStartWiz.Height / 2);
			// With a caption height of 70, the tab control top is 85, so the form height becomes
			// 85 + 500 + 90 = 675.
			Height = tabMixers.Top + tabMixers.Height + 90;

			// Adjust button bar height and position according to formsize
			pnlBottom.Height = 50;
			pnlBottom.Width = Width;
			// With a height of 675 this places the bar at 675 - 50 - 30 = 595.
			pnlBottom.Location = new Point(0, Height - pnlBottom.Height - 30);
			pnlBottom.BackColor = colors.PanelColor;
			pnlBottom.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

			// Centres the button vertically in the bottom panel: (50 - 26) / 2 = 12 with the
			// designer height.
			btnClose.Location = new Point(btnClose.Parent.Width - btnClose.Width - 20, (int)(btnClose.Parent.Height - btnClose.Height) / 2);
			btnClose.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			// Close and Save are this form's own handlers, both of which end the application.
			btnClose.Click += new EventHandler(Close);

			btnSaveExit.Location = new Point(btnClose.Left - btnSaveExit.Width - 10, btnClose.Top);
			btnSaveExit.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			btnSaveExit.Click += new EventHandler(Save);
			btnLanguage.Location = new Point(btnSaveExit.Left - btnLanguage.Width - 15, btnSaveExit.Top);
			btnLanguage.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			btnLanguage.MouseClick += new MouseEventHandler(ShowLanguageMenu);
			btnLanguage.Enabled = true;

			lblStatus.Text = "";
			// The status label sits in the bottom panel, so its parent's height centres it
			// vertically.
			lblStatus.Location = new Point(10, (int)(lblStatus.Parent.Height - lblStatus.Height) / 2);


			// Init must run before SwitchCulture, and SwitchCulture must run before
			// ConstructLanguageMenu, because the menu marks its checked item by comparing against
			// the button text that SetFormTexts writes.
			localization.Init("StudyLocalization", Application.StartupPath);
			this.SwitchCulture(Culture);

			// Construct tabpage menu - kind of redundant information
			ConstructLanguageMenu();

			// Handle FormClosing.
			FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);

			// Find all Study components and register them to SortedList collection object 
			if (RegisterInstalledUsers() == false)
			{
				// Something went wrong! No studymanager/student -> no installation -> no tutor -> no study interface
				SetStatus(localization.GetString("EXC_NO_COMPONENTS", "No installed Study components!"), true, false);
			}
			else
			{
				// No tab stop if only one tab is shown
				if (tabMixers.TabCount == 1)
				{
					tabMixers.TabStop = false;
				}
				// Save and test buttons start disabled in the designer and are enabled here only
				// when at least one tab was built.
				btnSaveExit.Enabled = true;
				btnStartWiz.Enabled = true;

			}
			// The no-save mode shrinks the form to the tab control, hides saving and language
			// choice, and disables testing and headset defaults.
			if (devicesDisabled == true)
			{
				Width = tabMixers.Width + 50;
				btnSaveExit.Visible = false;
				btnStartWiz.Enabled = false;
				buttonSetHeadsetDefaults.Enabled = false;
				btnLanguage.Visible = false;
				tabMixers.Size = new Size(350, 420);
				Size = new Size(400, 600);
				lblCaption.Text = localization.GetString("APP_CAPTION_2", "Setting device volumes");
				lblInfo.Text = localization.GetString("APP_INFO_2", "Adjust appropriate volume levels to devices");
			}

			// TopMost is later cleared by the test button so the test dialog is not hidden behind
			// this form.
			btnClose.Focus();
			TopMost = true;
		}

		// Release the mixer and the device views when the form closes
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{		
			// After this, deviceMixer and mixerViews are null, so no refresh may run once closing
			// has started.
			deviceMixer.Dispose();
			deviceMixer = null;

			foreach (SoundDeviceControl file in mixerViews)
			{
				file.Dispose();
			}
			mixerViews.Clear();
			mixerViews = null;	
		}

		// Change the UI language
		private void SwitchCulture(string a_Culture)
		{
			// This method may be called from non GUI thread
			if (this.InvokeRequired)
			{
				// Invoke waits until the GUI thread has switched the culture before returning.
				CultureChangedHandler scd = new CultureChangedHandler(SwitchCulture);
				this.Invoke(scd, new object[] { a_Culture });
				return;
			}

			localization.Culture = a_Culture;

			// Form texts are set before the views, and btnLanguage text comes from
			// localization.Culture.
			SetFormTexts();

			// Update audio device views texts
			foreach (SoundDeviceControl view in mixerViews)
			{
				view.ApplyLocalizedText();
			}
		}

		/// <summary>
		/// Sets each label, button and tooltip from localization keys, with English fallback texts.
		/// </summary>
		private void SetFormTexts()
		{
			this.Text = localization.GetString("APP_TITLE", "Pridelio Sound Device Manager");
			lblCaption.Text = localization.GetString("APP_CAPTION", "Associating devices and setting device volumes");
			lblInfo.Text = localization.GetString("APP_INFO", "Select device from the list and adjust appropriate volume level");
			lblWizCaption.Text = localization.GetString("TEST_CAPTION", "Testing associated device volumes");
			string wizInfo = localization.GetString("TEST_INFO_1", "Playback device volumes are tested by listening a sample audio. Input device volumes are tested by recording the device and listening the recorded audio.");
			wizInfo = wizInfo + " " + localization.GetString("TEST_INFO_2", "Volumes can be adjusted during the test procedure.");
			wizInfo = wizInfo + "\n\n" + localization.GetString("TEST_INFO_3", "Click 'Start test' button to start the test procedure.");
			lblWizInfo.Text = wizInfo;
			toolTip.SetToolTip(btnRefresh, localization.GetString("TTIP_REFRESH", "Refresh"));

			btnStartWiz.Text = localization.GetString("BTN_STARTTEST", "Start test");
			toolTip.SetToolTip(btnStartWiz, localization.GetString("TTIP_STARTTEST", "Starts testing of all associated devices"));
			buttonSetHeadsetDefaults.Text = localization.GetString("BTN_SETHEADSETDEFAULTS", "Set Pridelio Headset defaults");
			toolTip.SetToolTip(buttonSetHeadsetDefaults, localization.GetString("TTIP_SETHEADSETDEFAULTS", "Sets optimal sound levels of Pridelio USB headset for the current device."));
			btnClose.Text = localization.GetString("BTN_CLOSE", "Close");
			toolTip.SetToolTip(btnClose, localization.GetString("TTIP_CLOSE", "Close without saving the settings"));
			btnSaveExit.Text = localization.GetString("BTN_SAVE", "Save and Exit");
			toolTip.SetToolTip(btnSaveExit, localization.GetString("TTIP_SAVE", "Saves current settings and exits"));
			// Shows the culture code in upper case, e.g. "en" becomes "EN"; ConstructLanguageMenu
			// compares against this text.
			btnLanguage.Text = localization.Culture.ToUpperInvariant();
		}


		/// <summary>
		/// Find studypc type (Student or Tutor) registry keys
		/// </summary>
		/// <returns></returns>
		private bool RegisterInstalledUsers()
		{
			// Null or empty means the registry key is missing or has no subkeys, and no tabs are
			// built.
			installedUsers = GetInstalledUsers();
			if (installedUsers == null || installedUsers.Length == 0)
			{
				return false;
			}

			// Create a datastructure to order the users by their alphabetic order - easier to combine with tab controls
			CreateStructureToOrderUsers(installedUsers);

			// Check if users other than TUTOR are apparent => Multipoint-installation => Tabs are enabled
			//  ..and not Tutor-installation => no changes to Studentmanager usernames
			string value;
			// Only the first TUTOR entry decides quickInstallation; if there is none, the field
			// keeps its current value.
			foreach (string user in installedUsers)
			{
				if (user.ToUpperInvariant().Equals("TUTOR"))
				{
					// Check installation type
					value = GetInstallationType();
					value = value.ToUpperInvariant();

					// A missing type defaults to "standard", which counts as a quick installation.
					this.quickInstallation = value.Equals("MULTIPOINT") ? false : true;
					break;
				}
			}

			// Removes the designer's placeholder page and any pages from an earlier build.
			tabMixers.TabPages.Clear();

			MixerControl.Mixer mixer;
			int tabIndex = 0;
			// Loops in registry order, not in the sorted order of userNames.
			for (int i = 0; i < installedUsers.Length; i++)
			{
				string installedUser = installedUsers[i];

				// Create mixer
				try
				{
					mixer = new MixerControl.Mixer();
					// The tag is the association file name later passed to SaveConfiguration, e.g.
					// "STUDY_STUDENT3_AudioDeviceAssociations.xml" for a rewritten student name.
					mixer.Tag = installedUser + AudioDeviceAssociationsSuffix;
				}
				catch (Exception ex)
				{
					// A failed mixer is reported, the status clears after the timer interval, and
					// that user is skipped.
					mixer = null;
					Logger.LoggerClient.Log.LogError("SoundDeviceManager", "SoundDeviceManager: Exception when creating mixer: " + ex.Message);
					SetStatus(localization.GetString("EXC_MIXER_CREATE", "Exception when creating mixer for:") + " " + installedUser, true, true);
				}
				if (mixer == null)
				{
					continue;
				}

				bool addTabControlPage = true;

				// Add installedUsers info into tabpages & create mixerview userinterface
				if (quickInstallation == true)
				{
					// In quick mode every user except TUTOR gets no tab; its mixer is disposed
					// below.
					addTabControlPage = installedUser.ToUpperInvariant().Equals("TUTOR");
				}

				if (addTabControlPage == true)
				{
					// Looks up the rewritten name in userNames and gets the original registry name
					// back as the tab title.
					tabMixers.TabPages.Add(userNames[userNames.GetKey(userNames.IndexOfKey(installedUser))].ToString());
					tabMixers.TabPages[tabIndex].Tag = mixer;
					tabMixers.TabPages[tabIndex].BackColor = Color.White;
					SoundDeviceControl mixerView = new SoundDeviceControl();
					mixerView.mixer = mixer;
					mixerView.LOCAL = localization;
					mixerView.DevicesDisabled = devicesDisabled;
					// The view builds its controls onto the given page, using the mixer and
					// settings assigned just above.
					mixerView.BuildLayout(tabMixers.TabPages[tabIndex]);
					mixerViews.Add(mixerView);
					tabIndex++;
				}
				else
				{
					// Mixers for users that get no tab are released at once.
					mixer.Dispose();
				}
			}
			// True only if at least one tab was added; all mixers may have failed, or been
			// skipped.
			return (tabMixers.TabPages.Count > 0);
		} // end registerInstalledUsers

		/// <summary>
		/// Raised by deviceMixer; RefreshAudioDevices marshals itself if this arrives off the GUI
		/// thread.
		/// </summary>
		private void OnAudioDeviceEvent(object sender, EventArgs e)
		{
			RefreshAudioDevices();
		}

		/// <summary>
		/// Add "users" to order the "users" alphabetically
		/// </summary>
		/// <param name="users"></param>
		private void CreateStructureToOrderUsers(String[] users)
		{
			// Add users alphabetically
			for (int i = 0; i < users.Length; i++)
			{
				// Keeps the original name as the value, so a tab title can show it while the key
				// is used for sorting.
				string keyingValue = users[i];
				// Sort "STUDENT1,2 and 3" before "STUDENT12" so change STUDENT[NUMBER] to = STUDYSTUDENT[NUMBER]
				if (users[i].ToUpperInvariant().StartsWith("STUDENT"))
				{
					// Replaces the first seven characters, the length of "STUDENT", whatever their
					// case: "Student3" becomes "STUDY_STUDENT3".
					users[i] = "STUDY_STUDENT" + (users[i]).Substring(7);
				}
				// SortedList.Add throws on a duplicate key, so two names that rewrite to the same
				// key would fail here; userNames must be cleared before each call.
				userNames.Add(users[i], keyingValue);
			}
		}

		/// <summary>
		/// Find the subkeys in Pridelio registry key
		/// </summary>
		/// <returns>Array of registry key names</returns>
		private String[] GetInstalledUsers()
		{
			String[] keys;
			RegistryKey registryKey = null;
			try
			{
				// If the key is missing, OpenSubKey returns null, and the call on the next line
				// throws into the catch, which returns null.
				registryKey = Registry.LocalMachine.OpenSubKey(StudyRegistryKey, false);
				keys = registryKey.GetSubKeyNames();
				registryKey.Close();
				return keys;
			}
			catch
			{
				if (registryKey != null)
				{
					registryKey.Close();
				}
				return null;
			}
		}

		/// <summary>
		/// Find the current UI culture from the registry
		/// </summary>
		/// <returns>Culture name</returns>
		private string Culture
		{
			// Reads the culture from the current user's registry; it falls back to "en" when the
			// value is missing, and the catch also returns "en" when the key is missing or the
			// value is not a string.
			get
			{
				string culture;
				RegistryKey registryKey = null;
				try
				{
					registryKey = Registry.CurrentUser.OpenSubKey(SharedComponentsRegistryKey, false);
					culture = (string)registryKey.GetValue(CultureValueName, "en");
					registryKey.Close();
					return culture;
				}
				catch
				{
					if (registryKey != null)
					{
						registryKey.Close();
					}
					return "en";
				}
			}
		}

		/// <summary>
		/// Find the current installation type
		/// </summary>
		/// <returns>Installation type</returns>
		private string GetInstallationType()
		{
			string installationType;
			RegistryKey registryKey = null;
			try
			{
				registryKey = Registry.LocalMachine.OpenSubKey(TutorSettingsRegistryKey, false);
				// Returns "standard" when the value is absent; a missing key falls into the catch
				// with the same result.
				installationType = (string)registryKey.GetValue(InstallationTypeValueName, "standard");
				registryKey.Close();
				return installationType;
			}
			catch
			{
				if (registryKey != null)
				{
					registryKey.Close();
				}
				return "standard";
			}
		}

		/// <summary>
		/// Set the informational text and additional style to the text label in the front
		/// </summary>
		/// <param name="Text"></param>
		/// <param name="Hilight"></param>
		private void SetStatus(string Text, bool Hilight, bool bClearAutomaticly)
		{
			// Stopping the timer first keeps a pending auto-clear from wiping the new text early.
			statusTimer.Enabled = false;
			lblStatus.Text = Text;
			if (Hilight)
			{
				lblStatus.ForeColor = colors.ErrorColor;
			}
			else
			{
				lblStatus.ForeColor = colors.BorderColor;
			}
			// The timer is only started for non-empty text, so passing "" with auto-clear just
			// clears the label; the tick clears text after the designer's 3000 ms interval.
			if (lblStatus.Text.Length > 0)
			{
				if (bClearAutomaticly)
				{
					statusTimer.Enabled = true;
				}
			}
			// Forces a repaint so the text shows even while the GUI thread stays busy, as during a
			// refresh.
			lblStatus.Refresh();
		}

		/// <summary>
		/// Add available cultures to process menu
		/// </summary>
		private void ConstructLanguageMenu()
		{
			List<CultureInfo> availableCultures = localization.GetAvailableCultures();
			// When no cultures are available the menu stays empty but still exists, so
			// ShowLanguageMenu can show it.
			languageMenu = new ContextMenu(); // Associated to a button to change UI language

			if (availableCultures.Count > 0)
			{
				MenuItem menuItem;
				CultureInfo culture;

				for (int i = 0; i < availableCultures.Count; i++)
				{
					culture = availableCultures[i];

					// The text reads, for example, "English  (English)" followed by a tab and
					// "EN".
					menuItem = new MenuItem(culture.DisplayName + "  (" + culture.NativeName + ")\t" + culture.Name.ToUpperInvariant());
					menuItem.Tag = culture;

					// Case-insensitive match against the culture code shown on the button marks
					// the current language.
					if (culture.Name.ToUpperInvariant() == btnLanguage.Text.ToUpperInvariant())
					{
						menuItem.Checked = true;
					}
					menuItem.Click += new EventHandler(ChangeCulture);
					languageMenu.MenuItems.Add(menuItem);
				}
			}
		}

		/// <summary>
		/// Save all audio settings and close the form
		/// </summary>
		private void Save(object sender, EventArgs e)
		{
			// In normal mode, each tab's mixer saves to its own file named by its tag.
			if (this.quickInstallation == false)
			{
				// Normal installation
				foreach (TabPage tabPage in tabMixers.TabPages)
				{
					Mixer mixer = (Mixer)tabPage.Tag;
					mixer.SaveConfiguration((string)mixer.Tag);
				}
			}
			else
			{
				// Quick installation - only Tutor usernames -> Add them to all others
				TabPage tabPage = tabMixers.TabPages[0];
				Mixer mixer = (Mixer)tabPage.Tag;
				// In quick mode, the only tab is TUTOR's; the same mixer settings are written to
				// that file and then to one file per other user.
				mixer.SaveConfiguration((string)mixer.Tag);
				// Add Audiodevice info to rest of the users  (= Copy file and change name to proper username)
				foreach (string user in installedUsers)
				{
					// These names come from installedUsers after the rewrite, so student files use
					// the STUDY_STUDENT form.
					if (!user.ToUpperInvariant().Equals("TUTOR"))
					{
						mixer.SaveConfiguration(user + AudioDeviceAssociationsSuffix);
					}
				}
			}

			// Check if the calling application needs to be restarted
			string[] args = Environment.GetCommandLineArgs();
			// An exact, case-sensitive match against each argument decides the restart path.
			string commandLineParameter = "/fromstudent";
			bool boolCallerProgramRestart = false;

			foreach (string st in args)
			{
				if (st.Equals(commandLineParameter) == true)
				{
					boolCallerProgramRestart = true;
				}
			}
			
			Process process = Process.GetCurrentProcess();
			Process[] procs = null;

			// Ask the user if Study should be restarted
			// - Only valid if we were not called from student
			if (!boolCallerProgramRestart)
			{
				// Holds the last unexpected error from stopping processes, so it is shown once
				// after the loop.
				Exception exception;

				try
				{
					// If the lookup throws, procs stays null and no confirmation is asked.
					procs = Process.GetProcessesByName("Student", process.MachineName);
				}
				catch (InvalidOperationException ex)
				{
					Logger.LoggerClient.Log.LogError("SoundDeviceManager", ex.ToString());

					MessageBox.Show(this,
						localization.GetString("STUDENT_RESTART_GET_EXCEPTION_TEXT", "Student processes could not be found. Details: ") + ex.ToString(),
						localization.GetString("STUDENT_RESTART_GET_EXCEPTION_CAPTION", "Error"));
				}

				// The question is only shown when at least one matching process was found.
				if (procs != null &&
					procs.Length > 0 &&
					MessageBox.Show(this,
						localization.GetString("STUDENT_RESTART_CONFIRMATION_TEXT", "Do you want to restart Study Student? Using new audio settings in Study Student require it to be restarted."),
						localization.GetString("STUDENT_RESTART_CONFIRMATION_CAPTION", "Confirmation"),
						MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					exception = null;

					// Kill only Student processes, which are in the same Session as the Configurator running. This is to prevent killing Student if
					// multiple users have been logged in via WTS to the same machine and one of the users runs the SoundDevice Manager.

					foreach (Process proc in procs)
					{
						// Only processes in this process's own session are stopped.
						if (proc.SessionId == process.SessionId)
						{
							try
							{
								Logger.LoggerClient.Log.LogInformation("SoundDeviceManager", String.Format("Killing process {0}...", proc.ProcessName));
								// Kill stops the process without waiting for it to exit.
								proc.Kill();
							}
							catch (InvalidOperationException ex)
							{
								Logger.LoggerClient.Log.LogWarning("SoundDeviceManager", ex.ToString());
							}
							catch (NotSupportedException ex)
							{
								Logger.LoggerClient.Log.LogWarning("SoundDeviceManager", ex.ToString());
							}
							catch (System.ComponentModel.Win32Exception ex)
							{
								Logger.LoggerClient.Log.LogWarning("SoundDeviceManager", ex.ToString());
							}
							catch (Exception ex)
							{
								// Only exceptions not caught above reach the user; the three
								// expected types are just logged as warnings.
								exception = ex;
								Logger.LoggerClient.Log.LogError("SoundDeviceManager", ex.ToString());
							}
						}
					}

					if (exception != null)
					{
						MessageBox.Show(this,
							localization.GetString("STUDENT_RESTART_KILL_EXCEPTION_TEXT", "Stopping Student process failed. Details: ") + exception.ToString(),
							localization.GetString("STUDENT_RESTART_KILL_EXCEPTION_CAPTION", "Error"));
					}
				}
			}

			if (boolCallerProgramRestart == true)
			{
				// The caller can read this exit code to know that it must restart.
				Environment.ExitCode = RestartExitCode;
			}

			// Exits whether or not stopping processes succeeded; nothing is saved by Close.
			Application.Exit();
		}

		/// <summary>
		/// Close without saving
		/// </summary>
		private void Close(object sender, EventArgs e)
		{
			// Ends the application without saving any configuration.
			Application.Exit();
		}

		/// <summary>
		/// Show language menu
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowLanguageMenu(object sender, MouseEventArgs e)
		{
			// Opens the menu at the click point, relative to the button.
			languageMenu.Show(btnLanguage, new Point(e.X, e.Y));
		}

		/// <summary>
		/// Change UI language
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ChangeCulture(object sender, EventArgs e)
		{
			// The menu item's Tag holds the CultureInfo set in ConstructLanguageMenu.
			MenuItem menuItem = (MenuItem)sender;
			CultureInfo culture = (CultureInfo)menuItem.Tag;
			localization.Culture = culture.Name;
			SwitchCulture(culture.Name); // Update UI label/texts	
			// Update check marks
			foreach (MenuItem item in languageMenu.MenuItems)
			{
				// Clears every check and then sets the one whose culture name matches, ignoring
				// case.
				item.Checked = false;
				CultureInfo compareCulture = (CultureInfo)item.Tag;
				if (culture.Name.ToUpperInvariant().Equals(compareCulture.Name.ToUpperInvariant()))
				{
					item.Checked = true;
				}
			}
		}

		private void OnStatusTimerTick(object sender, EventArgs e)
		{
			// One-shot: the timer stops itself, so each auto-clear needs a new SetStatus call.
			statusTimer.Enabled = false;
			lblStatus.Text = "";
		}

		private void OnStartTestClick(object sender, EventArgs e)
		{
			// Cleared so the modal test dialog is not covered by this form.
			TopMost = false;
			if (testWizard == null)
			{
				// The tab index selects the matching view because views and tabs are added in the
				// same order.
				SoundDeviceControl mixerView = mixerViews[tabMixers.SelectedIndex];
				if(mixerView.playbackComboBox.Text.Length == 0)
				{
					MessageBox.Show(
						localization.GetString("TEST_ERR_NOPLAYBACK", "Playback device must be selected before starting the test!"),
						this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				testWizard = new DeviceTestWizard();
				testWizard.Visible = false;
				testWizard.LOCAL = localization;
				
				// The form is dimmed while the dialog is open and restored, with testWizard reset,
				// once ShowDialog returns or throws.
				Opacity = 0.9;
				testWizard.Owner = this;
				testWizard.MixerView = mixerView;
				try
				{
					testWizard.ShowDialog();
				}
				catch (Exception ex)
				{
					MessageBox.Show((string)(ex.StackTrace + ": " + ex.Message), (string)this.Text);
				}
				Opacity = 1.0;
				testWizard = null;
				btnSaveExit.Focus();
			}
		}

		private void OnSetHeadsetDefaultsClick(object sender, EventArgs e)
		{
			// Guards against no selected tab, and against an index past the list of views.
			if (tabMixers.SelectedIndex < 0 || tabMixers.SelectedIndex >= mixerViews.Count)
			{
				return;
			}
			SoundDeviceControl mixerView = mixerViews[tabMixers.SelectedIndex];
			// set aux volume to 25%
			int auxValue = (int)(0.25 * mixerView.loopbackTrackBar.Maximum);
			// set rec volume to 80%
			int recvalue = (int)(0.8 * mixerView.micTrackBar.Maximum);
			// play to 25% so that we use 50 % in the system
			int playvalue = (int)(0.25 * mixerView.playbackTrackBar.Maximum);

			// With a Maximum of 100 the values are 25 for loopback, 80 for mic and 25 for
			// playback; the casts round down.
			mixerView.loopbackTrackBar.Value = auxValue;
			// Setting Value by code does not raise Scroll, so the handler is called directly to
			// apply each volume.
			mixerView.OnVolumeTrackBarScroll(mixerView.loopbackTrackBar, e);
			mixerView.micTrackBar.Value = recvalue;
			mixerView.OnVolumeTrackBarScroll(mixerView.micTrackBar, e);
			mixerView.playbackTrackBar.Value = playvalue;
			mixerView.OnVolumeTrackBarScroll(mixerView.playbackTrackBar, e);
		}

		private void OnRefreshClick(object sender, EventArgs e)
		{
			RefreshAudioDevices();
		}

		private void RefreshAudioDevices()
		{
			if (this.InvokeRequired)
			{
				// BeginInvoke queues the refresh without waiting, which keeps an event thread from
				// blocking on the GUI.
				this.BeginInvoke(new RefreshHandler(RefreshAudioDevices));
				return;
			}

			SetStatus(localization.GetString("STATUS_REFRESHING", "Refreshing audiodevices lists..."), false, false);
			// The tab control is hidden while its pages are torn down and rebuilt.
			tabMixers.Visible = false;

			foreach (SoundDeviceControl mv in mixerViews)
			{
				mv.Dispose();
			}
			mixerViews.Clear();

			// Must be cleared first, or adding the same users again would throw on duplicate keys.
			userNames.Clear();
			RegisterInstalledUsers();

			tabMixers.Visible = true;
			// Empty text clears the "refreshing" message at once; no timer is started.
			SetStatus("", false, true);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases only the designer's components, the timer and the tooltip; mixers and views
			// are released in MainForm_FormClosing.
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.pnlCaption = new System.Windows.Forms.Panel();
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.lblCaption = new System.Windows.Forms.Label();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.btnLanguage = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnSaveExit = new System.Windows.Forms.Button();
			this.tabMixers = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.statusTimer = new System.Windows.Forms.Timer(this.components);
			this.lblWizCaption = new System.Windows.Forms.Label();
			this.lblWizInfo = new System.Windows.Forms.Label();
			this.btnStartWiz = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonSetHeadsetDefaults = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.pnlCaption.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
			this.pnlBottom.SuspendLayout();
			this.tabMixers.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlCaption
			// 
			this.pnlCaption.Controls.Add(this.picLogo);
			this.pnlCaption.Controls.Add(this.lblInfo);
			this.pnlCaption.Controls.Add(this.lblCaption);
			this.pnlCaption.Location = new System.Drawing.Point(22, 12);
			this.pnlCaption.Name = "pnlCaption";
			this.pnlCaption.Size = new System.Drawing.Size(813, 51);
			this.pnlCaption.TabIndex = 3;
			// 
			// picLogo
			// 
			this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
			this.picLogo.Location = new System.Drawing.Point(541, 41);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(187, 23);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLogo.TabIndex = 2;
			this.picLogo.TabStop = false;
			// 
			// lblInfo
			// 
			this.lblInfo.AutoSize = true;
			this.lblInfo.Location = new System.Drawing.Point(26, 23);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(35, 13);
			this.lblInfo.TabIndex = 1;
			this.lblInfo.Text = "lblInfo";
			// 
			// lblCaption
			// 
			this.lblCaption.AutoSize = true;
			this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCaption.Location = new System.Drawing.Point(23, 0);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(72, 15);
			this.lblCaption.TabIndex = 0;
			this.lblCaption.Text = "lblCaption";
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.btnLanguage);
			this.pnlBottom.Controls.Add(this.lblStatus);
			this.pnlBottom.Controls.Add(this.btnClose);
			this.pnlBottom.Controls.Add(this.btnSaveExit);
			this.pnlBottom.Location = new System.Drawing.Point(17, 505);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(529, 60);
			this.pnlBottom.TabIndex = 4;
			// 
			// btnLanguage
			// 
			this.btnLanguage.Enabled = false;
			this.btnLanguage.Location = new System.Drawing.Point(199, 17);
			this.btnLanguage.Name = "btnLanguage";
			this.btnLanguage.Size = new System.Drawing.Size(55, 26);
			this.btnLanguage.TabIndex = 3;
			this.btnLanguage.TabStop = false;
			this.btnLanguage.Text = "btnLanguage";
			this.btnLanguage.UseVisualStyleBackColor = true;
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = true;
			this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblStatus.Location = new System.Drawing.Point(27, 17);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(56, 13);
			this.lblStatus.TabIndex = 2;
			this.lblStatus.Text = "lblStatus";
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(403, 17);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(102, 26);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "btnClose";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// btnSaveExit
			// 
			this.btnSaveExit.Enabled = false;
			this.btnSaveExit.Location = new System.Drawing.Point(267, 17);
			this.btnSaveExit.Name = "btnSaveExit";
			this.btnSaveExit.Size = new System.Drawing.Size(130, 26);
			this.btnSaveExit.TabIndex = 0;
			this.btnSaveExit.Text = "btnSaveExit";
			this.btnSaveExit.UseVisualStyleBackColor = true;
			// 
			// tabMixers
			// 
			this.tabMixers.Controls.Add(this.tabPage1);
			this.tabMixers.Location = new System.Drawing.Point(22, 84);
			this.tabMixers.Name = "tabMixers";
			this.tabMixers.SelectedIndex = 0;
			this.tabMixers.Size = new System.Drawing.Size(524, 415);
			this.tabMixers.TabIndex = 5;
			// 
			// tabPage1
			// 
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(516, 389);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// statusTimer
			// 
			this.statusTimer.Interval = 3000;
			this.statusTimer.Tick += new System.EventHandler(this.OnStatusTimerTick);
			// 
			// lblWizCaption
			// 
			this.lblWizCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblWizCaption.Location = new System.Drawing.Point(560, 106);
			this.lblWizCaption.Name = "lblWizCaption";
			this.lblWizCaption.Size = new System.Drawing.Size(266, 43);
			this.lblWizCaption.TabIndex = 6;
			this.lblWizCaption.Text = "lblWizCaption";
			// 
			// lblWizInfo
			// 
			this.lblWizInfo.Location = new System.Drawing.Point(560, 149);
			this.lblWizInfo.Name = "lblWizInfo";
			this.lblWizInfo.Size = new System.Drawing.Size(266, 112);
			this.lblWizInfo.TabIndex = 7;
			this.lblWizInfo.Text = "lblWizInfo";
			// 
			// btnStartWiz
			// 
			this.btnStartWiz.Enabled = false;
			this.btnStartWiz.Location = new System.Drawing.Point(573, 334);
			this.btnStartWiz.Name = "btnStartWiz";
			this.btnStartWiz.Size = new System.Drawing.Size(239, 36);
			this.btnStartWiz.TabIndex = 8;
			this.btnStartWiz.Text = "btnStartWiz";
			this.btnStartWiz.UseVisualStyleBackColor = true;
			this.btnStartWiz.Click += new System.EventHandler(this.OnStartTestClick);
			// 
			// buttonSetHeadsetDefaults
			// 
			this.buttonSetHeadsetDefaults.Location = new System.Drawing.Point(573, 374);
			this.buttonSetHeadsetDefaults.Name = "buttonSetHeadsetDefaults";
			this.buttonSetHeadsetDefaults.Size = new System.Drawing.Size(239, 36);
			this.buttonSetHeadsetDefaults.TabIndex = 9;
			this.buttonSetHeadsetDefaults.Text = "buttonSetHeadsetDefaults";
			this.buttonSetHeadsetDefaults.UseVisualStyleBackColor = true;
			this.buttonSetHeadsetDefaults.Click += new System.EventHandler(this.OnSetHeadsetDefaultsClick);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btnRefresh.Image")));
			this.btnRefresh.Location = new System.Drawing.Point(500, 80);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(36, 23);
			this.btnRefresh.TabIndex = 10;
			this.btnRefresh.TabStop = false;
			this.btnRefresh.UseVisualStyleBackColor = true;
			this.btnRefresh.Click += new System.EventHandler(this.OnRefreshClick);
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(847, 584);
			this.Controls.Add(this.btnRefresh);
			this.Controls.Add(this.buttonSetHeadsetDefaults);
			this.Controls.Add(this.btnStartWiz);
			this.Controls.Add(this.lblWizInfo);
			this.Controls.Add(this.lblWizCaption);
			this.Controls.Add(this.tabMixers);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.pnlCaption);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.pnlCaption.ResumeLayout(false);
			this.pnlCaption.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
			this.pnlBottom.ResumeLayout(false);
			this.pnlBottom.PerformLayout();
			this.tabMixers.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
