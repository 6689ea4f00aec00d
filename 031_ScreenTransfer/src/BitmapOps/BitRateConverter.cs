namespace BitmapOps
{
    class BitRateConverter
    {
        public static int KiloBitsToBytes(int aKiloBits)
        {
            return aKiloBits * 1024 / 8;
        }

        public static int BytesToKiloBits(int aBytes)
        {
            return aBytes * 8 / 1024;
        }
    }
}
