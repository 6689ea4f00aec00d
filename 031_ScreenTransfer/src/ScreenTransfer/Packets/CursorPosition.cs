using System.IO;

namespace ScreenTransfer.Packets
{
    public class CursorPosition
    {
        const int CMD_LEN = 5;

        public static byte[] Encode(short aX, short aY)
        {
            byte[] dat = new byte[CMD_LEN];
            int i = 0;
            dat[i++] = (byte)PacketTypes.D_CURSOR;
            DataBlock.WriteInt16(dat, ref i, aX);
            DataBlock.WriteInt16(dat, ref i, aY);
            return dat;
        }

        public static int Decode(byte[] aData, int aOffset, int aCount, out short aX, out short aY)
        {
            if (aCount < 1)
                throw new InvalidDataException("Not enough data for CursorPosition packet type!");

            if (aData[aOffset] != (byte)PacketTypes.D_CURSOR)
                throw new InvalidDataException("This is not a CursorPosition packet!");

            if (aCount < CMD_LEN)
                throw new InvalidDataException("Not enough data for CursorPosition packet type!");

            int i = aOffset + 1;
            aX = DataBlock.ReadInt16(aData, ref i);
            aY = DataBlock.ReadInt16(aData, ref i);
            return CMD_LEN;
        }
    }
}
