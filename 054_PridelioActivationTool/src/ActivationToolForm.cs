/*
 * Runs a borderless, always-on-top licence dialog that either lives inside the host process or
 * runs as its own process linked to the host over a named IPC channel. Both constructors wire the
 * same helper chain: configuration, then the installation and license helpers, then service and
 * process helpers. ShowInputForm chooses the layout for one process type and checks the web
 * service. The action button then runs the online call on a BackgroundWorker, or the offline
 * decorator chain is built instead. Every path ends by handing a ValidationResult back to the host
 * through ApplicationSharedAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using System.Security.Principal;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using Pridelio.ActivationTool.Communication;
using Pridelio.ActivationTool.Controls;
using Pridelio.ActivationTool.Core;
using Pridelio.ActivationTool.Extensions;
using Pridelio.Shared;
using Pridelio.ActivationTool.Properties;
using System.Globalization;
using Pridelio.ActivationTool.Exceptions;
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.ActivationTool.Core.Offline.Processes;

namespace Pridelio.ActivationTool
{
    public partial class ActivationToolForm : Form, IActivationToolSharedAction
    {
        /// <summary>
        /// Well-known object name under which a remote-context instance publishes
        /// ActivationToolSharedAction on its own server channel.
        /// </summary>
        private const string serverPortName = "ActivationToolRemoteObj";
        private const string pridelioApplicationServerChannelName = "PridelioApplicationIPCChannel";
        private const string pridelioApplicationServerPortName = "PridelioApplicationRemoteObj";
        
        /// <summary>
        /// Layout positions for the tall layout, which shows the login fields. The short layout
        /// subtracts 80 again, so each token-row control moves up by exactly the height the hidden
        /// login rows took. For example, lblToken goes from 192 to 112.
        /// </summary>
        private const int verticalOffset = 80;
        private const int tbTokenY = 110 + verticalOffset;
        private const int lblTokenY = 112 + verticalOffset;
        private const int btnActivationY = 151 + verticalOffset;
        private const int btnCancelY = 151 + verticalOffset;
        /// <summary>
        /// A fresh Guid per instance, so two tool processes never register client channels with the
        /// same name.
        /// </summary>
        private readonly string clientChannelName = "ActivationToolClient" + Guid.NewGuid().ToString();
        private readonly string serverChannelName = "PridelioActivationToolIPCChannel";
 
        /// <summary>
        /// Only the public (in-process) constructor assigns this, and the Start* and ShutDown
        /// members forward to it.
        /// </summary>
        private readonly ActivationToolSharedAction toolSharedAction;
        /// <summary>
        /// True only when built by the internal constructor. It decides whether the tool hosts its
        /// own IPC server channel and whether a remoting failure ends the process.
        /// </summary>
        private readonly bool isRemoteContext;
        /// <summary>
        /// The host's callback endpoint. It is either the object passed in, or a remoting proxy to
        /// the host's well-known object.
        /// </summary>
        private IApplicationSharedAction applicationSharedAction;

        private readonly InstallationHelper installationsHelper;
        private readonly ConfigurationHelper configurationHelper;
        private readonly ValidationHelper validationHelper;
        private readonly ClientMachineIdHelper clientMachineIdHelper;
        private readonly ServiceHelper serviceHelper;
        private readonly XmlRsaManager xmlRsaManager;
        private readonly ProcessesHelper processesHelper;
        private readonly LicenseHelper licensesHelper;

        /// <summary>
        /// Set by ShowInputForm and read later by the worker, the completion handler and the
        /// offline flow, so they all act on the type the dialog was opened for.
        /// </summary>
        private LicenseProcessType currentProcessType;
        /// <summary>
        /// Software IDs the host reported at start-up, replaceable later through SetSwids.
        /// </summary>
        private string[] swids;
        /// <summary>
        /// Culture name used in the registration link. It starts as the configured default and is
        /// updated by SetLanguage.
        /// </summary>
        private string language;

        private bool dragging;
        private Point offset;

        /// <summary>
        /// Remote-context construction. Settings come from the process's own app.config, and the
        /// host is reached through a proxy whose URL ends in the configured ConnectionID.
        /// </summary>
        internal ActivationToolForm()
        {
            isRemoteContext = true;
            LoggerHelper.Initialize(log4net.LogManager.GetLogger(typeof(ActivationToolForm)));
            configurationHelper = new ConfigurationHelper(System.Configuration.ConfigurationManager.AppSettings);
            // Registers the client channel and builds the proxy before anything else, because the
            // next line already calls the host to fetch the software IDs.
            ApplicationSharedAction = RegisterAndGetRemoteApplicationSharedAction(pridelioApplicationServerChannelName + configurationHelper.ConnectionID,
                pridelioApplicationServerPortName);
            swids = ApplicationSharedAction.GetSWIDs();
            validationHelper = new ValidationHelper(swids, true, this);
            xmlRsaManager = new XmlRsaManager();
            clientMachineIdHelper = new ClientMachineIdHelper();
            installationsHelper = new InstallationHelper(configurationHelper, new InstallationStorage());
            licensesHelper = new LicenseHelper(new LicenseStorage(), configurationHelper, xmlRsaManager, clientMachineIdHelper, installationsHelper);
            serviceHelper = new ServiceHelper(configurationHelper);
            processesHelper = new ProcessesHelper(serviceHelper, clientMachineIdHelper, installationsHelper, licensesHelper, configurationHelper);

            // A missing ConnectionID is logged and exit is requested. Application.Exit does not
            // return from this constructor, so the rest of the set-up still runs.
            if (configurationHelper.ConnectionID == null)
            {
                LoggerHelper.LogError("ConnectionID is not specified. Shutting down.");
                Application.Exit();
            }
            // Both processes append the same ConnectionID, which pairs this tool's server channel
            // name with the host that launched it.
            serverChannelName += configurationHelper.ConnectionID;
            Load += OnLoaded;
            language = configurationHelper.DefaultCulture;
            InitializeComponent();
    		btnCancel.GotFocus += OnBtnCancelGotFocus;
        }

        /// <summary>
        /// In-process construction. The host passes itself and its settings, so no channel is
        /// registered and remoting failures are only logged.
        /// </summary>
        public ActivationToolForm(IApplicationSharedAction owner, NameValueCollection settings)
        {
            LoggerHelper.Initialize(log4net.LogManager.GetLogger(typeof(ActivationToolForm)));
            if (owner == null) { throw new ArgumentNullException("owner"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }

            toolSharedAction = new ActivationToolSharedAction();
            configurationHelper = new ConfigurationHelper(settings);
            ApplicationSharedAction = owner;
            swids = ApplicationSharedAction.GetSWIDs();
            validationHelper = new ValidationHelper(swids, true, this);
            xmlRsaManager = new XmlRsaManager();
            clientMachineIdHelper = new ClientMachineIdHelper();
            installationsHelper = new InstallationHelper(configurationHelper, new InstallationStorage());
            licensesHelper = new LicenseHelper(new LicenseStorage(), configurationHelper, xmlRsaManager, clientMachineIdHelper, installationsHelper);
            serviceHelper = new ServiceHelper(configurationHelper);
            processesHelper = new ProcessesHelper(serviceHelper, clientMachineIdHelper, installationsHelper, licensesHelper, configurationHelper);

            Load += OnLoaded;
            language = configurationHelper.DefaultCulture;
            InitializeComponent();
    		btnCancel.GotFocus += OnBtnCancelGotFocus;
        }

        /// <summary>
        /// Assigned once in each constructor; the offline flow receives the same object as its
        /// communication point.
        /// </summary>
        internal IApplicationSharedAction ApplicationSharedAction
        {
            get { return applicationSharedAction; }
            set { applicationSharedAction = value; }
        }

        public bool IsRemoteContext { get { return isRemoteContext; } }

        /// <summary>
        /// Marshals onto the UI thread, then unregisters by the per-instance client channel name
        /// created in the field initialiser.
        /// </summary>
        public void UnregisterClientChannel()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EmptyDelegate(UnregisterClientChannel));
                return;
            }
            ChannelServices.UnregisterChannel(new IpcClientChannel(clientChannelName, null));
        }

        public static ActivationToolForm CreateActivationToolInstance(IApplicationSharedAction owner, NameValueCollection settings)
        {
            return new ActivationToolForm(owner, settings);
        }

        /// <summary>
        /// Prepares and shows the dialog for one process type. It marshals onto the UI thread
        /// first, because the host can call it from a remoting thread.
        /// </summary>
        internal void ShowInputForm(LicenseProcessType processType)
        {
            if (InvokeRequired)
            {
				BeginInvoke(new OneArgumentDelegate(ShowInputForm), processType);
                return;
            }
			currentProcessType = processType;
           	// Default tall layout (330 px high), kept for Bind and Uninstall. The token-based
           	// types shrink it to 222 px because the login rows are hidden.
           	Size size = new Size(420, 330);
            bool showTokenField = true;
            bool showLoginFields = true;
            bool tokenIsDown = false;

			// Clears any text left from the previous process before the new layout is applied.
			ClearInputForm();
            ShowInputForm();

            switch (processType)
            {
                case LicenseProcessType.Activation:
                    btnActivate.Text = Pridelio.ActivationTool.Properties.Resources.ActivateBtnTitle;
					pictureBox.Image = Pridelio.ActivationTool.Properties.Resources.BackgroundSmall;
                    headingLabel.Text = Pridelio.ActivationTool.Properties.Resources.ActivationHeaderText;
                    size = new Size(420, 222);
					showLoginFields = false;
                    tokenIsDown = true;
					pictureBox.Image = Pridelio.ActivationTool.Properties.Resources.BackgroundSmall;
                    break;
                case LicenseProcessType.Binding:
                    btnActivate.Text = Pridelio.ActivationTool.Properties.Resources.BindBtnTitle;
                	pictureBox.Image = Pridelio.ActivationTool.Properties.Resources.BackgroundLarge;
                    headingLabel.Text = Pridelio.ActivationTool.Properties.Resources.BindingHeaderText;
                    showTokenField = false;
                    break;
                case LicenseProcessType.Cancellation:
                    btnActivate.Text = Pridelio.ActivationTool.Properties.Resources.CancelBtnTitle;
                    headingLabel.Text = Pridelio.ActivationTool.Properties.Resources.CancellationHeaderText;
                    size = new Size(420, 222);
					showLoginFields = false;
                    tokenIsDown = true;
					pictureBox.Image = Pridelio.ActivationTool.Properties.Resources.BackgroundSmall;
                    break;
                case LicenseProcessType.ReActivation:
                    btnActivate.Text = Pridelio.ActivationTool.Properties.Resources.ReactivateBtnTitle;
                	headingLabel.Text = Pridelio.ActivationTool.Properties.Resources.ReactivationHeaderText;
                    size = new Size(420, 222);
					showLoginFields = false;
                    tokenIsDown = true;
					pictureBox.Image = Pridelio.ActivationTool.Properties.Resources.BackgroundSmall;
                    break;
                // Uninstall keeps the tall size and the token field, and sets no button text or
                // heading; it never shows the form on the online path anyway.
                case LicenseProcessType.Uninstallation:
                	showLoginFields = false;
                    break;
            }

            // Pinning the minimum and maximum sizes to the same value makes the chosen height
            // fixed.
            MinimumSize = size;
            MaximumSize = size;
            Size = size;
			// Centres the progress bar with a small offset. For 420×222 the top is 111 − height/2
			// − 20 and the left is 210 − width/2 + 5.
			progressBar.Top = size.Height/2- progressBar.Height/2-20;
			progressBar.Left = size.Width/2 - progressBar.Width/2+5;
			progressBar.BringToFront();
			lblUserName.Visible = showLoginFields;
			lblUserPassword.Visible = showLoginFields;
			lblToken.Visible = showTokenField;
			tbUserName.Visible = showLoginFields;
			tbPassword.Visible = showLoginFields;
			tbToken.Visible = showTokenField;
			footnoteLabel.Visible = showLoginFields;
			registerLink.Visible = showLoginFields;
			// The designer makes the system Control colour the form's transparency key. These
			// explicit RGB colours keep the labels and buttons from taking that keyed colour.
			labelActivationToolName.BackColor = Color.FromArgb(224, 225, 221);
			headingLabel.BackColor = Color.FromArgb(201, 202, 203);
			lblUserName.BackColor = Color.FromArgb(201, 202, 203);
			lblUserPassword.BackColor = Color.FromArgb(201, 202, 203);
			lblToken.BackColor = Color.FromArgb(201, 202, 203);
			btnActivate.BackColor = Color.FromArgb(201, 202, 203);
			btnCancel.BackColor = Color.FromArgb(201, 202, 203);
			footnoteLabel.BackColor = Color.FromArgb(210, 211, 210);
			registerLink.BackColor = Color.FromArgb(210, 211, 210);
			btnCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(201, 202, 203);
			btnCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(201, 202, 203);
			btnActivate.FlatAppearance.MouseDownBackColor = Color.FromArgb(201, 202, 203);
			btnActivate.FlatAppearance.MouseOverBackColor = Color.FromArgb(201, 202, 203);

			// In the short layout the token row and the buttons shift up by 80 px. For example,
			// btnActivate moves from 231 to 151, because the login rows above are hidden.
			if (tokenIsDown)
			{
               	SetControlY(lblToken, lblTokenY - 80);
				SetControlY(tbToken, tbTokenY - 80);
				SetControlY(btnActivate, btnActivationY - 80);
				SetControlY(btnCancel, btnCancelY - 80);
			}
            else
            {
				SetControlY(lblToken, lblTokenY);
    	        SetControlY(tbToken, tbTokenY);
        	    SetControlY(btnActivate, btnActivationY);
            	SetControlY(btnCancel, btnCancelY);
            }
			FocusAppropriateTextBox();
			WindowState = FormWindowState.Normal;
            // The form stays hidden while the connection is checked; it only becomes visible
            // below, once the service answers.
            HideInputForm();
			bool canContinue = true;
			// The loop repeats only when the first callback of the no-connection dialog has
			// cleared canContinue, which re-runs the connection check.
			do
			{
				canContinue = true;
                if (serviceHelper.CheckConnection())
            	{
					// Uninstall starts the online call at once, without ever showing the input
					// fields.
					if (processType == LicenseProcessType.Uninstallation)
					{
            	        OnlineProcessAction();
					}
                    else
                    {
                        // The designer starts the form at zero opacity and minimised, so this is
                        // the point where it first actually appears.
                        Opacity = 1;
						Visible = true;
                    }
                }
                else
                {
                    HideInputForm();
                    // The dialog offers the offline option only for types that have an offline
                    // flow. The second callback still re-checks and falls back to CancelFlow for
                    // Bind.
                    MessageDialog.ShowMessage(this, GetNoWebServiceConnectionMessage(processType), IsOfflineModeExists(processType), 
						(e) => { canContinue = false; },
						(e) => { if(IsOfflineModeExists(currentProcessType)) {OfflineProcess();} else {CancelFlow();} },
						(e) => { CancelFlow(); });
				}
			} while (!canContinue);
        }

        /// <summary>
        /// Asks the process helper for a generic validation and pushes the result to the host. It
        /// is called on load and when the user cancels.
        /// </summary>
        public void PerformGenericValidation()
        {
            ValidationResult validationResult = processesHelper.HandleGenericValidation();
            try
            {
                ApplicationSharedAction.LicenseValidationResult(validationResult);
            }
            catch (RemotingException e)
            {
                // In remote context, a failed call means the host is gone, so the tool shuts
                // itself down instead of lingering.
                if (IsRemoteContext)
                {
                    LoggerHelper.LogError("IPC error. Shutting down.", e);
                    Application.Exit();
                }
                else
                {
                    LoggerHelper.LogError(e.Message, e);
                }
            }
        }

        public void ShutDown()
        {
            toolSharedAction.ShutDown();
        }

        /// <summary>
        /// Same reporting pattern as PerformGenericValidation, but refreshes the licences for the
        /// current software IDs.
        /// </summary>
        public void StartUpdateLicensesProcess()
        {
            ValidationResult validationResult = processesHelper.HandleUpdateLicenses(swids);
            try
            {
                ApplicationSharedAction.LicenseValidationResult(validationResult);
            }
            catch (RemotingException e)
            {
                if (IsRemoteContext)
                {
                    LoggerHelper.LogError("IPC error. Shutting down.", e);
                    Application.Exit();
                }
                else
                {
                    LoggerHelper.LogError(e.Message, e);
                }
            }
        }

        /// <summary>
        /// The Start* members only forward to the in-process shared action object and do not touch
        /// this form directly.
        /// </summary>
        public void StartActivationProcess(string[] swids, string languageId)
        {
            toolSharedAction.StartActivationProcess(swids, languageId);
        }

        public void StartBindingProcess(string[] swids, string languageId)
        {
            toolSharedAction.StartBindingProcess(swids, languageId);
        }

        public void StartCancellationProcess(string[] swids, string languageId)
        {
            toolSharedAction.StartCancellationProcess(swids, languageId);
        }

        /// <summary>
        /// The explicit interface implementation takes no arguments; the public overloads below add
        /// a language and IDs.
        /// </summary>
        void IActivationToolSharedAction.StartUninstallationProcess()
        {
            toolSharedAction.StartUninstallationProcess();
        }

        public void StartUninstallationProcess(string languageId)
        {
            toolSharedAction.StartUninstallationProcess(languageId);
        }
        public void StartUninstallationProcess(string[] swids, string languageId)
        {
            toolSharedAction.StartUninstallationProcess(swids, languageId);
        }

        public void StartReactivationProcess(string[] swids, string languageId)
        {
            toolSharedAction.StartReactivationProcess(swids, languageId);
        }

        /// <summary>
        /// Keeps the validation helper's copy in step with the form's, since token validation
        /// depends on these IDs.
        /// </summary>
        internal void SetSwids(string[] sw_ids)
        {
            swids = sw_ids;
            validationHelper.SetSWIDs(sw_ids);
        }

        /// <summary>
        /// Resolves a culture with a three-step fallback: the requested name, else the configured
        /// default, else en-US. For example, an unknown name such as "xx-YY" makes the first
        /// constructor throw, so the default is tried next.
        /// </summary>
        internal void SetLanguage(string lang)
        {
            CultureInfo language;
            try
            {
                // A null or empty request means the configured default is used directly.
                language = new CultureInfo(String.IsNullOrEmpty(lang) ? configurationHelper.DefaultCulture : lang);
            }
            catch (Exception)
            {
                try
                {
                    language = new CultureInfo(configurationHelper.DefaultCulture);
                }
                catch (Exception)
                {
                    language = new CultureInfo("en-US");
                }
            }
            // Stores the normalised culture name, which the registration URL uses later.
            this.language = language.Name;
            ChangeLanguage(language);
        }


        private delegate void ChangeLanguageDelegate(CultureInfo lang);

        /// <summary>
        /// Switches the UI language at run time by changing the resource culture, the thread
        /// cultures and the localised properties of each control.
        /// </summary>
        private void ChangeLanguage(CultureInfo lang)
        {
            // Uses a synchronous Invoke, so the language is fully switched before SetLanguage
            // returns to its caller.
            if (progressBar.InvokeRequired)
            {
                progressBar.Invoke(new ChangeLanguageDelegate(ChangeLanguage), lang);
                return;
            }

            // Later Resources lookups, such as button titles and headings in ShowInputForm, now
            // resolve against this culture.
            Pridelio.ActivationTool.Properties.Resources.Culture = lang;

            Application.CurrentCulture = lang;
            Thread.CurrentThread.CurrentCulture = lang;
            Thread.CurrentThread.CurrentUICulture = lang;
            btnActivate.Text = Pridelio.ActivationTool.Properties.Resources.ActivateBtnTitle;
            Text = Pridelio.ActivationTool.Properties.Resources.FormTitle;

            // Reapplies the localised designer resources of the named controls for the new
            // culture, so their texts change without recreating the form.
            ComponentResourceManager res = new ComponentResourceManager(typeof(ActivationToolForm));

            res.ApplyResources(btnCancel, btnCancel.Name, lang);
            res.ApplyResources(lblUserName, lblUserName.Name, lang);
            res.ApplyResources(lblUserPassword, lblUserPassword.Name, lang);
            res.ApplyResources(lblToken, lblToken.Name, lang);
            res.ApplyResources(registerLink, registerLink.Name, lang);
            res.ApplyResources(footnoteLabel, footnoteLabel.Name, lang);
            res.ApplyResources(progressBar, progressBar.Name, lang);
            res.ApplyResources(labelActivationToolName, labelActivationToolName.Name, lang);
        }

        /// <summary>
        /// Moves a control vertically only; its X position, width and height stay unchanged.
        /// </summary>
        private void SetControlY(Control control, int y)
        {
            control.SetBounds(control.Location.X, y, control.Width, control.Height);
        }

        /// <summary>
        /// Publishes this tool's shared-action type so the host can call into the tool process. It
        /// is used only in remote context, from OnLoaded.
        /// </summary>
        private void ConfigureActivationToolChannel()
        {
            IDictionary channelProperties = new Hashtable();
            channelProperties["portName"] = serverChannelName;
            // The channel's authorizedGroup is set to the current Windows account name, so
            // connections are accepted only from processes of that user.
            using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
            {
                channelProperties["authorizedGroup"] = currentIdentity.Name;
            }
            IpcServerChannel ipcServerChannel = new IpcServerChannel(channelProperties, null);
            ChannelServices.RegisterChannel(ipcServerChannel, false);
            // In Singleton mode, every remote call is served by one shared
            // ActivationToolSharedAction instance.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ActivationToolSharedAction), serverPortName, WellKnownObjectMode.Singleton);
        }

        /// <summary>
        /// Registers this instance's client channel and returns a transparent proxy; no call
        /// reaches the host until a member is used.
        /// </summary>
        private IApplicationSharedAction RegisterAndGetRemoteApplicationSharedAction(string applicationServerChannelName, string applicationServerPortName)
        {
            IpcClientChannel ipcClientChannel = new IpcClientChannel(clientChannelName, null);
            ChannelServices.RegisterChannel(ipcClientChannel, false);
            return (IApplicationSharedAction)Activator.GetObject(typeof(IApplicationSharedAction),
                string.Format("ipc://{0}/{1}", applicationServerChannelName, applicationServerPortName));
        }

        private void HideInputForm()
        {
			Visible = false;
        }

        private void ShowInputForm()
        {
			Visible = true;
        }

        /// <summary>
        /// Empties all three inputs, including the password, whatever layout is active.
        /// </summary>
        private void ClearInputForm()
        {
            tbUserName.Clear();
            tbPassword.Clear();
            tbToken.Clear();
        }

        private delegate void EmptyDelegate();

        /// <summary>
        /// Marshals onto the UI thread, because the cancel path can also be reached from other
        /// threads.
        /// </summary>
        private void HideAndClearInputForm()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EmptyDelegate(HideAndClearInputForm));
                return;
            }
            ClearInputForm();
            HideInputForm();
        }

        private void OnActionBtnClicked(object sender, EventArgs e)
        {
            OnlineProcessAction();
        }

        /// <summary>
        /// Reads the inputs on the UI thread, runs the service call for the current type on a
        /// BackgroundWorker, and leaves the reporting to OnWorkerFinished.
        /// </summary>
        private void OnlineProcessAction()
        {
            FocusAppropriateTextBox();
            // All inputs are captured here because the worker thread must not read the text boxes.
            string tokenKey = tbToken.Text.Trim();
            string userEmail = tbUserName.Text.Trim();
            string password = tbPassword.Text.Trim();

            // Bind uses credentials and Uninstall uses software IDs, so only the token-based types
            // need a valid token to proceed.
            if (currentProcessType == LicenseProcessType.Uninstallation ||
                currentProcessType == LicenseProcessType.Binding ||
                validationHelper.ValidateToken(tokenKey))
            {
                ValidationResult validationResult = new ValidationResult();
                ShowProgressBar();

            	// A new worker is created per click; it has no reference kept beyond its own
            	// events.
            	BackgroundWorker cancellationBackgroundWorker = new BackgroundWorker();
            	cancellationBackgroundWorker.WorkerSupportsCancellation = true;
            	// Runs on a thread-pool thread and returns the helper's result through e.Result,
            	// which OnWorkerFinished then casts back.
            	cancellationBackgroundWorker.DoWork += delegate(object o, DoWorkEventArgs e)
            	                                       	{
            	                                       		switch (currentProcessType)
            	                                       		{
            	                                       			case LicenseProcessType.Activation:
            	                                       				validationResult = processesHelper.HandleActivation(tokenKey);
            	                                       				break;
            	                                       			case LicenseProcessType.ReActivation:
            	                                       				validationResult = processesHelper.HandleReactivation(tokenKey);
            	                                       				break;
            	                                       			case LicenseProcessType.Binding:
            	                                       				validationResult = processesHelper.HandleBinding(userEmail, password, swids);
            	                                       				break;
            	                                       			case LicenseProcessType.Cancellation:
            	                                       				validationResult = processesHelper.HandleCancellation(tokenKey);
            	                                       				break;
            	                                       			case LicenseProcessType.Uninstallation:
            	                                       				validationResult = processesHelper.HandleUnistallation(swids);
        	                                       					break;
											}
            	                                       		e.Result = validationResult;
            	                                       	};
            	cancellationBackgroundWorker.RunWorkerAsync();
            	cancellationBackgroundWorker.RunWorkerCompleted += OnWorkerFinished;
            }
        }

        private delegate void CancellationFinishedDelegate(object sender, RunWorkerCompletedEventArgs e);
        private delegate void OneArgumentDelegate(LicenseProcessType processType);

        /// <summary>
        /// Completion handler: hides the progress bar and form, then either starts the
        /// no-connection dialog or reports the result to the host.
        /// </summary>
        private void OnWorkerFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            // Posts itself to the UI thread when raised elsewhere, since it touches controls and
            // shows dialogs.
            if(InvokeRequired)
            {
				BeginInvoke(new CancellationFinishedDelegate(OnWorkerFinished), sender, e);
                return;
            }
            HideProgressBar();
            HideInputForm();
            ValidationResult validationResult = (ValidationResult) e.Result;
            //need to run offline flow
			if(validationResult.ErrorCode == 5 && validationResult.ErrorSubCode == 500)
            {
                // Error code 5 with sub code 500 is the one result routed to the same
                // no-connection dialog that ShowInputForm uses; here the first callback simply
                // re-shows the input form so the user can retry.
                MessageDialog.ShowMessage(this, GetNoWebServiceConnectionMessage(currentProcessType), IsOfflineModeExists(currentProcessType),
					(e1) => ShowInputForm(),
					(e1) => { if (IsOfflineModeExists(currentProcessType)) { OfflineProcess(); } else { CancelFlow(); } },
				    (e1) => { CancelFlow(); }
				);
                
				return;
            }
            // Any other result, success or failure, goes straight to the host.
            applicationSharedAction.LicenseValidationResult(validationResult);
        }

        /// <summary>
        /// Builds the offline flow for the current type as nested steps, where each outer step
        /// wraps the next. It then runs the flow with a data bundle of every helper it may need.
        /// </summary>
        private void OfflineProcess()
        {
            // build up a process
            
            IOfflineProcess offlineProcess = null;

            // Activation and Reactivation first ask for a token and Cancellation for an
            // installation ID; Uninstall needs no prompt. Bind has no case, so it leaves the
            // process null and nothing runs.
            switch (currentProcessType)
            {
                case LicenseProcessType.Activation:
                    offlineProcess = new ActivationLicenseProcess
                                        (
                                          new AskTokenProcess
                                              (
                                                Pridelio.ActivationTool.Properties.Resources.InputTokenMessageText,
                                                new ActivationRequestProcess()
                                              )
                                        );
                    break;
                case LicenseProcessType.ReActivation:
                    offlineProcess = new ReactivationLicenseProcess
                                        (
                                          new AskTokenProcess
                                              (
                                                Pridelio.ActivationTool.Properties.Resources.InputTokenMessageText,
                                                new ReactivationRequestProcess()
                                              )
                                        );
                    break;
                case LicenseProcessType.Cancellation:
                    offlineProcess = new AskInstallationIdProcess
                                        (
                                          Pridelio.ActivationTool.Properties.Resources.InputInstallationIdMessageText,
                                          new CancellationRequestProcess()
                                        );
                    break;
                case LicenseProcessType.Uninstallation:
                    offlineProcess = new UninstallRequestProcess();
                    break;
            }

            try
            {
                // Only ErrorCodeException is caught below; any other exception leaves this method
                // unchanged.
                if (offlineProcess != null)
                {
                    string clientMachineId = clientMachineIdHelper.GetCMID();
                    OfflineFlowData data = new OfflineFlowData();
                    data.ClientMachineId = clientMachineId;
                    data.UiOwner = this;
                    data.CommunicationPoint = applicationSharedAction;
                    data.Validation = validationHelper;
                    data.XmlRsaManager = xmlRsaManager;
                    data.LicenseHelper = licensesHelper;
                    data.InstallationHelper = installationsHelper;
                    data.ProcessHelper = processesHelper;
                    data.ProcessType = currentProcessType;
                    // Passes the IDs of every stored installation for these software IDs, so
                    // offline steps can refer to them.
                    List<Installation> installations = installationsHelper.GetAllForProduct(swids);
                    data.AllInstallations = installationsHelper.GetAllIds(installations);
                    data.SWIDs = swids;
                    offlineProcess.Execute(data);
                }
            }
            catch (ErrorCodeException ex)
            {
                // Converts the error into a ValidationResult tagged with the current type, so the
                // host gets a result even when the offline flow fails.
                ValidationResult validationResult = new ValidationResult();
                validationResult.ProcessType = currentProcessType;
                validationResult.InitValidationResultFromException(ex);
                applicationSharedAction.LicenseValidationResult(validationResult);
            }
        }

        /// <summary>
        /// Reports a failed result with error code 5 and sub code 510 to the host; the process type
        /// is left at its default.
        /// </summary>
        private void CancelFlow()
        {
               ValidationResult validationResult = new ValidationResult();
               validationResult.Result = false;
               validationResult.ErrorCode = 5;
               validationResult.ErrorSubCode = 510;
               applicationSharedAction.LicenseValidationResult(validationResult);	
        }

        private void HideProgressBar()
        {
            progressBar.Stop();
            progressBar.Visible = false;
        }

        /// <summary>
        /// Recentres on the current form size before starting, because the size differs between
        /// layouts.
        /// </summary>
        private void ShowProgressBar()
        {
            progressBar.Top = Size.Height / 2 - progressBar.Height / 2 -20;
            progressBar.Left = Size.Width / 2 - progressBar.Width / 2 +5;
            progressBar.Visible = true;
            progressBar.Invalidate();
            progressBar.Start();
        }

        /// <summary>
        /// Cancel still ends with a generic validation, so the host receives a result instead of
        /// waiting.
        /// </summary>
        private void OnBtnCancelClick(object sender, EventArgs e)
        {
            HideAndClearInputForm();
            PerformGenericValidation();
        }

        /// <summary>
        /// On first load, the remote instance opens its server channel before the first result is
        /// sent to the host.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (IsRemoteContext)
            {
                ConfigureActivationToolChannel();
            }
            PerformGenericValidation();
        }

        private void OnRegisterLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(GetRegistrationURLWithLanguage());
        }

        /// <summary>
        /// The template's {0} receives the stored culture name, for example "de-DE".
        /// </summary>
        private string GetRegistrationURLWithLanguage()
        {
            return String.Format(configurationHelper.RegistrationUrlTemplate, language);
        }

        /// <summary>
        /// The designer attaches these three handlers to the picture and the header labels, which
        /// lets the borderless form be dragged by them.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = true;  //Indicate that the form is being dragged.
                // The offset is the press point in the clicked control's coordinates.
                offset = new Point(e.X, e.Y);
            }
        }

        /// <summary>
        /// Moves the form by the cursor's shift from the press point. For example, a press at
        /// (30,10) and a move to (35,12) shifts the form by (5,2).
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                SetBounds(Left + (e.X - offset.X), Top + (e.Y - offset.Y), Width, Height);
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = false;
            }
        }

        /// <summary>
        /// The buttons are not tab stops, so focus landing on Cancel is sent back to the text
        /// input.
        /// </summary>
        private void OnBtnCancelGotFocus(object sender, EventArgs e)
        {
            FocusAppropriateTextBox();
        }

        /// <summary>
        /// The user name box is visible only in the login layout (Bind); every other layout focuses
        /// the token box.
        /// </summary>
        private void FocusAppropriateTextBox()
        {
            if(tbUserName.Visible)
            {
            	tbUserName.Focus();
            }
            else
            {
            	tbToken.Focus();
            }
        }

		/// <summary>
		/// Picks the no-connection text per type. Bind gets a distinct no-connection text, and
		/// unlisted types keep the activation text.
		/// </summary>
		private string GetNoWebServiceConnectionMessage(LicenseProcessType processType)
		{
			string message = Pridelio.ActivationTool.Properties.Resources.ActivationOfflineModeMessageText;
			switch (processType)
			{
				case LicenseProcessType.Activation:
					message = Pridelio.ActivationTool.Properties.Resources.ActivationOfflineModeMessageText;
					break;
				case LicenseProcessType.ReActivation:
					message = Pridelio.ActivationTool.Properties.Resources.ReactivationOfflineModeMessageText;
					break;
				case LicenseProcessType.Cancellation:
					message = Pridelio.ActivationTool.Properties.Resources.CancellationOfflineModeMessageText;
					break;
				case LicenseProcessType.Uninstallation:
					message = Pridelio.ActivationTool.Properties.Resources.UninstallationOfflineModeMessageText;
					break;
				case LicenseProcessType.Binding:
					message = Pridelio.ActivationTool.Properties.Resources.BindingNoConnectionMessageText;
					break;
			}
			return message;
		}
		
		/// <summary>
		/// Every type except Bind has an offline flow, which matches the cases OfflineProcess
		/// builds.
		/// </summary>
		private bool IsOfflineModeExists(LicenseProcessType processType)
		{
			return processType == LicenseProcessType.Activation || processType == LicenseProcessType.ReActivation || processType == LicenseProcessType.Cancellation || processType == LicenseProcessType.Uninstallation;
		}
    }
}
