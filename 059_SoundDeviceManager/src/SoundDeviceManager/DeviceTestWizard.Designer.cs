namespace SoundDeviceManager {
    partial class DeviceTestWizard {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceTestWizard));
            this.pnlCaption = new System.Windows.Forms.Panel();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.lblTestInfo = new System.Windows.Forms.Label();
            this.lblTestCaption = new System.Windows.Forms.Label();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnNext = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnTestClose = new System.Windows.Forms.Button();
            this.lblTestDeviceCaption = new System.Windows.Forms.Label();
            this.lblTestDeviceName = new System.Windows.Forms.Label();
            this.pnlProgressBG = new System.Windows.Forms.Panel();
            this.lblRecorded = new System.Windows.Forms.Label();
            this.lblPlayed = new System.Windows.Forms.Label();
            this.lblRecord = new System.Windows.Forms.Label();
            this.lblPlay = new System.Windows.Forms.Label();
            this.btnStartTest = new System.Windows.Forms.Button();
            this.lblItemCaption = new System.Windows.Forms.Label();
            this.lblItemInfo = new System.Windows.Forms.Label();
            this.tiPlayback = new System.Windows.Forms.Timer( this.components );
            this.lblExtraInfo = new System.Windows.Forms.Label();
            this.pnlCaption.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.picLogo ) ).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.pnlProgressBG.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlCaption
            // 
            this.pnlCaption.Controls.Add( this.picLogo );
            this.pnlCaption.Controls.Add( this.lblTestInfo );
            this.pnlCaption.Controls.Add( this.lblTestCaption );
            this.pnlCaption.Location = new System.Drawing.Point( 12, 12 );
            this.pnlCaption.Name = "pnlCaption";
            this.pnlCaption.Size = new System.Drawing.Size( 670, 51 );
            this.pnlCaption.TabIndex = 4;
            // 
            // picLogo
            // 
            this.picLogo.Image = ( (System.Drawing.Image)( resources.GetObject( "picLogo.Image" ) ) );
            this.picLogo.Location = new System.Drawing.Point( 480, 3 );
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size( 187, 23 );
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picLogo.TabIndex = 2;
            this.picLogo.TabStop = false;
            // 
            // lblTestInfo
            // 
            this.lblTestInfo.Location = new System.Drawing.Point( 26, 23 );
            this.lblTestInfo.Name = "lblTestInfo";
            this.lblTestInfo.Size = new System.Drawing.Size( 448, 28 );
            this.lblTestInfo.TabIndex = 1;
            this.lblTestInfo.Text = "lblTestInfo";
            // 
            // lblTestCaption
            // 
            this.lblTestCaption.AutoSize = true;
            this.lblTestCaption.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.lblTestCaption.Location = new System.Drawing.Point( 23, 0 );
            this.lblTestCaption.Name = "lblTestCaption";
            this.lblTestCaption.Size = new System.Drawing.Size( 99, 15 );
            this.lblTestCaption.TabIndex = 0;
            this.lblTestCaption.Text = "lblTestCaption";
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add( this.btnNext );
            this.pnlBottom.Controls.Add( this.lblStatus );
            this.pnlBottom.Controls.Add( this.btnPrev );
            this.pnlBottom.Controls.Add( this.btnTestClose );
            this.pnlBottom.Location = new System.Drawing.Point( 12, 188 );
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size( 623, 60 );
            this.pnlBottom.TabIndex = 5;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point( 312, 17 );
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size( 130, 26 );
            this.btnNext.TabIndex = 3;
            this.btnNext.Text = "btnNext";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler( this.OnNextClick );
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.lblStatus.Location = new System.Drawing.Point( 27, 17 );
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size( 56, 13 );
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "lblStatus";
            this.lblStatus.Visible = false;
            // 
            // btnPrev
            // 
            this.btnPrev.Location = new System.Drawing.Point( 176, 17 );
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size( 130, 26 );
            this.btnPrev.TabIndex = 1;
            this.btnPrev.Text = "btnPrev";
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new System.EventHandler( this.OnPrevClick );
            // 
            // btnTestClose
            // 
            this.btnTestClose.Location = new System.Drawing.Point( 507, 17 );
            this.btnTestClose.Name = "btnTestClose";
            this.btnTestClose.Size = new System.Drawing.Size( 102, 26 );
            this.btnTestClose.TabIndex = 0;
            this.btnTestClose.Text = "btnTestClose";
            this.btnTestClose.UseVisualStyleBackColor = true;
            // 
            // lblTestDeviceCaption
            // 
            this.lblTestDeviceCaption.AutoSize = true;
            this.lblTestDeviceCaption.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.lblTestDeviceCaption.Location = new System.Drawing.Point( 35, 86 );
            this.lblTestDeviceCaption.Name = "lblTestDeviceCaption";
            this.lblTestDeviceCaption.Size = new System.Drawing.Size( 142, 15 );
            this.lblTestDeviceCaption.TabIndex = 6;
            this.lblTestDeviceCaption.Text = "lblTestDeviceCaption";
            // 
            // lblTestDeviceName
            // 
            this.lblTestDeviceName.AutoSize = true;
            this.lblTestDeviceName.Location = new System.Drawing.Point( 238, 86 );
            this.lblTestDeviceName.Name = "lblTestDeviceName";
            this.lblTestDeviceName.Size = new System.Drawing.Size( 100, 13 );
            this.lblTestDeviceName.TabIndex = 7;
            this.lblTestDeviceName.Text = "lblTestDeviceName";
            // 
            // pnlProgressBG
            // 
            this.pnlProgressBG.Controls.Add( this.lblRecorded );
            this.pnlProgressBG.Controls.Add( this.lblPlayed );
            this.pnlProgressBG.Controls.Add( this.lblRecord );
            this.pnlProgressBG.Controls.Add( this.lblPlay );
            this.pnlProgressBG.Location = new System.Drawing.Point( 38, 137 );
            this.pnlProgressBG.Name = "pnlProgressBG";
            this.pnlProgressBG.Size = new System.Drawing.Size( 338, 32 );
            this.pnlProgressBG.TabIndex = 8;
            // 
            // lblRecorded
            // 
            this.lblRecorded.Enabled = false;
            this.lblRecorded.Location = new System.Drawing.Point( 274, 6 );
            this.lblRecorded.Name = "lblRecorded";
            this.lblRecorded.Size = new System.Drawing.Size( 61, 21 );
            this.lblRecorded.TabIndex = 3;
            this.lblRecorded.Text = "lblRecorded";
            this.lblRecorded.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRecorded.Visible = false;
            // 
            // lblPlayed
            // 
            this.lblPlayed.Enabled = false;
            this.lblPlayed.Location = new System.Drawing.Point( 71, 6 );
            this.lblPlayed.Name = "lblPlayed";
            this.lblPlayed.Size = new System.Drawing.Size( 65, 21 );
            this.lblPlayed.TabIndex = 2;
            this.lblPlayed.Text = "lblPlayed";
            this.lblPlayed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblPlayed.Visible = false;
            // 
            // lblRecord
            // 
            this.lblRecord.Enabled = false;
            this.lblRecord.Location = new System.Drawing.Point( 178, 6 );
            this.lblRecord.Name = "lblRecord";
            this.lblRecord.Size = new System.Drawing.Size( 61, 21 );
            this.lblRecord.TabIndex = 1;
            this.lblRecord.Text = "lblRecord";
            this.lblRecord.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRecord.Visible = false;
            // 
            // lblPlay
            // 
            this.lblPlay.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblPlay.Enabled = false;
            this.lblPlay.Location = new System.Drawing.Point( 0, 0 );
            this.lblPlay.Name = "lblPlay";
            this.lblPlay.Size = new System.Drawing.Size( 65, 32 );
            this.lblPlay.TabIndex = 0;
            this.lblPlay.Text = "lblPlay";
            this.lblPlay.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblPlay.Visible = false;
            // 
            // btnStartTest
            // 
            this.btnStartTest.Location = new System.Drawing.Point( 410, 137 );
            this.btnStartTest.Name = "btnStartTest";
            this.btnStartTest.Size = new System.Drawing.Size( 130, 26 );
            this.btnStartTest.TabIndex = 9;
            this.btnStartTest.Text = "btnStartTest";
            this.btnStartTest.UseVisualStyleBackColor = true;
            this.btnStartTest.Click += new System.EventHandler( this.OnStartTestClick );
            // 
            // lblItemCaption
            // 
            this.lblItemCaption.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.lblItemCaption.Location = new System.Drawing.Point( 410, 68 );
            this.lblItemCaption.Name = "lblItemCaption";
            this.lblItemCaption.Size = new System.Drawing.Size( 225, 21 );
            this.lblItemCaption.TabIndex = 10;
            this.lblItemCaption.Text = "lblItemCaption";
            // 
            // lblItemInfo
            // 
            this.lblItemInfo.Location = new System.Drawing.Point( 413, 88 );
            this.lblItemInfo.Name = "lblItemInfo";
            this.lblItemInfo.Size = new System.Drawing.Size( 209, 43 );
            this.lblItemInfo.TabIndex = 11;
            this.lblItemInfo.Text = "lblItemInfo";
            // 
            // tiPlayback
            // 
            this.tiPlayback.Interval = 500;
            this.tiPlayback.Tick += new System.EventHandler( this.OnPlaybackTick );
            // 
            // lblExtraInfo
            // 
            this.lblExtraInfo.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.lblExtraInfo.ForeColor = System.Drawing.Color.OrangeRed;
            this.lblExtraInfo.Location = new System.Drawing.Point( 12, 162 );
            this.lblExtraInfo.Name = "lblExtraInfo";
            this.lblExtraInfo.Size = new System.Drawing.Size( 623, 20 );
            this.lblExtraInfo.TabIndex = 12;
            this.lblExtraInfo.Text = "lblExtraInfo";
            this.lblExtraInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmTestWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 694, 260 );
            this.Controls.Add( this.lblExtraInfo );
            this.Controls.Add( this.lblItemInfo );
            this.Controls.Add( this.lblItemCaption );
            this.Controls.Add( this.btnStartTest );
            this.Controls.Add( this.pnlProgressBG );
            this.Controls.Add( this.lblTestDeviceName );
            this.Controls.Add( this.lblTestDeviceCaption );
            this.Controls.Add( this.pnlBottom );
            this.Controls.Add( this.pnlCaption );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTestWizard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "frmTestWizard";
            this.Load += new System.EventHandler( this.OnLoad );
            this.pnlCaption.ResumeLayout( false );
            this.pnlCaption.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.picLogo ) ).EndInit();
            this.pnlBottom.ResumeLayout( false );
            this.pnlBottom.PerformLayout();
            this.pnlProgressBG.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel pnlCaption;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Label lblTestInfo;
        private System.Windows.Forms.Label lblTestCaption;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnPrev;
        private System.Windows.Forms.Button btnTestClose;
        private System.Windows.Forms.Label lblTestDeviceCaption;
        private System.Windows.Forms.Label lblTestDeviceName;
        private System.Windows.Forms.Panel pnlProgressBG;
        private System.Windows.Forms.Label lblRecorded;
        private System.Windows.Forms.Label lblPlayed;
        private System.Windows.Forms.Label lblRecord;
        private System.Windows.Forms.Label lblPlay;
        private System.Windows.Forms.Button btnStartTest;
        private System.Windows.Forms.Label lblItemCaption;
        private System.Windows.Forms.Label lblItemInfo;
        private System.Windows.Forms.Timer tiPlayback;
        private System.Windows.Forms.Label lblExtraInfo;
    }
}
