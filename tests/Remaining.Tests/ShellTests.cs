using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Shell32;
using Xunit;

public class ShellTests
{
    // The shell: one connection point that hands the advised sinks back to the test.
    private class Shell : IConnectionPointContainer, IConnectionPoint
    {
        public Guid Interface;
        public readonly Dictionary<int, object> Sinks = new Dictionary<int, object>();
        private int cookie;

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { this.Interface = riid; ppCP = this; }
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
        public void GetConnectionInterface(out Guid pIID) { pIID = this.Interface; }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
        public void Advise(object pUnkSink, out int pdwCookie) { pdwCookie = ++this.cookie; this.Sinks[pdwCookie] = pUnkSink; }
        public void Unadvise(int dwCookie) { this.Sinks.Remove(dwCookie); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }
    }

    private static T Events<T>(Shell shell)
    {
        var bridge = (ComEventInterfaceAttribute)typeof(T).GetCustomAttributes(typeof(ComEventInterfaceAttribute), false)[0];
        return (T)Activator.CreateInstance(bridge.EventProvider, shell);
    }

    [Fact]
    public void ShellEventsReachOnlyTheirHandlerUntilItIsRemoved()
    {
        var view = new Shell();
        var viewEvents = Events<DShellFolderViewEvents_Event>(view);
        int selections = 0;
        DShellFolderViewEvents_SelectionChangedEventHandler selected = () => selections++;
        viewEvents.SelectionChanged += selected;
        viewEvents.VerbInvoked += () => true;
        Assert.Equal(typeof(DShellFolderViewEvents).GUID, view.Interface);
        var sinks = view.Sinks.Values.Cast<DShellFolderViewEvents_SinkHelper>().ToList();
        sinks.ForEach(s => s.SelectionChanged());
        Assert.Equal(1, selections);
        Assert.Equal(new[] { false, true }, sinks.Select(s => s.VerbInvoked()));
        viewEvents.SelectionChanged -= selected;
        Assert.Equal(new[] { sinks[1] }, view.Sinks.Values);

        var search = new Shell();
        var searchEvents = Events<DSearchCommandEvents_Event>(search);
        int completed = 0;
        searchEvents.SearchStart += () => { };
        searchEvents.SearchComplete += () => completed++;
        Assert.Equal(typeof(DSearchCommandEvents).GUID, search.Interface);
        foreach (DSearchCommandEvents_SinkHelper sink in search.Sinks.Values)
        {
            sink.SearchComplete();
        }
        Assert.Equal(1, completed);
    }
}
