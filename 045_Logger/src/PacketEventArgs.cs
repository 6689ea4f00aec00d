/*
 * Event data carrying the raw received packet bytes and a sender id, which LoggerServer takes
 * before decoding.
 */
using System;

namespace Logger
{
	public class PacketEventArgs : EventArgs
	{
		protected string senderId;
		protected byte[] packet;

		public PacketEventArgs(string sender, byte[] bytes)
		{
			packet = bytes;
			senderId = sender;
		}

		public byte[] Packet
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
