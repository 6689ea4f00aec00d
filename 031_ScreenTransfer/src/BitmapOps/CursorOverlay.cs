using System.Drawing;
using ScreenTransfer.Packets;

namespace BitmapOps
{
    /// <summary>
    /// Cursor image, holds cursor position, overwritten image and size info.
    /// </summary>
    internal class CursorOverlay
    {
        #region PRIVATE VARIABLES
        private Rectangle mImageRect;
        private bool mRectInitialised;
        #endregion
        #region PUBLIC VARIABLES
        public Bitmap Image;
        public Rectangle DrawRect;
        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// Constructor
        /// </summary>        
        /// <param name="aImage">Bitmap of overwritten data.</param>
        /// <param name="aRect">Cursor area in the screen bitmap.</param>        
        public CursorOverlay(Bitmap aImage, Rectangle aRect)
        {
            Image = aImage;
            DrawRect = aRect;
            mRectInitialised = false;       // first access to ImageRect -getter computes bitmap rect
        }
        #endregion
        #region PROPERTIES
        /// <summary>
        /// Cursor rectangle.
        /// </summary>
        public Rectangle ImageRect
        {
            get
            {
                if (mRectInitialised == false)
                {
                    mImageRect = new Rectangle(0, 0, Image.Width, Image.Height);
                }
                mRectInitialised = true;
                return mImageRect;
            }
        }
        #endregion
    }
}
