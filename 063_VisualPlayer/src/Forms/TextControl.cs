/*
 * A form that shows plain text in a RichTextBox sized to its client area. Closing hides the form
 * instead of destroying it, so it can be shown again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace VisualPlayer.Forms
{
	public class TextControl : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.ComponentModel.Container components = null;

		public TextControl()
		{
			InitializeComponent();
			this.SizeChanged += new System.EventHandler(SizeChanged_EventProc); 
			Closing += new System.ComponentModel.CancelEventHandler(Closing_EventProc);

			// The designer sets no size for the text box, so it is fitted here once and again on
			// every SizeChanged.
			richTextBox1.Size = new System.Drawing.Size(
				ClientSize.Width,
				ClientSize.Height); 
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public string TextData
		{
			get { return richTextBox1.Text; }
			set 
			{
				// Clears first, then replaces the whole text with the new value.
				richTextBox1.Clear();
				richTextBox1.Text = value;
			}
		}

		private void SizeChanged_EventProc( object obj, System.EventArgs e )
		{
			richTextBox1.Size = new System.Drawing.Size(
				ClientSize.Width,
				ClientSize.Height); 
		}

		private void Closing_EventProc( object obj, System.ComponentModel.CancelEventArgs e )
		{
			// hide window rather than close
			Form Window = (Form)obj;
			// obj is this form, because the handler is attached to its own Closing event.
			Window.Hide();

			// don't terminate window
			e.Cancel = true;
		}

		private void InitializeComponent()
		{
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// richTextBox1
			// 
			this.richTextBox1.Location = new System.Drawing.Point(0, 0);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "richTextBox1";
			// 
			// TextControl
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.richTextBox1);
			this.Name = "TextControl";
			this.ShowInTaskbar = false;
			this.Text = "frmText";
			this.ResumeLayout(false);

		}
	}
}
