/*
 * Defines four shared RGB colors as static fields; they are fields, not constants, so any code can
 * reassign them.
 */
using System.Drawing;

namespace VocabActivity.Common
{
    public class Colors
    {
        public static Color Red = Color.FromArgb(192, 22, 15);
        public static Color DarkGrey = Color.FromArgb(35, 39, 43);
        public static Color LightGreen = Color.FromArgb(150, 255, 150);
        public static Color LightRed = Color.FromArgb(255, 150, 150);
    }
}
