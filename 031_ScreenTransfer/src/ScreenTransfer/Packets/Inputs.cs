using System.IO;

namespace ScreenTransfer.Packets
{
    public class Inputs
    {
        const int CMD_LEN = 5;

        public static unsafe byte[] Encode(Input.INPUT[] aEvents, int aOffset, int aCount)
        {
            int size = sizeof(Input.INPUT);
            byte[] dat = new byte[CMD_LEN + aCount * size];
            int i = 0;
            dat[i++] = (byte)PacketTypes.D_INPUTS;
            DataBlock.WriteInt32(dat, ref i, aCount);
            fixed (byte* p = dat)
            {
                for (int j = 0; j < aCount; j++)
                    *(Input.INPUT*)(p + i + j * size) = aEvents[aOffset + j];
            }
            return dat;
        }

        public static unsafe int Decode(byte[] aData, int aOffset, int aCount, out Input.INPUT[] aEvents)
        {
            if (aCount < CMD_LEN)
                throw new InvalidDataException("Not enough data for Inputs packet type!");

            if (aData[aOffset] != (byte)PacketTypes.D_INPUTS)
                throw new InvalidDataException("This is not a Inputs packet!");

            int i = aOffset + 1;
            int count = DataBlock.ReadInt32(aData, ref i);
            int size = sizeof(Input.INPUT);
            if (count < 0 || count > (aCount - CMD_LEN) / size)
                throw new InvalidDataException("Not enough data for Inputs packet type!");

            aEvents = new Input.INPUT[count];
            fixed (byte* p = aData)
            {
                for (int j = 0; j < count; j++)
                    aEvents[j] = *(Input.INPUT*)(p + i + j * size);
            }
            return CMD_LEN + count * size;
        }
    }
}
