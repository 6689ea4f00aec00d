/*
 * Stores editor preferences as named values under one subkey of HKEY_CURRENT_USER. Each Save
 * method opens or creates the subkey, writes its value(s), closes the key and returns true; any
 * exception is swallowed, the key is closed if it was opened, and false is returned. Each Get
 * method opens the subkey read-only and returns the stored value, falling back to an empty string,
 * null or the system default font when reading fails. Folders, separator and font are independent
 * values, so saving one leaves the others untouched.
 */
using System;
using Microsoft.Win32;

namespace Subtitle
{
    public static class Settings
    {
        #region ConstPrivate

        /// <summary>
        /// Every value name below is stored in this single subkey.
        /// </summary>
        private const string g_RegistryPath = @"SOFTWARE\Pridelio\Shared Components\SubtitleEditor";
        private const string g_SeparatorString_Key = "SeparatorString";
        private const string g_FontFamily_Key = "FontFamily";
        private const string g_FontSize_Key = "FontSize";
        private const string g_SubtitleFolder_Key = "SubtitleFolder";
        private const string g_ImageFolder_Key = "ImageFolder";
        #endregion

        public static Boolean SaveImageFolder(String a_Folder)
        {
            RegistryKey l_Key = null;

            try
            {
                // CreateSubKey opens the subkey for writing if it exists and creates it otherwise,
                // so the first save needs no setup.
                l_Key = Registry.CurrentUser.CreateSubKey(g_RegistryPath);
                // A null folder makes SetValue throw, which lands in the catch and returns false.
                l_Key.SetValue(g_ImageFolder_Key, a_Folder);
                l_Key.Close();
                return true;
            }
            catch
            {
                if (l_Key != null) l_Key.Close();
                return false;
            }
        }
        public static Boolean SaveSubtitleFolder(String a_Folder)
        {
            RegistryKey l_Key = null;

            try
            {
                l_Key = Registry.CurrentUser.CreateSubKey(g_RegistryPath);
                l_Key.SetValue(g_SubtitleFolder_Key, a_Folder);
                l_Key.Close();
                return true;
            }
            catch
            {
                if (l_Key != null) l_Key.Close();
                return false;
            }
        }
        public static Boolean SaveSeparatorString(String a_Separator)
        {
            RegistryKey l_Key = null;

            try
            {
                l_Key = Registry.CurrentUser.CreateSubKey(g_RegistryPath);
                l_Key.SetValue(g_SeparatorString_Key, a_Separator);
                l_Key.Close();
                return true;
            }
            catch
            {
                if (l_Key != null) l_Key.Close();
                return false;
            }
        }
        public static String GetSubtitleFolder()
        {
            RegistryKey l_Key = null;

            try
            {
                // If the subkey does not exist, OpenSubKey returns null and the next line throws,
                // so the catch returns ""; if only the value is missing, GetValue returns null and
                // the method returns null.
                l_Key = Registry.CurrentUser.OpenSubKey(g_RegistryPath, false);
                String p_sValue = (String)l_Key.GetValue(g_SubtitleFolder_Key);
                l_Key.Close();
                return p_sValue;
            }
            catch
            {
                if (l_Key != null) l_Key.Close();
                return "";
            }
        }
        public static String GetImageFolder()
        {
            RegistryKey l_Key = null;

            try
            {
                l_Key = Registry.CurrentUser.OpenSubKey(g_RegistryPath, false);
                String p_sValue = (String)l_Key.GetValue(g_ImageFolder_Key);
                l_Key.Close();
                return p_sValue;
            }
            catch
            {
                if (l_Key != null) l_Key.Close();
                return "";
            }
        }
        public static String GetSeparatorString()
        {
            RegistryKey l_Key = null;

            try
            {
                l_Key = Registry.CurrentUser.OpenSubKey(g_RegistryPath, false);
                // Same lookup as the folder getters.
                String p_sValue = (String)l_Key.GetValue(g_SeparatorString_Key);
                l_Key.Close();
                return p_sValue;
            }
            catch
            {
                if (l_Key != null) l_Key.Close();
                // Unlike the folder getters, a missing subkey yields null here.
                return null;
            }
        }
        public static Boolean SaveFont(System.Drawing.Font a_Font)
        {
            RegistryKey l_Key = null;

            try
            {
                String l_FontName = a_Font.Name;
                float l_FontSize = a_Font.Size;

                l_Key = Registry.CurrentUser.CreateSubKey(g_RegistryPath);
                l_Key.SetValue(g_FontFamily_Key, l_FontName);
                // A float is not a native registry type, so SetValue stores its string form, e.g.
                // 9.75f becomes "9.75".
                l_Key.SetValue(g_FontSize_Key, l_FontSize);
                l_Key.Close();
                return true;
            }
            catch
            {
                if (l_Key != null) l_Key.Close();
                return false;
            }
        }
        public static System.Drawing.Font GetFont()
        {
            RegistryKey l_Key = null;

            try
            {
                l_Key = Registry.CurrentUser.OpenSubKey(g_RegistryPath, false);
                String l_FontName = (String)l_Key.GetValue(g_FontFamily_Key);
                l_Key.Close();

                l_Key = Registry.CurrentUser.OpenSubKey(g_RegistryPath, false);
                // Size is parsed before the name is checked, so a missing size value throws on
                // ToString and the catch returns the default font even when a family name is
                // stored. The text is parsed with the current culture, the same culture
                // float.ToString used when SaveFont wrote it.
                float l_FontSize = float.Parse(l_Key.GetValue(g_FontSize_Key).ToString());

                l_Key.Close();

                // A stored size with no stored name also ends in the default font.
                if (l_FontName == null)
                {
                    return System.Drawing.SystemFonts.DefaultFont; ;
                }
                else
                {
                    return new System.Drawing.Font(l_FontName, l_FontSize); ;
                }
            }
            catch
            {
                if (l_Key != null) l_Key.Close();
                return System.Drawing.SystemFonts.DefaultFont;
            }
        }
    }
}
