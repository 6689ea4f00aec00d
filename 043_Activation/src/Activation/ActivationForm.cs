/*
 * A Windows Forms window that passes token licensing operations to a LicenseHelper and lists the
 * resulting licenses in a read-only grid. The constructor stores the helper, creates the designer
 * controls, initialises a Localization from resource files in the startup folder, fills the
 * language menu from those same files and then applies the localized texts. The Activate, Cancel,
 * Bind, Deactivate and balloon-click handlers disable the form and call the matching helper Start
 * method; Retrieve calls QueryLicenses without disabling the form. Loading the form starts generic
 * validation. ShowLicenses is the public method that refills the grid and raises a tray balloon
 * when any license has no user.
 */
namespace Activation
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Resources;
    using System.Text;
    using System.Windows.Forms;

    using Pridelio.Licensing;

    using StudentLocalization;

    #endregion

    public class ActivationForm : Form
    {
        #region Constants

        /// <summary>
        /// Used three ways: as the Localization base name, as the file-based ResourceManager base
        /// name, and as the file-name prefix when scanning for language files, so these uses must
        /// agree.
        /// </summary>
        private const string RESOURCE_BASE_NAME = "StudyLocalization";

        /// <summary>
        /// Combined with the base name into the search pattern "StudyLocalization*.resources".
        /// </summary>
        private const string RESOURCE_SUFFIX = ".resources";

        #endregion

        #region Fields

        /// <summary>
        /// Set once by the constructor; every licensing action on the form goes through it.
        /// </summary>
        private readonly LicenseHelper licenseHelper;

        /// <summary>
        /// Created in the constructor; LanguageClick changes its Culture, and SetLocalization and
        /// the tooltip handlers read strings from it.
        /// </summary>
        private Localization localization;

        private IContainer components;

        private Button buttonActivate;

        private Button buttonCancellation;

        private Button buttonBind;

        private Button buttonUninstall;

        private Button buttonClose;

        private DataGridView dataGridViewLicenses;

        private Button buttonUpdateLicenses;

        private MenuStrip menuStripFile;

        private ToolStripMenuItem fileToolStripMenuItem;

        private ToolStripMenuItem languageToolStripMenuItem;

        private ToolStripMenuItem exitToolStripMenuItem;

        private DataGridViewTextBoxColumn DataColumnInstallationId;

        private DataGridViewTextBoxColumn DataColumnSWID;

        private DataGridViewTextBoxColumn DataColumnProductCode;

        private DataGridViewTextBoxColumn DataColumnLicenseUser;

        private DataGridViewTextBoxColumn DataColumnLicenseName;

        private DataGridViewTextBoxColumn DataColumnExpireDate;

        private DataGridViewTextBoxColumn DataColumnUsers;

        /// <summary>
        /// Created with this.components, so Dispose releases it; ShowLicenses raises its balloon,
        /// and a click on the balloon starts binding.
        /// </summary>
        private NotifyIcon notifyIconBind;

        #endregion

        /// <summary>
        /// Exposes the same Localization instance, so its current Culture is visible outside the
        /// form.
        /// </summary>
        public Localization ActivationLocalization
        {
            get
            {
                return this.localization;
            }
        }

        /// <summary>
        /// The order matters: InitializeComponent must create the controls before BuildMenu fills
        /// languageToolStripMenuItem, and Init must run before SetLocalization reads any strings.
        /// </summary>
        public ActivationForm(LicenseHelper aHelper)
        {
            this.licenseHelper = aHelper;

            InitializeComponent();

            this.localization = new Localization();
            this.localization.Init(RESOURCE_BASE_NAME, Application.StartupPath);

            this.BuildMenu();

            this.SetLocalization();
        }

        /// <summary>
        /// Builds one language menu entry per culture-specific resource file in the startup folder.
        /// Each entry is labelled with that culture's "language" string plus the code, and its Tag
        /// holds the code. The SortedList orders the entries by label.
        /// </summary>
        private void BuildMenu()
        {
            SortedList<string, string> menuItems = new SortedList<string, string>();

            ResourceManager trarsourceManager = ResourceManager.CreateFileBasedResourceManager(
                ActivationForm.RESOURCE_BASE_NAME,
                Application.StartupPath,
                null);

            DirectoryInfo info = new DirectoryInfo(Application.StartupPath);
            // The neutral "StudyLocalization.resources" also matches this pattern, but it has only
            // one dot, so ExtractLanguageCode returns null and the file is skipped.
            FileInfo[] files = info.GetFiles(RESOURCE_BASE_NAME + "*" + RESOURCE_SUFFIX);
            foreach (FileInfo fileInfo in files)
            {
                var lang = this.ExtractLanguageCode(fileInfo.Name);
                // ContainsValue skips a code that has already been added, so SortedList.Add never
                // meets a repeated key for the same code.
                if (lang != null && !menuItems.ContainsValue(lang))
                {
                    // new CultureInfo throws for a code the system does not recognise. If no
                    // "language" string resolves, GetString gives null and the label is just a
                    // space and the code.
                    var menuItem =
                        trarsourceManager.GetString("language", new CultureInfo(lang));
                    menuItems.Add(menuItem + " " + lang, lang);
                }
            }

            foreach (KeyValuePair<string, string> pair in menuItems)
            {
                ToolStripItem item = languageToolStripMenuItem.DropDownItems.Add(pair.Key);
                item.Tag = pair.Value;
                item.Click += this.LanguageClick;
            }

            // The manager is only needed while the labels are built, so the resource sets it
            // opened are released here.
            trarsourceManager.ReleaseAllResources();
        }

        /// <summary>
        /// The Tag holds the culture code stored by BuildMenu; assigning it to Culture and
        /// re-running SetLocalization re-texts the whole form.
        /// </summary>
        private void LanguageClick(object sender, EventArgs e)
        {
            ToolStripItem menuItem = (ToolStripItem)sender;
            this.localization.Culture = (string)menuItem.Tag;

            this.SetLocalization();
        }

        /// <summary>
        /// Runs at construction and after every language change. Each lookup passes a key and an
        /// English fallback, so a missing key still yields readable text. The title always gets the
        /// "Study " prefix.
        /// </summary>
        private void SetLocalization()
        {
            this.Text = "Study " + this.localization.GetString("ACTIVATIONTOOL_TITLE", "Token Tool");
            this.buttonActivate.Text = this.localization.GetString("ACTIVATIONTOOL_BUTTON_ACTIVATETOKEN", "Activate token");
            this.buttonCancellation.Text = this.localization.GetString("ACTIVATIONTOOL_BUTTON_CANCELTOKEN", "Cancel token");
            this.buttonBind.Text = this.localization.GetString("ACTIVATIONTOOL_BUTTON_BINDTOKENS", "Bind tokens to an account");
            this.buttonUninstall.Text = this.localization.GetString("ACTIVATIONTOOL_BUTTON_UNINSTALLTOKENS", "Deactivate all tokens");
            this.buttonClose.Text = this.localization.GetString("stCloseText", "Close");
            this.DataColumnInstallationId.HeaderText = this.localization.GetString("ACTIVATIONTOOL_DATACOLUMNHEADER_INSTALLATIONID", "Installation ID");
            this.DataColumnSWID.HeaderText = this.localization.GetString("ACTIVATIONTOOL_DATACOLUMNHEADER_SOFTWAREID", "Software ID");
            this.DataColumnProductCode.HeaderText = this.localization.GetString("ACTIVATIONTOOL_DATACOLUMNHEADER_PRODUCTCODE", "Product Code");
            this.DataColumnLicenseUser.HeaderText = this.localization.GetString("ACTIVATIONTOOL_DATACOLUMNHEADER_LICENSEUSER", "License User");
            this.DataColumnLicenseName.HeaderText = this.localization.GetString("ACTIVATIONTOOL_DATACOLUMNHEADER_LICENSENAME", "License Name");
            this.DataColumnExpireDate.HeaderText = this.localization.GetString("ACTIVATIONTOOL_DATACOLUMNHEADER_EXPIRERATE", "Expires");
            this.DataColumnUsers.HeaderText = this.localization.GetString("ACTIVATIONTOOL_DATACOLUMNHEADER_USERS", "Users");
            this.buttonUpdateLicenses.Text = this.localization.GetString("ACTIVATIONTOOL_BUTTON_UPDATELICENSES", "Retrieve lost licenses");
            this.menuStripFile.Text = this.localization.GetString("fileText", "&File");
            this.fileToolStripMenuItem.Text = this.localization.GetString("fileText", "&File");
            this.languageToolStripMenuItem.Text = this.localization.GetString("ACTIVATIONTOOL_MENU_LANGUAGES", "&Languages");
            this.exitToolStripMenuItem.Text = this.localization.GetString("exitText", "&Exit");
            // Copies the already localized form title, so it must stay after the assignment to
            // this.Text.
            this.notifyIconBind.BalloonTipTitle = this.Text;
            this.notifyIconBind.BalloonTipText = this.localization.GetString("ACTIVATIONTOOL_TOOLTIP_BIND", "Unbound tokens were found. Please, bind unbound tokens to an user account by clicking here.");

            // Header lengths change with the language, so the columns are resized after the new
            // texts are set.
            this.dataGridViewLicenses.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// Returns the text between the first and the last dot. For
        /// "StudyLocalization.fr-FR.resources" the dots are at 17 and 23, so Substring(18, 5) gives
        /// "fr-FR". With one dot or none both indexes are equal and the result is null. Extra inner
        /// dots would stay in the result, e.g. "a.b".
        /// </summary>
        private string ExtractLanguageCode(string item)
        {
            string result = item;

            int prefixEnd = result.IndexOf(".");
            int suffixStart = result.LastIndexOf(".");

            if (prefixEnd != suffixStart)
            {
                return result.Substring(prefixEnd + 1, suffixStart - prefixEnd - 1);
            }

            return null;
        }

        /// <summary>
        /// Disabling the form stops further clicks while the helper runs; nothing in this class
        /// sets Enabled back to true.
        /// </summary>
        private void ButtonActivateClick(object sender, EventArgs e)
        {
            this.Enabled = false;
            this.BringToFront();
            this.licenseHelper.StartActivationProcess();
        }

        /// <summary>
        /// Same pattern as activation, handing over to the cancellation process.
        /// </summary>
        private void ButtonCancellationClick(object sender, EventArgs e)
        {
            this.Enabled = false;
            this.BringToFront();
            this.licenseHelper.StartCancellationProcess();
        }

        /// <summary>
        /// Same call the tray balloon click makes.
        /// </summary>
        private void ButtonBindClick(object sender, EventArgs e)
        {
            this.Enabled = false;
            this.BringToFront();
            this.licenseHelper.StartBindingProcess();
        }

        /// <summary>
        /// Asks for confirmation first, because deactivation covers every token.
        /// </summary>
        private void ButtonUninstallClick(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(
                this.localization.GetString("ACTIVATIONTOOL_AREYOUSURE_DEACTIVATE_ALL", "Are you sure you want to deactivate all tokens?"),
                this.Text,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // Only No returns here; with YesNo buttons the only other answer is Yes, which
            // proceeds.
            if (result == DialogResult.No)
            {
                return;
            }

            this.Enabled = false;
            this.BringToFront();
            this.licenseHelper.StartUninstallationProcess();
        }

        /// <summary>
        /// Dispose(true) runs the override below, which also releases the tray icon held by
        /// components.
        /// </summary>
        private void ButtonCloseClick(object sender, EventArgs e)
        {
            this.Close();
            this.Dispose(true);
        }

        /// <summary>
        /// Wired to the form's Load event, so validation starts once the window is loaded.
        /// </summary>
        private void StudyActivationFormLoad(object sender, EventArgs e)
        {
            this.licenseHelper.StartGenericValidationProcess();
        }

        /// <summary>
        /// Clears the grid before the null check, so a null list leaves the grid empty and shows no
        /// balloon.
        /// </summary>
        public void ShowLicenses(List<Pridelio.Licensing.License> licenses)
        {
            this.dataGridViewLicenses.Rows.Clear();

            if (licenses == null)
            {
                return;
            }

            bool hasUnboundLicenses = false;
            foreach (Pridelio.Licensing.License l in licenses)
            {
                // Rows.Add() returns the new row's index. Cells 0 to 6 follow the designer column
                // order: installation ID, SWID (filled with ProductId), product code, user,
                // license name, expiry and users.
                int rowId = this.dataGridViewLicenses.Rows.Add();
                this.dataGridViewLicenses.Rows[rowId].Cells[0].Value = l.InstallationId;
                this.dataGridViewLicenses.Rows[rowId].Cells[1].Value = l.ProductId;
                this.dataGridViewLicenses.Rows[rowId].Cells[2].Value = l.ProductCode;
                this.dataGridViewLicenses.Rows[rowId].Cells[3].Value = l.LicenseUser;
                this.dataGridViewLicenses.Rows[rowId].Cells[4].Value = l.LicenseName;
                if (l.IsTimeLimited)
                {
                    // Formatted with the thread's CurrentCulture, not with the Localization
                    // culture chosen in the menu.
                    this.dataGridViewLicenses.Rows[rowId].Cells[5].Value =
                        l.ExpirationDate.ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    // Licenses without a time or user limit show a blank cell rather than a
                    // default value.
                    this.dataGridViewLicenses.Rows[rowId].Cells[5].Value = string.Empty;
                }

                if (l.IsUserLimited)
                {
                    this.dataGridViewLicenses.Rows[rowId].Cells[6].Value = l.AllowedUsers;
                }
                else
                {
                    this.dataGridViewLicenses.Rows[rowId].Cells[6].Value = string.Empty;
                }

                // A null or empty LicenseUser counts as unbound; one such license is enough to
                // raise the balloon.
                if (l.LicenseUser == null || l.LicenseUser == string.Empty)
                {
                    hasUnboundLicenses = true;
                }
            }

            this.dataGridViewLicenses.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

            if (hasUnboundLicenses)
            {
                // The argument is a timeout in milliseconds (30 seconds), which the system may
                // adjust.
                this.notifyIconBind.ShowBalloonTip(30000);
            }
        }

        /// <summary>
        /// Unlike the other actions, this does not disable the form.
        /// </summary>
        private void ButtonUpdateLicensesClick(object sender, EventArgs e)
        {
            this.licenseHelper.QueryLicenses();
        }

        /// <summary>
        /// Same shutdown as the Close button.
        /// </summary>
        private void ExitToolStripMenuItemClick(object sender, EventArgs e)
        {
            this.Close();
            this.Dispose(true);
        }

        /// <summary>
        /// Wired to BalloonTipClicked in InitializeComponent, so clicking the balloon behaves like
        /// the Bind button.
        /// </summary>
        private void NotifyIconBindClick(object sender, EventArgs e)
        {
            this.Enabled = false;
            this.BringToFront();
            this.licenseHelper.StartBindingProcess();
        }

        /// <summary>
        /// Each hover creates a ToolTip and reads its text from the current culture, so tooltips
        /// follow language changes without SetLocalization touching them.
        /// </summary>
        private void ButtonActivateMouseHover(object sender, EventArgs e)
        {
            ToolTip tip = new ToolTip();
            tip.SetToolTip(
                (Button)sender,
                this.localization.GetString(
                    "ACTIVATIONTOOL_BUTTONTOOLTIP_ACTIVATE",
                    "Please click here if you have just installed the software for the first time or have previously cancelled or deactivated one or all tokens."));
        }

        /// <summary>
        /// Same hover pattern as the Activate tooltip, with the cancel text.
        /// </summary>
        private void ButtonCancellationMouseHover(object sender, EventArgs e)
        {
            ToolTip tip = new ToolTip();
            tip.SetToolTip(
                (Button)sender,
                this.localization.GetString(
                    "ACTIVATIONTOOL_BUTTONTOOLTIP_CANCEL",
                    "Please click here to cancel an existing token. This will allow you to activate the token at a later date on this or another PC/Server."));
        }

        /// <summary>
        /// Same hover pattern, with the bind text.
        /// </summary>
        private void ButtonBindMouseHover(object sender, EventArgs e)
        {
            ToolTip tip = new ToolTip();
            tip.SetToolTip(
                (Button)sender,
                this.localization.GetString(
                    "ACTIVATIONTOOL_BUTTONTOOLTIP_BIND",
                    "Please click here to link the activated tokens to a Contoso License account.  This will ensure that any future upgrade tokens that you are entitled to are sent to the correct account."));
        }

        /// <summary>
        /// Same hover pattern, with the retrieve-licenses text.
        /// </summary>
        private void ButtonUpdateLicensesMouseHover(object sender, EventArgs e)
        {
            ToolTip tip = new ToolTip();
            tip.SetToolTip(
                (Button)sender,
                this.localization.GetString(
                    "ACTIVATIONTOOL_BUTTONTOOLTIP_UPDATELICENSES",
                    "Please click here to retrieve details of all your token entitlement that have been activated on this PC/Server before and the software will reactivate them for you."));
        }

        /// <summary>
        /// Same hover pattern, with the deactivate-all text.
        /// </summary>
        private void ButtonUninstallMouseHover(object sender, EventArgs e)
        {
            ToolTip tip = new ToolTip();
            tip.SetToolTip(
                (Button)sender,
                this.localization.GetString(
                    "ACTIVATIONTOOL_BUTTONTOOLTIP_DEACTIVATE_ALL",
                    "Please click here to deactivate all your Contoso tokens.  This will allow you to move all your tokens to a different PC or overcome any possible token confusion on this PC by starting again."));
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds notifyIconBind, so disposing it releases the tray icon.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivationForm));
            this.buttonActivate = new System.Windows.Forms.Button();
            this.buttonCancellation = new System.Windows.Forms.Button();
            this.buttonBind = new System.Windows.Forms.Button();
            this.buttonUninstall = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.dataGridViewLicenses = new System.Windows.Forms.DataGridView();
            this.DataColumnInstallationId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataColumnSWID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataColumnProductCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataColumnLicenseUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataColumnLicenseName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataColumnExpireDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataColumnUsers = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonUpdateLicenses = new System.Windows.Forms.Button();
            this.menuStripFile = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIconBind = new System.Windows.Forms.NotifyIcon(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLicenses)).BeginInit();
            this.menuStripFile.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonActivate
            // 
            this.buttonActivate.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonActivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonActivate.Location = new System.Drawing.Point(12, 36);
            this.buttonActivate.Name = "buttonActivate";
            this.buttonActivate.Size = new System.Drawing.Size(225, 55);
            this.buttonActivate.TabIndex = 0;
            this.buttonActivate.Text = "Activate token";
            this.buttonActivate.UseVisualStyleBackColor = false;
            this.buttonActivate.Click += new System.EventHandler(this.ButtonActivateClick);
            this.buttonActivate.MouseHover += new System.EventHandler(this.ButtonActivateMouseHover);
            // 
            // buttonCancellation
            // 
            this.buttonCancellation.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonCancellation.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancellation.Location = new System.Drawing.Point(12, 97);
            this.buttonCancellation.Name = "buttonCancellation";
            this.buttonCancellation.Size = new System.Drawing.Size(225, 55);
            this.buttonCancellation.TabIndex = 2;
            this.buttonCancellation.Text = "Cancel token";
            this.buttonCancellation.UseVisualStyleBackColor = false;
            this.buttonCancellation.Click += new System.EventHandler(this.ButtonCancellationClick);
            this.buttonCancellation.MouseHover += new System.EventHandler(this.ButtonCancellationMouseHover);
            // 
            // buttonBind
            // 
            this.buttonBind.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonBind.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonBind.Location = new System.Drawing.Point(12, 158);
            this.buttonBind.Name = "buttonBind";
            this.buttonBind.Size = new System.Drawing.Size(225, 55);
            this.buttonBind.TabIndex = 3;
            this.buttonBind.Text = "Bind token(s) to an account";
            this.buttonBind.UseVisualStyleBackColor = false;
            this.buttonBind.Click += new System.EventHandler(this.ButtonBindClick);
            this.buttonBind.MouseHover += new System.EventHandler(this.ButtonBindMouseHover);
            // 
            // buttonUninstall
            // 
            this.buttonUninstall.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonUninstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonUninstall.Location = new System.Drawing.Point(12, 280);
            this.buttonUninstall.Name = "buttonUninstall";
            this.buttonUninstall.Size = new System.Drawing.Size(225, 55);
            this.buttonUninstall.TabIndex = 4;
            this.buttonUninstall.Text = "Deactivate all tokens";
            this.buttonUninstall.UseVisualStyleBackColor = false;
            this.buttonUninstall.Click += new System.EventHandler(this.ButtonUninstallClick);
            this.buttonUninstall.MouseHover += new System.EventHandler(this.ButtonUninstallMouseHover);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonClose.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonClose.Location = new System.Drawing.Point(13, 464);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(225, 55);
            this.buttonClose.TabIndex = 5;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new System.EventHandler(this.ButtonCloseClick);
            // 
            // dataGridViewLicenses
            // 
            this.dataGridViewLicenses.AllowUserToAddRows = false;
            this.dataGridViewLicenses.AllowUserToDeleteRows = false;
            this.dataGridViewLicenses.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewLicenses.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DataColumnInstallationId,
            this.DataColumnSWID,
            this.DataColumnProductCode,
            this.DataColumnLicenseUser,
            this.DataColumnLicenseName,
            this.DataColumnExpireDate,
            this.DataColumnUsers});
            this.dataGridViewLicenses.Location = new System.Drawing.Point(244, 36);
            this.dataGridViewLicenses.Name = "dataGridViewLicenses";
            this.dataGridViewLicenses.ReadOnly = true;
            this.dataGridViewLicenses.RowHeadersVisible = false;
            this.dataGridViewLicenses.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewLicenses.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewLicenses.Size = new System.Drawing.Size(660, 483);
            this.dataGridViewLicenses.TabIndex = 6;
            // 
            // DataColumnInstallationId
            // 
            this.DataColumnInstallationId.HeaderText = "InstallationId";
            this.DataColumnInstallationId.Name = "DataColumnInstallationId";
            this.DataColumnInstallationId.ReadOnly = true;
            this.DataColumnInstallationId.Width = 91;
            // 
            // DataColumnSWID
            // 
            this.DataColumnSWID.HeaderText = "SWID";
            this.DataColumnSWID.Name = "DataColumnSWID";
            this.DataColumnSWID.ReadOnly = true;
            this.DataColumnSWID.Width = 61;
            // 
            // DataColumnProductCode
            // 
            this.DataColumnProductCode.HeaderText = "ProductCode";
            this.DataColumnProductCode.Name = "DataColumnProductCode";
            this.DataColumnProductCode.ReadOnly = true;
            this.DataColumnProductCode.Width = 94;
            // 
            // DataColumnLicenseUser
            // 
            this.DataColumnLicenseUser.HeaderText = "User";
            this.DataColumnLicenseUser.Name = "DataColumnLicenseUser";
            this.DataColumnLicenseUser.ReadOnly = true;
            this.DataColumnLicenseUser.Width = 54;
            // 
            // DataColumnLicenseName
            // 
            this.DataColumnLicenseName.HeaderText = "LicenseName";
            this.DataColumnLicenseName.Name = "DataColumnLicenseName";
            this.DataColumnLicenseName.ReadOnly = true;
            this.DataColumnLicenseName.Width = 97;
            // 
            // DataColumnExpireDate
            // 
            this.DataColumnExpireDate.HeaderText = "Expires";
            this.DataColumnExpireDate.Name = "DataColumnExpireDate";
            this.DataColumnExpireDate.ReadOnly = true;
            this.DataColumnExpireDate.Width = 66;
            // 
            // DataColumnUsers
            // 
            this.DataColumnUsers.HeaderText = "Users";
            this.DataColumnUsers.Name = "DataColumnUsers";
            this.DataColumnUsers.ReadOnly = true;
            this.DataColumnUsers.Width = 59;
            // 
            // buttonUpdateLicenses
            // 
            this.buttonUpdateLicenses.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonUpdateLicenses.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonUpdateLicenses.Location = new System.Drawing.Point(12, 219);
            this.buttonUpdateLicenses.Name = "buttonUpdateLicenses";
            this.buttonUpdateLicenses.Size = new System.Drawing.Size(225, 55);
            this.buttonUpdateLicenses.TabIndex = 7;
            this.buttonUpdateLicenses.Text = "Update lost licenses";
            this.buttonUpdateLicenses.UseVisualStyleBackColor = false;
            this.buttonUpdateLicenses.Click += new System.EventHandler(this.ButtonUpdateLicensesClick);
            this.buttonUpdateLicenses.MouseHover += new System.EventHandler(this.ButtonUpdateLicensesMouseHover);
            // 
            // menuStripFile
            // 
            this.menuStripFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStripFile.Location = new System.Drawing.Point(0, 0);
            this.menuStripFile.Name = "menuStripFile";
            this.menuStripFile.Size = new System.Drawing.Size(916, 24);
            this.menuStripFile.TabIndex = 8;
            this.menuStripFile.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.languageToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            this.languageToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.languageToolStripMenuItem.Text = "&Languages";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItemClick);
            // 
            // notifyIconBind
            // 
            this.notifyIconBind.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIconBind.BalloonTipText = "Please, bind tokens to an user account.";
            this.notifyIconBind.BalloonTipTitle = "Study Token Tool";
            this.notifyIconBind.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconBind.Icon")));
            this.notifyIconBind.Visible = true;
            this.notifyIconBind.BalloonTipClicked += new System.EventHandler(this.NotifyIconBindClick);
            // 
            // ActivationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(35)))), ((int)(((byte)(39)))), ((int)(((byte)(43)))));
            this.ClientSize = new System.Drawing.Size(916, 531);
            this.Controls.Add(this.buttonUpdateLicenses);
            this.Controls.Add(this.dataGridViewLicenses);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonUninstall);
            this.Controls.Add(this.buttonBind);
            this.Controls.Add(this.buttonCancellation);
            this.Controls.Add(this.buttonActivate);
            this.Controls.Add(this.menuStripFile);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStripFile;
            this.MinimumSize = new System.Drawing.Size(932, 508);
            this.Name = "StudyActivationForm";
            this.Text = "Study Token Tool";
            this.Load += new System.EventHandler(this.StudyActivationFormLoad);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLicenses)).EndInit();
            this.menuStripFile.ResumeLayout(false);
            this.menuStripFile.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
