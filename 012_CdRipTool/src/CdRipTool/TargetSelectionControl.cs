/*
 * A Windows Forms panel for picking where a rip is saved and in which format. The label's text is
 * the one piece of state: it holds the full target path, and every member reads or rewrites it.
 * Checking a format button swaps the file extension, the browse dialog replaces the whole path,
 * and setting TargetPath builds a path from a folder plus a default name for the checked format.
 * The tooltip is reset to the label text after each change. ripFormat and TargetFilename read the
 * result back.
 */
using System;
using System.Windows.Forms;
using System.IO;
using StudentLocalization;

namespace CdRipTool
{
  public partial class  TargetSelectionControl : UserControl
  {
    #region Private Data
    private Localization localization = null;
    #endregion

    #region Constructor
    public TargetSelectionControl()
    {
      InitializeComponent();

      // The default name ends in .MFF because the designer starts with the MFF button checked.
      labelTargetFile.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MyRip.MFF");
      toolTip.SetToolTip(labelTargetFile, labelTargetFile.Text);
    }
    #endregion

    #region Properties
    public string TargetPath
    {
      set
      {
        labelTargetFile.Text = value;

        // A separator is added only when one is missing, so "C:\Rips" and "C:\Rips\" both become
        // "C:\Rips\MyRip.WAV" when WAV is checked.
        if (!labelTargetFile.Text.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          labelTargetFile.Text += Path.DirectorySeparatorChar;
        }
        // The checks run in the order WAV, WMA, MP3; when none of these is checked, the name falls
        // back to MFF.
        labelTargetFile.Text += radioButtonWAV.Checked ? "MyRip.WAV" : radioButtonWMA.Checked ? "MyRip.WMA" : radioButtonMP3.Checked ? "MyRip.MP3" : "MyRip.MFF";
        toolTip.SetToolTip(labelTargetFile, labelTargetFile.Text);
      }
    }

    public bool MP3Support
    {
      set
      {
        // This only enables or disables the MP3 button and leaves the checked format as it is.
        radioButtonMP3.Enabled = value;
      }
    }

    public string TargetFilename
    {
      get
      {
        return labelTargetFile.Text;
      }
    }

    public RipFormat ripFormat
    {
      get
      {
        // The buttons share groupBox2, so normally only one is checked; Unknown is returned when
        // none is checked.
        if (radioButtonMFF.Checked)
        {
          return RipFormat.MFF;
        }
        if (radioButtonMP3.Checked)
        {
          return RipFormat.MP3;
        }
        if (radioButtonWMA.Checked)
        {
          return RipFormat.WMA;
        }
        if (radioButtonWAV.Checked)
        {
          return RipFormat.WAV;
        }

        return RipFormat.Unknown;
      }
    }

    public StudentLocalization.Localization Localization
    {
      set
      {
        localization = value;

        // GetString is called on the new value, so passing null throws.
        labelInfoText.Text = localization.GetString("CDRIP_TARGETLOOPBACK_INFOTEXT", "Select save parameters for the audio file");
        labelSaveFormat.Text = localization.GetString("CDRIP_TARGETAUDIOCD_SAVE_FORMAT", "Save format");
        labelTargetText.Text = localization.GetString("CDRIP_TARGETLOOPBACK_TARGETFILE", "Target file");
        buttonBrowse.Text = localization.GetString("homeworkBrowseButton", "Browse...");
        groupBox2.Text = localization.GetString("CDRIP_TARGETAUDIOCD_GROUPBOX_TARGETSELECTIONS", "Target Selections");
      }
    }
    #endregion

    #region Event Handlers
    private void buttonBrowse_Click(object sender, EventArgs e)
    {
      SaveFileDialog saveFileDialog = new SaveFileDialog();

      // The dialog always opens in the Personal folder; only the file name is carried over from
      // the current path.
      saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      FileInfo fileInfo = new FileInfo(labelTargetFile.Text);
      saveFileDialog.FileName = fileInfo.Name;

      // If no format is checked, no filter is set.
      if (radioButtonMFF.Checked)
      {
        saveFileDialog.Filter = "Pridelio Multimedia Format (*.MFF)|*.MFF";
      }
      else if (radioButtonMP3.Checked)
      {
        saveFileDialog.Filter = "MPEG-1 Audio Layer 3 (*.MP3)|*.MP3";
      }
      else if (radioButtonWAV.Checked)
      {
        saveFileDialog.Filter = "Waveform Audio File Format (*.WAV)|*.WAV";
      }
      else if (radioButtonWMA.Checked)
      {
        saveFileDialog.Filter = "Windows Media Audio (*.WMA)|*.WMA";
      }

      DialogResult result = saveFileDialog.ShowDialog(this);

      // The dialog is disposed on both the cancel path and the OK path.
      if (result != DialogResult.OK)
      {
        saveFileDialog.Dispose();
        return;
      }

      labelTargetFile.Text = saveFileDialog.FileName;
      toolTip.SetToolTip(labelTargetFile, labelTargetFile.Text);
      saveFileDialog.Dispose();
    }

    private void radioButtonMFF_CheckedChanged(object sender, EventArgs e)
    {
      // CheckedChanged fires both for the button being unchecked and for the one being checked;
      // this guard lets only the newly checked button rewrite the path.
      if (!radioButtonMFF.Checked)
      {
        return;
      }

      FileInfo fileInfo = new FileInfo(labelTargetFile.Text);

      // The last four characters are dropped as the old extension, so "MyRip.WAV" becomes "MyRip"
      // + ".MFF". A file name shorter than four characters makes Substring throw.
      labelTargetFile.Text = Path.Combine(fileInfo.DirectoryName, fileInfo.Name.Substring(0, fileInfo.Name.Length - 4) + ".MFF");
      toolTip.SetToolTip(labelTargetFile, labelTargetFile.Text);
    }

    private void radioButtonWAV_CheckedChanged(object sender, EventArgs e)
    {
      if (!radioButtonWAV.Checked)
      {
        return;
      }

      FileInfo fileInfo = new FileInfo(labelTargetFile.Text);

      labelTargetFile.Text = Path.Combine(fileInfo.DirectoryName, fileInfo.Name.Substring(0, fileInfo.Name.Length - 4) + ".WAV");
      toolTip.SetToolTip(labelTargetFile, labelTargetFile.Text);
    }

    private void radioButtonWMA_CheckedChanged(object sender, EventArgs e)
    {
      if (!radioButtonWMA.Checked)
      {
        return;
      }

      FileInfo fileInfo = new FileInfo(labelTargetFile.Text);

      labelTargetFile.Text = Path.Combine(fileInfo.DirectoryName, fileInfo.Name.Substring(0, fileInfo.Name.Length - 4) + ".WMA");
      toolTip.SetToolTip(labelTargetFile, labelTargetFile.Text);
    }

    private void radioButtonMP3_CheckedChanged(object sender, EventArgs e)
    {
      if (!radioButtonMP3.Checked)
      {
        return;
      }

      FileInfo fileInfo = new FileInfo(labelTargetFile.Text);

      labelTargetFile.Text = Path.Combine(fileInfo.DirectoryName, fileInfo.Name.Substring(0, fileInfo.Name.Length - 4) + ".MP3");
      toolTip.SetToolTip(labelTargetFile, labelTargetFile.Text);
    }
    #endregion
  }
}
