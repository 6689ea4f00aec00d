using System.IO;

namespace ScreenTransfer.Packets
{
    public class EndUpdate
    {
        const int CMD_LEN = 2;

        public static byte[] Encode(bool aFullUpdate)
        {
            byte[] dat = new byte[CMD_LEN];
            int i = 0;
            dat[i++] = (byte)PacketTypes.D_UPDATE_END;
            dat[i++] = (byte)(aFullUpdate ? 1 : 0);
            return dat;
        }

        public static int Decode(byte[] aData, int aOffset, int aCount, ref bool aFullUpdate)
        {
            if (aCount < 1)
                throw new InvalidDataException("Not enough data for EndUpdate packet type!");

            if (aData[aOffset] != (byte)PacketTypes.D_UPDATE_END)
                throw new InvalidDataException("This is not a EndUpdate packet!");

            if (aCount < CMD_LEN)
                throw new InvalidDataException("Not enough data for EndUpdate packet type!");

            int i = aOffset + 1;
            aFullUpdate = (aData[i++] == 1);
            return CMD_LEN;
        }
    }
}
