using System.Windows.Forms;
using System.Drawing;

namespace PlayerControl
{
	public class PlayerTabContainer : UserControl
	{
		public PlayerTabContainer()
		{
			ControlAdded += new ControlEventHandler(this.PlayerTabContainer_ControlAdded);
			InitializeComponent();
		}

		private void PlayerTabContainer_ControlAdded (object sender, ControlEventArgs e)
		{
			int x = 0;
			int y = 0;

			for (int i = 0; i < Controls.Count; i++)
			{
				PlayerTab tab = Controls[i] as PlayerTab;

				if (tab != null)
				{
					Point loc = tab.Location;
					if (loc.X == 0 && loc.Y == 0)
					{
						tab.Location = new Point(x, y);
					}
					x += tab.Width;
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
			// PlayerTabContainer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "PlayerTabContainer";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
