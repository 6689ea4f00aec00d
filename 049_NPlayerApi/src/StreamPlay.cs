/*
 * An invisible window: its opacity is zero and it is kept off the taskbar. It has no controls or
 * behaviour beyond its designer setup.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NPlayerApi
{
	public class StreamPlay : System.Windows.Forms.Form
	{
		/// <summary>
		/// InitializeComponent never creates this container, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public StreamPlay()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "StreamPlay";
			Opacity = 0.0;
			ShowInTaskbar = false;
			this.Text = "StreamPlay";
		}
		#endregion
	}
}
