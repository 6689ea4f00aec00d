using System;
using System.Runtime.InteropServices;

namespace ScreenTransfer
{
    public class GFArithmetics
    {
        private static int ct = 0;

        public static unsafe ushort* GFlog = null;
        public static unsafe ushort* GFilog = null;

        private static int m4 = 23;
        private static int m8 = 435;
        private static int m16 = 210013;

        private static object locker = "GF.LOCK";

        public static int x_to_w;

        public static unsafe void InitTables(int w)
        {
            lock (locker)
            {
                ct++;
                if ((GFlog != null) || ct != 1) return;

                x_to_w = 1 << w;
                int m;
                int i, j;
                switch (w)
                {
                    case 4: m = Convert.ToInt32("0" + m4, 8); break;
                    case 8: m = Convert.ToInt32("0" + m8, 8); break;
                    case 16: m = Convert.ToInt32("0" + m16, 8); break;
                    default:
                        throw new ArgumentOutOfRangeException ("Word length can be only 4, 8 or 16 bits.");
                }

                GFlog = (ushort*)(Marshal.AllocHGlobal(x_to_w * 2));
                GFilog = (ushort*)(Marshal.AllocHGlobal(x_to_w * 2));

                for (j = 1, i = 0; i < x_to_w - 1; i++)
                {
                    GFlog[j] = (ushort)i;
                    GFilog[i] = (ushort)j;
                    j <<= 1;
                    if ((j & x_to_w) != 0) j ^= m;
                }
            }
        }

        public static unsafe void FreeTables()
        {
            lock (locker)
            {
                if (ct == 1)
                {
                    Marshal.FreeHGlobal((IntPtr)GFlog);
                    Marshal.FreeHGlobal((IntPtr)GFilog);
                    GFlog = null;
                    GFilog = null;
                }
                ct--;
            }
        }

        public static unsafe ushort Multiply(ushort a, ushort b)
        {
            if (a == 0 || b == 0) return 0;

            int sum_log = GFlog[a] + GFlog[b];
            if (sum_log >= x_to_w - 1) 
                sum_log -= x_to_w-1;
            
            return GFilog[sum_log];
        }

        public static unsafe ushort Divide(ushort a, ushort b)
        {
            if (a == 0 || b == 0) return 0;

            int diff_log = GFlog[a] - GFlog[b];
            if (diff_log < 0) diff_log += (x_to_w - 1);

            return GFilog[diff_log];
        }

        public static ushort Pow(ushort a, ushort p)
        {
            if (p == 0) return 1;

            ushort result = a;
            for (int i = 1; i < p; i++)
                result = Multiply(result, a);

            return result;
        }
    }
}
