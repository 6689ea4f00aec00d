/*
 * The rest of the shell event glue that ShellEventSources.cs uses: the event interfaces that the two event
 * sources implement (the runtime hands a COM object's event subscriptions to the source named by
 * ComEventInterface), the folder-view handler delegates, and each source's ReleaseSinks, which Dispose calls.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using Shell32;
namespace Shell32
{
    [ComVisible(false)]
    public delegate void DShellFolderViewEvents_SelectionChangedEventHandler();

    [ComVisible(false)]
    public delegate void DShellFolderViewEvents_EnumDoneEventHandler();

    [ComVisible(false)]
    public delegate bool DShellFolderViewEvents_VerbInvokedEventHandler();

    [ComVisible(false)]
    public delegate bool DShellFolderViewEvents_DefaultVerbInvokedEventHandler();

    [ComVisible(false)]
    public delegate bool DShellFolderViewEvents_BeginDragEventHandler();

    [ComEventInterface(typeof(DSearchCommandEvents), typeof(SearchCommandEventBridge.SearchCommandEventSource))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface DSearchCommandEvents_Event
    {
        event DSearchCommandEvents_SearchStartEventHandler SearchStart;
        event DSearchCommandEvents_SearchCompleteEventHandler SearchComplete;
        event DSearchCommandEvents_SearchAbortEventHandler SearchAbort;
        event DSearchCommandEvents_RecordsetUpdateEventHandler RecordsetUpdate;
        event DSearchCommandEvents_ProgressTextChangedEventHandler ProgressTextChanged;
        event DSearchCommandEvents_SearchErrorEventHandler SearchError;
        event DSearchCommandEvents_SearchRestoredEventHandler SearchRestored;
    }

    [ComEventInterface(typeof(DShellFolderViewEvents), typeof(FolderViewEventBridge.FolderViewEventSource))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface DShellFolderViewEvents_Event
    {
        event DShellFolderViewEvents_SelectionChangedEventHandler SelectionChanged;
        event DShellFolderViewEvents_EnumDoneEventHandler EnumDone;
        event DShellFolderViewEvents_VerbInvokedEventHandler VerbInvoked;
        event DShellFolderViewEvents_DefaultVerbInvokedEventHandler DefaultVerbInvoked;
        event DShellFolderViewEvents_BeginDragEventHandler BeginDrag;
    }
}

namespace SearchCommandEventBridge
{
    internal sealed partial class SearchCommandEventSource
    {
        /// <summary>
        /// Unadvises every helper still connected and releases the connection point, under the same lock as the
        /// add and remove accessors; the next add connects again.
        /// </summary>
        private void ReleaseSinks()
        {
            Monitor.Enter(this);
            try
            {
                if (connectionPoint != null)
                {
                    foreach (DSearchCommandEvents_SinkHelper helper in sinkHelpers)
                    {
                        connectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                    connectionPoint = null;
                    sinkHelpers = null;
                }
            }
            finally { Monitor.Exit(this); }
        }
    }
}

namespace FolderViewEventBridge
{
    internal sealed partial class FolderViewEventSource
    {
        /// <summary>
        /// Unadvises every helper still connected and releases the connection point, as the search source does.
        /// </summary>
        private void ReleaseSinks()
        {
            Monitor.Enter(this);
            try
            {
                if (connectionPoint != null)
                {
                    foreach (DShellFolderViewEvents_SinkHelper helper in sinkHelpers)
                    {
                        connectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                    connectionPoint = null;
                    sinkHelpers = null;
                }
            }
            finally { Monitor.Exit(this); }
        }
    }
}
