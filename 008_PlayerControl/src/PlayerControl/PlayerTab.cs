/*
 * Provides a radio button drawn with one of two images: the front image when checked and the back
 * image otherwise, with its text centred on top. The custom look applies only inside a
 * PlayerTabContainer, which places tabs side by side.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PlayerControl
{
	public class PlayerTab : RadioButton
	{
		public Image ImageFront {
			get { return _imgFront; }
			set { _imgFront = value; }
		}

		public Image ImageBack {
			get { return _imgBack; }
			set { _imgBack = value; }
		}

		public PlayerTab()
		{
			_imgFront = null;
			_imgBack = null;
			this.InitializeComponent();
		}

		protected override void OnPaint (PaintEventArgs pevent)
		{
			PlayerTabContainer container = (Parent as PlayerTabContainer);

			// Uses standard painting unless the parent is a PlayerTabContainer and both images are
			// set.
			if ((container == null) || (_imgFront == null) || (_imgBack == null))
			{
				base.OnPaint(pevent);
				return;
			}

			Graphics grfx = pevent.Graphics;
			if (this.Checked)
			{
				grfx.DrawImage(_imgFront, 0, 0);
			}
			else
			{
				grfx.DrawImage(_imgBack, 0, 0);
			}

			// draw text centered...
			SizeF size = grfx.MeasureString(Text, Font);
			// Centres the text by halving the leftover space. For example, text 40 pixels wide on
			// the default 120-pixel width starts at x = 40, raised 1.5 pixels.
			using (SolidBrush brush = new SolidBrush(ForeColor))
				grfx.DrawString(Text, Font, brush, (Width - size.Width)/2, (Height - size.Height)/2 - 1.5f);
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PlayerTab
			// 
			this.Appearance = System.Windows.Forms.Appearance.Button;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Size = new System.Drawing.Size(120, 28);
			this.ResumeLayout(false);
		}
		#endregion

		//
		// Members
		//
		private Image _imgFront;
		private Image _imgBack;
	}
}
