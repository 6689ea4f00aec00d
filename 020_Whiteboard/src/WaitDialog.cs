/*
 * Modal note shown while a late joiner waits for the whole board: the message, the size of
 * what is coming and a button that raises Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WhiteboardClientGUI
{
	public class WaitDialog : Form
	{
		public event CancelHandler Cancel;

		public WaitDialog(string message, string buttonText, int upComingByteSize)
		{
			Label label = new Label();
			label.Text = message + " (" + (upComingByteSize / 1024 + 1) + " KB)";
			label.Location = new Point(12, 12);
			label.Size = new Size(236, 20);
			Button button = new Button();
			button.Text = buttonText;
			button.Location = new Point(88, 40);
			button.Click += new EventHandler(this.button_Click);
			this.Controls.Add(label);
			this.Controls.Add(button);
			this.ClientSize = new Size(260, 76);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = message;
		}

		private void button_Click(object sender, EventArgs e)
		{
			if (Cancel != null)
				Cancel();
		}
	}
}
