using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using IXVIRO.Helper;
using IXVIRO.Helper.Client;
using Microsoft.Win32;
using Xunit;

public class HelperTests
{
    [Fact]
    public void CommandsReachTheServiceAndCrossroadsAreFound()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Pridelio\\Shared components\\IXVIRO Helper"))
            key.SetValue("BroadcastAddress", "127.0.0.1");
        HelperService service = new HelperService();
        service.Start();
        try
        {
            Thread.Sleep(300);
            Assert.True(Settings.ServiceListenTCP);

            Process me = Process.GetCurrentProcess();
            Watches.Add(me, "--lesson 3");
            Assert.Equal("--lesson 3", service.Watched[me.Id]);
            Watches.Remove(me);
            Assert.False(service.Watched.ContainsKey(me.Id));

            MemoryStream msg = new MemoryStream();
            new BinaryFormatter().Serialize(msg, new XrdMsg { Name = "Lab server", IpAddr = "127.0.0.1", Cmd = "hello", Port = 6310 });
            RawPacket announce = new RawPacket();
            announce.Add(new RawPacket.Property((int)IXVIRO.Helper.Service.Commands.CrossroadFinder, msg.ToArray(), 0, (int)msg.Length));
            Network.Send(ConnectionType.Broadcast, announce);
            bool found = false;
            for (int i = 0; i < 50 && !found; i++)
            {
                Thread.Sleep(100);
                found = XrdFinder.XrdList.Cast<XrdInfo>().Any(x => x.Name == "Lab server" && x.IpAddr == "127.0.0.1");
            }
            Assert.True(found);
        }
        finally
        {
            service.Stop();
        }
    }

    [Fact]
    public void ClosingStopsListeningWhileTheUdpPortIsTaken()
    {
        UdpClient taken = new UdpClient();
        taken.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
        taken.Client.Bind(new IPEndPoint(IPAddress.Any, 12718));
        Network network = new Network();
        try
        {
            network.ListenUDP = true;
            Thread.Sleep(300);
            Thread closer = new Thread(network.Close);
            closer.Start();
            Assert.True(closer.Join(5000));
        }
        finally
        {
            taken.Close();
        }
    }
}
