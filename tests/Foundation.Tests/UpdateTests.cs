using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Roundabout;
using Update;
using Xunit;

public class UpdateTests
{
    [Fact]
    public void AClientCopiesTheFileTheServerNamesAndCanAskAgainAfterAMalformedQuery()
    {
        string source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "upd-src-" + Guid.NewGuid().ToString("N"))).FullName;
        string target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "upd-dst-" + Guid.NewGuid().ToString("N"))).FullName;
        File.WriteAllText(Path.Combine(source, "Client.exe"), "new version");
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Pridelio\\Shared Components\\Update"))
        {
            key.SetValue("UpdatePath", source);
            key.SetValue("UpdateFile", "Client.exe");
        }
        ConnectivityServer server = new ConnectivityServer();
        server.ClientListenPort = 26340;
        server.BroadcastListenPort = 26341;
        UpdateServer updateServer = new UpdateServer(server.GetExtensionInterface("Update"));
        server.Start();
        ConnectivityClient client = ConnectivityTests.Connect(26340, "update");
        try
        {
            ExtensionInterface ext = client.GetExtensionInterface("Update");
            UpdateClient update = new UpdateClient(ext, "0.0.0.1", target);
            AutoResetEvent finished = new AutoResetEvent(false);
            string error = null;
            update.eUpdateReceiveStarted += (src, dst) => { };
            update.eUpdateReceiveFinished += (src, dst) => finished.Set();
            update.eUpdateReceiveError += (src, dst, e) => { error = e; finished.Set(); };

            update.QueryVersionUpdate();
            Assert.True(finished.WaitOne(10000), "no update arrived");
            Assert.Null(error);
            Assert.Equal("new version", File.ReadAllText(Path.Combine(target, "Client.exe")));

            File.Delete(Path.Combine(target, "Client.exe"));
            UpdateClient bad = new UpdateClient(ext, "1.x", Directory.CreateDirectory(target + "-bad").FullName);
            bad.eUpdateReceiveStarted += (src, dst) => { };
            bad.eUpdateReceiveFinished += (src, dst) => { };
            bad.eUpdateReceiveError += (src, dst, e) => { };
            bad.QueryVersionUpdate();
            Thread.Sleep(1000);
            update.QueryVersionUpdate();
            Assert.True(finished.WaitOne(10000), "the second query got no answer");
            Assert.True(File.Exists(Path.Combine(target, "Client.exe")));
        }
        finally
        {
            client.Dispose(); updateServer.Dispose(); server.Dispose();
            Registry.LocalMachine.DeleteSubKey("SOFTWARE\\Pridelio\\Shared Components\\Update");
        }
    }
}
