/*
 * Builds IPv4 sockets: endpoints parsed from address strings, bound or unbound UDP sockets, a
 * connected TCP client, and multicast senders and group members. The UDP and multicast sockets
 * share one setup of address reuse and a 500 ms receive timeout. CreateMulticastReceiver builds on
 * CreateUdpReceiver before joining its group.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Logger;

namespace Networking
{
	internal class SocketFactory
	{
		public static IPEndPoint CreateEndPoint(string a_IP, int a_Port)
		{
			return new IPEndPoint(IPAddress.Parse(a_IP), a_Port);
		}

		public static Socket CreateUdpReceiver(int a_Port)
		{
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// ReuseAddress lets several sockets bind the same port; the 500 ms timeout makes a
			// blocking Receive throw a SocketException instead of waiting indefinitely.
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 500);
			// Port 0 leaves the socket unbound.
			if (a_Port != 0)
			{
				socket.Bind(new IPEndPoint(IPAddress.Any, a_Port));
			}
			return socket;
		}

		public static Socket CreateUdpSocket()
		{
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 500);
			return socket;
		}

		public static Socket CreateNullSocket(string a_IP, int a_Port)
		{
			return null;
		}

		public static Socket CreateTcpClient(string a_IP, int a_Port)
		{
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				socket.Connect(new IPEndPoint(IPAddress.Parse(a_IP), a_Port));
			}
			catch
			{
				// A failed connect closes the socket before the exception is rethrown, so the
				// caller never holds a half-made socket.
				socket.Close();
				throw;
			}
			return socket;
		}

		public static Socket CreateMulticastSender(string a_IP)
		{
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 500);
			IPAddress iPAddress = IPAddress.Parse(a_IP);
			// Loopback lets this host receive its own multicast datagrams; a time-to-live of 2
			// lets them cross at most one router.
			socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, 1);
			socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 2);
			return socket;
		}

		public static Socket CreateMulticastReceiver(string a_IP, int a_Port)
		{
			Socket socket = SocketFactory.CreateUdpReceiver(a_Port);
			IPAddress address = IPAddress.Parse(a_IP);
			// The group is joined after the bind done in CreateUdpReceiver, on the system's
			// default interface.
			socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(address));
			return socket;
		}
	}
}
