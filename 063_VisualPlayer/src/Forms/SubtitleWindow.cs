/*
 * A top-most form that hosts a SubtitleControl filling its client area. The constructor applies
 * the style guide's panel color and margins before sending Location and Size, so the first Size
 * already subtracts the margins. Each Resize sends Size again. Subtitle RTF passed through
 * SetProperty goes to the control. A close requested by the user is canceled so the form stays
 * alive. On load, the last two system menu items are removed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using VisualPlayer.Control;
using VisualPlayer.Class;

namespace VisualPlayer.Forms
{
    /// <summary>
    /// TitleText and Subtitle are handled by SetProperty, and Visible only by GetPropertyBool.
    /// </summary>
    public enum SubtitleWinProperty
    {
        TitleText,
        Subtitle,
        Visible
    }

    public class SubtitleWindow : System.Windows.Forms.Form
    {
        private const int MF_BYPOSITION = 1024;
        private const int MF_REMOVE     = 2;

        public SubtitleControl subtitleUI;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// A null style guide skips styling and leaves the control with zero margins and its
        /// default white text box.
        /// </summary>
        public SubtitleWindow(ref StyleGuide styleGuide)
        {
            this.InitializeComponent();
            this.AutoScale  = false;

            subtitleUI            = new SubtitleControl();
            subtitleUI.Parent     = Owner;

            // Margins must reach the control before the Size call below, because Size is the only
            // step that applies the bottom and right margins.
            if (styleGuide != null)
            {

            subtitleUI.SetProperty(SubtitlePropertyType.PanelColour,
                                                       styleGuide.GetPropertyColor(StyleGuideType.SubtitlePanelColor));
            subtitleUI.SetProperty(SubtitlePropertyType.MarginTopTextBox, 
                                                       styleGuide.GetPropertyInt(StyleGuideType.SubtitleMarginTop));
            subtitleUI.SetProperty(SubtitlePropertyType.MarginLeftTextBox,
                                                       styleGuide.GetPropertyInt(StyleGuideType.SubtitleMarginLeft));
            subtitleUI.SetProperty(SubtitlePropertyType.MarginRightTextBox, 
                                                       styleGuide.GetPropertyInt(StyleGuideType.SubtitleMarginRight));
            subtitleUI.SetProperty(SubtitlePropertyType.MarginBottomTextBox, 
                                                       styleGuide.GetPropertyInt(StyleGuideType.SubtitleMarginBottom));
            }

            // Location first puts the text box at the margin offset, then Size shrinks it by the
            // margins.
            subtitleUI.SetProperty(SubtitlePropertyType.Location, new Point(0, 0));
            subtitleUI.SetProperty(SubtitlePropertyType.Size, new Size(ClientSize.Width, ClientSize.Height));

            // Adding the control makes this window its Parent, which ContentsResized enlarges when
            // the text grows taller.
            Controls.Add(subtitleUI);

            subtitleUI.Enabled = true;
            subtitleUI.Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubtitleWindow));
            this.SuspendLayout();
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(296, 80);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SubtitleWindow";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SubtitleWindow_FormClosing);
            this.Load += new System.EventHandler(this.SubtitleWindow_Load);
            this.Resize += new System.EventHandler(this.SubtitleWindow_Resize);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The Subtitle key expects RTF, or null or empty to clear. The Visible key is ignored
        /// here.
        /// </summary>
        public void SetProperty( SubtitleWinProperty property, string text )
        {
            switch (  property )
            {
                case SubtitleWinProperty.TitleText :
                    Text = (string)text;
                    break;

                case SubtitleWinProperty.Subtitle :
                    subtitleUI.SetProperty(SubtitlePropertyType.Text, text );
                    break;

                default :
                    return;
            }
        }

        /// <summary>
        /// Only Visible is answered. Every other key returns false.
        /// </summary>
        public bool GetPropertyBool( SubtitleWinProperty property )
        {
            bool result = false;

            switch (  property )
            {
                case SubtitleWinProperty.Visible :
                    result = Visible;
                    break;
                default :
                    break;
            }

            return result;
        }

        [DllImport("User32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hwnd, int revert);

        [DllImport("User32.dll")]
        private static extern int GetMenuItemCount(IntPtr hmenu);

        [DllImport("User32.dll")]
        private static extern int RemoveMenu( IntPtr hmenu, int npos, int wflags);

        [DllImport("USER32.DLL")]
        private static extern int DrawMenuBar( System.IntPtr hWnd );    

        /// <summary>
        /// This is the main load function of the subtitle form. It removes the last
        /// two items from the system menu of the form and redraws its menu bar.
        /// </summary>
        private void SubtitleWindow_Load(object sender, System.EventArgs e)
        {
            try
            {
            // The last item is removed first so the position computed for the second removal is
            // still valid.
            IntPtr hmenu    = GetSystemMenu  ( this.Handle, 0 );
		    int    menucount = GetMenuItemCount ( hmenu );
		    RemoveMenu ( hmenu, menucount - 1, MF_BYPOSITION | MF_REMOVE );
		    RemoveMenu ( hmenu, menucount - 2, MF_BYPOSITION | MF_REMOVE );
		    DrawMenuBar( this.Handle );
            }
            catch (TypeLoadException)
            {
                // No user32 menu calls on this system (DllNotFound or EntryPointNotFound): the menu stays whole.
            }
        }

        private void SubtitleWindow_Resize(object obj, System.EventArgs args)
        {
            // Keeps the control filling the client area, and the text box is recalculated with its
            // margins.
            subtitleUI.SetProperty(SubtitlePropertyType.Size, new Size(ClientSize.Width, ClientSize.Height) );
        }

        private void SubtitleWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Only a user close is canceled. Closes for other reasons, such as application exit,
            // still go ahead.
            if(e.CloseReason == CloseReason.UserClosing )
            {
                e.Cancel = true;
            }
        }
    }
}
