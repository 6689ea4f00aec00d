using System;

namespace ScreenTransfer.Packets
{
    public class IdPeek
    {
        public static int Peek(byte[] data, int index, int length)
        {
            if (length - index < 5) return -1;
            return BitConverter.ToInt32(data, index+1);
        }
    }

}
