/*
 * Opens a subtitle editor window for a host player and relays its results back to the host. The
 * constructor checks the player interface and culture, builds the window with this client, places
 * it, subscribes to its closed and subtitles-ready events and shows it. Annotation lists from the
 * window are passed unchanged to the host through m_eSubtitlesReady. When the window closes, the
 * client disposes itself first and then raises m_eDisposed. The host can push a new culture, ask
 * whether edits are pending or close the window.
 */
using System;
using System.Collections.Generic;

namespace Subtitle
{
    public class Client : IDisposable
    {
        #region Private

        /// <summary>
        /// Created once in the constructor and never reassigned, so Culture, View, HasChanged and
        /// Close all reach the same window.
        /// </summary>
        private SubtitleForm.EditorView m_EditorView;

        /// <summary>
        /// Set by the first Dispose(bool) call; any later call returns without doing anything.
        /// </summary>
        private bool g_bDisposed = false;

        #endregion

        #region const

        /// <summary>
        /// The trace pieces are concatenated, e.g. a null culture logs "SubtitleEditor: Constructor
        /// exception - culture object = Null".
        /// </summary>
        const string g_String_SubtitleEditor = "SubtitleEditor: ";
        const string g_String_Constructor = "Constructor ";
        const string g_String_ClientCreated = "Client created";
        const string g_String_ClientDisposed = "Client disposed";
        const string g_String_Exception = "exception - ";
        const string g_String_ObjectNull = "object = Null";

        #endregion

        #region Public

        /// <summary>
        /// Becomes null once the client is disposed.
        /// </summary>
        public PlayerInterface m_PlayerInterface;

        #endregion

        #region Events

        public delegate void delegateDispose();
        /// <summary>
        /// Raised only from the window-closed handler, after the client has already disposed
        /// itself.
        /// </summary>
        public event delegateDispose m_eDisposed;

        public delegate void delegateSubtitlesReady(List<NCommon.TAnnotation> a_Annotations);
        /// <summary>
        /// Carries the same list object the editor window raised, without copying it.
        /// </summary>
        public event delegateSubtitlesReady m_eSubtitlesReady;

        #endregion

        public Client(PlayerInterface playerInterface, System.Drawing.Point location, String culture)
        {
            // Each null check writes a trace line before throwing, so the failing argument is
            // named in the log even though the exception carries no parameter name.
            if (playerInterface == null)
            {
                System.Diagnostics.Trace.WriteLine(g_String_SubtitleEditor + g_String_Constructor + g_String_Exception + "playerInterface " + g_String_ObjectNull);
                throw new System.ArgumentNullException();
            }
            m_PlayerInterface = playerInterface;

            g_CurrPosition = location;
            if (culture == null)
            {
                System.Diagnostics.Trace.WriteLine(g_String_SubtitleEditor + g_String_Constructor + g_String_Exception + "culture " + g_String_ObjectNull);
                throw new System.ArgumentNullException();
            }
            g_Culture = culture;

            // On a freshly constructed client the field is still null, so this branch always runs.
            if (m_EditorView == null)
            {
                m_EditorView = new SubtitleForm.EditorView(this);

                // The location is applied before Show so the window first appears at the host's
                // point rather than being moved afterwards.
                m_EditorView.Location = g_CurrPosition;

                // For notification of the editor view closing
                m_EditorView.FormClosed += new System.Windows.Forms.FormClosedEventHandler(_EditorView_FormClosed);

                // For notification of Subtitle Ready
                m_EditorView.m_eSubtitlesReady += new SubtitleForm.EditorView.delegateSubtitlesReady(_EditorView_m_eSubtitlesReady);
                // Show is modeless and returns at once, so the constructor finishes while the
                // window stays open.
                m_EditorView.Show();
            }
            System.Diagnostics.Trace.WriteLine(g_String_SubtitleEditor + g_String_ClientCreated);

        }

        void _EditorView_m_eSubtitlesReady(List<NCommon.TAnnotation> a_Annotations)
        {
            // Without this check, raising the event with no host subscriber would throw a
            // NullReferenceException.
            if (m_eSubtitlesReady != null)
            {
                m_eSubtitlesReady(a_Annotations);
            }
        }

        #region Properties

        System.Drawing.Point g_CurrPosition = new System.Drawing.Point(0, 0);

        private string g_Culture = "en";
        public String Culture
        {
            get
            {
                return g_Culture;
            }
            set
            {
                g_Culture = value;
                if (m_EditorView != null)
                {
                    m_EditorView.Culture = value;
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Dispose runs before m_eDisposed is raised, so a host handler already sees
        /// m_PlayerInterface as null.
        /// </summary>
        void _EditorView_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Clean up ourselves
            Dispose();

            // Let host know we're closing down
            if (m_eDisposed != null)
            {
                m_eDisposed();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose of resources held by this instance.
            Dispose(true);
        }

        public SubtitleForm.EditorView View
        {
            get { return m_EditorView; }
        }

        public bool HasChanged
        {
            // Reports false rather than throwing when there is no view.
            get { return m_EditorView != null && m_EditorView.HasChanged; }
        }

        public void Close(Boolean a_bDiscardChanges)
        {
            // The discard flag is handed straight to the window's own Close overload.
            m_EditorView.Close(a_bDiscardChanges);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only reachable through Dispose(), so disposing is always true here; the work is dropping
        /// the player interface reference and logging, and the window itself is not disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.g_bDisposed)
            {
                // If disposing equals true, release the player interface.
                if (disposing)
                {
                    if (m_EditorView != null)
                    {
                        m_PlayerInterface = null;
                        System.Diagnostics.Trace.WriteLine(g_String_SubtitleEditor + g_String_ClientDisposed);
                    }
                }
                g_bDisposed = true;
            }
        }
        #endregion
    }
}
