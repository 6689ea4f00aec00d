using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Roundabout;
using Xunit;

public class ConnectivityTests
{
    internal static ConnectivityClient Connect(int port, string customInfo)
    {
        ConnectivityClient client = new ConnectivityClient();
        client.UserCustomInfo = customInfo;
        ManualResetEvent connected = new ManualResetEvent(false);
        client.Connected += reconnected => connected.Set();
        client.Port = port;
        client.Connect("127.0.0.1");
        Assert.True(connected.WaitOne(10000), "client did not connect");
        return client;
    }

    [Fact]
    public void TwoClientsExchangeDataThroughAnExtension()
    {
        ConnectivityServer server = new ConnectivityServer();
        server.ClientListenPort = 26310;
        server.BroadcastListenPort = 26311;
        ExtensionInterface serverExt = server.GetExtensionInterface("Test");
        string atServer = null;
        ManualResetEvent serverGot = new ManualResetEvent(false);
        serverExt.DataReceived += (from, data) => { atServer = Encoding.UTF8.GetString(data); serverGot.Set(); };
        server.Start();
        ConnectivityClient a = Connect(26310, "a"), b = Connect(26310, "b");
        try
        {
            ExtensionInterface extA = a.GetExtensionInterface("Test"), extB = b.GetExtensionInterface("Test");
            string atB = null;
            ManualResetEvent bGot = new ManualResetEvent(false);
            extB.DataReceived += (from, data) => { atB = Encoding.UTF8.GetString(data); bGot.Set(); };

            byte[] hello = Encoding.UTF8.GetBytes("to server");
            extA.SendDataToServer(hello, hello.Length);
            Assert.True(serverGot.WaitOne(10000), "server got nothing");
            Assert.Equal("to server", atServer);

            byte[] toB = Encoding.UTF8.GetBytes("to b");
            extA.SendData(b.Me.UniqueId, toB, toB.Length);
            Assert.True(bGot.WaitOne(10000), "b got nothing from a");
            Assert.Equal("to b", atB);

            bGot.Reset();
            byte[] fromServer = Encoding.UTF8.GetBytes("to all");
            serverExt.SendDataToAll(fromServer, fromServer.Length);
            Assert.True(bGot.WaitOne(10000));
            Assert.Equal("to all", atB);
        }
        finally
        {
            a.Dispose(); b.Dispose(); server.Dispose();
        }
    }

    [Fact]
    public void AClientReconnectsAfterALostConnectionAndHearsOfLeavers()
    {
        ConnectivityServer server = new ConnectivityServer();
        server.ClientListenPort = 26350;
        server.BroadcastListenPort = 26351;
        server.Start();
        ConnectivityClient a = Connect(26350, "a"), b = Connect(26350, "b");
        try
        {
            ManualResetEvent left = new ManualResetEvent(false), reconnected = new ManualResetEvent(false);
            a.ClientLeft += client => left.Set();
            a.Connected += again => reconnected.Set();
            b.Dispose();
            Assert.True(left.WaitOne(10000), "no ClientLeft");
            a.Debug_ForceReconnect();
            Assert.True(reconnected.WaitOne(20000), "no reconnect");
            Assert.True(a.IsConnected);
        }
        finally
        {
            a.Dispose(); server.Dispose();
        }
    }

    [Fact]
    public void TheServerClosesAClientThatSaysByeBeforeItsHandshake()
    {
        ConnectivityServer server = new ConnectivityServer();
        server.ClientListenPort = 26360;
        server.BroadcastListenPort = 26361;
        server.Start();
        try
        {
            using (TcpClient raw = new TcpClient("127.0.0.1", 26360))
            {
                NetworkStream stream = raw.GetStream();
                stream.ReadTimeout = 10000;
                byte[] buffer = new byte[4096];
                Assert.True(stream.Read(buffer, 0, buffer.Length) > 0, "no 'who are you'");

                // A framed packet: signature, sequence, length, sequence ^ length, then the payload
                RawPacket bye = new RawPacket();
                bye.Add(new RawPacket.Property(0, 1));
                byte[] payload = bye.Data;
                MemoryStream frame = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(frame);
                writer.Write(new byte[] { 99, 199, 50, 218, 119 });
                writer.Write(0);
                writer.Write(payload.Length);
                writer.Write(0 ^ payload.Length);
                writer.Write(payload);
                stream.Write(frame.ToArray(), 0, (int)frame.Length);

                // The server closes (or resets) the connection at once, long before the read times out
                int read;
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    read = stream.Read(buffer, 0, buffer.Length);
                }
                catch (IOException)
                {
                    read = 0;
                }
                Assert.True(read == 0 && watch.ElapsedMilliseconds < 8000, "the server kept the connection open");
            }
        }
        finally
        {
            server.Dispose();
        }
    }

    [Fact]
    public void FinderFindsTheServerOnTheConfiguredBroadcastAddress()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Pridelio\\Shared components\\Study Server"))
        {
            key.SetValue("BroadcastAddress", "127.0.0.1");
        }
        ConnectivityServer server = new ConnectivityServer();
        server.ClientListenPort = 26320;
        server.BroadcastListenPort = 26321;
        server.Name = "Lab";
        server.Start();
        Finder finder = new Finder();
        finder.BroadcastPort = 26321;
        try
        {
            finder.Run = true;
            Finder.LookupItem[] found = new Finder.LookupItem[0];
            for (int i = 0; i < 100 && found.Length == 0; i++) { Thread.Sleep(100); found = finder.GetServerList(); }
            Assert.Contains(found, item => item.Name == "Lab" && item.IP.Port == 26320);
        }
        finally
        {
            finder.Run = false;
            server.Dispose();
        }
    }
}
