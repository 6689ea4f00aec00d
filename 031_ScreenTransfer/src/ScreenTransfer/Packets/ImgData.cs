using System.IO;

namespace ScreenTransfer.Packets
{
    public class ImgData
    {
        const int CMD_LEN = 6;
        
        public static byte[] Encode(byte aType, byte[] aData, int aLen)
        {
            byte[] dat = new byte[CMD_LEN + aLen];
            int i = 0;
            dat[i++] = (byte)PacketTypes.D_DATA;
            dat[i++] = aType;
            DataBlock.WriteInt32(dat, ref i, aLen);
            DataBlock.WriteBytes(dat, ref i, aData, aLen);
            return dat;
        }

        public static int Decode(byte[] aInData, int aOffset, int aCount, out byte aType, out byte[] aOutData, out int aOutLen)
        {
            if (aCount < 1)
                throw new InvalidDataException("Not enough data for ImgData packet type!");

            if (aInData[aOffset] != (byte)PacketTypes.D_DATA)
                throw new InvalidDataException("This is not a ImgData packet!");

            if (aCount < CMD_LEN)
                throw new InvalidDataException("Not enough data for ImgData packet type!");


            int i = aOffset + 1;
            aType = aInData[i++];

            aOutLen = DataBlock.ReadInt32(aInData, ref i);

            if (aOutLen > aCount - CMD_LEN || aOutLen < 0)
                throw new InvalidDataException("Data corrupted (not enough data)!");

            aOutData = DataBlock.ReadBytes(aInData, ref i, aOutLen);
            return aOutLen + CMD_LEN;
        }
    }
}
