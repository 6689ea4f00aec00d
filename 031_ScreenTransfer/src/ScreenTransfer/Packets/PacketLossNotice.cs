/*
 * Serializes the receiver's lost-packet reports for resending and parses them back. The layout is
 * a packet-source byte and an Int16 entry count. Each entry holds an Int32 data id
 * (MasterSequence), a byte count, and that many pairs of Int16 packet id and byte resend count.
 * Decode treats a count of 0 as all packets of that data id lost, and returns the bytes consumed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ScreenTransfer.Packets {
	public class PacketLossNotice {
		private const int C_MAXLEN = 3;

		public static byte[] Encode(SortedDictionary<Int32,ScreenDataReceiver.PacketLossInfo> infoList) {
			int lostInfoLen = 2;
			foreach (ScreenDataReceiver.PacketLossInfo info in infoList.Values) {
				// Each entry takes 4 + 1 bytes plus 3 per lost packet. For example, one entry with
				// 3 lost packets and one with none give 2 + 14 + 5 = 21, plus C_MAXLEN.
				lostInfoLen += 5 + 3 * info.LostCounts.Keys.Count; // DataID + Count + n * (Packet no + packet count)
			}

			int index;
			byte[] res = new byte[C_MAXLEN + lostInfoLen];
			index = 0;
			res[index++] = (byte)PacketSource.PacketLossNotice;
			DataBlock.WriteInt16(res, ref index, (Int16)infoList.Keys.Count);	// Data ID Count
			foreach(ScreenDataReceiver.PacketLossInfo info in infoList.Values) {
				DataBlock.WriteInt32(res, ref index, info.MasterSequence);			// Data ID
				int cnt = info.LostCounts.Keys.Count;						
				DataBlock.WriteInt8(res, ref index, (byte)cnt);						// Packet count
				// Entries flagged AllLost carry no pairs; packet ids are cut to 16 bits and resend
				// counts to 8 bits.
				if( !info.AllLost ) {
					foreach (Int32 packetId in info.LostCounts.Keys) {
						DataBlock.WriteInt16(res, ref index, (Int16)packetId);							// Packet ID
						DataBlock.WriteInt8(res, ref index, (byte)info.LostCounts[packetId]);	// Times to send
					}
				}
			}

			return res;
		}

		public static int Decode(byte[] aData, int aOffset, int aCount, out SortedDictionary<Int32, ScreenDataReceiver.PacketLossInfo> infoList) {
			if (aCount < C_MAXLEN) {
				throw new InvalidDataException("Not enough data for PacketLossNotice packet type!");
			}
			if (aData[aOffset] != (byte)PacketSource.PacketLossNotice) {
				throw new InvalidDataException("This is not a PacketLossNotice packet!");
			}

			infoList = new SortedDictionary<Int32, ScreenDataReceiver.PacketLossInfo>();
			int index = aOffset + 1;
			Int16 packets = DataBlock.ReadInt16(aData, ref index);
			for (int i = 0; i < packets; i++) {
				Int32 dataId = DataBlock.ReadInt32(aData, ref index);
				int count = DataBlock.ReadInt8(aData, ref index);
				ScreenDataReceiver.PacketLossInfo info = new ScreenDataReceiver.PacketLossInfo(dataId);
				if (count == 0) {
					info.AllLost = true;
				} else {
					for (int j = 0; j < count; j++) {
						Int32 packetId = DataBlock.ReadInt16(aData, ref index);
						int times = DataBlock.ReadInt8(aData, ref index);
						info.LostCounts[packetId] = times;
					}
				}
				// Add throws on a data id repeated within one message.
				infoList.Add(dataId, info);
			}
			return index - aOffset;
		}

	}


}
