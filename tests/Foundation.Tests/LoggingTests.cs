using System;
using System.IO;
using System.Net;
using System.Threading;
using Logger;
using Xunit;

public class LoggingTests
{
    [Fact]
    public void ALineSentByAClientLandsInTheServersDailyFile()
    {
        string source = "FoundationTest" + Guid.NewGuid().ToString("N");
        // The logger stops sending for the whole domain after too many failed sends, which other tests'
        // lines to the absent default server cause here: the line is sent from a domain of its own.
        AppDomain domain = AppDomain.CreateDomain("LoggingTests", null,
            new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(LoggingTests).Assembly.Location) });
        try
        {
            domain.SetData("source", source);
            domain.DoCallBack(SendALineToALocalServer);
            Assert.True((bool)domain.GetData("written"), "the server got no line");
        }
        finally
        {
            AppDomain.Unload(domain);
        }
        // The day log shares its open file for writing only: read it once the server has closed it.
        string file = Path.Combine(Common.GetLogFileFolder(),
            Common.GetDayLogFileName(Environment.UserName, System.Diagnostics.Process.GetCurrentProcess().SessionId, source));
        Assert.Contains("disk almost full", File.ReadAllText(file));
    }

    private static void SendALineToALocalServer()
    {
        string source = (string)AppDomain.CurrentDomain.GetData("source");
        ManualResetEvent written = new ManualResetEvent(false);
        using (LoggerClient client = new LoggerClient(IPAddress.Loopback, 26330))
        {
            using (LoggerServer server = new LoggerServer(IPAddress.Loopback, 26330))
            {
                server.LogPacketReceived += (sender, e) => { if (e.Packet.Source == source) written.Set(); };
                server.Start();
                client.LogWarning(source, "disk almost full");
                AppDomain.CurrentDomain.SetData("written", written.WaitOne(10000));
                server.Stop();
            }
        }
    }
}
