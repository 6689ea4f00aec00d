/*
 * Event data that LoggerServer raises for each decoded message: the sender id passed on from the
 * UDP event and the parsed LogMessagePacket.
 */
using System;

namespace Logger
{
	public class LogPacketEventArgs : EventArgs
	{
		protected string senderId;
		protected LogMessagePacket packet;

		public LogPacketEventArgs(string sender, LogMessagePacket lmp)
		{
			packet = lmp;
			senderId = sender;
		}

		public LogMessagePacket Packet
		{
			get
			{
				return packet;
			}
			set
			{
				packet = value;
			}
		}

		public string SenderId
		{
			get
			{
				return senderId;
			}
			set
			{
				senderId = value;
			}
		}
	}
}
