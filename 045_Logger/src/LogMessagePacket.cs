/*
 * Typed view of a log message stored as a GenericPacket: each property reads or writes one keyed
 * member. Numbers go through BitConverter in the machine's byte order, and strings are stored as
 * UTF-8. Deserialize unwraps a TpktPacket data segment into the members and Serialize does the
 * reverse, so client and server must agree on the key numbers. A missing member reads back as a
 * default: 0 for bytes, -1 for integers and timestamps, null for strings.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;

namespace Logger
{
	public class LogMessagePacket
	{
	
		#region General details

		// Base year for the calculation of Unix timeStamps.
		protected static readonly DateTime unixZeroDateTime = new DateTime(1970, 1, 1);

		// Packet version number can be used for forward and backward compatibility.
		protected static readonly short version = 1;

		#endregion
		
		#region Calculated and meta properties

		protected GenericPacket gp;

		/// <summary>
		/// Per-process counter: each packet from CreatePacketForSending takes the next number,
		/// starting at 0.
		/// </summary>
		protected static volatile int nextSequenceNumber = 0;

		#endregion

		#region Public properties

		/// <summary>
		/// Keys 2 to 10 form the wire layout; changing a number breaks decoding by any peer built
		/// with the other number.
		/// </summary>
		public MessageContentType ContentType
		{
			get { return (MessageContentType) GetByte(8); }
			set { SetByte(8, (byte) value); }
		}

		public MessageLevel Level
		{
			get { return (MessageLevel) GetByte(7); }
			set { SetByte(7, (byte) value); }
		}

		public int SequenceNumber
		{
			get { return GetInt32(6); }
			set { SetInt32(6, value); }
		}

		public int SessionId
		{
			get { return GetInt32(2); }
			set { SetInt32(2, value); }
		}
		
		public string Source
		{
			get { return GetString(4); }
			set { SetString(4, value); }
		}

		public string Text
		{
			get { return GetString(10); }
			set { SetString(10, value); }
		}
		
		public long TimeStamp
		{
			get { return GetInt64(5); }
			set { SetInt64(5, value); }
		}
		
		public bool Trace
		{
			get { return GetByte(9) != 0; }
			set { SetByte(9, (byte) (value? 1 : 0)); }
		}
		
		public string UserName
		{
			get { return GetString(3); }
			set { SetString(3, value); }
		}

		#endregion

		#region Protected getter/setter (to reduce code duplication)

		protected byte GetByte(short key)
		{
			byte[] value = null;

			gp.Members.TryGetValue(key, out value);

			if(value == null)
			{
				return 0;
			}
			else
			{
				// Only the first byte is read; a longer member is not rejected.
				return value[0];
			}
		}

		protected int GetInt32(short key)
		{
			byte[] value = null;

			gp.Members.TryGetValue(key, out value);

			if(value == null)
			{
				return -1;
			}
			else
			{
				// BitConverter needs at least 4 bytes here (8 in GetInt64); a shorter member from
				// the wire throws.
				return BitConverter.ToInt32(value, 0);
			}
		}

		protected long GetInt64(short key)
		{
			byte[] value = null;

			gp.Members.TryGetValue(key, out value);

			if(value == null)
			{
				return -1;
			}
			else
			{
				return BitConverter.ToInt64(value, 0);
			}
		}

		protected string GetString(short key)
		{
			byte[] value = null;

			gp.Members.TryGetValue(key, out value);

			if(value == null)
			{
				return null;
			}
			else
			{
				return ASCIIEncoding.UTF8.GetString(value);
			}
		}

		protected void SetByte(short key, byte b)
		{
			gp.Members.Remove(key);
			gp.Members.Add(key, new byte[] { b });
		}

		protected void SetInt32(short key, int i)
		{
			gp.Members.Remove(key);
			gp.Members.Add(key, BitConverter.GetBytes(i));
		}

		protected void SetInt64(short key, long i)
		{
			gp.Members.Remove(key);
			gp.Members.Add(key, BitConverter.GetBytes(i));
		}

		protected void SetString(short key, string s)
		{
			gp.Members.Remove(key);
			byte[] value = null;

			if(s != null)
			{
				value = ASCIIEncoding.UTF8.GetBytes(s);
			}

			// A null string is stored as a null value, which GenericPacket.Serialize leaves out,
			// so the receiver reads null.
			gp.Members.Add(key, value);
		}
		#endregion

		#region Constructors

		public LogMessagePacket()
		{
			gp = new GenericPacket();
		}
		#endregion

		#region Public static methods

		public static LogMessagePacket CreatePacketForSending()
		{
			LogMessagePacket lmp = new LogMessagePacket();
			lmp.SequenceNumber = nextSequenceNumber++;
			lmp.TimeStamp = LogMessagePacket.CurrentUnixMilliseconds();
						
			return lmp;
		}

		#endregion
				
		#region Deserialization and serialization methods
		public void Deserialize(byte[] array)
		{
			TpktPacket tpkt = new TpktPacket();
			tpkt.Deserialize(array);

			MemoryStream ms = new MemoryStream(tpkt.DataSegment, false);
			BinaryReader br = new BinaryReader(ms, ASCIIEncoding.ASCII);
			
			// Clearing first means a reused instance holds only the members of the new message.
			gp.Members.Clear();
			gp.Deserialize(br);
			
			br.Close();
			ms.Close();
		}

		public void Serialize(BinaryWriter stream)
		{
		  TpktPacket tpkt = new TpktPacket();
			MemoryStream ms = new MemoryStream();
			BinaryWriter br = new BinaryWriter(ms);
			gp.Serialize(br);
			br.Flush();
			ms.Flush();
			// The members are serialized into memory first because the TpktPacket takes the whole
			// data segment before it is written out.
			tpkt.DataSegment = ms.ToArray();
			
			byte[] payload = new byte[tpkt.PacketLength];
			tpkt.Serialize(payload);
			stream.Write(payload);
		}
		#endregion

		#region Static utility methods
		public static long CurrentUnixMilliseconds()
		{
			DateTime date = DateTime.Now;
			// Ticks are 100 ns, so dividing by 10,000 gives milliseconds since the 1970 base by
			// the local clock; one second after that base gives 1000.
			return (date.Ticks - unixZeroDateTime.Ticks) / 10000;
		}

		public static DateTime DateTimeFromUnixMilliseconds(long ms)
		{
			// Inverse of CurrentUnixMilliseconds: 1000 gives one second past the 1970 base.
			return new DateTime(ms * 10000 + unixZeroDateTime.Ticks);
		}
		#endregion
	  
		#region GUI

		public override string ToString()
		{
			
			short[] keys = new short[ gp.Members.Keys.Count ];
			gp.Members.Keys.CopyTo(keys, 0);

			// Sorting puts key 7 before key 10, so the level comes before the text. Level Error
			// with text "disk full" gives "|Error|disk full|", and other keys add nothing.
			Array.Sort(keys);

			string output = "|";

			foreach(short key in keys)
			{
				byte[] value = null;
				gp.Members.TryGetValue(key, out value);

				bool proceedToFormat = true;

				switch(key)
				{
					case 7:
						output += Level.ToString();
						break;
					case 10:
						output += Text;
						break;
					default:
						proceedToFormat = false;
						break;
				}

				if(proceedToFormat)
				{
					output += "|";
				}
			}
			
			return output;
		}
		#endregion
	}
}
