/*
 * Carries helper packets over TCP and UDP on one fixed port. An instance is the listening side:
 * setting ListenTCP or ListenUDP to true starts a thread that binds the port, retrying each
 * second, and passes each received packet to eventPacketReceived. Over TCP, a Response set by a
 * handler is written back. Setting a flag to false closes the socket, which breaks the thread out
 * of its blocking call. The static Send methods are the sending side; the flags, sockets and
 * thread references are guarded by m_Monitor.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace IXVIRO.Helper
{
	public class Network
	{
		#region private
		/// <summary>
		/// Listeners bind this port on all interfaces and every send targets it, so local sends
		/// reach this machine's own listener.
		/// </summary>
		private const int _PORT = 12718;
		private const string _LOCALHOST = "LOCALHOST";
		private OnPacketReceived m_PacketReceived;
		private bool m_ListenTCP;
		private bool m_ListenUDP;
		private UdpClient m_UDPClient;
		private Thread m_TCPListenerThread;
		private TcpListener m_TCPListener;
		private Thread m_UDPListenerThread;
		private UdpClient m_UDPListener;
		private ManualResetEvent msgExit;
		private ManualResetEvent msgWaitForExit;
		private object m_Monitor = "Helper.Network.m_Monitor";

		#region TCP

		/// <summary>
		/// Handles one request per connection: accept, one Read into the 65536-byte buffer,
		/// dispatch to subscribers, write the Response if one was set, then close.
		/// </summary>
		private void TCPListenerThread()
		{
			NetworkStream stream = null;
			TcpClient client = null;
			PacketEventArgs packetEventArgs;
			byte [] bytes = new byte[UInt16.MaxValue + 1];

			// Blocks until the port is bound, and returns null only when listening was switched
			// off meanwhile.
			m_TCPListener = CreateTCPListener();

			while( ListenTCP == true )
			{
				try
				{
					stream = null;
					// When CloseTCPlistener stops the listener this call throws; the empty catch
					// swallows it and the loop ends on the next ListenTCP check.
					client = m_TCPListener.AcceptTcpClient();
					if( m_TCPListener == null )
					{
						throw new Exception( "AcceptTcpClient" );
					}
					if( client == null )
					{
						throw new Exception( "AcceptTcpClient" );
					}

					stream = client.GetStream();
					if( stream == null )
					{
						throw new Exception( "GetStream" );
					}

					packetEventArgs = null;
					if( stream.Read( bytes, 0, UInt16.MaxValue + 1 ) > 0 ) //Read the stream
					{
						packetEventArgs = new PacketEventArgs( new RawPacket( bytes ) );
						OnPacketReceived handler = m_PacketReceived;
						if( handler != null )
						{
							handler( packetEventArgs );
						}
						if( packetEventArgs.Response != null ) //Write to the stream if response is set
						{
							byte [] dataBytes = packetEventArgs.Response.Data;
							stream.Write( dataBytes, 0, dataBytes.Length );
						}
					}
				}
				catch( Exception )
				{
				}
				finally
				{
					if( stream != null )
					{
						stream.Close();
					}
					if( client != null )
					{
						client.Close();
					}
				}
			}
		}

		/// <summary>
		/// Retries every 1000 ms, first to create and then to start the listener, for as long as
		/// ListenTCP stays true. For example, a port held by another program is logged and tried
		/// again each second.
		/// </summary>
		private TcpListener CreateTCPListener()
		{
			Exception e = null;
			SocketException sockEx = null;
			TcpListener listener = null;

			while( ListenTCP == true )
			{
				try
				{
					listener = new TcpListener( IPAddress.Any, _PORT );
					// The constructor either returns an object or throws, so this breaks on the
					// first success.
					if( listener != null )
					{
						break;
					}
				}
				catch( Exception ex )
				{
					e = ex;
					Trace.WriteLine( String.Format( "Helper::Network::CreateTCPListener() Cannot create TCP listener socket {0}", e.ToString() ) );
					Thread.Sleep( 1000 );
				}
			}

			while( ListenTCP == true )
			{	
				try
				{
					listener.Start();
					return listener;
				}
				catch( SocketException ex )
				{
					sockEx = ex;
					Trace.WriteLine( String.Format( "Helper::Network::CreateTCPListener() Cannot start the TCP listener socket {0}", sockEx.ToString() ) );
					Thread.Sleep( 1000 );
				}
			}
			return null;
		}
		#endregion

		#region UDP
		
		/// <summary>
		/// Dispatches each datagram to subscribers and sends nothing back, so a Response set by a
		/// handler has no effect over UDP; endPoint receives the sender's address.
		/// </summary>
		private void UDPListenerThread()
		{
			byte [] bytes;
			IPEndPoint endPoint = null;
			PacketEventArgs packetEventArgs;

			m_UDPListener = CreateUDPListener();

			while( ListenUDP == true )
			{
				try
				{
					packetEventArgs = null;
					// CloseUdpListener closes this client, so Receive throws; the exception is
					// logged and the loop ends once ListenUDP reads false.
					bytes = m_UDPListener.Receive( ref endPoint );
					if( bytes.Length > 0 )
					{
						packetEventArgs = new PacketEventArgs( new RawPacket( bytes ) );
						OnPacketReceived handler = m_PacketReceived;
						if( handler != null )
						{
							handler( packetEventArgs );
						}
					}
				}
				catch( Exception e )
				{
					Trace.WriteLine( "Network::UDPListenerThread() Exception occoured " + e.ToString() );
				}
			}
			lock( m_Monitor )
			{
				if( m_UDPListener != null )
				{
					m_UDPListener.Close();
				}
				m_UDPListener = null;
			}
		}
		
		/// <summary>
		/// Monitor.Wait gives up the lock during each one-second pause, so the ListenUDP setter can
		/// still run while the port is busy.
		/// </summary>
		private UdpClient CreateUDPListener()
		{
			lock( m_Monitor )
			{
				while( ListenUDP == true )
				{
					try
					{
						return new UdpClient( _PORT );
					}
					catch( SocketException e )
					{
						Trace.WriteLine( "Network::CreateUDPListener() SocketException occured " + e.ToString() );
						Monitor.Wait( m_Monitor, 1000 );
					}
				}
			}
			return null;
		}

		#endregion

		#region public
		
		#region send

		/// <summary>
		/// A null packet gives null, and a_Address is used only for Remote. Broadcast and unknown
		/// types return null because no reply is read.
		/// </summary>
		static public RawPacket Send( ConnectionType a_Type, string a_Address, RawPacket a_Packet )
		{
			RawPacket returnPacket = null;
			if( a_Packet == null )
			{
				return null;
			}

			switch( a_Type )
			{
				case ConnectionType.Local:
					returnPacket = Send( a_Packet, _LOCALHOST );
					break;
				case ConnectionType.Remote:
					returnPacket = Send( a_Packet, a_Address );
					break;
				case ConnectionType.Broadcast:
					BroadcastPacket( a_Packet );
					break;
			}
			return returnPacket;
		}
		
		static public RawPacket Send( ConnectionType a_Type, RawPacket a_Packet )
		{
			return Send( a_Type, null, a_Packet );
		}
		
		static private RawPacket Send( RawPacket a_Packet )
		{
			return Send( a_Packet, _LOCALHOST );
		}
		/// <summary>
		/// Opens one TCP connection per call, writes the packet, then polls DataAvailable every 50
		/// ms for at most 20 rounds. For example, a reply after 300 ms ends the wait at offset 300
		/// and is taken with one Read, while no data by 1000 ms gives null. Connection errors from
		/// the TcpClient constructor are not caught here.
		/// </summary>
		static private RawPacket Send( RawPacket a_Packet, string a_Address )
		{
			RawPacket returnPacket = null;
			NetworkStream ns;

			TcpClient tcpCli = new TcpClient( a_Address, _PORT );
			ns = tcpCli.GetStream();
			byte [] random = a_Packet.Data;
			ns.Write( random, 0, random.Length );

			byte [] bytes = new byte[ UInt16.MaxValue + 1 ];
			int offset = 0;
			while( ns.DataAvailable == false )
			{
				Thread.Sleep( 50 );
				offset += 50;
				if( offset >= ( 50 * 20 ) )
				{
					break;
				}
			}
			if( ns.DataAvailable == true )
			{
				if( ns.Read( bytes, 0, UInt16.MaxValue + 1 ) != 0 )
				{
					returnPacket = new RawPacket( bytes );
				}
			}
			ns.Close();
			tcpCli.Close();
			return returnPacket;
		}
		/// <summary>
		/// Sends one UDP datagram to the configured broadcast address and waits for no reply;
		/// IPAddress.Parse throws if that registry value is not an address.
		/// </summary>
		static private bool BroadcastPacket( RawPacket a_Packet )
		{
			if( a_Packet == null )
			{
				return false;
			}
			IPEndPoint endPoint = new IPEndPoint( IPAddress.Parse( BroadcastAddress ), _PORT );
			UdpClient udpcli = new UdpClient();
			byte [] dataBytes = a_Packet.Data;
			udpcli.Send( dataBytes, dataBytes.Length, endPoint );
			return true;
		}

		/// <summary> Where broadcasts go: the BroadcastAddress value of the helper's registry key, else everyone. </summary>
		static private string BroadcastAddress
		{
			get
			{
				using( Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey( "Software\\Pridelio\\Shared components\\IXVIRO Helper" ) )
				{
					return key == null ? IPAddress.Broadcast.ToString() : (string)key.GetValue( "BroadcastAddress", IPAddress.Broadcast.ToString() );
				}
			}
		}

		#endregion send
		
		/// <summary> Raise this event on the context of the thread that is listening for client requests </summary>
		public event OnPacketReceived eventPacketReceived
		{
			// Synchronized locks the instance for add and remove. The listener threads copy the
			// delegate before calling it, so a change made during dispatch applies from the next
			// packet.
			[MethodImpl( MethodImplOptions.Synchronized )] 
			add {m_PacketReceived = (OnPacketReceived)System.Delegate.Combine( m_PacketReceived, value );}
			[MethodImpl( MethodImplOptions.Synchronized )] 
			remove{m_PacketReceived = (OnPacketReceived)System.Delegate.Remove( m_PacketReceived, value );}
		}

		#endregion public
		#endregion private
		public Network()
		{
			m_PacketReceived = null;
			m_TCPListenerThread = null;
			m_TCPListener = null;
			m_UDPListenerThread = null;
			m_UDPListener = null;
			msgExit = new ManualResetEvent( false );
			msgWaitForExit = new ManualResetEvent( false );

			//Default state
			m_ListenTCP = false;
			m_ListenUDP = false;
		}
		/// <summary>
		/// Stops both listeners; their threads finish after their blocking calls fail.
		/// </summary>
		public void Close()
		{
			lock( m_Monitor )
			{
				ListenUDP = false;
				ListenTCP = false;
			}
		}
		/// <summary>
		/// Acts only on a change. The started thread's first ListenUDP read waits for this lock,
		/// and the flag is stored before the lock is released, so that read already sees true.
		/// </summary>
		public bool ListenUDP
		{
			set
			{
				lock( m_Monitor )
				{
					if( m_ListenUDP != value )
					{
						if( value == true )
						{
							CreateUDPListenerThread();
						}
						else
						{
							CloseUdpListener();
						}
					}
					m_ListenUDP = value;
				}
			}
			get
			{
				lock( m_Monitor )
				{
					return m_ListenUDP;
				}
			}
		}
		public bool ListenTCP
		{
			set
			{
				lock( m_Monitor )
				{
					if( m_ListenTCP != value )
					{
						if( value == true )
						{
							CreateTCPListenerThread();
						}
						else
						{
							CloseTCPlistener();
						}
					}
					m_ListenTCP = value;
				}
			}
			get
			{
				lock( m_Monitor )
				{
					return m_ListenTCP;
				}
			}
		}

		/// <summary>
		/// Returns true without starting anything when a thread is already recorded.
		/// </summary>
		private bool CreateTCPListenerThread()
		{
			lock( m_Monitor )
			{
				if( m_TCPListenerThread != null )
				{
					return true;
				}
				try
				{
					m_TCPListenerThread = new Thread( new ThreadStart( TCPListenerThread ) );
					m_TCPListenerThread.Name = "Listener";
					m_TCPListenerThread.Start();
				}
				catch( Exception )
				{
					ListenTCP = false;
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Clears the thread reference even when Stop fails, so the next true value starts a new
		/// thread.
		/// </summary>
		private bool CloseTCPlistener()
		{
			lock( m_Monitor )
			{
				try
				{
					if( m_TCPListener != null )
					{
						m_TCPListener.Stop();
						m_TCPListener = null;
					}
				}
				catch( Exception )
				{
					m_TCPListener = null;
					return false;
				}
				finally
				{
					m_TCPListenerThread = null;
				}
			}
			return true;
		}

		private bool CreateUDPListenerThread()
		{
			lock( m_Monitor )
			{
				if( m_UDPListenerThread != null )
				{
					return true;
				}
				try
				{
					m_UDPListenerThread = new Thread( new ThreadStart( UDPListenerThread ) );
					m_UDPListenerThread.Name = "UDP";
					m_UDPListenerThread.Start();
				}
				catch( Exception )
				{
					ListenUDP = false;
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Only closes the socket; the listener thread clears m_UDPListener itself after its loop
		/// ends.
		/// </summary>
		private bool CloseUdpListener()
		{
			lock( m_Monitor )
			{
				try
				{
					if( m_UDPListener != null )
					{
						m_UDPListener.Close();
					}
				}
				catch( Exception )
				{
					return false;
				}
				finally
				{
					m_UDPListenerThread = null;
				}
			}
			return true;
		}

		public void Release()
		{
			System.GC.SuppressFinalize( this );
		}
	}
}
