// Stand-in for the web browser that the browser tool's helper (038 CReceiver) drives: it keeps the page, toolbar,
// browsing mode and open state that the receiver's events ask for, instead of showing them.
using Receiver;

public class Browser
{
    public readonly CReceiver Receiver = new CReceiver();
    public string Url;
    public bool ToolbarVisible = true;
    public bool Strict;
    public bool Closed;

    public Browser()
    {
        Receiver.GoToFrameEventHandler += (url, frame, postData, header, reset) => Url = url;
        Receiver.SetToolBarEventHandler += value => ToolbarVisible = value != 0;
        Receiver.BrowsingModeChanged += strict => Strict = strict;
        Receiver.IEQuitEventHandler += () => { Closed = true; Receiver.Close(); };
    }
}
