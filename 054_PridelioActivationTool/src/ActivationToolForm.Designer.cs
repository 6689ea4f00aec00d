namespace Pridelio.ActivationTool
{
    partial class ActivationToolForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivationToolForm));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.labelActivationToolName = new System.Windows.Forms.Label();
            this.lblToken = new System.Windows.Forms.Label();
            this.tbToken = new System.Windows.Forms.TextBox();
            this.btnActivate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.registerLink = new System.Windows.Forms.LinkLabel();
            this.headingLabel = new System.Windows.Forms.Label();
            this.footnoteLabel = new System.Windows.Forms.Label();
            this.progressBar = new Pridelio.ActivationTool.Controls.XpProgressBar();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.lblUserPassword = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // labelActivationToolName
            // 
            resources.ApplyResources(this.labelActivationToolName, "labelActivationToolName");
            this.labelActivationToolName.BackColor = System.Drawing.Color.Transparent;
            this.labelActivationToolName.ForeColor = System.Drawing.Color.Red;
            this.labelActivationToolName.Name = "labelActivationToolName";
            this.labelActivationToolName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.labelActivationToolName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.labelActivationToolName.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // lblToken
            // 
            resources.ApplyResources(this.lblToken, "lblToken");
            this.lblToken.Name = "lblToken";
            this.lblToken.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.lblToken.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.lblToken.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // tbToken
            // 
            resources.ApplyResources(this.tbToken, "tbToken");
            this.tbToken.Name = "tbToken";
            // 
            // btnActivate
            // 
            this.btnActivate.BackColor = System.Drawing.Color.Transparent;
            this.btnActivate.BackgroundImage = Pridelio.ActivationTool.Properties.Resources.button_background;
            resources.ApplyResources(this.btnActivate, "btnActivate");
            this.btnActivate.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnActivate.FlatAppearance.BorderSize = 0;
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.TabStop = false;
            this.btnActivate.UseMnemonic = false;
            this.btnActivate.UseVisualStyleBackColor = false;
            this.btnActivate.Click += new System.EventHandler(this.OnActionBtnClicked);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BackgroundImage = Pridelio.ActivationTool.Properties.Resources.button_background_small;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabStop = false;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.OnBtnCancelClick);
            // 
            // registerLink
            // 
            resources.ApplyResources(this.registerLink, "registerLink");
            this.registerLink.Name = "registerLink";
            this.registerLink.TabStop = true;
            this.registerLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnRegisterLinkClicked);
            // 
            // headingLabel
            // 
            resources.ApplyResources(this.headingLabel, "headingLabel");
            this.headingLabel.Name = "headingLabel";
            this.headingLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.headingLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.headingLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // footnoteLabel
            // 
            resources.ApplyResources(this.footnoteLabel, "footnoteLabel");
            this.footnoteLabel.Name = "footnoteLabel";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.ColorBackGround = System.Drawing.Color.White;
            this.progressBar.ColorBarBorder = System.Drawing.Color.FromArgb(170, 240, 170);
            this.progressBar.ColorBarCenter = System.Drawing.Color.FromArgb(10, 150, 10);
            this.progressBar.ColorText = System.Drawing.Color.WhiteSmoke;
            this.progressBar.IsCycle = true;
            this.progressBar.Name = "progressBar";
            this.progressBar.Position = 50;
            this.progressBar.PositionMax = 100;
            this.progressBar.PositionMin = 0;
            this.progressBar.SteepWidth = 10;
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // tbUserName
            // 
            resources.ApplyResources(this.tbUserName, "tbUserName");
            this.tbUserName.Name = "tbUserName";
            // 
            // lblUserPassword
            // 
            resources.ApplyResources(this.lblUserPassword, "lblUserPassword");
            this.lblUserPassword.Name = "lblUserPassword";
            // 
            // lblUserName
            // 
            resources.ApplyResources(this.lblUserName, "lblUserName");
            this.lblUserName.Name = "lblUserName";
            // 
            // ActivationToolForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.lblUserPassword);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.footnoteLabel);
            this.Controls.Add(this.headingLabel);
            this.Controls.Add(this.registerLink);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.tbToken);
            this.Controls.Add(this.lblToken);
            this.Controls.Add(this.labelActivationToolName);
            this.Controls.Add(this.pictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivationToolForm";
            this.Opacity = 0D;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.SystemColors.Control;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Label labelActivationToolName;
        private System.Windows.Forms.Label lblToken;
        private System.Windows.Forms.TextBox tbToken;
        private System.Windows.Forms.Button btnActivate;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.LinkLabel registerLink;
        private Pridelio.ActivationTool.Controls.XpProgressBar progressBar;
        private System.Windows.Forms.Label headingLabel;
        private System.Windows.Forms.Label footnoteLabel;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.TextBox tbUserName;
        private System.Windows.Forms.Label lblUserPassword;
        private System.Windows.Forms.Label lblUserName;
    }
}
