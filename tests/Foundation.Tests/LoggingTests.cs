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
        ManualResetEvent written = new ManualResetEvent(false);
        using (LoggerClient client = new LoggerClient(IPAddress.Loopback, 26330))
        {
            using (LoggerServer server = new LoggerServer(IPAddress.Loopback, 26330))
            {
                server.LogPacketReceived += (sender, e) => { if (e.Packet.Source == source) written.Set(); };
                server.Start();
                client.LogWarning(source, "disk almost full");
                Assert.True(written.WaitOne(10000), "the server got no line");
                server.Stop();
            }
        }
        // The day log shares its open file for writing only: read it once the server has closed it.
        string file = Path.Combine(Common.GetLogFileFolder(),
            Common.GetDayLogFileName(Environment.UserName, System.Diagnostics.Process.GetCurrentProcess().SessionId, source));
        Assert.Contains("disk almost full", File.ReadAllText(file));
    }
}
