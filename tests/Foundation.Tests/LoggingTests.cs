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
        using (LoggerServer server = new LoggerServer(IPAddress.Loopback, 26330))
        using (LoggerClient client = new LoggerClient(IPAddress.Loopback, 26330))
        {
            server.Start();
            client.LogWarning(source, "disk almost full");
            string file = Path.Combine(Common.GetLogFileFolder(),
                Common.GetDayLogFileName(Environment.UserName, System.Diagnostics.Process.GetCurrentProcess().SessionId, source));
            string text = "";
            for (int i = 0; i < 100 && !text.Contains("disk almost full"); i++)
            {
                Thread.Sleep(100);
                if (File.Exists(file))
                    using (StreamReader r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        text = r.ReadToEnd();
            }
            server.Stop();
            Assert.Contains("disk almost full", text);
        }
    }
}
