/*
 * Converts six Nordic letters to and from escape tokens that begin with "&S". RemoveScandicLetters
 * encodes the letters and AddScandicLetters decodes them, using the same pairs in mirror order.
 * Replacement is ordinal and case-sensitive, so "&Sfa" becomes "ä" and "&SfA" becomes "Ä". A null
 * message throws.
 */
using System;
using System.Diagnostics;

namespace NBrowserTool
{
    public class CBrowserTool
    {
        private BooleanSwitch m_dsLogSwitch = null;
        public string AddScandicLetters(string aMessage)
        {
            aMessage = aMessage.Replace("&Sfa", "ä");
            aMessage = aMessage.Replace("&SfA", "Ä");
            aMessage = aMessage.Replace("&Sfo", "ö");
            aMessage = aMessage.Replace("&SfO", "Ö");
            aMessage = aMessage.Replace("&Sso", "å");
            return aMessage.Replace("&SsO", "Å");
        }
        /// <summary>
        /// Encoding "Åsa" gives "&amp;SsOsa", and AddScandicLetters turns that back into "Åsa". A
        /// literal "&amp;Sso" already in the input would also decode, though.
        /// </summary>
        public string RemoveScandicLetters(string aMessage)
        {
            aMessage = aMessage.Replace("ä", "&Sfa");
            aMessage = aMessage.Replace("Ä", "&SfA");
            aMessage = aMessage.Replace("ö", "&Sfo");
            aMessage = aMessage.Replace("Ö", "&SfO");
            aMessage = aMessage.Replace("å", "&Sso");
            return aMessage.Replace("Å", "&SsO");
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
