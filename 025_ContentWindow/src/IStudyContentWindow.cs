using System.Drawing;
using System.Windows.Forms;

namespace ContentWindow
{
    public delegate void StudyContentWindowdelegateSaveRequest(string file);
    public delegate void StudyContentWindowdelegateSavingStarted();
    public delegate void StudyContentWindowdelegateSavingInProgress(int percent);
    public delegate void StudyContentWindowdelegateSavingFinished();
    public delegate void StudyContentWindowdelegateGotoBookmark(int id);
    public delegate void StudyContentWindowdelegateSetBookmarkLimits(int start, int end);
    public delegate void StudyContentWindowdelegateResetLimits();
    public delegate void StudyContentWindowdelegateSetVoiceInsert(bool enabled);
    public delegate void StudyContentWindowdelegatePlayerPlay();
    public delegate void StudyContentWindowdelegatePlayerStop();
    public delegate void StudyContentWindowdelegatePlayerSpeak();
    public delegate void StudyContentWindowdelegatePlayerPause();

    /// <summary>
    /// A lesson's content window (the exercise editor, the dynamic exercise) as its host drives it:
    /// open and save the content, anchor the window beside the player, and the player commands
    /// and saving progress that the content raises.
    /// </summary>
    public interface IStudyContentWindow
    {
        event StudyContentWindowdelegateSaveRequest m_SaveRequest;
        event StudyContentWindowdelegateSavingStarted m_SavingStarted;
        event StudyContentWindowdelegateSavingInProgress m_SavingInProgress;
        event StudyContentWindowdelegateSavingFinished m_SavingFinished;
        event StudyContentWindowdelegateGotoBookmark eGotoBookmark;
        event StudyContentWindowdelegateSetBookmarkLimits eSetBookmarkLimits;
        event StudyContentWindowdelegateResetLimits eResetLimits;
        event StudyContentWindowdelegateSetVoiceInsert eSetVoiceInsert;
        event StudyContentWindowdelegatePlayerPlay ePlayerPlay;
        event StudyContentWindowdelegatePlayerStop ePlayerStop;
        event StudyContentWindowdelegatePlayerSpeak ePlayerSpeak;
        event StudyContentWindowdelegatePlayerPause ePlayerPause;
        event System.EventHandler DocumentCompleted;
        event System.EventHandler WebBrowserContentChanged;
        event FormClosedEventHandler FormClosed;

        void OpenContent(string file);
        void Save();
        bool ContainsNonEmptyDocument();
        void UnLock();
        Rectangle ContentSize { get; }
        bool ParentAnchor { get; }
        bool bClosing { set; }
        Point UpdateAnchorLocation { set; }

        bool IsDisposed { get; }
        Point Location { get; }
        Size Size { get; }
        Size ClientSize { get; }
        int Width { get; set; }
        int Height { get; set; }
        void Show();
        void BringToFront();
        void Close();
    }
}
