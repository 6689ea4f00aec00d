using System;
using System.Diagnostics;

namespace IXVIRO.Helper
{
	/// <summary> A packet received by the helper's listener, and the response to send back (TCP only). </summary>
	public class PacketEventArgs : EventArgs
	{
		private RawPacket m_Packet;
		private RawPacket m_Response;

		public PacketEventArgs( RawPacket a_Packet )
		{
			m_Packet = a_Packet;
			m_Response = null;
		}

		public RawPacket Packet
		{
			get
			{
				return m_Packet;
			}
		}

		public RawPacket Response
		{
			get
			{
				return m_Response;
			}
			set
			{
				m_Response = value;
			}
		}
	}

	/// <summary> A process that the helper started or saw exit. </summary>
	public class ProcessEventArgs : EventArgs
	{
		private Process m_Process;

		public ProcessEventArgs( Process a_Process )
		{
			m_Process = a_Process;
		}

		public Process Process
		{
			get
			{
				return m_Process;
			}
		}
	}

	internal class Module1
	{
		/// <summary> Asks the local helper service for the value of a command; null when it does not answer. </summary>
		static internal RawPacket.Property SendCommand( Service.Commands a_Command )
		{
			RawPacket packet = new RawPacket();
			packet.Add( new RawPacket.Property( (int)a_Command, true ) );
			RawPacket response = Network.Send( ConnectionType.Local, packet );
			if( response == null )
			{
				return null;
			}
			return response.GetType( (int)a_Command );
		}
	}
}
