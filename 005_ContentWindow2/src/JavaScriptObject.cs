/*
 * A COM-visible bridge that script in a hosted page calls into: each navigation or player call is
 * forwarded by raising the matching event, and calls with no subscriber are ignored. The host must
 * subscribe its handlers for those calls to have any effect. The object also records whether the
 * player reached the stopped state, writes answer files under the parent directory of the path
 * given at construction, and returns the product name and version it was created with.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;

namespace ContentWindow2
{
    /// <summary>
    /// ComVisible(true) makes the public members of this class callable through COM.
    /// </summary>
    [ComVisible(true)]
    public class JavaScriptObject
    {
        public event ContentWindow.StudyContentWindowdelegateGotoBookmark eGotoBookmark;
        public event ContentWindow.StudyContentWindowdelegateSetBookmarkLimits eSetBookmarkLimits;
        public event ContentWindow.StudyContentWindowdelegateResetLimits eResetLimits;
        public event ContentWindow.StudyContentWindowdelegateSetVoiceInsert eSetVoiceInsert;
        public event ContentWindow.StudyContentWindowdelegatePlayerPlay ePlayerPlay;
        public event ContentWindow.StudyContentWindowdelegatePlayerStop ePlayerStop;
        public event ContentWindow.StudyContentWindowdelegatePlayerSpeak ePlayerSpeak;
        public event ContentWindow.StudyContentWindowdelegatePlayerPause ePlayerPause;

        private string productName = "";
        private string productVersion = "";

        /// <summary>
        /// Starts false and becomes true only when SetPlayerState receives 3; nothing resets it.
        /// </summary>
        private bool answered = false;
        private string sFilePath;
        public bool HasBeenAnswered
        {
            get
            {
                return answered;
            }
        }

        public JavaScriptObject(string filePath, string productName, string productVersion)
        {
            sFilePath = filePath;
            this.productName = productName;
            this.productVersion = productVersion;
        }

        public void GotoBookmark(int id)
        {
            // The null check avoids a NullReferenceException when no handler is subscribed.
            if (eGotoBookmark != null)
                eGotoBookmark(id);
        }

        public void SetBookmarkLimits(int start, int end)
        {
            if (eSetBookmarkLimits != null)
                eSetBookmarkLimits(start, end);
        }

        public void ResetLimits()
        {
            if (eResetLimits != null)
                eResetLimits();
        }

        public void EnableVoiceInsert(bool enabled)
        {
            if (eSetVoiceInsert != null)
                eSetVoiceInsert(enabled);
        }

        /// <summary>
        /// Codes map as 1 play, 2 speak, 3 stop plus marking answered, 4 pause; 0 and any other
        /// value do nothing.
        /// </summary>
        public void SetPlayerState(int id)
        {
            switch (id)
            {
                case 0:
                    break;
                case 1:
                    //playing
                    if (ePlayerPlay != null)
                        ePlayerPlay();
                    break;
                case 2:
                    if (ePlayerSpeak != null)
                        ePlayerSpeak();
                    break;
                case 3:
                    // Set before raising the stop event so that handlers reading HasBeenAnswered
                    // already see true.
                    answered = true;
                    if (ePlayerStop != null)
                        ePlayerStop();
                    break;
                case 4:
                    if (ePlayerPause != null)
                        ePlayerPause();
                    break;
                default:
                    break;
            }
        }

        /**
        * SaveAnswerFile
        * 
        * To be used when answer files are needed in examples
        * 
        * @param string filename   The filename of the answer file
        * @param string filecontent The contents of the answer file
        * @return void
        */
        public void SaveAnswerFile(string filename, string filecontent)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(sFilePath);
                // Answer files go beside sFilePath: for "C:\a\b\page.htm" the base directory is
                // "C:\a\b".
                string baseDir = di.Parent.FullName;
                string target = Path.GetFullPath(Path.Combine(baseDir, filename));
                // The trailing separator stops a sibling such as "C:\a\bx" from matching;
                // "..\x.txt" resolves to "C:\a\x.txt" and returns without writing or any message.
                string root = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
                if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    return;
                // File.Delete does not throw when the file is absent, so first saves work.
                System.IO.File.Delete(target);
                TextWriter sw = System.IO.File.CreateText(target);
                sw.Write(filecontent);
                sw.Flush();
                sw.Close();
                sw.Dispose();
            }
            catch (System.Exception ex)
            {
                // Any failure, such as denied access, is shown to the user instead of propagating
                // back to the calling script.
                MessageBox.Show(ex.Message, productName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public string GetProductName()
        {
            return this.productName;
        }

        public string GetProductVersion()
        {
            return this.productVersion;
        }
    }
}
