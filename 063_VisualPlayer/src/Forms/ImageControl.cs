/*
 * A form that shows one image scaled to fit within half of a working area, keeping its aspect
 * ratio. Setting Picture computes the size through ImageSize, sets the client area to it and
 * stretches the picture box over it. On load the form removes the last two system menu items and
 * fits the picture box to the client area. The working area defaults to 640x480 and must be set
 * before Picture to take effect.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace VisualPlayer.Forms
{
    public class ImageControl : System.Windows.Forms.Form
    {
        private const int MF_BYPOSITION = 1024;
        private const int MF_REMOVE     = 2;

        private PictureBox pictureBox1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Default working area, which limits images to 320x240.
        /// </summary>
        private int m_workingAreaWidth = 640;
        private int m_workingAreaHeight = 480;

        public ImageControl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = 
				new System.ComponentModel.ComponentResourceManager(typeof(ImageControl));

            this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = 
                    (( System.Windows.Forms.AnchorStyles.Top | 
                       System.Windows.Forms.AnchorStyles.Bottom) 
                    | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(100, 50);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// ImageControl
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(176, 126);
			this.Controls.Add(this.pictureBox1);
			this.Icon = (((System.Drawing.Icon)(resources.GetObject("$this.Icon"))));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageControl";
			this.Load += new System.EventHandler(this.ImageControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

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
        /// This is the main load function of the image window.  It does
        /// three things,
        /// 1.) removes the last two items from the system menu
        /// 2.) redraws the menubar after these items are removed
        /// 3.) fits the picture to the client area
        /// </summary>
        private void ImageControl_Load(object sender, System.EventArgs e)
        {
            try
            {
            // Both positions come from the count before removal, and the last item is removed
            // first so the second position still refers to the intended item.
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
            // Fits the picture box to the client area. Its four-side anchor then keeps it matched
            // when the form resizes.
            pictureBox1.Location = new Point(0, 0);
            pictureBox1.Size = new Size(ClientSize.Width, ClientSize.Height);
        }

        public Image Picture
        {
            get 
            { 
                return pictureBox1.Image;
            }
			set 
            {
                pictureBox1.Image = value;
                // A null image clears the picture without resizing. The early return also protects
                // ImageSize, which reads the image.
                if (value == null) return;
                Size size = ImageSize();
                ClientSize = size;
                pictureBox1.Size = new Size(ClientSize.Width, ClientSize.Height);
            }
        }

        public int WorkingAreaWidth
        {
            get { return m_workingAreaWidth; }
            set { m_workingAreaWidth = value; }
        }
        public int WorkingAreaHeight
        {
            get { return m_workingAreaHeight; }
            set { m_workingAreaHeight = value; }
        }

        /// <summary>
        /// Two capping passes that each recompute from the original dimensions. For example,
        /// 400x900 in 640x480: the width is capped to 320, giving a height of 720; 720 exceeds 240,
        /// so the height becomes 240 and the width 400*240/900 = 106 after integer truncation.
        /// </summary>
        private Size ImageSize()
        {
            int   imageWidth  = pictureBox1.Image.Width;
            int   imageHeight = pictureBox1.Image.Height;
            int   halfWidth   = WorkingAreaWidth  / 2;
            int   halfHeight  = WorkingAreaHeight / 2;
            
            // Images within both limits keep their natural size and are never enlarged.
            if (imageWidth > halfWidth)
            {
                imageWidth  = halfWidth;
                imageHeight = (pictureBox1.Image.Height * halfWidth) / pictureBox1.Image.Width;
            }

            if (imageHeight > halfHeight)
            {
                imageHeight = halfHeight;
                imageWidth  = (pictureBox1.Image.Width * halfHeight) / pictureBox1.Image.Height;
            }

            return new Size(imageWidth, imageHeight);
        }
    }
}
