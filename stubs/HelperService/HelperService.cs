// Stand-in for the local helper service (a Windows service that watches processes, controls services and keeps
// the list of crossroad servers). It listens with the helper's own Network class on port 12718 and answers its
// commands; Windows services don't exist here, so service start/stop only records the asked state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using IXVIRO.Helper;
using IXVIRO.Helper.Service;

public class HelperService
{
    private readonly Network network = new Network();
    private readonly ArrayList crossroads = new ArrayList();
    public readonly Dictionary<int, string> Watched = new Dictionary<int, string>();
    public readonly Dictionary<string, bool> Services = new Dictionary<string, bool>();

    public void Start()
    {
        network.eventPacketReceived += OnPacket;
        network.ListenTCP = true;
        network.ListenUDP = true;
    }

    public void Stop()
    {
        network.Close();
    }

    private void OnPacket(PacketEventArgs a_Args)
    {
        RawPacket request = a_Args.Packet;
        RawPacket response = new RawPacket();
        lock (this)
        {
            for (int i = 0; i < request.Count; i++)
            {
                RawPacket.Property p = request.GetAt(i);
                switch ((Commands)p.Type)
                {
                    case Commands.AddWatch:
                        RawPacket.Property args = request.GetType((int)Commands.Arguments);
                        Watched[Convert.ToInt32(p.ValueString)] = args == null ? null : args.ValueString;
                        break;
                    case Commands.RemoveWatch:
                        Watched.Remove(Convert.ToInt32(p.ValueString));
                        break;
                    case Commands.StartServiceCMD:
                    case Commands.StopServiceCMD:
                        Services[p.ValueString] = (Commands)p.Type == Commands.StartServiceCMD;
                        break;
                    case Commands.ListenTCP:
                        response.Add(new RawPacket.Property(p.Type, network.ListenTCP.ToString()));
                        break;
                    case Commands.ListenUDP:
                        response.Add(new RawPacket.Property(p.Type, network.ListenUDP.ToString()));
                        break;
                    case Commands.UserName:
                        response.Add(new RawPacket.Property(p.Type, Environment.UserName));
                        break;
                    case Commands.CrossroadFinder:
                        XrdMsg msg = (XrdMsg)new BinaryFormatter().Deserialize(new MemoryStream(p.Data));
                        XrdInfo info = new XrdInfo { Name = msg.Name, IpAddr = msg.IpAddr, Ordinal = msg.Ordinal };
                        if (!crossroads.Contains(info)) crossroads.Add(info);
                        break;
                    case Commands.CrossroadList:
                        MemoryStream list = new MemoryStream();
                        new BinaryFormatter().Serialize(list, crossroads);
                        response.Add(new RawPacket.Property(p.Type, list.ToArray(), 0, (int)list.Length));
                        break;
                }
            }
        }
        if (response.Count > 0)
            a_Args.Response = response;
    }

    public static void Main()
    {
        HelperService service = new HelperService();
        service.Start();
        Console.WriteLine("Helper service stand-in listening on port 12718; press Enter to stop.");
        Console.ReadLine();
        service.Stop();
    }
}
