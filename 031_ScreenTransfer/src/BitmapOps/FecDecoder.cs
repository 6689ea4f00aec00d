/*
 * Collects deserialized FecPacket objects into sets keyed by set id, held in ascending key order,
 * and hands back a set's payloads once enough of it has arrived. AddPacket parses raw bytes and
 * files each packet under its set. RecoverPackets scans sets from the smallest id and returns the
 * first whose received fraction exceeds the rate, with payloads ordered by block id. It then drops
 * that set and every set with a smaller id.
 */
using System;
using System.Collections.Generic;

namespace BitmapOps
{
	internal class FecDecoder
	{
		float m_eccRate;
		SortedList<long, Queue<FecPacket>> m_datas;

		public FecDecoder()
		{
			m_datas = new SortedList<long, Queue<FecPacket>>();
		}

		public FecDecoder(float eccRate)
		{
			m_eccRate = eccRate;
			m_datas = new SortedList<long, Queue<FecPacket>>();
		}

		static private long GetCurrentTimeMilli()
		{
			return System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
		}

		public byte[][] RecoverPackets()
		{
			foreach (long timestamp in m_datas.Keys)
			{
				Queue<FecPacket> packMultiple = m_datas[timestamp];

				float packCount = m_datas[timestamp].Peek().PacketCount;
				float packReceived = m_datas[timestamp].Count;

				// Strictly greater: with rate 0.8 and 10 expected packets, 9 received (0.9)
				// qualifies but 8 (0.8) does not; the parameterless constructor leaves the rate at
				// 0.
				if ((packReceived / packCount) > m_eccRate)
				{
					// Result array
					FecPacket[] pack = packMultiple.ToArray();
					Array.Sort(pack, delegate(FecPacket a, FecPacket b) { return a.BlockId.CompareTo(b.BlockId); });
					byte[][] result = new byte[pack.Length][];
					for (int i = 0; i < pack.Length; ++i)
					{
						result[i] = pack[i].PacketData;
					}

					// Free memory: this set and the older ones, which were left incomplete
					while (m_datas.Keys[0] != timestamp)
						m_datas.RemoveAt(0);
					m_datas.Remove(timestamp);

					return result;
				}
			}

			return null;
		}

		public void AddPacket(byte[] receivedPacket)
		{
			FecPacket p = new FecPacket();
			p.Deserialize(receivedPacket);

			// Find the right dataset. Create new if not available
			Queue<FecPacket> dataset = null;
			if (!m_datas.TryGetValue(p.PacketSetId, out dataset))
			{
				dataset = new Queue<FecPacket>(p.PacketCount);
				m_datas.Add(p.PacketSetId, dataset);

			}
			dataset.Enqueue(p);

		}


	}
}
