/*
 * Gives shared access to one Localization, created on first use and initialized from the
 * application's startup folder. SetCulture goes through the property, so it triggers that setup
 * first.
 */
using StudentLocalization;
using System.Windows.Forms;

namespace VocabActivity.Common
{
    public class Texts
    {
        static Localization localization;
        public static Localization Localization
        {
            get
            {
                if (localization == null)
                {
                    localization = new Localization();
                    localization.Init("StudyLocalization", Application.StartupPath);
                }
                return localization;
            }
        }
        public static void SetCulture(string c)
        {
            Localization.Culture = c;
        }
        internal static string JoinWithCommas(string[] p)
        {
            // A null array gives an empty string; {"a","b","c"} gives "a, b, c", with no separator
            // after the last item.
            string rt = "";
            if (p != null)
            {
                for (int i = 0; i < p.Length; i++)
                {
                    rt += p[i];
                    if (i != p.Length - 1)
                        rt += ", ";
                }
            }
            return rt;
        }
    }
}
