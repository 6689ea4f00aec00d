/*
 * Drives the windows that show an annotation player's visual output: video forms, image forms, one
 * subtitle window and one note text window. Open stores the parent form and builds the sizing
 * context menu and two sorted lists. After that, HandleAnnotations routes each annotation event to
 * a handler that registers, shows, resizes, hides or removes windows. Video entries are VideoForm
 * records keyed by annotation id, and image entries are ImageControl forms. The subtitle window
 * either overlays the current video form or floats as a standalone window. Locations or widths set
 * before a matching window exists are remembered and applied to windows created later.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using NCommon;
using System.ComponentModel;

using VisualPlayer.Forms;
using VisualPlayer.Class;

namespace VisualPlayer
{
    /// <summary>
    /// Dispose(true) runs Reset before releasing the placeholder controls. The finalizer path only
    /// marks the instance disposed and touches no window.
    /// </summary>
    public class CVisualPlayer: IDisposable
    {
        #region Enums

        /// <summary>
        /// Behaviour type.
        /// </summary>
        private enum EBehaviourType
        {
            None = 0,
            Action = 1,
            Event = 2,
            Error = 3
        }

        /// <summary>
        /// size type for video form.
        /// </summary>
        private enum ESizeType
        {
            /// <summary>
            /// ChangeVideoFormSize applies this to the entry's original size. Half divides each
            /// side by two with integer division, Normal keeps it, and Double multiplies each side
            /// by two.
            /// </summary>
            Half = 0,
            Normal = 1,
            Double = 2
        }

        /// <summary>
        /// Form value type.
        /// </summary>
        private enum EFormValueType
        {
            None = 0,
            /// <summary>
            /// Selects the VideoForm field that GetFormValue, SetFormValue and
            /// SetCollectionDataFormValue read or write. The Original values come from the
            /// annotation's reported video size, while Width and Height hold the client size last
            /// applied through SetVideoFormSize.
            /// </summary>
            OriginalWidth = 1,
            OriginalHeight = 2,
            Width = 3,
            Height = 4
        }

        /// <summary>
        /// Image form value type.
        /// </summary>
        private enum EImageValueType
        {
            /// <summary>
            /// GetImageForm handles only Form, which returns the ImageControl itself; None yields
            /// null.
            /// </summary>
            None = 0,
            Form = 1
        }

        /// <summary>
        /// Form type.
        /// </summary>
        private enum EFormType
        {
            None = 0,
            /// <summary>
            /// Selector for IsAnnotation. Video matches by track type and needs a non-null form,
            /// while Image matches by annotation type alone.
            /// </summary>
            Video = 1,
            Image = 2
        }

        /// <summary>
        /// Xml parse type.
        /// </summary>
        private enum EXmlParseType
        {
            None = 0,
            /// <summary>
            /// Picks which original dimension SetStreamXmlParse and GetStreamXmlParse touch on the
            /// stream entries.
            /// </summary>
            OriginalWidth = 1,
            OriginalHeight = 2
        }

        /// <summary>
        /// Collection type.
        /// </summary>
        private enum ECollectionType
        {
            None = 0,
            /// <summary>
            /// Filter for GetCollection, which tests each VideoForm with IsProgramTrack or
            /// IsStream; None matches nothing.
            /// </summary>
            ProgramTrack = 1,
            VideoStream = 2
        }

        /// <summary>
        /// Annotation window type.
        /// </summary>
        private enum EAnnotationWindows
        {
            /// <summary>
            /// Selects the image list or the video list in ToggleFormWindow and in both
            /// AnnotationListClear overloads.
            /// </summary>
            None = 0,
            Video = 1,
            Image = 2
        }

        #endregion

        #region Constants

        const string TEXT_EMPTY = null;
        /// <summary>
        /// Default teaser label text; SetProperty with TeaserText replaces it.
        /// </summary>
        const string TEXT_VIDEO_NOT_INSTALLED = "Video can be seen only if Video module is installed.";

        #endregion

        #region Events

        /// <summary>
        /// Called when needed
        /// </summary>
        public delegate void ToggleSubtitleWindowCallback(bool status);

        /// <summary>
        /// Called when needed
        /// </summary>
        public delegate void CreationTextWindowCallback(bool status);

        /// <summary>
        /// Called when needed
        /// </summary>
        /// <param name="showing"></param>
        /// <param name="text"></param>
        public delegate void ToggleTextWindowCallback(bool showing, string text);

        /// <summary>
        /// Called when needed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public delegate void VisualPlayerCallbackEventHandler(object sender, EventArgs args);

        /// <summary>
        /// Called when needed
        /// </summary>
        public event VisualPlayerCallbackEventHandler ProgramTrackVideoLocationChanged;

        /// <summary>
        /// Called when needed
        /// </summary>
        public event VisualPlayerCallbackEventHandler VideoStreamLocationChanged;

        #endregion

        #region Construction

        /// <summary>
        /// Builds only what must exist before Open: the style guide, the primary screen's
        /// working-area size, the teaser label, the default subtitle location and the placeholder
        /// controls. The collections and the context menu are created by Open, and
        /// HandleAnnotations ignores every event until Open has set the opened flag.
        /// </summary>
        public CVisualPlayer()
        {
            this.ProgramTrackVideoLocationChanged = null;
            this.VideoStreamLocationChanged = null;

            m_styleGuide = new StyleGuide();
            m_parentForm = null;
            m_bIsOpened = false;

            // Get the working area of the screen.
            GetScreenSize();

            // Initialize the textbox
            m_labelTeaser = new Label();
            m_labelTeaser.BackColor = System.Drawing.Color.Black;
            m_labelTeaser.ForeColor = System.Drawing.Color.White;
            m_labelTeaser.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_labelTeaser.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            m_labelTeaser.Text = VisualPlayer.CVisualPlayer.TEXT_VIDEO_NOT_INSTALLED;

            // The default standalone subtitle position is half the primary screen's full bounds,
            // used as the window's top-left corner; on a 1920x1080 screen that is (960, 540).
            // TextWinLocation replaces it.
            m_Location = new System.Drawing.Point(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 2);

            // AnnotationListClear points cleared video entries at these two placeholders instead
            // of null. An entry therefore keeps non-null Video and PictureBox references after its
            // real form is detached.
            DummyForm = new Form();
            DummyPictureBox = new PictureBox();
        }

        /// <summary>
        /// On the finalizer path, Dispose(false) skips Reset and the placeholder release and only
        /// sets the disposed flag, so no window is touched from the finalizer thread.
        /// </summary>
        ~CVisualPlayer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Implementation for Dispose method.
        /// <param name="disposing">Dispose flag.</param>
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against repeated disposal. After the first Dispose(true) the flag is set and
            // the placeholders are null, so a second call does nothing instead of dereferencing
            // them.
            if (!m_bDisposed)
            {
                if (disposing)
                {
                    // Reset disposes image forms, points video entries at the placeholders and
                    // closes the subtitle window. It copes with a player that was never opened,
                    // because the clear methods return when their list is null.
                    Reset();

                    DummyForm.Dispose();
                    DummyForm = null;
                    DummyPictureBox.Dispose();
                    DummyPictureBox = null;
                }
            }

            m_bDisposed = true;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after the managed cleanup keeps the finalizer from running
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set image window location on screen.
        /// </summary>
        public System.Drawing.Point? ImageFormLocation
        {
            // Write-only. When a value is given and an image form has already been started, that
            // form (the one OnAnnotationStart last fetched) moves at once. The value, including
            // null, is always stored. A null makes the next started image keep its own position,
            // and that position becomes the new remembered location.
            set
            {
                if (m_localImageForm != null && value.HasValue == true)
                {
                    m_localImageForm.Location = value.Value;
                }
                
                m_ImageFormLocation = value;              
            }
        }

        /// <summary>
        /// Sets the width of the image window on screen
        /// </summary>
        public Int32? ImageFormWidth
        {
            // When set, OnAnnotationStart resizes each started image form to this width using the
            // bitmap's aspect ratio. While it is null, the first started image's width is captured
            // here and reused for later images.
            get { return m_ImageFormWidth; }
            set { m_ImageFormWidth = value; }
        }

        /// <summary>
        /// Get or set video location on screen.
        /// </summary>
        /// 
        public System.Drawing.Point? ProgramTrackVideoLocation
        {
            // A null value is ignored. If program-track entries exist, each receives the point
            // through UpdateAnchorLocation. If none exist, the point is remembered and flagged, so
            // that OnCreated and OnBehaviourForegroundUpdate move video annotations created later
            // to it. Open and Reset clear the flag.
            set
            {
                if (value.HasValue == false) { return; }

                List<object> aCollection = GetCollection(ECollectionType.ProgramTrack);

                if (aCollection != null && aCollection.Count > 0)
                {
                    for (int i = 0; i < aCollection.Count; i++)
                    {
                        ((VisualPlayer.Class.VideoForm)aCollection[i]).UpdateAnchorLocation = value.Value;
                    }
                }
                else
                {
                    m_StrangeVideoLocation = true;
                    m_VideoLocation = value.Value;
                }
            }
            // Returns the location of the first program-track entry in key order (the lowest
            // annotation id), or null when none is registered.
            get
            {
                System.Drawing.Point? aLocation = null;
                List<object> aCollection = GetCollection(ECollectionType.ProgramTrack);

                if (aCollection != null && aCollection.Count>0)
                {
                    aLocation = ((VisualPlayer.Class.VideoForm)aCollection[0]).Video.Location;
                }

                return aLocation;
            }
        }

        
        /// <summary>
        /// Get video size on screen
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Size? ProgramTrackVideoSize
        {
            // Uses the same lookup as the location getter: the size of the first program-track
            // entry's form, or null when none exists.
            get
            {
                System.Drawing.Size? aSize = null;
                List<object> aCollection = GetCollection(ECollectionType.ProgramTrack);

                if (aCollection != null && aCollection.Count > 0)
                {                    
                    aSize = ((VisualPlayer.Class.VideoForm)aCollection[0]).Video.Size;
                }

                return aSize;
            }
        }

        /// <summary>
        /// The getter yields (-1, -1) when there is no stream entry, otherwise the location of the
        /// first one in key order. The setter moves every stream form. If no stream form exists
        /// yet, it remembers the point for stream video annotations created later.
        /// </summary>
        public System.Drawing.Point StreamVideoLocation
        {
            get
            {
                System.Drawing.Point aLocation = new System.Drawing.Point(-1, -1);
                List<object> aCollection = GetCollection(ECollectionType.VideoStream);
                if (aCollection != null && aCollection.Count > 0)
                {
                    aLocation = ((VisualPlayer.Class.VideoForm)aCollection[0]).Video.Location;
                }

                return aLocation;
            }
            set
            {
                List<object> aCollection = GetCollection(ECollectionType.VideoStream);
                if (aCollection != null && aCollection.Count > 0)
                {
                    for (int i = 0; i < aCollection.Count; i++)
                    {
                        VisualPlayer.Class.VideoForm aVideoFormData = (VisualPlayer.Class.VideoForm)aCollection[i];
                        SetFormLocation(aVideoFormData.Video, value);
                    }
                }
                else
                {
                    m_StrangeStreamLocation = true;
                    m_StreamLocation = value;
                }
            }
        }

        /// <summary>
        /// Set subtitle window location.
        /// </summary>
        public System.Drawing.Point TextWinLocation
        {
            // The stored point is where OverlaySubtitleWindow puts the standalone subtitle window.
            // The window moves now only when it exists and no current video form is tracked,
            // because an overlaid window is positioned from the video form instead.
            set
            {
                m_Location = value;
                if (m_subtitleForm != null && m_programTrackVideoForm == null)
                {                    
                    SetFormLocation(m_subtitleForm, value);
                }
            }
        }

        /// <summary>
        /// Get or set subtitle form location
        /// </summary>
        public System.Drawing.Point? SubtitleFormLocation
        {
            // A null value is ignored on set; the getter returns null while no subtitle window
            // exists.
            set
            {
                if (value.HasValue == true)
                {
                    this.TextWinLocation = value.Value;               
                }
            }

            get
            {
                System.Drawing.Point? location = null;

                if (m_subtitleForm != null)
                {
                    location = m_subtitleForm.Location;                    
                }

                return location;                
            }
        }

        /// <summary>
        /// Get subtitle form size
        /// </summary>
        public System.Drawing.Size? SubtitleFormSize
        {
            get
            {
                System.Drawing.Size? size = null;

                if (m_subtitleForm != null)
                {
                    size = m_subtitleForm.Size;
                }

                return size;
            }
        }

        /// <summary>
        /// Get or set if video should be shown.
        /// </summary>
        public bool ShowVideo
        {
            // Only stored here. ShowVideoBox reads it the next time a video form is shown (through
            // ToggleAnnotationWindows, an annotation start or a foreground update) and hides the
            // form when it is false.
            get
            {
                return m_bShowVideo;
            }
            set
            {
                m_bShowVideo = value;
            }
        }

        /// <summary>
        /// Get or set if image should be shown.
        /// </summary>
        public bool ShowImage
        {
            // Only stored here. ShowImageBox reads it and hides an image form while it is false.
            get
            {
                return m_bShowImage;
            }
            set
            {
                m_bShowImage = value;
            }
        }

        /// <summary>
        /// Get or set if teasers should be shown.
        /// </summary>
        public bool ShowTeaser
        {
            // When true, ShowVideoBox docks the teaser label over the whole video form. Setting it
            // to false later does not remove a label already added.
            get
            {
                return m_bShowTeaser;
            }
            set
            {
                m_bShowTeaser = value;
            }
        }

        /// <summary>
        /// Get or set if subtitle should be shown.
        /// </summary>
        public bool ShowSubtitle
        {
            get
            {
                return m_bShowSubtitle;
            }

            // Takes effect at once. True creates the subtitle window if needed and shows it. False
            // hides and disposes it, so its size and text are lost.
            set
            {
                m_bShowSubtitle = value;
                CreateSubtitleWindow(m_bShowSubtitle);
            }
        }

        /// <summary>
        /// Get or set if notes should be shown.
        /// </summary>
        public bool ShowNote
        {
            get
            {
                return m_bShowNotes;
            }

            // True creates the hidden text window, which a text annotation start then shows. False
            // disposes it, and text annotations are ignored from then on.
            set
            {
                m_bShowNotes = value;
                CreateTextWindow(m_bShowNotes);
            }
        }        

        /// <summary>
        /// Get or set if annotations should be shown.
        /// </summary>
        public bool ShowAnnotations
        {
            get
            {
                return m_bShowAnnotations;
            }

            // The four flags are set before ToggleAnnotationWindows runs, so it sees the new
            // values. With false, the subtitle and text windows are already disposed and the image
            // and video forms are hidden. With true, the text window just created is made visible
            // with whatever text it holds, and the image and video forms are shown.
            set
            {
                m_bShowAnnotations = value;
                this.ShowVideo = value;
                this.ShowImage = value;
                this.ShowSubtitle = value;
                this.ShowNote = value;
                
                ToggleAnnotationWindows(m_bShowAnnotations);
            }
        }
    
        /// <summary>
        /// Get&Set video stream original form width
        /// </summary>
        public int VideoStreamWidth
        {
            set
            {               
                // Writes the original width into every stream entry and logs it. An entry with
                // ParentAnchorActive also has its form resized, as traced in SetStreamXmlParse.
                // The getter reads the first stream entry and returns 0 when there is none.
                SetStreamXmlParse(EXmlParseType.OriginalWidth, value);

                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: new VideoStreamWidth :" + value.ToString());
            }

            get
            {
                return GetStreamXmlParse(EXmlParseType.OriginalWidth);
            }
        }

        /// <summary>
        /// Get&Set video stream original form height
        /// </summary>
        public int VideoStreamHeight
        {
            set
            {
                // Height counterpart: anchored entries derive their width from the height times
                // ScreenRatio.
                SetStreamXmlParse(EXmlParseType.OriginalHeight, value);

                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: new VideoStreamHeight :" + value.ToString());                
            }

            get
            {
                return GetStreamXmlParse(EXmlParseType.OriginalHeight);
            }
        }

        /// <summary>
        /// Placeholder form given to cleared video items.
        /// </summary>
        private System.Windows.Forms.Form DummyForm
        {
            get
            {
                return m_DummyForm;
            }
            set
            {
                m_DummyForm = value;
            }
        }

        /// <summary>
        /// Placeholder picture box given to cleared video items.
        /// </summary>
        private System.Windows.Forms.PictureBox DummyPictureBox
        {
            get
            {
                return m_DummyPictureBox;
            }
            set
            {
                m_DummyPictureBox = value;
            }
        }

        #endregion

        #region Methods

        #region public methods

        /// <summary>
        /// Open the player with the given parent form.
        /// </summary>
        /// <param name="parentForm"></param>
        public void Open(Form parentForm)
        {
            // Must run before HandleAnnotations, and before SetProperty sets the size texts,
            // because it creates the menu items. It resets the display flags (video, image and
            // annotations on; teaser, subtitle and notes off) by writing the fields directly, so
            // existing subtitle or text windows are not closed here.
            m_parentForm = parentForm;
            m_bIsOpened = true;

            m_StrangeVideoLocation = false;
            m_StrangeStreamLocation = false;

            m_bShowVideo = true;
            m_bShowTeaser = false;
            m_bShowSubtitle = false;
            m_bShowNotes = false;
            m_bShowImage = true;
            m_bShowAnnotations = true;

            m_SenderForm = null;

            // Item texts start empty and are filled in by SetProperty. Each item's click handler
            // resizes the form stored by the popup handler.
            m_defaultScreenMenuItem = new System.Windows.Forms.MenuItem();
            m_defaultScreenMenuItem.Index = 0;
            m_defaultScreenMenuItem.Text = null;
            m_defaultScreenMenuItem.Click += new System.EventHandler(this.OnVideoSeeDefaultScreen);

            m_halfScreenMenuItem = new System.Windows.Forms.MenuItem();
            m_halfScreenMenuItem.Index = 1;
            m_halfScreenMenuItem.Text = null;
            m_halfScreenMenuItem.Click += new System.EventHandler(this.OnVideoSeeHalfScreen);

            m_doubleScreenMenuItem = new System.Windows.Forms.MenuItem();
            m_doubleScreenMenuItem.Index = 2;
            m_doubleScreenMenuItem.Text = null;
            m_doubleScreenMenuItem.Click += new System.EventHandler(this.OnVideoSeeDoubleScreen);

            m_mainContextMenu = new System.Windows.Forms.ContextMenu();
            m_mainContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { m_defaultScreenMenuItem, m_halfScreenMenuItem, m_doubleScreenMenuItem });
            // The popup handler recomputes which items are enabled, and which form a click applies
            // to, every time the menu opens.
            m_mainContextMenu.Popup += new System.EventHandler(this.OnMainContextMenuPopup);

            // Create collections.
            Initialize();
            // Fresh empty lists replace any previous ones. Windows referenced by the old lists are
            // hidden or released only if Reset ran before this call.
            InitializeImage();

            m_xmlVideoWindowWidth = 0;
            m_xmlVideoWindowHeight = 0;
        }

        /// <summary>
        /// Clear all annotation windows and collections.
        /// </summary>
        public void Reset()
        {
            ClearVideoCollection();
            ClearImageCollection();

            ShowSubtitle = false;        

            // Remembered locations are dropped so that a new run does not move new forms to old
            // positions. The recorded XML window size returns to zero.
            m_StrangeVideoLocation = false;
            m_StrangeStreamLocation = false;
            m_xmlVideoWindowWidth = 0;
            m_xmlVideoWindowHeight = 0;
        }

        /// <summary>
        /// Handle annotation.
        /// </summary>
        /// <param name="e"></param>
        public void HandleAnnotations(PlayerAnnotationEventArgs e)
        {
            // Events that arrive before Open, a null argument, and event types without a case are
            // all ignored. EDurationUpdate removes the annotation's windows, while EEnd only hides
            // or clears some of them.
            if (m_bIsOpened == false || e == null) return;

            switch (e.Event)
            {
                //-------------- Shows ------------        
                case TAnnotationCallType.EShowPlayerControl:
                    this.SourceSetter(e.Annotation);
                    break;
                case TAnnotationCallType.ECreated:
                    this.OnCreated(e.Annotation);
                    break;

                case TAnnotationCallType.EStart:
                    this.OnAnnotationStart(e);
                    break;

                //-------------- Updates ------------
                case TAnnotationCallType.EForegroundUpdate:
                    this.OnBehaviourForegroundUpdate(e);
                    break;

                case TAnnotationCallType.EDurationUpdate:
                    this.OnDurationUpdate(e.Annotation);
                    break;

                case TAnnotationCallType.EError:
                    this.OnAnnotationError(e.Annotation);
                    break;

                //-------------- Hides ------------
                case TAnnotationCallType.EEnd:
                    this.OnEnded(e.Annotation);
                    break;
            }
        }

        /// <summary>
        /// Change the default text property of form.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="text"></param>
        public void SetProperty(VisualPlayerProperty property, string text)
        {
            // Texts are stored for later use. The title goes onto each video form in OnCreated,
            // the subtitle title goes into the subtitle window when it is created with no
            // program-track video, and the image text goes onto each started image form. The three
            // size texts also label the menu items, which exist only after Open. Other property
            // values are ignored.
            switch (property)
            {
                case VisualPlayerProperty.TitleText:
                    m_titleText = text;
                    break;
                case VisualPlayerProperty.HalfText:
                    m_halfText = text;
                    m_halfScreenMenuItem.Text = text;
                    break;
                case VisualPlayerProperty.DefaultText:
                    m_defaultText = text;
                    m_defaultScreenMenuItem.Text = text;
                    break;
                case VisualPlayerProperty.DoubleText:
                    m_doubleText = text;
                    m_doubleScreenMenuItem.Text = text;
                    break;
                case VisualPlayerProperty.SubtitleTitleText:
                    m_subtitleText = text;
                    break;
                case VisualPlayerProperty.Image:
                    m_imageFormText = text;
                    break;
                case VisualPlayerProperty.TeaserText:
                    m_labelTeaser.Text = text; 
                    break;
            }
        }

        /// <summary>
        /// Set bool properties for form.
        /// </summary>
        /// <param name="property">Property type.</param>
        /// <param name="val">Value.</param>
        public void SetPropertyBool(VisualPlayerProperty property, bool val)
        {
            // Only Subtitle and Text are handled. They go through the ShowSubtitle and ShowNote
            // setters, with the window creation and disposal those setters perform; other
            // properties are ignored.
            switch(property)
            {
                case VisualPlayerProperty.Subtitle:
                    ShowSubtitle = val;
                    break;
                case VisualPlayerProperty.Text:
                    ShowNote = val;
                    break;
            }
        }

        /// <summary>
        /// Get or set workspace width.
        /// </summary>
        public int WorkingAreaWidth
        {
            // Starts as the primary screen's working-area width from GetScreenSize.
            // OnAnnotationStart copies it into every image form it shows.
            set
            {
                m_iUsingScreenWidth = value;
            }

            get
            {
                return m_iUsingScreenWidth;
            }
        }

        /// <summary>
        /// Get or set workspace height.
        /// </summary>
        public int WorkingAreaHeight
        {
            set
            {
                m_iUsingScreenHeight = value;
            }

            get
            {
                return m_iUsingScreenHeight;
            }
        }

        /// <summary>
        /// Create the subtitle window if it does not exist yet.
        /// </summary>
        public void InitializeSubtitleWindow()
        {
            // Repeated calls reuse the existing window. Making the parent form its owner keeps it
            // above that form and minimizes it along with that form. The Deactivate handler
            // re-activates it while the owner is visible. The style guide is passed in by
            // reference.
            if (m_subtitleForm == null)
            {
                m_subtitleForm = new SubtitleWindow(ref m_styleGuide);
                m_subtitleForm.Owner = m_parentForm;
                m_subtitleForm.Deactivate += new EventHandler(this.subtitleForm_Deactivate);
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Source location/size/text properties setting functions
        /// </summary>
        /// <param name="aAnnotation"></param>
        private void SourceSetter(TAnnotation aAnnotation)
        {

        }

        /// <summary>
        /// annotationCreated
        /// </summary>
        /// <param name="aAnnotation"></param>
        private void OnCreated(TAnnotation aAnnotation)
        {
            // Only forms on video, stream video or moving-region tracks with a non-null form are
            // registered. Title, icon, event handlers, initial client size and the shared context
            // menu are applied before the VideoForm entry is added under the annotation id. As a
            // result, SetVideoFormSize here changes the form but not the entry's stored Width and
            // Height. The parent form's icon is read, so Open must have supplied a parent.
            if (IsAnnotation(EFormType.Video, aAnnotation) == true)
            {
                //--- Whenever an annotation is created, iForm is set.

                if (aAnnotation.iType == TAnnotationType.EAnnotationTypeVideo)
                {
                    if (aAnnotation.iForm == null)
                    {
                        Logger.LoggerClient.Log.LogWarning("VisualPlayer", "VP: annotationCreated Video annotation has null form.");
                        return;
                    }

                    aAnnotation.iForm.ControlBox = true;
                    aAnnotation.iForm.ShowInTaskbar = true;
                    aAnnotation.iForm.MinimizeBox = true;

                    // A location given through ProgramTrackVideoLocation before any program-track
                    // form existed is applied here.
                    if (m_StrangeVideoLocation == true)
                    {
                        // Set old location                        
                        SetFormLocation(aAnnotation.iForm, m_VideoLocation); 
                    }
                }

                // Set old location for stream video.                
                if (aAnnotation.iAVQTrackType == TAVQTrackType.EAVQTrackTypeStreamVideo && m_StrangeStreamLocation == true)
                {
                    // Stream video forms likewise take the location remembered by
                    // StreamVideoLocation.
                    SetFormLocation(aAnnotation.iForm, m_StreamLocation);
                }

                //--- Set Text, Icon
                aAnnotation.iForm.Text = m_titleText;
                aAnnotation.iForm.Icon = m_parentForm.Icon;

                //--- Add event handler.
                aAnnotation.iForm.VisibleChanged += new EventHandler(this.OnVideoFormVisibleChanged);
                aAnnotation.iForm.MouseWheel += new MouseEventHandler(this.OnVideoFormMouseWheel);
                aAnnotation.iForm.Activated += new EventHandler(this.OnVideoFormActivated);
                aAnnotation.iForm.SizeChanged += new EventHandler(this.programTrackVideoForm_SizeChanged);
                // Only plain video tracks raise ProgramTrackVideoLocationChanged when moved;
                // stream and moving-region forms raise VideoStreamLocationChanged. Both handlers
                // also make the moved form the current one and reposition the overlaid subtitle.
                if (aAnnotation.iAVQTrackType == TAVQTrackType.EAVQTrackTypeVideo)
                {
                    aAnnotation.iForm.LocationChanged += new EventHandler(this.programTrackVideoForm_LocationChanged);
                }
                else
                {
                    aAnnotation.iForm.LocationChanged += new EventHandler(this.videoStreamForm_LocationChanged);
                }

                // The client size comes from the annotation's reported video size; a zero side
                // leaves the form's size unchanged.
                SetVideoFormSize(aAnnotation.iForm, (int)aAnnotation.VideoWidth, (int)aAnnotation.VideoHeight);                
                
                //--- Set context menu
                aAnnotation.iForm.ContextMenu = m_mainContextMenu;

                //--- Add to video array, size init
                VisualPlayer.Class.VideoForm aFormData = new VisualPlayer.Class.VideoForm(aAnnotation.iType, aAnnotation.iAVQTrackType, aAnnotation.iForm, (PictureBox)aAnnotation.iOwner);
                // A duplicate id is logged inside AddItemToVideoList, and the entry registered
                // first stays.
                AddItemToVideoList(aAnnotation.iId, aFormData);
            }
            
            // Image annotations are checked by type alone. A hidden ImageControl is created now
            // and keyed by id; OnAnnotationStart later loads the picture and shows it. If an image
            // location is remembered, the new form starts there.
            if (aAnnotation.iType == TAnnotationType.EAnnotationTypeImage)
            {
                //--- Create image form.
                VisualPlayer.Forms.ImageControl aImageForm = new VisualPlayer.Forms.ImageControl();

                if (m_ImageFormLocation.HasValue)
                {
                    aImageForm.Location = m_ImageFormLocation.Value;
                }

                AddItemToImageList(aAnnotation.iId, aImageForm);                
            }
        }

        /// <summary>
        /// Event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void programTrackVideoForm_Click(object sender, System.EventArgs e)
        {
            // Requires a live subtitle window. It then switches the window to overlay layout over
            // the current video form, widens it and raises it above the video.
            if (m_subtitleForm == null) { return; }
            if (m_subtitleForm.IsDisposed) { return; }

            Form aForm = (Form)sender;
            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "CVisualPlayer_Click");
            OverlaySubtitleWindow(true);

            AdjustSizeBounds();
            
            // Put the window in top.
            m_subtitleForm.BringToFront();
            m_subtitleForm.Show();
            m_subtitleForm.Invalidate(true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void programTrackVideoForm_LostFocus(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subtitleForm_Deactivate(object sender, System.EventArgs e)
        {
            // Whenever the subtitle window loses activation while its owner is visible, it is
            // activated again.
            if (m_subtitleForm != null && m_subtitleForm.Owner != null && m_subtitleForm.Owner.Visible == true)
            {
                m_subtitleForm.Activate();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="status"></param>
        private void CreateSubtitleWindow(bool status)
        {
            // False hides and disposes the window and drops the reference, so the next true builds
            // a new one. True creates the window if it is missing and sets the title only while no
            // program-track entry exists. It then shows or hides the window according to the
            // subtitle flag, and overlays it when a program-track entry exists or floats it
            // otherwise.
            if (status == false)
            {
                if (m_subtitleForm != null)
                {
                    m_subtitleForm.Hide();
                    m_subtitleForm.Dispose();
                    m_subtitleForm = null;
                }
            }
            else
            {
                if (m_subtitleForm == null)
                {
                    //--- Create video subtitle window.
                    InitializeSubtitleWindow();
                }

                if (m_subtitleForm != null)
                {
                    if (GetCollection(ECollectionType.ProgramTrack).Count == 0)
                    {
                        m_subtitleForm.SetProperty(SubtitleWinProperty.TitleText, m_subtitleText);
                    }

                    ShowSubtitleWindow();

                    OverlaySubtitleWindow(GetCollection(ECollectionType.ProgramTrack).Count > 0);

                    AdjustSizeBounds();
               
                    m_subtitleForm.ControlBox = true;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="status"></param>
        private void CreateTextWindow(bool status)
        {
            // False disposes the text window. True creates it hidden, owned by the parent form and
            // using its icon, so Open must have supplied a parent; an existing window is reused.
            if (status == false)
            {
                if (m_textForm != null)
                {
                    m_textForm.Dispose();
                    m_textForm = null;
                }
            }
            else
            {
                if (m_textForm == null)
                {
                    //--- Create video text window.
                    m_textForm = new TextControl();
                    m_textForm.Icon = m_parentForm.Icon;
                    m_textForm.Text = m_textText;
                    m_textForm.Owner = m_parentForm;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="showing"></param>
        /// <param name="text"></param>
        private void ToggleTextWindowVisible(bool showing, string text)
        {
            // A null text window means notes are off, so text annotation starts and ends do
            // nothing in that case.
            if (m_textForm == null) return;

            if (showing == true)
            {
                m_textForm.TextData = text;
                m_textForm.Show();
            }
            else
            {
                m_textForm.Hide();
            }
        }

        /// <summary>
        /// Enable/Disable annotation windows.
        /// </summary>
        /// <param name="showing"></param>
        private void ToggleAnnotationWindows(bool showing)
        {
            // The text and subtitle windows follow the argument directly. Image and video forms go
            // through ShowImageBox and ShowVideoBox instead, whose visibility follows the
            // ShowImage and ShowVideo flags.
            if (m_textForm != null)
            {
                m_textForm.Visible = showing;
            }

            if (m_subtitleForm != null)
            {
                m_subtitleForm.Visible = showing;
            }

            ToggleFormWindow(EAnnotationWindows.Image, showing);
            ToggleFormWindow(EAnnotationWindows.Video, showing);
        }

        /// <summary>
        /// Check if the window annotations is as requested.
        /// <param name="type">Type of the annotation.</param>
        /// <param name="aAnnotation">Annotation object.</param>
        /// <returns>true/false</returns>
        /// </summary>
        private bool IsAnnotation(EFormType type, TAnnotation aAnnotation)
        {
            // For Video, the result depends on track type and is false whenever the form is null,
            // so callers can use iForm after a true result. For Image, the result depends on
            // annotation type and ignores the form.
            bool isAnnotation = false;

            switch (type)
            {
                case EFormType.Video:
                    if (aAnnotation.iAVQTrackType == TAVQTrackType.EAVQTrackTypeVideo ||
                        aAnnotation.iAVQTrackType == TAVQTrackType.EAVQTrackTypeStreamVideoMovingRegion ||
                        aAnnotation.iAVQTrackType == TAVQTrackType.EAVQTrackTypeStreamVideo)
                    {
                        isAnnotation = true;
                    }

                    if (aAnnotation.iForm == null)
                    {
                        isAnnotation = false;
                    }
                    break;

                case EFormType.Image:
                    if (aAnnotation.iType == TAnnotationType.EAnnotationTypeImage)
                    {
                        isAnnotation = true;
                    }
                    break;
            }

            return isAnnotation;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="form"></param>
        /// <param name="location"></param>
        private void SetFormLocation(Form form, System.Drawing.Point location)
        {
            // Copies the point into the form's Location and repaints the form and its children; a
            // null form throws.
            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP:  setFormLocation X:" + location.X.ToString() + " Y:" + location.Y.ToString());
            form.Location = new System.Drawing.Point(location.X, location.Y);
            form.Invalidate(true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a_bOverlay"></param>
        private void OverlaySubtitleWindow(bool a_bOverlay)
        {
            // Switches the subtitle window between overlay and standalone layouts, and does
            // nothing when the window is null.
            if (m_subtitleForm == null) return;
            m_subtitleForm.subtitleUI.bVideoWindow = a_bOverlay;

            if (a_bOverlay == true)
            {
                // Before the first overlay, the standalone size is saved so that switching back
                // can restore it. A saved size of (0, 0) means nothing is saved.
                if (m_BoundsOfForm.Height == 0 && m_BoundsOfForm.Width == 0)
                {
                    m_BoundsOfForm = m_subtitleForm.Size;
                }

                m_subtitleForm.TopMost = true;
                m_subtitleForm.ControlBox = false;
                m_subtitleForm.FormBorderStyle = FormBorderStyle.None;

                m_subtitleForm.BackColor = Color.FromArgb(1, 1, 1);
                m_subtitleForm.subtitleUI.BackColor = Color.FromArgb(1, 1, 1);

                m_subtitleForm.subtitleUI.SetProperty(VisualPlayer.Control.SubtitlePropertyType.MarginLeftTextBox, 50);
                m_subtitleForm.subtitleUI.SetProperty(VisualPlayer.Control.SubtitlePropertyType.PanelColour, Color.FromArgb(1, 1, 1));
                // Overlay geometry is derived from the current video form. For a 640x480 form at
                // (100, 100) this gives font 24, size 614x96 and location (117, 484). The left
                // offset is 5 pixels plus 2% of the width, and the top is 80% of the height down.
                // Without a current video form, only the styling changes.
                if (m_programTrackVideoForm != null)
                {
                    m_subtitleForm.subtitleUI.SetProperty(VisualPlayer.Control.SubtitlePropertyType.Font, (float)((float)m_programTrackVideoForm.Height * 0.05));
                    m_subtitleForm.Width = (int)(m_programTrackVideoForm.Width * 0.96); 
                    m_subtitleForm.Height = (int)(m_programTrackVideoForm.Height * 0.2);
                    System.Drawing.Point NewLocation = new System.Drawing.Point(m_programTrackVideoForm.Location.X + 5 + (int)(m_programTrackVideoForm.Width * 0.02), m_programTrackVideoForm.Location.Y + (int)(m_programTrackVideoForm.Height * 0.8));
                   this.SetFormLocation(m_subtitleForm, NewLocation);
  
                }
                m_subtitleForm.BringToFront();
                m_subtitleForm.Invalidate(true);
            }
            else
            {
                // The saved size is restored once and then cleared, so the next overlay saves the
                // standalone size again. The window returns to a sizable white frame at the
                // TextWinLocation point, with the font property passed as zero.
                if (m_BoundsOfForm.Height > 0 && m_BoundsOfForm.Width > 0)    
                {                   
                    m_subtitleForm.Size = m_BoundsOfForm;
                    m_BoundsOfForm = new System.Drawing.Size(0, 0);
                }                

                m_subtitleForm.ControlBox = true;
                m_subtitleForm.FormBorderStyle = FormBorderStyle.Sizable;

                m_subtitleForm.BackColor = Color.White;
                m_subtitleForm.subtitleUI.BackColor = Color.White;

                m_subtitleForm.subtitleUI.SetProperty(VisualPlayer.Control.SubtitlePropertyType.MarginLeftTextBox, 0);
                m_subtitleForm.subtitleUI.SetProperty(VisualPlayer.Control.SubtitlePropertyType.PanelColour, Color.White);
                m_subtitleForm.subtitleUI.SetProperty(VisualPlayer.Control.SubtitlePropertyType.Font, 0f);
                SetFormLocation(m_subtitleForm, m_Location);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void AdjustSizeBounds()
        {
            // Acts only when there is a subtitle window and at least one program-track entry. If
            // the subtitle size differs from the first program-track form's size, the subtitle
            // width becomes the current video form's width and its height is kept. For example,
            // when both are the same 640x480 form, an overlay sized 614x96 becomes 640x96. With no
            // current video form, the width stays as it is.
            List<object> aCollection = GetCollection(ECollectionType.ProgramTrack);
            if (m_subtitleForm != null && aCollection != null && aCollection.Count > 0)
            {
                int width;
                if (m_subtitleForm.Size != ((VisualPlayer.Class.VideoForm)aCollection[0]).Video.Size)
                {
                    if (m_programTrackVideoForm == null)
                    {
                        width = m_subtitleForm.Size.Width;
                    }
                    else
                    {
                        width = m_programTrackVideoForm.Width;
                    }
                    m_subtitleForm.Size = new System.Drawing.Size(width, m_subtitleForm.Size.Height);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private void programTrackVideoForm_LocationChanged(object obj, System.EventArgs args)
        {
            // Raised for plain video tracks. The moved form becomes the current video form, the
            // subtitle overlay is recomputed to follow it, and subscribers are then notified of
            // the move.
            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer programTrackVideoForm_LocationChanged");
            Form aform=(Form)obj;
            m_programTrackVideoForm = aform;
            OverlaySubtitleWindow(true);
            AdjustSizeBounds();
            CallProgramTrackVideoLocationChangedMethods(obj, args);
        }

        /// <summary>
        /// Stream and moving-region counterpart: the same bookkeeping and overlay refresh, followed
        /// by a call to the VideoStreamLocationChanged subscribers.
        /// </summary>
        private void videoStreamForm_LocationChanged(object obj, System.EventArgs args)
        {
            Form aform = (Form)obj;
            m_programTrackVideoForm = aform;

            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer videoStreamForm_LocationChanged  X: " + aform.Left.ToString() + "  Y: " + aform.Top.ToString());
            OverlaySubtitleWindow(true);
            AdjustSizeBounds();            
            CallVideoStreamLocationChangedMethods(obj, args);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private void programTrackVideoForm_SizeChanged(object obj, System.EventArgs args)
        {
            // Also reached from OnVideoFormVisibleChanged when a form becomes visible. Without a
            // live subtitle window nothing changes, not even the current video form. A visible
            // form gets the subtitle overlaid and raised above it. A hidden form becomes current,
            // but the subtitle goes back to standalone layout.
            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer programTrackVideoForm_SizeChanged");

            if (m_subtitleForm == null)
            {
                return;
            }

            if (m_subtitleForm.IsDisposed)
            {
                return;
            }

            Form aform=(Form)obj;
            if (aform.Visible == true)
            {
                m_programTrackVideoForm = aform;
                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "Bringing subtitle window to front of video as overlay");
                OverlaySubtitleWindow(true);
                AdjustSizeBounds();
                // Put the window in top over video
                m_subtitleForm.BringToFront();
                m_subtitleForm.Show();
            }
            else
            {
                m_programTrackVideoForm = aform;
                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "Setting subtitles to be shown in a separate window");
                OverlaySubtitleWindow(false);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private void programTrackVideoForm_Closing(object obj, System.ComponentModel.CancelEventArgs args)
        {
            // Sends the subtitle window back to standalone layout when one exists; any exception
            // is logged and rethrown.
            try
            {
                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer programTrackVideoForm_Closing");
                Form aForm=(Form)obj;
                aForm.Resize -= new System.EventHandler(this.programTrackVideoForm_SizeChanged); 

                if (m_subtitleForm != null)
                {
                    OverlaySubtitleWindow(false);
                    AdjustSizeBounds();
                }
                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP:  Hide form and cancel close.");
            }
            catch(Exception e)
            {
                Logger.LoggerClient.Log.LogError("VisualPlayer", "VP: programTrackVideoForm_Closing exception:" + e.ToString());
                throw e;
            }
        }       

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private void OnMainContextMenuPopup(object obj, System.EventArgs args)
        {            
            // Runs on every menu open. The form that opened the menu is looked up in the video
            // list; if it is not registered, the menu stays as last built. Otherwise that form is
            // stored for the click handlers, and the items are enabled by comparing the form's
            // stored size with its original size.
            int iCurrentWidth, iCurrentHeight, iOriginalWidth, iOriginalHeight;
            ContextMenu aContextMenu = (ContextMenu)obj;
            Form aSenderForm = (Form)aContextMenu.SourceControl;
            int iCollectionIndex = -1;
            if (GetVideoCollectionIndex(aSenderForm, ref iCollectionIndex))
            {
                iCurrentWidth = (int)GetFormValue(iCollectionIndex, EFormValueType.Width);
                iCurrentHeight = (int)GetFormValue(iCollectionIndex, EFormValueType.Height);

                iOriginalWidth = (int)GetFormValue(iCollectionIndex, EFormValueType.OriginalWidth);
                iOriginalHeight = (int)GetFormValue(iCollectionIndex, EFormValueType.OriginalHeight);

                m_SenderForm = aSenderForm;
            }
            else
            {
                return;
            }

            m_mainContextMenu.MenuItems.Clear();
            // At original size only Half and Double are offered; after any change only Default is
            // offered. With originals of 640x480, a stored 640x480 disables Default, while a
            // stored 1280x960 after Double enables only Default.
            if (iCurrentWidth == iOriginalWidth && iCurrentHeight == iOriginalHeight)
            {
                m_defaultScreenMenuItem.Enabled = false;
                m_halfScreenMenuItem.Enabled = true;
                m_doubleScreenMenuItem.Enabled = true;
            }
            else
            {
                m_defaultScreenMenuItem.Enabled = true;
                m_halfScreenMenuItem.Enabled = false;
                m_doubleScreenMenuItem.Enabled = false;
            }
            // Items are re-added so that the menu reads Half, Default, Double.
            m_mainContextMenu.MenuItems.Add(m_halfScreenMenuItem);
            m_mainContextMenu.MenuItems.Add(m_defaultScreenMenuItem);
            m_mainContextMenu.MenuItems.Add(m_doubleScreenMenuItem);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private void OnVideoSeeDefaultScreen(object obj, System.EventArgs args)
        {
            // Menu click that applies the original size to the form stored by the last popup.
            ChangeVideoFormSize(ESizeType.Normal);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private void OnVideoSeeHalfScreen(object obj, System.EventArgs args)
        {
            // Menu click that applies half the original size to the form stored by the last popup.
            ChangeVideoFormSize(ESizeType.Half);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        private void OnVideoSeeDoubleScreen(object obj, System.EventArgs args)
        {
            // Menu click that applies double the original size to the form stored by the last
            // popup.
            ChangeVideoFormSize(ESizeType.Double);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnVideoFormVisibleChanged(object sender, EventArgs args)
        {            
            // Only becoming visible matters: the size-changed handler then overlays the subtitle
            // on this form. Becoming hidden does nothing here.
            Form currentForm = (Form)sender;
            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer programTrackVideoForm_VisibleChanged " + currentForm.Visible.ToString());

            if (currentForm.Visible == true)
            {
                programTrackVideoForm_SizeChanged(sender, args);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoFormMouseWheel(object sender, MouseEventArgs e)
        {
            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer programTrackVideoForm_MouseWheel");
            Form currentForm = (Form)sender;
            // Uses integer arithmetic. One notch forward (Delta 120) gives 5, which shrinks the
            // client area to 95%. One notch back (Delta -120) gives -5, which grows it to 105%. A
            // 640x480 form becomes 608x456 or 672x504. A Delta smaller than 120 in magnitude gives
            // 0 and leaves the size as it is.
            int scaleFactor = e.Delta / 120 * 5;
            this.SetVideoFormSize(currentForm, currentForm.ClientSize.Width * (100 - scaleFactor) / 100, currentForm.ClientSize.Height * (100 - scaleFactor) / 100);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void videoForm_SizeChanged(object sender, EventArgs e)
        {
            // Makes the resized form current and records its client size in its entry through
            // SetVideoFormSize.
            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer iForm_SizeChanged");
            Form currentForm = (Form)sender;
            m_programTrackVideoForm = currentForm;

            SetVideoFormSize(currentForm, currentForm.ClientSize.Width, currentForm.ClientSize.Height);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoFormActivated(object sender, EventArgs e)
        {
            // The activated form becomes current. If it is minimized and its entry's stored width
            // or height is zero, the client size is reset to the original size; for example, a
            // stored 0x0 with originals of 640x480 gives 640x480. A nonzero stored size is left
            // alone.
            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer iForm_Activated");
            Form aForm = (Form)sender;
            m_programTrackVideoForm = aForm;
            
            if (aForm.WindowState == FormWindowState.Minimized)
            {
                int iCollectionIndex = -1;
                if (GetVideoCollectionIndex(aForm, ref iCollectionIndex))
                {
                    int width = (int)GetFormValue(iCollectionIndex, EFormValueType.Width);
                    int height = (int)GetFormValue(iCollectionIndex, EFormValueType.Height);
                    
                    if (width == 0 || height == 0)
                    {
                        // This might happen e.g if a maximized Form is minimized and then re-activated.
                        // Need to set height/width again. 
                        width = (int)GetFormValue(iCollectionIndex, EFormValueType.OriginalWidth);
                        height = (int)GetFormValue(iCollectionIndex, EFormValueType.OriginalHeight);
                        SetVideoFormSize(aForm, width, height);
                    }
                }
            }
        }

        /// <summary>
        /// visualPlayer delegate firing method for activating callback handlers
        /// </summary>
        private void CallProgramTrackVideoLocationChangedMethods(Object sender, EventArgs args)
        {
            // Copy to a temporary variable to be thread-safe
            VisualPlayerCallbackEventHandler temp = ProgramTrackVideoLocationChanged;

            if (temp != null)
            {
                foreach(VisualPlayerCallbackEventHandler aDelegateInquiry in temp.GetInvocationList()){
                    // This is the delegate for the current handler
                    //   under investigation
                    VisualPlayerCallbackEventHandler eventHandler =  
                        aDelegateInquiry as VisualPlayerCallbackEventHandler;
                   
                   if (eventHandler != null)
                    {
                      // Retrieve the synchronization object
                      ISynchronizeInvoke synchronizeObj = aDelegateInquiry.Target as ISynchronizeInvoke;
                      try{
                          if (synchronizeObj !=null && synchronizeObj.InvokeRequired)
                              {            
                                  synchronizeObj.Invoke(aDelegateInquiry, new Object[] { this, args});

                              }
                          else
                              aDelegateInquiry.Invoke(this, args);
                      }
                      catch {}
                    }
                
                }
            }
        }

        /// <summary>
        /// Same per-subscriber dispatch as the program-track version, applied to
        /// VideoStreamLocationChanged.
        /// </summary>
        private void CallVideoStreamLocationChangedMethods(Object sender, EventArgs args)
        {
            // Copy to a temporary variable to be thread-safe
            VisualPlayerCallbackEventHandler temp = VideoStreamLocationChanged;

            if (temp != null)
            {
                foreach (VisualPlayerCallbackEventHandler aDelegateInquiry in temp.GetInvocationList())
                {
                    // This is the delegate for the current handler
                    //   under investigation
                    VisualPlayerCallbackEventHandler eventHandler =
                        aDelegateInquiry as VisualPlayerCallbackEventHandler;

                    if (eventHandler != null)
                    {
                        // Retrieve the synchronization object
                        ISynchronizeInvoke synchronizeObj = aDelegateInquiry.Target as ISynchronizeInvoke;
                        try
                        {
                            if (synchronizeObj != null && synchronizeObj.InvokeRequired)
                            {
                                synchronizeObj.Invoke(aDelegateInquiry, new Object[] { this, args });

                            }
                            else
                                aDelegateInquiry.Invoke(this, args);
                        }
                        catch { }
                    }

                }
            }
        }
 
        /// <summary>
        /// 
        /// </summary>
        private void GetScreenSize()
        {
            // Get the size of the user's screen usable working area.
            m_iUsingScreenWidth = 0;
            // Takes the working area (which excludes taskbars) of the screen marked primary; both
            // values stay 0 if no screen is marked primary.
            m_iUsingScreenHeight = 0;
            Screen[] Screens = System.Windows.Forms.Screen.AllScreens;
            for (int i = 0; i <= Screens.GetUpperBound(0); i++)
            {
                if (Screens[i].Primary == true)
                {
                    m_iUsingScreenWidth = Screens[i].WorkingArea.Width;
                    m_iUsingScreenHeight = Screens[i].WorkingArea.Height;                    
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sizeType"></param>
        private void ChangeVideoFormSize(ESizeType sizeType)
        {
            // Needs the form stored by the last popup; if that form is no longer registered,
            // nothing happens. With originals of 641x480, Half gives 320x240, Normal gives 641x480
            // and Double gives 1282x960. Zero originals produce zero sizes and no change.
            int width = 0;
            int height = 0;
            int iOriginalWidth, iOriginalHeight;
            int iIndex = -1;

            if (GetVideoCollectionIndex(m_SenderForm, ref iIndex))
            {
                iOriginalWidth = (int)GetFormValue(iIndex, EFormValueType.OriginalWidth);
                iOriginalHeight = (int)GetFormValue(iIndex, EFormValueType.OriginalHeight);
            }
            else
            {
                return;
            }

            switch (sizeType)
            {
                case ESizeType.Half:
                    width = iOriginalWidth / 2;
                    height = iOriginalHeight / 2;
                    break;

                case ESizeType.Normal:
                    width = iOriginalWidth;
                    height = iOriginalHeight;
                    break;

                case ESizeType.Double:
                    width = iOriginalWidth * 2;
                    height = iOriginalHeight * 2;
                    break;
            }

            // A form whose client area equals the primary screen bounds counts as full screen. In
            // that case an Escape keystroke is sent to the foreground window and processed before
            // the resize.
            if (width != 0 && height != 0)
            {
                // If the form was already fullscreen, first restore it.
                if (m_SenderForm.ClientSize.Width == System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width &&
                    m_SenderForm.ClientSize.Height == System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
                {
                    System.Windows.Forms.SendKeys.SendWait("{ESC}");
                }
                SetVideoFormSize(m_SenderForm, width, height);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="form"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void SetVideoFormSize(Form form, int width, int height)
        {
            // A null form or a zero side is ignored. Other values, including negative ones, are
            // passed to ClientSize, which excludes the border and title bar. The entry's stored
            // Width and Height are updated only if the form is registered.
            if (form == null) return;

            if (width == 0 || height == 0)
            {
                return;
            }

            Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP:  changeFormSize, width:" + width.ToString() + ",height:" + height.ToString());
            form.ClientSize = new System.Drawing.Size(width, height);
            
            int iCollectionIndex = -1;
            if (GetVideoCollectionIndex(form, ref iCollectionIndex))
            {
                SetCollectionDataFormValue(iCollectionIndex, EFormValueType.Width, width);
                SetCollectionDataFormValue(iCollectionIndex, EFormValueType.Height, height);                
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="objParameter"></param>
        private void SetStreamXmlParse(EXmlParseType type, object objParameter)
        {
            // Applies to every stream entry. The original dimension is always stored. Entries with
            // ParentAnchorActive also resize their form and derive the other dimension from
            // ScreenRatio, truncated to int. With ScreenRatio 2, width 800 gives height 400, and
            // height 450 gives width 900. The value must be a boxed int.
            List<object> aCollection = GetCollection(ECollectionType.VideoStream);

            if (aCollection != null)
            {
                for (int i = 0; i < aCollection.Count; i++)
                {
                    VisualPlayer.Class.VideoForm aVideoFormData = (VisualPlayer.Class.VideoForm)aCollection[i];
                    switch (type)
                    {
                        case EXmlParseType.OriginalWidth:
                            {                                
                                aVideoFormData.WidthOriginal = (int)objParameter;
                                if (aVideoFormData.ParentAnchorActive)
                                {
                                    aVideoFormData.Video.Width = (int)objParameter;
                                    aVideoFormData.HeightOriginal = (int)((int)objParameter / aVideoFormData.ScreenRatio);
                                    aVideoFormData.Video.Height = (int)((int)objParameter / aVideoFormData.ScreenRatio);
                                }
                                
                            }
                            break;

                        case EXmlParseType.OriginalHeight:
                            {                                
                                aVideoFormData.HeightOriginal = (int)objParameter;
                                if (aVideoFormData.ParentAnchorActive)
                                {
                                    aVideoFormData.Video.Height = (int)objParameter;
                                    aVideoFormData.WidthOriginal = (int)((int)objParameter * aVideoFormData.ScreenRatio);
                                    aVideoFormData.Video.Width = (int)((int)objParameter * aVideoFormData.ScreenRatio);
                                }
                                
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private int GetStreamXmlParse(EXmlParseType type)
        {
            // Reads the first stream entry in key order and returns 0 when there is none.
            int retVal = 0;

            List<object> aCollection = GetCollection(ECollectionType.VideoStream);

            if (aCollection != null && aCollection.Count >0)
            {
                VisualPlayer.Class.VideoForm aVideoFormData = (VisualPlayer.Class.VideoForm)aCollection[0];
                switch (type)
                {
                    case EXmlParseType.OriginalWidth:
                        retVal = (int)aVideoFormData.WidthOriginal;                        
                        break;

                    case EXmlParseType.OriginalHeight:
                        retVal = (int)aVideoFormData.HeightOriginal;
                        break;
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="form"></param>
        private void ShowVideoBox(Form form)
        {
            // A disposed form is skipped. With ShowVideo off the form is hidden. Otherwise it is
            // shown and forced back to normal window state, which undoes minimize or maximize on
            // every call. Any exception is logged and rethrown.
            try
            {
                if (form.IsDisposed == true)
                {
                    Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: CVisualPlayer showVideoBox:Form is disposed.");
                    return;
                }

                if (m_bShowVideo == false)
                {
                    if (form.Visible == true)
                    {
                        form.Hide();
                    }
                    return ;
                }

                if (form.Visible == false)
                {
                    form.Show();
                }

                if (form.WindowState != FormWindowState.Normal)
                {
                    form.WindowState = FormWindowState.Normal;
                }

                // There is one shared teaser label. Adding it to this form's controls takes it off
                // any form that held it before, and fill docking makes it cover the video.
                if (ShowTeaser == true)
                {
                    if (form.Controls.Contains(m_labelTeaser) == false)
                    {
                        form.Controls.Add(m_labelTeaser);
                    }

                    m_labelTeaser.Parent = form;
                    m_labelTeaser.Dock = DockStyle.Fill;

                    m_labelTeaser.BringToFront();
                }
            }
            catch(Exception e)
            {
                Logger.LoggerClient.Log.LogError("VisualPlayer", "VP: showVideoBox exception:" + e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="form"></param>
        private void HideVideoBox(Form form)
        {
            // Restores normal state, the maximize box and a sizable border before hiding the form,
            // then sends the subtitle window back to standalone layout if one is live. Exceptions
            // are logged and not rethrown.
            try
            {
                if (form == null) return;
                if (form.IsDisposed == true) return;

                form.WindowState = FormWindowState.Normal;
                form.MaximizeBox = true;
                form.FormBorderStyle = FormBorderStyle.Sizable;
                form.Focus();
                form.Hide();

                if (m_subtitleForm==null) return;
                if (m_subtitleForm.IsDisposed == true) return;

                OverlaySubtitleWindow(false);
                AdjustSizeBounds();
            }
            catch( Exception e)
            {
                Logger.LoggerClient.Log.LogError("VisualPlayer", "VP: hideVideoBox exception:" + e.ToString());
            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="form"></param>
        private void ShowImageBox(Form form)
        {
            // Shows or hides an image form according to ShowImage only; position and size are
            // handled by OnAnnotationStart.
            if (m_bShowImage == false)
            {
                if (form.Visible == true)
                {
                    form.Hide();
                }

                return;
            }

            if (form.Visible == false)
            {
                form.Show();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void ShowSubtitleWindow()
        {
            // Brings the subtitle window's visibility in line with the subtitle flag; nothing
            // happens while no window exists.
            if (m_subtitleForm == null) { return; }

            if (m_bShowSubtitle == false)
            {
                if (m_subtitleForm.Visible == true)
                {
                    m_subtitleForm.Hide();
                }
            }
            else
            {
                if (m_subtitleForm.Visible == false)
                {
                    m_subtitleForm.Show();
                }
            }            
        }

        /// <summary>
        /// 
        /// </summary>
        private void Initialize()
        {
            // SortedList keeps entries ordered by key, so index 0 in this list, and in
            // GetCollection's result, is the lowest annotation id.
            m_videoAnnotationCollection = new System.Collections.SortedList();
        }

        /// <summary>
        /// 
        /// </summary>
        private void InitializeImage()
        {
            m_imageAnnotationCollection = new System.Collections.SortedList();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parameter1"></param>
        /// <param name="parameter2"></param>
        private void AddItemToVideoList(object parameter1, object parameter2)
        {
            // A null key is skipped. A duplicate key raises ArgumentException, which is logged,
            // and the existing entry stays. Any other exception is caught as well.
            if (parameter1 == null) return;

            try
            {
                m_videoAnnotationCollection.Add(parameter1, parameter2);
            }
            catch (System.Exception exceptObj)
            {
                if (exceptObj is System.ArgumentException)
                {
                    Logger.LoggerClient.Log.LogError("VisualPlayer", "VP: addItemToVideoList ArgumentException");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parameter1"></param>
        /// <param name="parameter2"></param>
        private void AddItemToImageList(object parameter1, object parameter2)
        {
            // Image-list twin of AddItemToVideoList, with the same handling of null and duplicate
            // keys.
            if (parameter1 == null) return;

            try
            {
                m_imageAnnotationCollection.Add(parameter1, parameter2);
            }
            catch (System.Exception exceptObj)
            {
                if (exceptObj is System.ArgumentException)
                {
                    Logger.LoggerClient.Log.LogError("VisualPlayer", "VP: addItemToImageList ArgumentException");
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parameter1"></param>
        private void RemoveVideoItem(object parameter1)
        {
            // Points the entry at the placeholders, then drops it. The video form itself is
            // neither hidden nor disposed, and an absent key leaves the list unchanged.
            if (parameter1 == null) return;

            AnnotationListClear(EAnnotationWindows.Video, parameter1);

            m_videoAnnotationCollection.Remove(parameter1);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parameter1"></param>
        private void RemoveImageItem(object parameter1)
        {
            // Hides and disposes the image form and its picture, then drops the entry; an absent
            // key changes nothing.
            if (parameter1 == null) return;

            AnnotationListClear(EAnnotationWindows.Image, parameter1);

            m_imageAnnotationCollection.Remove(parameter1);
        }

        /// <summary>
        /// 
        /// </summary>
        private void ClearVideoCollection()
        {
            // The entries are detached first, while they can still be read, and the list is
            // emptied afterwards.
            AnnotationListClear(EAnnotationWindows.Video);

            if (m_videoAnnotationCollection != null)
            {
                m_videoAnnotationCollection.Clear();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void ClearImageCollection()
        {
            AnnotationListClear(EAnnotationWindows.Image);

            if (m_imageAnnotationCollection != null)
            {
                m_imageAnnotationCollection.Clear();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="type"></param>
        /// <param name="parameter"></param>
        private void SetFormValue(int key, EFormValueType type, object parameter)
        {
            // Looks the entry up by key, not by position, after casting the key to Int16. A
            // missing key or a null entry returns without change. Only the two original dimensions
            // are handled, each converted with Convert.ToInt32, and any exception is rethrown.
            try
            {
                NumberFormatInfo myNFI = new NumberFormatInfo();
                myNFI.NumberDecimalDigits = 0;
                Int16 myShort = (Int16)key;

                if (m_videoAnnotationCollection.ContainsKey(myShort) == false) return;

                int iFoundIndex = -1;
                VisualPlayer.Class.VideoForm candidateVideoFormData = null;
                iFoundIndex = m_videoAnnotationCollection.IndexOfKey(myShort);                

                if (iFoundIndex == -1) return;
                candidateVideoFormData = (VisualPlayer.Class.VideoForm)m_videoAnnotationCollection.GetByIndex(iFoundIndex);

                if (candidateVideoFormData == null) return;

                switch (type)
                {
                    case EFormValueType.OriginalWidth:
                        candidateVideoFormData.WidthOriginal = Convert.ToInt32(parameter, myNFI);
                        break;

                    case EFormValueType.OriginalHeight:
                        candidateVideoFormData.HeightOriginal = Convert.ToInt32(parameter, myNFI);
                        break;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="index"></param>
        /// <param name="type"></param>
        /// <param name="objectParameter"></param>
        private void SetCollectionDataFormValue(int index, EFormValueType type, object objectParameter)
        {
            // Addresses the entry by position, as returned by GetVideoCollectionIndex. An index
            // past the end is ignored. The value is unboxed, so it must be a boxed int.
            if (index > (m_videoAnnotationCollection.Count - 1)) return;

            VisualPlayer.Class.VideoForm aVideoFormData = (VisualPlayer.Class.VideoForm)m_videoAnnotationCollection.GetByIndex(index);
            if (aVideoFormData == null) return;

            switch (type)
            {
                case EFormValueType.Width:
                    aVideoFormData.Width = (int)objectParameter;
                    break;

                case EFormValueType.Height:
                    aVideoFormData.Height = (int)objectParameter;
                    break;

                case EFormValueType.OriginalWidth:
                    aVideoFormData.WidthOriginal = (int)objectParameter;
                    break;

                case EFormValueType.OriginalHeight:
                    aVideoFormData.HeightOriginal = (int)objectParameter;
                    break;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="index"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private object GetFormValue(int index, EFormValueType type)
        {
            // Position-based read that returns null for an index past the end, a null entry or an
            // unhandled type. Callers cast the result to int, so they call it only with an index
            // found by GetVideoCollectionIndex.
            object retObj = null;

            if (index > (m_videoAnnotationCollection.Count - 1)) return retObj;

            VisualPlayer.Class.VideoForm aVideoFormData = (VisualPlayer.Class.VideoForm)m_videoAnnotationCollection.GetByIndex(index);
            if (aVideoFormData == null) return retObj;

            switch (type)
            {
                case EFormValueType.Width:
                    retObj = aVideoFormData.Width;
                    break;

                case EFormValueType.OriginalWidth:
                    retObj = aVideoFormData.WidthOriginal;
                    break;

                case EFormValueType.Height:
                    retObj = aVideoFormData.Height;
                    break;

                case EFormValueType.OriginalHeight:
                    retObj = aVideoFormData.HeightOriginal;
                    break;
            }

            return retObj;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<object> GetCollection(ECollectionType type)
        {
            // Builds a new list on every call, never null, holding the entries of the requested
            // kind in key order. Changing that list does not touch the sorted collection. None
            // returns an empty list.
            List<object> aCollection = new List<object>();

            try
            {
                VisualPlayer.Class.VideoForm aVideoFormData;

                for (int i = 0; i < m_videoAnnotationCollection.Count; i++)
                {
                    aVideoFormData = (VisualPlayer.Class.VideoForm)m_videoAnnotationCollection.GetByIndex(i);
                    if ((type == ECollectionType.ProgramTrack && aVideoFormData.IsProgramTrack()) || (type == ECollectionType.VideoStream && aVideoFormData.IsStream()))
                        aCollection.Add(aVideoFormData);
                }
            }
            catch 
            {
                throw;
            }

            return aCollection;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private object GetImageForm(int key, EImageValueType type)
        {
            // Key-based lookup in the image list; returns null when the key is missing or the
            // stored form is null.
            object retObj = null;

            System.Globalization.NumberFormatInfo myNFI;
            try
            {
                myNFI = new System.Globalization.NumberFormatInfo();
                myNFI.NumberDecimalDigits = 0;
                Int16 myShort = (Int16)key;

                if (m_imageAnnotationCollection.ContainsKey(myShort) == false) return retObj;

                int iFoundIndex = -1;
                iFoundIndex = m_imageAnnotationCollection.IndexOfKey(myShort);

                if (iFoundIndex == -1) return retObj;

                VisualPlayer.Forms.ImageControl candidateFormData = (VisualPlayer.Forms.ImageControl)m_imageAnnotationCollection.GetByIndex(iFoundIndex);
                if (candidateFormData == null) return retObj;

                switch (type)
                {
                    case EImageValueType.Form:
                        retObj = candidateFormData;
                        break;
                }
            }
            catch
            {
                throw;
            }

            return retObj;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="form"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool GetVideoCollectionIndex(Form form, ref int index)
        {
            // Linear search that compares each entry's Video with the form; the first match sets
            // index and returns true. On a miss, index keeps its incoming value and the result is
            // false.
            bool retValue = false;

            try
            {
                System.Globalization.NumberFormatInfo myNFI = new System.Globalization.NumberFormatInfo();
                myNFI.NumberDecimalDigits = 0;

                VisualPlayer.Class.VideoForm aVideoFormData;
                for (int i = 0; i < m_videoAnnotationCollection.Count; i++)
                {
                    aVideoFormData = (VisualPlayer.Class.VideoForm)m_videoAnnotationCollection.GetByIndex(i);
                    if (aVideoFormData.Video.Equals(form) == true)
                    {
                        index = i;
                        retValue = true;
                        break;
                    }
                }
            }
            catch 
            {
                throw;
            }

            return retValue;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="showing"></param>
        private void ToggleFormWindow(EAnnotationWindows type, bool showing)
        {
            // Runs ShowVideoBox or ShowImageBox on every entry of the chosen list; an exception
            // from ShowVideoBox stops the loop.
            switch (type)
            {
                case EAnnotationWindows.Video:
                    VisualPlayer.Class.VideoForm aVideoFormData;
                    for (int i = 0; i < m_videoAnnotationCollection.Count; i++)
                    {
                        aVideoFormData = (VisualPlayer.Class.VideoForm)m_videoAnnotationCollection.GetByIndex(i);
                        ShowVideoBox(aVideoFormData.Video);
                    }
                    break;

                case EAnnotationWindows.Image:
                    VisualPlayer.Forms.ImageControl aImageControl;
                    for (int i = 0; i < m_imageAnnotationCollection.Count; i++)
                    {
                        aImageControl = (VisualPlayer.Forms.ImageControl)m_imageAnnotationCollection.GetByIndex(i);
                        ShowImageBox(aImageControl);
                    }
                    break;
            }
        }
        #endregion

        #region Annotations

        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        private void AnnotationListClear(EAnnotationWindows type)
        {
            // Whole-list clear used by Reset. Image forms are hidden and disposed, but their
            // entries stay until the caller clears the list. Video entries are pointed at the
            // placeholders and the current video form is forgotten; the real video forms are not
            // hidden or disposed.
            System.Collections.SortedList collection = null;
            switch (type)
            {
                case EAnnotationWindows.Image:
                    {
                        VisualPlayer.Forms.ImageControl aImageForm;
                        collection = m_imageAnnotationCollection;
                        if (collection == null) return;
                        for (int i = 0; i < collection.Count; i++)
                        {
                            aImageForm = (VisualPlayer.Forms.ImageControl)collection.GetByIndex(i);
                            if (aImageForm != null)
                            {
                                aImageForm.Hide();
                                aImageForm.Dispose();
                                aImageForm = null;

                                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: annotationListClear Image at index:" + i.ToString());
                            }
                        }
                    }
                    break;

                case EAnnotationWindows.Video:
                    {
                        VisualPlayer.Class.VideoForm aVideoFormData;
                        collection = m_videoAnnotationCollection;
                        if (collection == null) return;
                        for (int i = 0; i < collection.Count; i++)
                        {
                            aVideoFormData = (VisualPlayer.Class.VideoForm)collection.GetByIndex(i);
                            if (aVideoFormData != null)
                            {
                                aVideoFormData.Video = DummyForm;
                                aVideoFormData.PictureBox = DummyPictureBox;
                                aVideoFormData = null;
                                m_programTrackVideoForm = null;

                                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: annotationListClear Video at index:" + i.ToString());
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="iId"></param>
        private void AnnotationListClear(EAnnotationWindows type, object iId)
        {
            // Single-entry clear that runs before removal. An absent key makes IndexOfKey return
            // -1, and the method returns. An image entry also loses its Picture. A video entry is
            // re-pointed, but unlike the whole-list clear, the current video form stays set.
            // Exceptions are logged and rethrown.
            System.Collections.SortedList collection = null;
            try
            {
                int iIndex;
                switch (type)
                {
                    case EAnnotationWindows.Image:
                        {
                            VisualPlayer.Forms.ImageControl aImageForm = null;
                            collection = m_imageAnnotationCollection;
                            iIndex = collection.IndexOfKey(iId);
                            if (iIndex >= collection.Count || iIndex < 0) return;
                            aImageForm = (VisualPlayer.Forms.ImageControl)collection.GetByIndex(iIndex);
                            if (aImageForm != null)
                            {
                                aImageForm.Hide();
                                if (aImageForm.Picture != null)
                                {
                                    aImageForm.Picture.Dispose();
                                }
                                aImageForm.Dispose();
                                aImageForm = null;

                                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP:  annotationListItemClear Image at index:" + iIndex.ToString());
                            }
                        }
                        break;

                    case EAnnotationWindows.Video:
                        {
                            VisualPlayer.Class.VideoForm aVideoFormData = null;
                            collection = m_videoAnnotationCollection;

                            //--- There might be a case when there is no Start, but Idle Video.
                            if (collection.Count == 0)
                            {
                                return;
                            }

                            iIndex = collection.IndexOfKey(iId);

                            if (iIndex >= collection.Count || iIndex < 0)
                            {
                                return;
                            }

                            aVideoFormData = (VisualPlayer.Class.VideoForm)collection.GetByIndex(iIndex);
                            if (aVideoFormData != null)
                            {
                                aVideoFormData.Video = DummyForm;
                                aVideoFormData.PictureBox = DummyPictureBox;
                                aVideoFormData = null;
                                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP:  annotationListItemClear Video at index:" + iIndex.ToString());
                            }
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                Logger.LoggerClient.Log.LogError("VisualPlayer", "VP: annotationListItemClear exception:" + e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Annotations starting in VisualPlayer
        /// </summary>
        /// <param name="e"></param>
        private void OnAnnotationStart(PlayerAnnotationEventArgs e)
        {
            // Handles the start of each annotation type, then separately shows any video form of a
            // registered kind. That last test uses track type and the form, not the annotation
            // type.
            TAnnotation aAnnotation = e.Annotation;           

            switch (aAnnotation.iType)
            {
                case TAnnotationType.EAnnotationTypeSubtitle:
                    // Subtitle text is applied only when the subtitle window exists. A hidden
                    // window is then shown, or kept hidden, by ShowSubtitleWindow according to the
                    // flag.
                    if (m_subtitleForm != null)
                    {
                        m_subtitleForm.SetProperty(SubtitleWinProperty.Subtitle, aAnnotation.iData);
                        if (m_subtitleForm.Visible == false)
                        {
                            ShowSubtitleWindow();
                        }
                    }
                    break;

                case TAnnotationType.EAnnotationTypeImage:
                    {
                        System.Drawing.Image imageForBitmap;
                        VisualPlayer.Forms.ImageControl localImageForm=null;
                        // The form created in OnCreated is looked up by annotation id, and it
                        // becomes the form that the ImageFormLocation setter moves.
                        localImageForm = (VisualPlayer.Forms.ImageControl)GetImageForm((int)e.Annotation.iId, EImageValueType.Form);
                        m_localImageForm = localImageForm;

                        if (localImageForm != null)
                        {
                            if (m_ImageFormLocation.HasValue == true)
                            {
                                localImageForm.Location = m_ImageFormLocation.Value;
                            }

                            // The location handler is detached while this code moves and resizes
                            // the form, so those moves neither overwrite the remembered location
                            // nor trigger the shrink. Reattaching it at the end leaves exactly one
                            // subscription, even across repeated starts.
                            localImageForm.LocationChanged -= new EventHandler(this.OnImageLocationChanged);
                            // Set Icon
                            localImageForm.Icon = m_parentForm.Icon;
                            localImageForm.Text = m_imageFormText;

                            localImageForm.WorkingAreaWidth = this.WorkingAreaWidth;
                            localImageForm.WorkingAreaHeight = this.WorkingAreaHeight;

                            try
                            {
                                // A file that cannot be loaded is logged and the exception
                                // rethrown; the location handler then stays detached.
                                imageForBitmap = Image.FromFile(aAnnotation.iFilename);
                            }
                            catch (System.Exception e1)
                            {
                                Logger.LoggerClient.Log.LogError("VisualPlayer", "VP: annotationStart Image.FromFile exception:" + e1.ToString());
                                throw e1;
                            }
                            // The form receives a clone, so the loaded image can be disposed
                            // further down; Image.FromFile keeps the file locked until that
                            // happens.
                            object clonedImage = imageForBitmap.Clone();                           
                            localImageForm.Picture = (Image)clonedImage;                            
                            
                            clonedImage = null;
  
                            localImageForm.Owner = m_parentForm;
                            ShowImageBox(localImageForm);


                            // The first shown image sets the shared location, and later images are
                            // moved to it.
                            if (m_ImageFormLocation.HasValue == false)
                            {
                                m_ImageFormLocation = localImageForm.Location;
                            }
                            else if (m_ImageFormLocation.HasValue == true)
                            {
                                localImageForm.Location = m_ImageFormLocation.Value;                                
                            }


                            // Without a remembered width, the form keeps its size and its width is
                            // captured for later images. With a remembered width, the ratio comes
                            // from the bitmap: an 800x600 bitmap with width 400 gives ratio 0.75
                            // and a 400x300 form.
                            float ratio = (float)localImageForm.Height / (float)localImageForm.Width;

                            if (imageForBitmap != null && m_ImageFormWidth.HasValue == true)
                            {
                                ratio = (float)imageForBitmap.Height / (float)imageForBitmap.Width;
                                localImageForm.Size=new Size(m_ImageFormWidth.Value, (int)(ratio*m_ImageFormWidth.Value));
                            }
                            if (m_ImageFormWidth.HasValue == false)
                            {
                                m_ImageFormWidth = localImageForm.Width;
                            }
                            else if (m_ImageFormWidth.HasValue == true)
                            {
                                localImageForm.Size = new Size(m_ImageFormWidth.Value, (int)(ratio * m_ImageFormWidth.Value)); 
                                Trace.WriteLine(localImageForm.Size);
                            }

                            // Disposing the loaded image releases the file; the form keeps the
                            // clone.
                            imageForBitmap.Dispose();
                            imageForBitmap = null;

                            // Shrink the image form when it reaches below the screen working area.
                            int newHeight;
                            float newRatio;
                            // The shrink rule compares the bottom edge with the working-area
                            // height. With a height of 1000, a 400x600 form at Y 700 reaches 1300,
                            // so newHeight is 300, the ratio is 0.5, and the form becomes 200x300,
                            // keeping its aspect ratio.
                            if ((localImageForm.Location.Y + localImageForm.Height) > Screen.PrimaryScreen.WorkingArea.Height)
                            {
                                newHeight = Screen.PrimaryScreen.WorkingArea.Height - localImageForm.Location.Y;
                                newRatio = ((float)newHeight / (float)localImageForm.Height);
                                localImageForm.Height = (int)(localImageForm.Height * newRatio);
                                localImageForm.Width = (int)(localImageForm.Width * newRatio);
                            }

                            localImageForm.LocationChanged += new EventHandler(this.OnImageLocationChanged);
                        }
                        else
                        {
                            Logger.LoggerClient.Log.LogWarning("VisualPlayer","VP: annotationStart localImageForm is null.");
                        }
                    }
                    break;

                case TAnnotationType.EAnnotationTypeText:
                    // Shown only when ShowNote created the text window beforehand.
                    ToggleTextWindowVisible(true, aAnnotation.iData);
                    break;

                case TAnnotationType.EAnnotationTypeSubtitleWindow:
                    // CreateSubtitleWindow runs before the flag is set, so its visibility step
                    // still follows the old flag. Setting ShowSubtitle afterwards creates nothing
                    // new and shows the same window.
                    CreateSubtitleWindow(true);
                    ShowSubtitle = true;
                    break;
            }

            // Show the window after setting the form properties
            if (IsAnnotation(EFormType.Video, aAnnotation) == true)
            {
                // After the type-specific work, a video form is shown according to ShowVideo and
                // raised to the front.
                ShowVideoBox(aAnnotation.iForm);
                aAnnotation.iForm.BringToFront();
            }
        }

        private void OnImageLocationChanged(object sender, EventArgs e)
        {
            // Any move outside OnAnnotationStart's repositioning becomes the location for images
            // started later, and the same shrink rule applies.
            Form aF = (Form)sender;
            m_ImageFormLocation = aF.Location;

            // Shrink the image form when it reaches below the screen working area.
            int newHeight;
            float newRatio;
            if ((aF.Location.Y + aF.Height) > Screen.PrimaryScreen.WorkingArea.Height)
            {
                newHeight = Screen.PrimaryScreen.WorkingArea.Height - aF.Location.Y;
                newRatio = ((float)newHeight / (float)aF.Height);
                aF.Height = (int)(aF.Height * newRatio);
                aF.Width = (int)(aF.Width * newRatio);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="e"></param>
        private void OnBehaviourForegroundUpdate(PlayerAnnotationEventArgs e)
        {
            // For a video form of a registered kind, an enabled form gets any remembered location
            // and is shown, and plain video annotations also record their reported size. The
            // entry's original size is updated whether or not the form is enabled. That original
            // size drives the context menu and the Half and Double sizes.
            TAnnotation aAnnotation = e.Annotation;           

            if (IsAnnotation(EFormType.Video, aAnnotation) == true)
            {
                if (aAnnotation.iForm.Enabled == true)
                {
                    // Update Video foreground size (This should work only for .xml files.)
                    if (aAnnotation.iType == TAnnotationType.EAnnotationTypeVideo && m_StrangeVideoLocation == true)
                    {
                        SetFormLocation(aAnnotation.iForm, m_VideoLocation);
                    }

                    if (aAnnotation.iAVQTrackType == TAVQTrackType.EAVQTrackTypeStreamVideo && m_StrangeStreamLocation == true)
                    {
                        SetFormLocation(aAnnotation.iForm, m_StreamLocation);
                    }
                    
                    ShowVideoBox(aAnnotation.iForm);
                    if (aAnnotation.iType == TAnnotationType.EAnnotationTypeVideo)
                    {
                        m_xmlVideoWindowWidth = aAnnotation.VideoWidth;
                        m_xmlVideoWindowHeight = aAnnotation.VideoHeight;
                    }
                }

                SetFormValue((int)aAnnotation.iId, EFormValueType.OriginalWidth, aAnnotation.VideoWidth);                
                SetFormValue((int)aAnnotation.iId, EFormValueType.OriginalHeight, aAnnotation.VideoHeight);
                
                Logger.LoggerClient.Log.LogInformation("VisualPlayer", "VP: annotationShow width:" + aAnnotation.VideoWidth.ToString() + " height:" + aAnnotation.VideoHeight.ToString());

            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="annotation"></param>
        private void OnAnnotationError(TAnnotation annotation)
        {
            // A failing video form is hidden, and the subtitle window, if live, returns to
            // standalone layout; other annotation kinds are ignored.
            if (IsAnnotation(EFormType.Video, annotation) == true)
            {
                HideVideoBox(annotation.iForm);
            }
        }

        /// <summary>
        /// Remove the annotation's windows from the player.
        /// </summary>
        /// <param name="annotation"></param>
        private void OnDurationUpdate(TAnnotation annotation)
        {
            // A plain video annotation first closes the subtitle and text windows. Then the
            // annotation's video entry or image form is removed, as IsAnnotation decides.
            switch (annotation.iType)
            {
                case TAnnotationType.EAnnotationTypeVideo:
                        ShowSubtitle = false;
                        ShowNote = false;
                    break;
                case TAnnotationType.EAnnotationTypeRange:
                    break;
                default:
                    break;
            }

            if (IsAnnotation(EFormType.Video, annotation) == true)
            {
                this.RemoveVideoItem(annotation.iId);
            }

            if (IsAnnotation(EFormType.Image, annotation) == true)
            {
                this.RemoveImageItem(annotation.iId);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="annotation"></param>
        private void OnEnded(TAnnotation annotation)
        {
            // An end only hides or clears. Subtitle text is blanked. An image form is hidden but
            // stays registered until its duration update or Reset. The text window is hidden. A
            // subtitle-window annotation disposes the window. Video annotations have no case here.
            switch (annotation.iType)
            {
                case TAnnotationType.EAnnotationTypeSubtitle:
                    if (m_subtitleForm != null)
                    {
                        m_subtitleForm.SetProperty(SubtitleWinProperty.Subtitle, null);
                    }
                    break;

                case TAnnotationType.EAnnotationTypeRange:
                    try
                    {
                        // With no subtitle window, the resulting NullReferenceException is caught
                        // and logged.
                        m_subtitleForm.ControlBox = true;
                    }
                    catch (System.NullReferenceException)
                    {
                        // Ignore exception.
                        Logger.LoggerClient.Log.LogInformation("VisualPlayer", "NCommon.TAnnotationType.EAnnotationTypeVideo ended");
                    }
                    break;

                case TAnnotationType.EAnnotationTypeImage:
                    VisualPlayer.Forms.ImageControl localImageForm = null;
                    localImageForm = (VisualPlayer.Forms.ImageControl)GetImageForm((int)annotation.iId, EImageValueType.Form);
                    if (localImageForm == null) return;                    
                    localImageForm.Hide();
                    break;

                case TAnnotationType.EAnnotationTypeText:
                    ToggleTextWindowVisible(false, null);
                    break;

                case TAnnotationType.EAnnotationTypeSubtitleWindow:
                    // Closing the window and clearing the flag both dispose through
                    // CreateSubtitleWindow; the second call finds null and does nothing.
                    CreateSubtitleWindow(false);
                    ShowSubtitle = false;
                    break;
            }
        }

        #endregion  // private methods

        #endregion  // Methods
 
        #region Variables
    
        #region member variables
        /// <summary>
        /// Working-area size from GetScreenSize. It can be replaced through WorkingAreaWidth and
        /// WorkingAreaHeight and is copied into each image form.
        /// </summary>
        private int m_iUsingScreenWidth;    // screen width
        private int m_iUsingScreenHeight;   // screen height

        /// <summary>
        /// Supplies the owner and icon for created windows; set by Open and null before it.
        /// </summary>
        private Form m_parentForm;          // the parent form
        private bool m_bIsOpened;           // iPlayerbase state

        /// <summary>
        /// Keyed by annotation id with VideoForm values and kept in key order; cleared entries hold
        /// the placeholder controls until they are removed.
        /// </summary>
        private System.Collections.SortedList m_videoAnnotationCollection;  // video array
        /// <summary>
        /// Form that last opened the context menu, and the target of the size menu items.
        /// </summary>
        private System.Windows.Forms.Form  m_SenderForm;
        private System.Collections.SortedList m_imageAnnotationCollection;  // image array

        /// <summary>
        /// Set when a location arrives before any matching form exists. It tells OnCreated and
        /// OnBehaviourForegroundUpdate to apply the stored points.
        /// </summary>
        private bool m_StrangeVideoLocation;
        private bool m_StrangeStreamLocation;
        private System.Drawing.Point m_VideoLocation;
        private System.Drawing.Point m_StreamLocation;
        private System.Drawing.Point m_Location;        // subtitle window location

        /// <summary>
        /// Reported size of the last enabled plain video annotation; zero after Open or Reset.
        /// </summary>
        private int m_xmlVideoWindowWidth;
        private int m_xmlVideoWindowHeight;

        private bool m_bShowVideo;                      // need to show video?
        private bool m_bShowTeaser;                     // need to show teaser?
        private bool m_bShowSubtitle;			        // Is subtitle displayed?
        private bool m_bShowNotes;                      // Is notes displayed?
        private bool m_bShowImage;                      // need to show image?
        private bool m_bShowAnnotations;

        /// <summary>
        /// A single label shared by all video forms; it belongs to one form at a time.
        /// </summary>
        private Label m_labelTeaser;        // teaser textbox

        /// <summary>
        /// One menu shared by all video forms; each popup rebuilds it for the form that opened it.
        /// </summary>
        private System.Windows.Forms.ContextMenu m_mainContextMenu;
        private System.Windows.Forms.MenuItem m_defaultScreenMenuItem;
        private System.Windows.Forms.MenuItem m_halfScreenMenuItem;
        private System.Windows.Forms.MenuItem m_doubleScreenMenuItem;

        /// <summary>
        /// Null while the subtitle is off; a new window is created on each switch from off to on.
        /// </summary>
        private SubtitleWindow m_subtitleForm;	        // Subtitle form.
        private VisualPlayer.Forms.TextControl m_textForm;                  // Text form.

        /// <summary>
        /// Labels stored by SetProperty and applied when windows are created or started.
        /// </summary>
        private string m_titleText;                     // iForm title
        private string m_halfText;                      // half iForm title
        private string m_defaultText;                   // default iForm title
        private string m_doubleText;                    // double iForm title
        private string m_subtitleText;                  // subtitle iForm title
        private string m_imageFormText;                 // image iForm title
        private string m_textText;                      // text iForm title

        private StyleGuide m_styleGuide;                // StyleSheet.

        /// <summary>
        /// Placeholders owned by this player and disposed in Dispose(true).
        /// </summary>
        private System.Windows.Forms.Form m_DummyForm;
        private System.Windows.Forms.PictureBox m_DummyPictureBox;

        private bool m_bDisposed;                       // An Object in this class has already been disposed.        
        private bool m_bSubtitleActive;

        /// <summary>
        /// Set by the location, size and activation handlers and cleared by the whole-list video
        /// clear; OverlaySubtitleWindow positions the overlay from it.
        /// </summary>
        private Form m_programTrackVideoForm;           // current video form
        /// <summary>
        /// Image form last fetched in OnAnnotationStart; the ImageFormLocation setter moves it.
        /// </summary>
        private System.Windows.Forms.Form m_localImageForm;

        /// <summary>
        /// Standalone subtitle size saved before overlaying; (0, 0) means nothing is saved.
        /// </summary>
        private System.Drawing.Size m_BoundsOfForm = new System.Drawing.Size(0, 0);
        /// <summary>
        /// Null until the first image is shown or a location is set.
        /// </summary>
        private System.Drawing.Point? m_ImageFormLocation = null;
        /// <summary>
        /// Null until the first image is shown or a width is set.
        /// </summary>
        private Int32? m_ImageFormWidth = null;

        #endregion  // member variables        
        #endregion  // Variables

    }
}
