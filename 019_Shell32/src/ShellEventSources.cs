/*
 * Lets .NET code subscribe to two shell event interfaces, the search command's events and the
 * folder view's events, through COM connection points. Each event source wraps an object that must
 * implement IConnectionPointContainer, and the first subscription looks up the connection point.
 * Every later subscription creates its own sink helper, advises it with the shell and keeps it,
 * with its cookie, in a shared list. When the shell raises an event through IDispatch, every
 * advised helper receives it, but a helper forwards only to the one delegate it was given.
 * Removing a handler unadvises its helper, and removing the last helper releases the connection
 * point so that the next add starts over; all add and remove work locks on the source instance.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Shell32;
namespace Shell32
{
    /// <summary>
    /// Receives search-command callbacks by implementing DSearchCommandEvents, and ClassInterface
    /// None exposes only that interface to COM. Each add accessor in SearchCommandEventSource
    /// creates one instance and sets exactly one delegate field plus the cookie. The six other
    /// callbacks on that instance find null fields and do nothing.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DSearchCommandEvents_SinkHelper : DSearchCommandEvents
    {
        /// <summary>
        /// Called from SearchStart. Null means that callback is ignored. The fields are public so
        /// the event source can assign the delegate and cookie after Advise returns.
        /// </summary>
        public DSearchCommandEvents_SearchStartEventHandler m_SearchStartDelegate;

        public DSearchCommandEvents_SearchCompleteEventHandler m_SearchCompleteDelegate;

        public DSearchCommandEvents_SearchAbortEventHandler m_SearchAbortDelegate;

        public DSearchCommandEvents_RecordsetUpdateEventHandler m_RecordsetUpdateDelegate;

        public DSearchCommandEvents_ProgressTextChangedEventHandler m_ProgressTextChangedDelegate;

        public DSearchCommandEvents_SearchErrorEventHandler m_SearchErrorDelegate;

        public DSearchCommandEvents_SearchRestoredEventHandler m_SearchRestoredDelegate;

        /// <summary>
        /// Cookie from IConnectionPoint.Advise for this helper. The remove accessors pass it to
        /// Unadvise to end this one connection. It stays 0 until the add accessor stores the real
        /// value.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Dispatch id 1. The shell raises an event on every advised helper, including helpers made
        /// for other events, so the null check is the common path and returns quietly.
        /// </summary>
        public void SearchStart()
        {
            if (m_SearchStartDelegate != null)
            {
                m_SearchStartDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Dispatch id 2; forwards only when this helper was created by a SearchComplete add.
        /// </summary>
        public void SearchComplete()
        {
            if (m_SearchCompleteDelegate != null)
            {
                m_SearchCompleteDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Dispatch id 3; without a handler it returns at once, like the other void callbacks.
        /// </summary>
        public void SearchAbort()
        {
            if (m_SearchAbortDelegate != null)
            {
                m_SearchAbortDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Dispatch id 4; takes no arguments, so the handler must query the search object itself
        /// for any new data.
        /// </summary>
        public void RecordsetUpdate()
        {
            if (m_RecordsetUpdateDelegate != null)
            {
                m_RecordsetUpdateDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Dispatch id 5; like the others, no text is passed, only the notice that it changed.
        /// </summary>
        public void ProgressTextChanged()
        {
            if (m_ProgressTextChangedDelegate != null)
            {
                m_ProgressTextChangedDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Dispatch id 6; no error details reach the handler through this callback.
        /// </summary>
        public void SearchError()
        {
            if (m_SearchErrorDelegate != null)
            {
                m_SearchErrorDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Dispatch id 7; the last of the seven search callbacks, with the same null check.
        /// </summary>
        public void SearchRestored()
        {
            if (m_SearchRestoredDelegate != null)
            {
                m_SearchRestoredDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create helpers. It sets to null and zero the
        /// values the fields would default to anyway, leaving a helper that ignores every callback
        /// until the add accessor fills one field.
        /// </summary>
        internal DSearchCommandEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_SearchStartDelegate = null;
            m_SearchCompleteDelegate = null;
            m_SearchAbortDelegate = null;
            m_RecordsetUpdateDelegate = null;
            m_ProgressTextChangedDelegate = null;
            m_SearchErrorDelegate = null;
            m_SearchRestoredDelegate = null;
        }
    }
}

namespace SearchCommandEventBridge
{
    internal sealed partial class SearchCommandEventSource : DSearchCommandEvents_Event, IDisposable
    {
        /// <summary>
        /// Shell object given to the constructor. Only Init reads it, to look up the search-events
        /// connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer connectionPointContainer;
        /// <summary>
        /// Holds one DSearchCommandEvents_SinkHelper per successful add, in subscription order,
        /// shared by all seven events. It is null before the first add and again after the last
        /// helper is removed.
        /// </summary>
        private System.Collections.ArrayList sinkHelpers;
        /// <summary>
        /// Connection point for the search events. Null doubles as the signal that Init must run on
        /// the next add.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint;

        /// <summary>
        /// Builds the outgoing interface ID, asks the container for the matching connection point
        /// and starts a new empty helper list. It runs only inside an add accessor, with the lock
        /// held and connectionPoint null.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint point = null;
            System.Guid iid;
            byte[] iidBytes = new byte[16];
            // Guid(byte[]) needs exactly 16 bytes. Changing any byte asks the container for a
            // different connection point.
            iidBytes[0] = 96;iidBytes[1] = 1;iidBytes[2] = 137;iidBytes[3] = 96;iidBytes[4] = 240;iidBytes[5] = 105;iidBytes[6] = 209;iidBytes[7] = 17;iidBytes[8] = 183;iidBytes[9] = 88;iidBytes[10] = 0;iidBytes[11] = 160;iidBytes[12] = 201;iidBytes[13] = 5;iidBytes[14] = 100;iidBytes[15] = 254;iid = new System.Guid(iidBytes);
            // The ComTypes interface turns a failing HRESULT into a COMException. It leaves the
            // add accessor before any helper is created, and the finally block still releases the
            // lock.
            connectionPointContainer.FindConnectionPoint(ref iid, out point);
            connectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)point;
            // A fresh list is made each time the connection is re-established.
            sinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Every add makes its own COM connection. Adding the same delegate twice advises two
        /// helpers, so the handler runs twice per event, and it takes two removes to detach both.
        /// </summary>
        public event Shell32.DSearchCommandEvents_SearchStartEventHandler SearchStart
        {
            add
            {
                // Locks on the instance itself. Every add and remove accessor of this class takes
                // the same lock, so Init, Advise, Unadvise and list edits never interleave across
                // threads.
                Monitor.Enter(this);
                try
                {
                    // Lazy connect. The first add, and the first add after the last remove
                    // released the point, runs Init.
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DSearchCommandEvents_SinkHelper helper = new DSearchCommandEvents_SinkHelper();
                    int cookie = 0;
                    // Advise registers the helper with the shell and returns its cookie. If Advise
                    // throws, the helper never enters the list.
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    // The delegate is set after Advise. An event that arrives between the two
                    // steps finds a null field and is ignored.
                    helper.m_SearchStartDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            // Scans for the first helper whose SearchStart delegate equals value, unadvises it and
            // stops. A value that was never added, or a null value, matches nothing and leaves
            // everything unchanged.
            remove
            {
                Monitor.Enter(this);
                try
                {
                    // Null before any add and after the last remove, so removing at those times
                    // does nothing.
                    if (sinkHelpers != null)
                    {
                        // Read once before the loop, so count is the number of helpers before the
                        // removal, which the count > 1 test depends on.
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DSearchCommandEvents_SinkHelper helper = (DSearchCommandEvents_SinkHelper)(sinkHelpers[index]);
                                // Delegate equality compares target and method, and for multicast
                                // delegates the whole invocation list. A new delegate built from
                                // the same method on the same object matches the one that was
                                // added.
                                if (helper.m_SearchStartDelegate != null && helper.m_SearchStartDelegate.Equals(value))
                                {
                                    // The entry is removed from the list first, then the shell is
                                    // told to drop that cookie.
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    // Example: with two helpers, count is 2, one helper remains
                                    // and the connection point is kept. With one helper, count is
                                    // 1, the list is now empty and the connection is released.
                                    // Helpers for all seven events share the list and count toward
                                    // this total.
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    // Drops the runtime callable wrapper's reference to the
                                    // connection point. Nulling both fields makes the next add run
                                    // Init again.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                // Advances only when there is no match; a match always leaves the
                                // loop through a break.
                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// Same add and remove scheme as SearchStart. The handler is kept in
        /// m_SearchCompleteDelegate and matched on that field.
        /// </summary>
        public event Shell32.DSearchCommandEvents_SearchCompleteEventHandler SearchComplete
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DSearchCommandEvents_SinkHelper helper = new DSearchCommandEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_SearchCompleteDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DSearchCommandEvents_SinkHelper helper = (DSearchCommandEvents_SinkHelper)(sinkHelpers[index]);
                                // Only helpers created by a SearchComplete add have this field
                                // set, so helpers for the other events are skipped even though
                                // they share the list.
                                if (helper.m_SearchCompleteDelegate != null && helper.m_SearchCompleteDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// The handler goes into m_SearchAbortDelegate. Removing it can release the connection that
        /// other events' helpers would need, but only when it is the last helper left.
        /// </summary>
        public event Shell32.DSearchCommandEvents_SearchAbortEventHandler SearchAbort
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DSearchCommandEvents_SinkHelper helper = new DSearchCommandEvents_SinkHelper();
                    int cookie = 0;
                    // Each add gets a distinct cookie from the connection point, so unadvising one
                    // helper leaves the others connected.
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_SearchAbortDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DSearchCommandEvents_SinkHelper helper = (DSearchCommandEvents_SinkHelper)(sinkHelpers[index]);
                                if (helper.m_SearchAbortDelegate != null && helper.m_SearchAbortDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// The handler is stored in m_RecordsetUpdateDelegate. Duplicate adds create duplicate
        /// connections, as with the other events.
        /// </summary>
        public event Shell32.DSearchCommandEvents_RecordsetUpdateEventHandler RecordsetUpdate
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DSearchCommandEvents_SinkHelper helper = new DSearchCommandEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_RecordsetUpdateDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DSearchCommandEvents_SinkHelper helper = (DSearchCommandEvents_SinkHelper)(sinkHelpers[index]);
                                // Matches on the RecordsetUpdate field only; the first equal
                                // delegate wins.
                                if (helper.m_RecordsetUpdateDelegate != null && helper.m_RecordsetUpdateDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// The handler is stored in m_ProgressTextChangedDelegate. Subscribing connects lazily
        /// through Init, and the last removal releases the connection.
        /// </summary>
        public event Shell32.DSearchCommandEvents_ProgressTextChangedEventHandler ProgressTextChanged
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DSearchCommandEvents_SinkHelper helper = new DSearchCommandEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_ProgressTextChangedDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);

                try
                {
                    if (sinkHelpers != null)
                    {
                        // Snapshot taken under the lock, so no other accessor can change the list
                        // while the loop runs.
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DSearchCommandEvents_SinkHelper helper = (DSearchCommandEvents_SinkHelper)(sinkHelpers[index]);
                                if (helper.m_ProgressTextChangedDelegate != null && helper.m_ProgressTextChangedDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// The handler is stored in m_SearchErrorDelegate, with the same lock, lazy Init and
        /// per-handler connection.
        /// </summary>
        public event Shell32.DSearchCommandEvents_SearchErrorEventHandler SearchError
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DSearchCommandEvents_SinkHelper helper = new DSearchCommandEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_SearchErrorDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DSearchCommandEvents_SinkHelper helper = (DSearchCommandEvents_SinkHelper)(sinkHelpers[index]);
                                if (helper.m_SearchErrorDelegate != null && helper.m_SearchErrorDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    // Unadvise uses the cookie saved when this helper was advised.
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// The handler is stored in m_SearchRestoredDelegate, the last of the seven search events
        /// wired the same way.
        /// </summary>
        public event Shell32.DSearchCommandEvents_SearchRestoredEventHandler SearchRestored
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DSearchCommandEvents_SinkHelper helper = new DSearchCommandEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_SearchRestoredDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);

                try
                {
                    if (sinkHelpers != null)
                    {
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DSearchCommandEvents_SinkHelper helper = (DSearchCommandEvents_SinkHelper)(sinkHelpers[index]);
                                if (helper.m_SearchRestoredDelegate != null && helper.m_SearchRestoredDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    // Reached only when count was 1, so the list is empty and no
                                    // helper of any event is still connected.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// The cast queries the COM object for IConnectionPointContainer and throws
        /// InvalidCastException if the object does not support it. No connection is made until the
        /// first add.
        /// </summary>
        public SearchCommandEventSource(object connectionPointSource)
        {
            connectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)connectionPointSource;
        }

        /// <summary>
        /// Hands cleanup to ReleaseSinks, then suppresses finalization so the runtime will not run
        /// a finalizer for this instance.
        /// </summary>
        public void Dispose()
        {
            ReleaseSinks();
            System.GC.SuppressFinalize(this);
        }
    }
}

namespace Shell32
{
    /// <summary>
    /// Receives folder-view callbacks by implementing DShellFolderViewEvents. One
    /// FolderViewEventSource add fills exactly one delegate field per instance. The three bool
    /// callbacks pass the handler's result back to the shell, and return false when this helper has
    /// no handler for that callback.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DShellFolderViewEvents_SinkHelper : DShellFolderViewEvents
    {
        /// <summary>
        /// Called from SelectionChanged. Null means the callback is ignored.
        /// </summary>
        public DShellFolderViewEvents_SelectionChangedEventHandler m_SelectionChangedDelegate;

        public DShellFolderViewEvents_EnumDoneEventHandler m_EnumDoneDelegate;

        public DShellFolderViewEvents_VerbInvokedEventHandler m_VerbInvokedDelegate;

        public DShellFolderViewEvents_DefaultVerbInvokedEventHandler m_DefaultVerbInvokedDelegate;

        public DShellFolderViewEvents_BeginDragEventHandler m_BeginDragDelegate;

        /// <summary>
        /// Cookie from Advise, used by the remove accessors to unadvise this helper. It is 0 until
        /// set.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Dispatch id 200. No selection data is passed, only the notice that it changed.
        /// </summary>
        public void SelectionChanged()
        {
            if (m_SelectionChangedDelegate != null)
            {
                m_SelectionChangedDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Dispatch id 201. It returns quietly on helpers made for other events.
        /// </summary>
        public void EnumDone()
        {
            if (m_EnumDoneDelegate != null)
            {
                m_EnumDoneDelegate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Dispatch id 202. It returns the handler's answer to the shell, or false when no handler
        /// is set, which is always the case on helpers created for another event.
        /// </summary>
        public bool VerbInvoked()
        {
            if (m_VerbInvokedDelegate != null)
            {
                return m_VerbInvokedDelegate();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Dispatch id 203. It has the same false result without a handler as VerbInvoked.
        /// </summary>
        public bool DefaultVerbInvoked()
        {
            if (m_DefaultVerbInvokedDelegate != null)
            {
                return m_DefaultVerbInvokedDelegate();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Dispatch id 204. Each advised helper answers on its own, so a helper for a different
        /// event answers false.
        /// </summary>
        public bool BeginDrag()
        {
            if (m_BeginDragDelegate != null)
            {
                return m_BeginDragDelegate();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Internal, so only this assembly creates helpers. The assignments match the field
        /// defaults.
        /// </summary>
        internal DShellFolderViewEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_SelectionChangedDelegate = null;
            m_EnumDoneDelegate = null;
            m_VerbInvokedDelegate = null;
            m_DefaultVerbInvokedDelegate = null;
            m_BeginDragDelegate = null;
        }
    }
}

namespace FolderViewEventBridge
{
    internal sealed partial class FolderViewEventSource : DShellFolderViewEvents_Event, IDisposable
    {
        /// <summary>
        /// Shell view object from the constructor. Init reads it to find the folder-view connection
        /// point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer connectionPointContainer;
        /// <summary>
        /// Holds one DShellFolderViewEvents_SinkHelper per add, shared by all five events. It is
        /// null until the first add and after the last remove.
        /// </summary>
        private System.Collections.ArrayList sinkHelpers;
        /// <summary>
        /// Null means not connected, and the next add will run Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint;

        /// <summary>
        /// Same steps as the search source's Init, but it uses its own 16-byte ID to reach the
        /// folder-view connection point. It runs only under the lock when connectionPoint is null.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint point = null;
            System.Guid iid;
            byte[] iidBytes = new byte[16];
            // The sixteen bytes must stay exactly as they are; any change makes
            // FindConnectionPoint look for a different interface.
            iidBytes[0] = 162;
            iidBytes[1] = 42;
            iidBytes[2] = 17;
            iidBytes[3] = 98;
            iidBytes[4] = 228;
            iidBytes[5] = 235;
            iidBytes[6] = 207;
            iidBytes[7] = 17;
            iidBytes[8] = 165;
            iidBytes[9] = 251;
            iidBytes[10] = 0;
            iidBytes[11] = 32;
            iidBytes[12] = 175;
            iidBytes[13] = 231;
            iidBytes[14] = 41;
            iidBytes[15] = 45;
            iid = new System.Guid(iidBytes);
            // Failure surfaces as a COMException out of the add accessor, and no helper is
            // created.
            connectionPointContainer.FindConnectionPoint(ref iid, out point);
            connectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)point;
            // Starts an empty list for the new connection.
            sinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// One connection per add. The same delegate added twice is called twice and needs two
        /// removes.
        /// </summary>
        public event Shell32.DShellFolderViewEvents_SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                // Shares one lock across all five events of this source, so lazy Init happens only
                // once even with concurrent adds.
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DShellFolderViewEvents_SinkHelper helper = new DShellFolderViewEvents_SinkHelper();
                    int cookie = 0;
                    // If Advise throws, the helper is discarded and the list is unchanged.
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    // Set after Advise. An event in that gap sees null and is ignored.
                    helper.m_SelectionChangedDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            // Removes and unadvises the first helper whose SelectionChanged delegate equals value.
            // An unknown or null value changes nothing.
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        // Count before removal. It decides below whether the connection point is
                        // kept.
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DShellFolderViewEvents_SinkHelper helper = (DShellFolderViewEvents_SinkHelper)(sinkHelpers[index]);
                                // Delegate equality compares method and target, so an equivalent
                                // new delegate matches the stored one.
                                if (helper.m_SelectionChangedDelegate != null && helper.m_SelectionChangedDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    // Example: three helpers give count 3, so two remain and the
                                    // connection stays. One helper gives count 1, and the
                                    // connection is released.
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    // Releases the wrapper's reference. The nulls make the next
                                    // add reconnect through Init.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// Stored in m_EnumDoneDelegate, with the same lazy connect and last-remove release.
        /// </summary>
        public event Shell32.DShellFolderViewEvents_EnumDoneEventHandler EnumDone
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DShellFolderViewEvents_SinkHelper helper = new DShellFolderViewEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_EnumDoneDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DShellFolderViewEvents_SinkHelper helper = (DShellFolderViewEvents_SinkHelper)(sinkHelpers[index]);
                                // Only EnumDone helpers have this field set, so helpers for the
                                // other events are passed over.
                                if (helper.m_EnumDoneDelegate != null && helper.m_EnumDoneDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// Stored in m_VerbInvokedDelegate. The handler's bool result is what its helper returns to
        /// the shell.
        /// </summary>
        public event Shell32.DShellFolderViewEvents_VerbInvokedEventHandler VerbInvoked
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DShellFolderViewEvents_SinkHelper helper = new DShellFolderViewEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_VerbInvokedDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DShellFolderViewEvents_SinkHelper helper = (DShellFolderViewEvents_SinkHelper)(sinkHelpers[index]);
                                // Matches the first helper holding an equal VerbInvoked delegate.
                                if (helper.m_VerbInvokedDelegate != null && helper.m_VerbInvokedDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// Stored in m_DefaultVerbInvokedDelegate. The result flows back the same way as for
        /// VerbInvoked.
        /// </summary>
        public event Shell32.DShellFolderViewEvents_DefaultVerbInvokedEventHandler DefaultVerbInvoked
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DShellFolderViewEvents_SinkHelper helper = new DShellFolderViewEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_DefaultVerbInvokedDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }

            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        // Snapshot under the lock, stable for the whole scan.
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DShellFolderViewEvents_SinkHelper helper = (DShellFolderViewEvents_SinkHelper)(sinkHelpers[index]);
                                if (helper.m_DefaultVerbInvokedDelegate != null && helper.m_DefaultVerbInvokedDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// Stored in m_BeginDragDelegate, the handler's bool answer is returned to the shell for
        /// each drag start.
        /// </summary>
        public event Shell32.DShellFolderViewEvents_BeginDragEventHandler BeginDrag
        {
            add
            {
                Monitor.Enter(this);
                try
                {
                    if (connectionPoint == null)
                    {
                        Init();
                    }
                    DShellFolderViewEvents_SinkHelper helper = new DShellFolderViewEvents_SinkHelper();
                    int cookie = 0;
                    connectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_BeginDragDelegate = value;
                    sinkHelpers.Add(helper);
                }
                finally { Monitor.Exit(this); }
            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    if (sinkHelpers != null)
                    {
                        int count = sinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                DShellFolderViewEvents_SinkHelper helper = (DShellFolderViewEvents_SinkHelper)(sinkHelpers[index]);
                                if (helper.m_BeginDragDelegate != null && helper.m_BeginDragDelegate.Equals(value))
                                {
                                    sinkHelpers.RemoveAt(index);
                                    // Ends only this helper's connection, using the cookie saved
                                    // at add.
                                    connectionPoint.Unadvise(helper.m_dwCookie);
                                    if (count > 1)
                                    {
                                        break;
                                    }
                                    // Reached only when this was the last helper for any of the
                                    // five events.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)connectionPoint);
                                    connectionPoint = null;
                                    sinkHelpers = null;
                                    break;
                                }

                                index += 1;
                            } while (index < count);
                        }
                    }
                }
                finally { Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object does not support
        /// IConnectionPointContainer. Connecting waits for the first add.
        /// </summary>
        public FolderViewEventSource(object connectionPointSource)
        {
            connectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)connectionPointSource;
        }

        /// <summary>
        /// Runs ReleaseSinks, then removes this object from finalization.
        /// </summary>
        public void Dispose()
        {
            ReleaseSinks();
            System.GC.SuppressFinalize(this);
        }
    }

}

namespace Shell32
{
    /// <summary>
    /// Dispatch interface with two read-only properties describing one constraint as a name and a
    /// value. FNonExtensible marks that it adds no members at run time.
    /// </summary>
    [Guid("4A3DF050-23BD-11D2-939F-00A0C91EEDBA")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
    [ComImport]
    public interface DFConstraint
    {
        /// <summary>
        /// Marshaled from a BSTR into a .NET string. InternalCall means the call goes through the
        /// runtime's COM layer rather than a managed body.
        /// </summary>
        [DispId(1610743808)]
        string Name
        {
            [DispId(1610743808)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// UnmanagedType.Struct on an object return means a VARIANT. The value arrives boxed in
        /// whatever .NET type matches the VARIANT's type.
        /// </summary>
        [DispId(1610743809)]
        object Value
        {
            [DispId(1610743809)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

    }

    /// <summary>
    /// Sink interface that DSearchCommandEvents_SinkHelper implements. InterfaceIsIDispatch means
    /// the shell calls it through IDispatch by DispId, so the ids 1 to 7, not the names or order,
    /// decide which helper method runs.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("60890160-69F0-11D1-B758-00A0C90564FE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface DSearchCommandEvents
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SearchStart();

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SearchComplete();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SearchAbort();

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RecordsetUpdate();

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ProgressTextChanged();

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SearchError();

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SearchRestored();
    }

    /// <summary>
    /// Parameterless handler types for the search events. ComVisible(false) keeps them out of what
    /// COM sees, because only the event source uses them.
    /// </summary>
    [ComVisible(false)]
    public delegate void DSearchCommandEvents_ProgressTextChangedEventHandler();

    [ComVisible(false)]
    public delegate void DSearchCommandEvents_RecordsetUpdateEventHandler();

    [ComVisible(false)]
    public delegate void DSearchCommandEvents_SearchAbortEventHandler();

    [ComVisible(false)]
    public delegate void DSearchCommandEvents_SearchCompleteEventHandler();

    [ComVisible(false)]
    public delegate void DSearchCommandEvents_SearchErrorEventHandler();

    [ComVisible(false)]
    public delegate void DSearchCommandEvents_SearchRestoredEventHandler();

    [ComVisible(false)]
    public delegate void DSearchCommandEvents_SearchStartEventHandler();

    /// <summary>
    /// Sink interface that DShellFolderViewEvents_SinkHelper implements. The shell reaches its
    /// methods by dispatch ids 200 to 204.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("62112AA2-EBE4-11CF-A5FB-0020AFE7292D")]
    [ComImport]
    public interface DShellFolderViewEvents
    {
        /// <summary>
        /// PreserveSig marks the signatures as written, with no HRESULT translation applied.
        /// </summary>
        [DispId(200)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SelectionChanged();

        [DispId(201)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void EnumDone();

        /// <summary>
        /// The bool is the value returned through the dispatch call. Without a handler the helper
        /// supplies false.
        /// </summary>
        [DispId(202)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool VerbInvoked();

        [DispId(203)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool DefaultVerbInvoked();

        [DispId(204)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool BeginDrag();
    }

}
