using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using EvbeVel;
using Pridelio.ExternalApplicationUtil;
using Xunit;

public class BrowserToolTests
{
    class Client : IExternalAppUtilMessagingInteface
    {
        public void ReceiveMessage(byte[] msg, int length, int msgid, object classroom, object destination) { }
    }

    static void WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
        Assert.True(done());
    }

    [Fact]
    public void CommandsFromTheClientDriveTheBrowserThroughTheBridge()
    {
        ExtUtilConnectionCommons.Port = 27451;
        ExternalAppUtilConnection client = ExternalAppUtilConnection.GetExtAppConnection(ExtUtilConnectionCommons.ConnectionType.SYNEVELConnection, new Client());
        int browserUtil = (int)etUtilType.SYNEVEL_UTIL_BROWSER;
        client.Start(browserUtil, "room", "lesson");
        Browser browser = new Browser();
        try
        {
            client.Properties(browserUtil, "room", "lesson", new Hashtable {
                { EvbeVelDefs.SYNEVEL_BROWSER_PROP_GOTO_URL, "http://127.0.0.1/lesson.html" },
                { EvbeVelDefs.SYNEVEL_BROWSER_PROP_SET_MODE, EvbeVelDefs.SYNEVEL_BROWSER_VALUE_MODE_STRICT },
                { EvbeVelDefs.SYNEVEL_BROWSER_PROP_SHOW_TOOLBAR, EvbeVelDefs.SYNEVEL_BROWSER_VALUE_DONT_SHOW_TBAR } });
            WaitFor(() => browser.Url != null && browser.Strict && !browser.ToolbarVisible);
            Assert.Equal("http://127.0.0.1/lesson.html", browser.Receiver.GetFrameList().GetFrameURL(0));
            // Data that is neither the client's table nor its command list is not read.
            MemoryStream other = new MemoryStream();
            new BinaryFormatter().Serialize(other, new Queue());
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => browser.Receiver.ReceiveMessage(other.ToArray(), (int)other.Length, (int)ExtUtilConnectionCommons.MessageId.Data, "room", "lesson"));

            MemoryStream commands = new MemoryStream();
            new BinaryFormatter().Serialize(commands, new ArrayList {
                EvbeVelDefs.SYNEVEL_BROWSER_PROP_GOTO_URL + "=http://127.0.0.1/k&Sfaytt&Sfo.html",
                EvbeVelDefs.SYNEVEL_BROWSER_PROP_CLOSE + "=" + EvbeVelDefs.SYNEVEL_BROWSER_VALUE_CLOSE });
            client.PassData(commands.ToArray(), browserUtil, "room", "lesson");
            WaitFor(() => browser.Closed);
            Assert.Equal("http://127.0.0.1/käyttö.html", browser.Url);
        }
        finally
        {
            client.Stop(browserUtil, "room", "lesson");
            ExtUtilConnectionCommons.Port = 2441;
        }
    }
}
