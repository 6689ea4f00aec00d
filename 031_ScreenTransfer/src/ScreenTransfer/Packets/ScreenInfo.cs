using System.IO;

namespace ScreenTransfer.Packets
{
    public class ScreenInfo
    {
        const int CMD_LEN = 11;

        public static byte[] Encode(short aW, short aH, byte aBpp, float aResizeRatio, byte frameTime)
        {
            byte[] dat = new byte[CMD_LEN];
            int i = 0;
            DataBlock.WriteByte(dat, ref i, (byte)0);
            DataBlock.WriteInt16(dat, ref i, aW);
            DataBlock.WriteInt16(dat, ref i, aH);
            DataBlock.WriteByte(dat, ref i, aBpp);
            DataBlock.WriteFloat(dat, ref i, aResizeRatio);
            DataBlock.WriteByte(dat, ref i, frameTime);
            return dat;
        }

        public static int Decode(byte[] aData, int aOffset, int aCount, out short aW, out short aH, out byte aBpp, out float aResizeRatio, out int frameTime)
        {
            if (aCount < 1)
                throw new InvalidDataException("Not enough data for ScreenInfo packet type!");

            if (aData[aOffset] != 0)
                throw new InvalidDataException("This is not a ScreenInfo packet!");

            if (aCount < CMD_LEN)
                throw new InvalidDataException("Not enough data for ScreenInfo packet type!");

            int i = aOffset + 1;
            aW = DataBlock.ReadInt16(aData, ref i);
            aH = DataBlock.ReadInt16(aData, ref i);
            aBpp = DataBlock.ReadByte(aData, ref i);
            aResizeRatio = DataBlock.ReadFloat(aData, ref i);
            frameTime = DataBlock.ReadByte(aData, ref i);
            return CMD_LEN;
        }
    }
}
