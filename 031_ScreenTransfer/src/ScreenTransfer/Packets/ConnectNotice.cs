/*
 * Builds and parses the connect notice. It holds a packet-source byte, a notice-type byte, an
 * Int16 length with the address string's UTF-8 bytes, then Int16 screen width and height. The
 * fixed part is 8 bytes (C_MAXLEN), so an 8-byte address gives a 16-byte message. A null address
 * is sent with length 0 and decodes back as null. Decode returns the number of bytes consumed, 8
 * plus the address length.
 */
using System;
using System.Text;
using System.IO;

namespace ScreenTransfer.Packets {
	public class ConnectNotice {
		private const int C_MAXLEN = 8;

		public static byte[] Encode(ConnectNoticeType aType, string aIp, Int16 aScreenW, Int16 aScreenH) {
			byte[] tmpIp = null;
			Int16 tmpIpLen = 0;
			if (aIp != null) {
				tmpIp = Encoding.UTF8.GetBytes(aIp);
				tmpIpLen = (Int16)tmpIp.Length;
			}

			byte[] res;
			res = new byte[C_MAXLEN + tmpIpLen];

			int index = 0;
			res[index++] = (byte)Packets.PacketSource.ConnectNotice;
			res[index++] = (byte)aType;
			DataBlock.WriteInt16(res, ref index, tmpIpLen);
			DataBlock.WriteBytes(res, ref index, tmpIp, tmpIpLen);
			DataBlock.WriteInt16(res, ref index, aScreenW);
			DataBlock.WriteInt16(res, ref index, aScreenH);

			return res;
		}

		public static int Decode(byte[] aData, int aOffset, int aCount, ref ConnectNoticeType aType, ref string aIp, ref Int16 aScreenW, ref Int16 aScreenH) {
			if (aCount < 1) {
				throw new InvalidDataException("Not enough data for ConnectNotice packet type!");
			}
			if (aData[aOffset] != (byte)PacketSource.ConnectNotice) {
				throw new InvalidDataException("This is not a ConnectNotice packet!");
			}
			if (aCount < C_MAXLEN) {
				throw new InvalidDataException("Not enough data for ConnectNotice packet type!");
			}
			int index = aOffset + 1;
			aType = (ConnectNoticeType)aData[index++];
			Int16 ipLen = DataBlock.ReadInt16(aData, ref index);
			aIp = null;
			if (ipLen != 0) {
				aIp = Encoding.UTF8.GetString(DataBlock.ReadBytes(aData, ref index, ipLen));
			}
			aScreenW = DataBlock.ReadInt16(aData, ref index);
			aScreenH = DataBlock.ReadInt16(aData, ref index);

			return C_MAXLEN + ipLen;
		}
	}

}
