/*
 * Wraps a video Form and its PictureBox together with the annotation and track types, and tracks
 * whether the form still follows an anchor position. UpdateAnchorLocation moves the form while
 * following is on and first sets mFFirst. form_LocationChanged then skips the one LocationChanged
 * event that move raises, and treats any other move as the user's, which clears mFPored. Nothing
 * in this class sets mFPored back to true. The constructor records the form's width-to-height
 * ratio and removes the last two system menu items. Width, Height and the original sizes are
 * stored values and are not read from the form.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using System.Drawing;
using System.Runtime.InteropServices;

using NCommon;

namespace VisualPlayer.Class
{
    public class VideoForm
    {
        private const int MF_BYPOSITION = 1024;
        private const int MF_REMOVE     = 2;

        private Form       m_form        = null;
        private PictureBox m_pictureBox  = null;
        /// <summary>
        /// Width divided by height at construction time, for example 640x480 gives 1.333. A zero
        /// height gives a double Infinity or NaN rather than an exception.
        /// </summary>
        private double     m_ratio       = 0;

        /// <summary>
        /// True while the form follows anchor updates. Cleared by the first location change that
        /// was not expected.
        /// </summary>
        private bool mFPored = true;
        /// <summary>
        /// Set just before each programmatic move so the resulting LocationChanged event is not
        /// taken as a user move. It starts as true, so the first event after construction is also
        /// skipped.
        /// </summary>
        private bool mFFirst = true;
        public bool ParentAnchorActive
        {
            get { return mFPored; }
        }

        private TAnnotationType m_annotationType;
        private TAVQTrackType   m_trackType;

        /// <summary>
        /// The form must be non-null. Reading form.Handle in ConfigureHiddenMenuItems creates the
        /// window handle if it does not exist yet.
        /// </summary>
        public VideoForm( TAnnotationType aType, TAVQTrackType avqTrType, Form form, PictureBox picturebox )
        {
            m_form        = form;
            m_pictureBox  = picturebox;
            m_annotationType = aType;
            m_trackType   = avqTrType;
            m_ratio = (double)form.Width / (double)form.Height;
            form.LocationChanged += new System.EventHandler(form_LocationChanged);
            ConfigureHiddenMenuItems(form);
        }

        /// <summary>
        /// Write-only. The value is ignored once following has stopped or when the form is null or
        /// disposed.
        /// </summary>
        public Point UpdateAnchorLocation
        {
            set 
            {
                if ( mFPored )
                {
                    if(m_form == null) return;
                    if(m_form.IsDisposed) return;

                    // Must be set before assigning Location, because that assignment raises
                    // LocationChanged and the handler consumes this flag.
                    mFFirst = true;
                    m_form.Location = value;
                }
            }
        }

        /// <summary>
        /// Consumes one pending expected move. Any further move turns anchor following off for
        /// good.
        /// </summary>
        void form_LocationChanged(object sender, EventArgs e)
        {
            if ( mFFirst )
            {
                mFFirst = false;
                return;
            }

            mFPored = false;
        }

        /// <summary>
        /// Only drops the references and does not close or dispose the form.
        /// </summary>
        ~VideoForm()
        {
            m_form = null;
            m_pictureBox = null;
        }

        public Form Video
        {
            get { return m_form; }
            set { m_form = value; }
        }

        public double ScreenRatio
        {
            get { return m_ratio; }
        }

        public PictureBox PictureBox
        {
            get { return m_pictureBox; }
            set { m_pictureBox = value; }
        }

        private int m_Width = 0;
        public int Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        private int m_WidthMovie = 0;
        public int WidthOriginal
        {
            get { return m_WidthMovie; }
            // Setting the original width also resets the current Width to it.
            set { m_WidthMovie = value; Width = value; }
        }

        private int m_Height = 0;
        public int Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
        private int m_HeightMovie = 0;
        public int HeightOriginal
        {
            get { return m_HeightMovie; }
            // Setting the original height also resets the current Height to it.
            set { m_HeightMovie = value; Height = value; }
        }

        public Point Location
        {
            get { return m_form.Location; }
        }

        /// <summary>
        /// True for both stream track types, plain and moving-region.
        /// </summary>
        public bool IsStream()
        {
            bool result = false;

            if ( m_trackType == TAVQTrackType.EAVQTrackTypeStreamVideo
                || m_trackType == TAVQTrackType.EAVQTrackTypeStreamVideoMovingRegion)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// True only for the EAVQTrackTypeVideo track type.
        /// </summary>
        public bool IsProgramTrack()
        {
            bool result = false;

            if(m_trackType == TAVQTrackType.EAVQTrackTypeVideo)
            {
                result = true;
            }

            return result;
        }
        /// <summary>
        /// Removes the last two items from the system menu of the form
        /// and redraws its menu bar.
        /// </summary>
        /// <param name="form">the video form</param>
        private void ConfigureHiddenMenuItems(Form form)
        {
            try
            {
                IntPtr hmenu    = GetSystemMenu(form.Handle, 0);
                // Both positions are computed from the count taken before any removal. Removing
                // the last item first keeps the second position valid, so with 7 items positions 6
                // and then 5 are removed.
                int    menucount = GetMenuItemCount(hmenu);
                RemoveMenu(hmenu, menucount - 1, MF_BYPOSITION | MF_REMOVE);
                RemoveMenu(hmenu, menucount - 2, MF_BYPOSITION | MF_REMOVE);
                DrawMenuBar(form.Handle);
            }
            catch (TypeLoadException)
            {
                // No user32 menu calls on this system (DllNotFound or EntryPointNotFound): the menu stays whole.
            }
            catch
            {
                // Any failure other than a missing entry point is passed on to the constructor.
                throw;
            }
        }

        [DllImport("User32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hwnd, int revert);

        [DllImport("User32.dll")]
        private static extern int GetMenuItemCount(IntPtr hmenu);

        [DllImport("User32.dll")]
        private static extern int RemoveMenu(IntPtr hmenu, int npos, int wflags);

        [DllImport("USER32.DLL")]
        private static extern int DrawMenuBar(System.IntPtr hWnd);
    }
}
