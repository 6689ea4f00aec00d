using System.IO;

namespace ScreenTransfer.Packets
{
    public class GeneralCmd
    {
        const int CMD_LEN = 2;

        public static byte[] Encode(GeneralCommand aCommand)
        {
            byte[] dat = new byte[CMD_LEN];
            int i = 0;
            dat[i++] = (byte)PacketTypes.D_GENERALCMD; 
            dat[i++] = (byte)aCommand;
            return dat;
        }


        public static int Decode(byte[] aData, int aOffset, int aCount, ref GeneralCommand aCommand)
        {
            if (aCount < 1)
                throw new InvalidDataException("Not enough data for GeneralCmd packet type!");

            if (aData[aOffset] != (byte)PacketTypes.D_GENERALCMD)
                throw new InvalidDataException("This is not a GeneralCmd packet!");

            if (aCount < CMD_LEN)
                throw new InvalidDataException("Not enough data for GeneralCmd packet type!");

            aCommand = (GeneralCommand)aData[aOffset + 1]; 
            return CMD_LEN;
        }
    }
}
