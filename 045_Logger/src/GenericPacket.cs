/*
 * Holds a message as a map from short keys to byte arrays, and reads or writes it as a run of
 * key/length/value records through MinipacketInfo.
 */
using System.Collections.Generic;

namespace Logger
{
	public class GenericPacket
	{
		public Dictionary<short, byte[]> Members;
		
		public GenericPacket()
		{
			Members = new Dictionary<short, byte[]>();
		}

		public void Deserialize(System.IO.BinaryReader br)
		{
			MinipacketInfo mpi = new MinipacketInfo();

			// Reads records until the stream ends; a repeated key makes Dictionary.Add throw.
			while(br.PeekChar() != -1)
			{
				mpi.Deserialize(br);
				Members.Add(mpi.Key, mpi.Value);
			}
		}

		public void Serialize(System.IO.BinaryWriter bw)
		{
			MinipacketInfo mpi = new MinipacketInfo();

			foreach(short key in Members.Keys)
			{
				// Omit the null packet even if a key was possibly found.
				Members.TryGetValue(key, out mpi.Value);
			
				// Null values, which SetString stores for a null string, are left off the wire.
				if(mpi.Value != null)
				{
					if(mpi.Value.Length > ushort.MaxValue)
						throw new System.InvalidOperationException("Member value is too long for the packet length field.");
					mpi.Length = (ushort) mpi.Value.Length;
					mpi.Key = key;
					mpi.Serialize(bw);
				}
			}
		}
	}
}
