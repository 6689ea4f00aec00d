namespace CdRipTool
{
  partial class TargetSelectionControl
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label labelInfoText;
    private System.Windows.Forms.RadioButton radioButtonMP3;
    private System.Windows.Forms.RadioButton radioButtonWMA;
    private System.Windows.Forms.RadioButton radioButtonWAV;
    private System.Windows.Forms.RadioButton radioButtonMFF;
    private System.Windows.Forms.Label labelSaveFormat;
    private System.Windows.Forms.Button buttonBrowse;
    private System.Windows.Forms.Label labelTargetText;
    private System.Windows.Forms.Label labelTargetFile;
    private System.Windows.Forms.ToolTip toolTip;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetSelectionControl));
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.labelInfoText = new System.Windows.Forms.Label();
      this.radioButtonMP3 = new System.Windows.Forms.RadioButton();
      this.radioButtonWMA = new System.Windows.Forms.RadioButton();
      this.radioButtonWAV = new System.Windows.Forms.RadioButton();
      this.radioButtonMFF = new System.Windows.Forms.RadioButton();
      this.labelSaveFormat = new System.Windows.Forms.Label();
      this.buttonBrowse = new System.Windows.Forms.Button();
      this.labelTargetFile = new System.Windows.Forms.Label();
      this.labelTargetText = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox2
      // 
      this.groupBox2.BackColor = System.Drawing.Color.Transparent;
      this.groupBox2.Controls.Add(this.labelInfoText);
      this.groupBox2.Controls.Add(this.radioButtonMP3);
      this.groupBox2.Controls.Add(this.radioButtonWMA);
      this.groupBox2.Controls.Add(this.radioButtonWAV);
      this.groupBox2.Controls.Add(this.radioButtonMFF);
      this.groupBox2.Controls.Add(this.labelSaveFormat);
      this.groupBox2.Controls.Add(this.buttonBrowse);
      this.groupBox2.Controls.Add(this.labelTargetFile);
      this.groupBox2.Controls.Add(this.labelTargetText);
      this.groupBox2.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.groupBox2.Location = new System.Drawing.Point(3, 3);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(327, 275);
      this.groupBox2.TabIndex = 13;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Target Selections";
      // 
      // labelInfoText
      // 
      this.labelInfoText.AutoSize = true;
      this.labelInfoText.BackColor = System.Drawing.Color.Transparent;
      this.labelInfoText.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.labelInfoText.Location = new System.Drawing.Point(7, 16);
      this.labelInfoText.Name = "labelInfoText";
      this.labelInfoText.Size = new System.Drawing.Size(262, 52);
      this.labelInfoText.TabIndex = 14;
      this.labelInfoText.Text = resources.GetString("labelInfoText.Text");
      // 
      // radioButtonMP3
      // 
      this.radioButtonMP3.AutoSize = true;
      this.radioButtonMP3.BackColor = System.Drawing.Color.Transparent;
      this.radioButtonMP3.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.radioButtonMP3.Location = new System.Drawing.Point(10, 174);
      this.radioButtonMP3.Name = "radioButtonMP3";
      this.radioButtonMP3.Size = new System.Drawing.Size(47, 17);
      this.radioButtonMP3.TabIndex = 13;
      this.radioButtonMP3.Text = "MP3";
      this.radioButtonMP3.UseVisualStyleBackColor = false;
      this.radioButtonMP3.CheckedChanged += new System.EventHandler(this.radioButtonMP3_CheckedChanged);
      // 
      // radioButtonWMA
      // 
      this.radioButtonWMA.AutoSize = true;
      this.radioButtonWMA.BackColor = System.Drawing.Color.Transparent;
      this.radioButtonWMA.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.radioButtonWMA.Location = new System.Drawing.Point(10, 151);
      this.radioButtonWMA.Name = "radioButtonWMA";
      this.radioButtonWMA.Size = new System.Drawing.Size(52, 17);
      this.radioButtonWMA.TabIndex = 12;
      this.radioButtonWMA.Text = "WMA";
      this.radioButtonWMA.UseVisualStyleBackColor = false;
      this.radioButtonWMA.CheckedChanged += new System.EventHandler(this.radioButtonWMA_CheckedChanged);
      // 
      // radioButtonWAV
      // 
      this.radioButtonWAV.AutoSize = true;
      this.radioButtonWAV.BackColor = System.Drawing.Color.Transparent;
      this.radioButtonWAV.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.radioButtonWAV.Location = new System.Drawing.Point(10, 128);
      this.radioButtonWAV.Name = "radioButtonWAV";
      this.radioButtonWAV.Size = new System.Drawing.Size(50, 17);
      this.radioButtonWAV.TabIndex = 11;
      this.radioButtonWAV.Text = "WAV";
      this.radioButtonWAV.UseVisualStyleBackColor = false;
      this.radioButtonWAV.CheckedChanged += new System.EventHandler(this.radioButtonWAV_CheckedChanged);
      // 
      // radioButtonMFF
      // 
      this.radioButtonMFF.AutoSize = true;
      this.radioButtonMFF.BackColor = System.Drawing.Color.Transparent;
      this.radioButtonMFF.Checked = true;
      this.radioButtonMFF.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.radioButtonMFF.Location = new System.Drawing.Point(10, 105);
      this.radioButtonMFF.Name = "radioButtonMFF";
      this.radioButtonMFF.Size = new System.Drawing.Size(46, 17);
      this.radioButtonMFF.TabIndex = 4;
      this.radioButtonMFF.TabStop = true;
      this.radioButtonMFF.Text = "MFF";
      this.radioButtonMFF.UseVisualStyleBackColor = false;
      this.radioButtonMFF.CheckedChanged += new System.EventHandler(this.radioButtonMFF_CheckedChanged);
      // 
      // labelSaveFormat
      // 
      this.labelSaveFormat.AutoSize = true;
      this.labelSaveFormat.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.labelSaveFormat.Location = new System.Drawing.Point(6, 89);
      this.labelSaveFormat.Name = "labelSaveFormat";
      this.labelSaveFormat.Size = new System.Drawing.Size(64, 13);
      this.labelSaveFormat.TabIndex = 4;
      this.labelSaveFormat.Text = "Save format";
      // 
      // buttonBrowse
      // 
      this.buttonBrowse.BackColor = System.Drawing.SystemColors.ButtonFace;
      this.buttonBrowse.ForeColor = System.Drawing.Color.Black;
      this.buttonBrowse.Location = new System.Drawing.Point(10, 240);
      this.buttonBrowse.Name = "buttonBrowse";
      this.buttonBrowse.Size = new System.Drawing.Size(81, 24);
      this.buttonBrowse.TabIndex = 10;
      this.buttonBrowse.Text = "Browse...";
      this.buttonBrowse.UseVisualStyleBackColor = false;
      this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
      // 
      // labelTargetFile
      // 
      this.labelTargetFile.AutoSize = true;
      this.labelTargetFile.BackColor = System.Drawing.Color.Transparent;
      this.labelTargetFile.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.labelTargetFile.Location = new System.Drawing.Point(7, 224);
      this.labelTargetFile.Name = "labelTargetFile";
      this.labelTargetFile.Size = new System.Drawing.Size(112, 13);
      this.labelTargetFile.TabIndex = 9;
      this.labelTargetFile.Text = "C:\\My Rips\\MyRip.mff";
      // 
      // labelTargetText
      // 
      this.labelTargetText.AutoSize = true;
      this.labelTargetText.ForeColor = System.Drawing.Color.FromArgb(204, 204, 204);
      this.labelTargetText.Location = new System.Drawing.Point(7, 211);
      this.labelTargetText.Name = "labelTargetText";
      this.labelTargetText.Size = new System.Drawing.Size(57, 13);
      this.labelTargetText.TabIndex = 9;
      this.labelTargetText.Text = "Target File";
      // 
      // TargetSelectionControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(35, 39, 43);
      this.Controls.Add(this.groupBox2);
      this.Name = "TargetSelectionForLoopbackRecording";
      this.Size = new System.Drawing.Size(337, 282);
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
