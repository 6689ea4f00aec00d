/*
 * A WinForms window that hosts a WebBrowser running the HTML exercise engine found in the
 * ExerciseEngine folder beside the executable, and passes it the folder of an exercise JSON file
 * through the query string. On Load a JavaScriptObject, built from the content path and product
 * data, becomes the page's scripting object, and its player, voice-insert and bookmark events are
 * relayed unchanged to this form's own events. The window follows a location pushed by its owner
 * until it is moved some other way. User closes ask for confirmation unless bClosing was set, and
 * FormClosed restores anchoring and raises eResetLimits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ContentWindow;
using System.IO;

namespace ContentWindow2
{
	/// <summary>
	/// Das Fenster im SmartStudio für jede Einheit
	/// </summary>
	/// 
    public class DynamicContentForm : System.Windows.Forms.Form, IStudyContentWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public event EventHandler DocumentCompleted;
        /// <summary>
        /// Created in the Load handler, so it is null before the form is first shown.
        /// </summary>
        private JavaScriptObject myx;

        /// <summary>
        /// Set from the constructor's locked argument; OpenContent turns it into the lock=1 query
        /// parameter.
        /// </summary>
        private bool mReadOnly = false;
        /// <summary>
        /// True while the window follows the position set through UpdateAnchorLocation.
        /// </summary>
        private bool mbAnchor = true;
        /// <summary>
        /// Swallows exactly one LocationChanged, so a programmatic move does not count as the user
        /// moving the window.
        /// </summary>
        private bool mbAnchorSkip = true;
        /// <summary>
        /// While true, FormClosing shows no confirmation.
        /// </summary>
        private bool mbClosing = false;
        /// <summary>
        /// Scroll rectangle of the loaded page body, captured in webBrowser_DocumentCompleted; it
        /// stays empty until a page with a body has loaded.
        /// </summary>
        private Rectangle _myRect;

        private string mContentPath;
        public string ContentPath
        {
            get { return mContentPath; }
        }

        private string productName = "";
        private string productVersion = "";
        private System.Windows.Forms.WebBrowser webBrowser;
        private string closeQueryText = "Are you sure you want to close the Exercise?";

        public event EventHandler WebBrowserContentChanged;

        public DynamicContentForm(string jsonFilePath, string productName, string productVersion, string closeQueryText, bool locked)
        {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.mReadOnly = locked; 
            mContentPath = jsonFilePath;
            this.productName = productName;
            this.productVersion = productVersion;
            // A null or empty argument keeps the default English question.
            if (closeQueryText != null && closeQueryText != "")
            {
                this.closeQueryText = closeQueryText;
            }
		}

        private void DynamicContentForm_Load(object sender, EventArgs e)
        {
            myx = new JavaScriptObject(mContentPath, productName, productVersion);
            // The page script reaches myx through window.external.
            webBrowser.ObjectForScripting = myx;
            myx.ePlayerPause += new StudyContentWindowdelegatePlayerPause(myx_ePlayerPause1);
            myx.ePlayerPlay += new StudyContentWindowdelegatePlayerPlay(myx_ePlayerPlay);
            myx.ePlayerStop += new StudyContentWindowdelegatePlayerStop(myx_ePlayerStop);
            myx.ePlayerSpeak += new StudyContentWindowdelegatePlayerSpeak(myx_ePlayerSpeak); ;
            myx.eSetVoiceInsert += new StudyContentWindowdelegateSetVoiceInsert(myx_eSetVoiceInsert); ;
            myx.eGotoBookmark += new StudyContentWindowdelegateGotoBookmark(myx_eGotoBookmark); ;
            myx.eSetBookmarkLimits += new StudyContentWindowdelegateSetBookmarkLimits(myx_eSetBookmarkLimits); ;
            myx.eResetLimits += new StudyContentWindowdelegateResetLimits(myx_eResetLimits); ;
        }

        /// <summary>
        /// Each relay raises the form event with the same arguments, and only when something has
        /// subscribed.
        /// </summary>
        void myx_eResetLimits()
        {
            if(eResetLimits != null)
                eResetLimits();
        }

        void myx_eSetBookmarkLimits(int start, int end)
        {
            if (eSetBookmarkLimits != null)
                eSetBookmarkLimits(start, end);
        }

        void myx_eGotoBookmark(int id)
        {
            if (eGotoBookmark != null)
                eGotoBookmark(id);
        }

        void myx_eSetVoiceInsert(bool enabled)
        {
            if (eSetVoiceInsert != null)
                eSetVoiceInsert(enabled);
        }

        void myx_ePlayerSpeak()
        {
            if (ePlayerSpeak != null)
                ePlayerSpeak();
        }

        void myx_ePlayerStop()
        {
            if (ePlayerStop != null)
                ePlayerStop();
        }

        void myx_ePlayerPlay()
        {
            if (ePlayerPlay != null)
                ePlayerPlay();
        }

        void myx_ePlayerPause1()
        {
            if (ePlayerPause != null)
                ePlayerPause();
        }

        public void UnLock()
        {
            // Needs a loaded page, since the call goes through webBrowser.Document; it runs the
            // page function named unLock.
            webBrowser.Document.InvokeScript("unLock");
        }
		
		public void Save()
		{

		}
		public bool ContainsNonEmptyDocument()
		{
			try
			{
				// The catch also covers myx still being null before Load, which reports false.
				return myx.HasBeenAnswered;
			}
			catch
			{
				return false;
			}
		}

        public void OpenContent(string file)
        {
            if (Directory.Exists(file))
            {
                // A folder is taken to hold Exercise.json, so "C:\Ex\Unit1" becomes
                // "C:\Ex\Unit1\Exercise.json".
                file += "\\Exercise.json";
            }

            // Used only for Parent, which drops the file name: the parent of
            // "C:\Ex\Unit1\Exercise.json" is "C:\Ex\Unit1".
            DirectoryInfo fileDir = new DirectoryInfo(file);
            string fileInfo = Uri.EscapeDataString(new Uri(fileDir.Parent.FullName + "\\").ToString());
            Uri ExecutablePath = new Uri(Path.GetDirectoryName(Application.ExecutablePath) + @"\ExerciseEngine\index.html");

            if (mReadOnly)
            {
                // Appended after escaping so the ampersand stays a real parameter separator.
                fileInfo += "&lock=1";
            }

            // The result is the file URI of index.html followed by "?path=" and the escaped folder
            // URI.
            webBrowser.Navigate(ExecutablePath.ToString() + "?path=" + fileInfo);
        }

        public System.Drawing.Rectangle ContentSize
        {
            get { return _myRect; }
        }

        public bool ParentAnchor
        {
            get { return mbAnchor; }
        }

        /// <summary>
        /// Write-only; set it to true before closing from code to skip the prompt.
        /// </summary>
        public bool bClosing
        {
            set { mbClosing = value; }
        }

        public Point UpdateAnchorLocation
        {
            set
            {
                // Once the window has been moved some other way, pushed locations are ignored.
                if (mbAnchor)
                {
                    // Must be set before the assignment, because setting Location raises
                    // LocationChanged right away.
                    mbAnchorSkip = true;
                    this.Location = value;
                }
            }
        }

        private void DynamicContentForm_LocationChanged(object sender, EventArgs e)
        {
            if (mbAnchorSkip)
            {
                mbAnchorSkip = false;
                return;
            }
            // Any move not announced through mbAnchorSkip, such as a user drag, ends anchoring
            // until the form closes.
            mbAnchor = false;
        }

        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Without a document body the previous rectangle is kept.
            if((webBrowser.Document != null) && (webBrowser.Document.Body != null))
                _myRect = webBrowser.Document.Body.ScrollRectangle;

            // Passes on the browser as sender rather than the form.
            if(DocumentCompleted != null)
                DocumentCompleted(sender, e);
        }

        private void DynamicContentForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Restores the initial anchoring state.
            mbAnchorSkip = true;
            mbAnchor = true;
            if (eResetLimits != null)
            {
                eResetLimits();
            }
        }

        private void DynamicContentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only user-initiated closes ask; closes by the application or by Windows shutdown go
            // ahead, and answering No cancels the close.
            if (!mbClosing && e.CloseReason == CloseReason.UserClosing)
            {
                // The form's Text, "Unit" by default, serves as the message box caption.
                e.Cancel = (DialogResult.No == MessageBox.Show(closeQueryText, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question));
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DynamicContentForm));
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(754, 291);
            this.webBrowser.TabIndex = 0;
            this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
            // 
            // DynamicContentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(754, 291);
            this.Controls.Add(this.webBrowser);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "DynamicContentForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Unit";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DynamicContentForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DynamicContentForm_FormClosed);
            this.Load += new System.EventHandler(this.DynamicContentForm_Load);
            this.LocationChanged += new System.EventHandler(this.DynamicContentForm_LocationChanged);
            this.ResumeLayout(false);

		}
		#endregion

        #region IStudyContentWindow Member

        /// <summary>
        /// These explicit interface members forward to the matching Form members.
        /// </summary>
        void ContentWindow.IStudyContentWindow.Show()
        {
            this.Show();
        }

        void ContentWindow.IStudyContentWindow.BringToFront()
        {
            this.BringToFront();
        }

        void ContentWindow.IStudyContentWindow.Close()
        {
            this.Close();
        }

        bool ContentWindow.IStudyContentWindow.IsDisposed
        {
            get { return this.IsDisposed; }
        }

        System.Drawing.Point ContentWindow.IStudyContentWindow.Location
        {
            get { return this.Location; }
        }

        System.Drawing.Size ContentWindow.IStudyContentWindow.Size
        {
            get { return this.Size; }
        }

        System.Drawing.Size ContentWindow.IStudyContentWindow.ClientSize
        {
            get { return this.ClientSize; }
        }

        int ContentWindow.IStudyContentWindow.Width
        {
            get { return this.Width; }
            set { this.Width = value; }
        }

        int ContentWindow.IStudyContentWindow.Height
        {
            get { return this.Height; }
            set { this.Height = value; }
        }

        public event StudyContentWindowdelegateSavingFinished m_SavingFinished;
        public event StudyContentWindowdelegateSavingInProgress m_SavingInProgress;
        public event StudyContentWindowdelegateSavingStarted m_SavingStarted;
        public event StudyContentWindowdelegateSaveRequest m_SaveRequest;
        public event StudyContentWindowdelegateGotoBookmark eGotoBookmark;
        public event StudyContentWindowdelegateSetBookmarkLimits eSetBookmarkLimits;
        public event StudyContentWindowdelegateResetLimits eResetLimits;
        public event StudyContentWindowdelegateSetVoiceInsert eSetVoiceInsert;
        public event StudyContentWindowdelegatePlayerPlay ePlayerPlay;
        public event StudyContentWindowdelegatePlayerStop ePlayerStop;
        public event StudyContentWindowdelegatePlayerSpeak ePlayerSpeak;
        public event StudyContentWindowdelegatePlayerPause ePlayerPause;

        /// <summary>
        /// Subscribing through the interface attaches to the Form's own FormClosed, so such
        /// handlers run together with DynamicContentForm_FormClosed.
        /// </summary>
        event FormClosedEventHandler ContentWindow.IStudyContentWindow.FormClosed
        {
            add
            {
                this.FormClosed += value;
            }
            remove
            {
                this.FormClosed -= value;
            }
        }

        #endregion
    }
}
