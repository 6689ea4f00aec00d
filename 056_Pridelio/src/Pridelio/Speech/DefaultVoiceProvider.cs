/*
 * Builds the list of installed speech voices by reading each SAPI voice token's id, language
 * attribute and description. Each voice gets a default sentence-splitting pattern, which is
 * replaced by the contents of a matching file in the TTS folder beside the executable when the
 * voice's language resolves to a known culture. Voices whose language attribute cannot be parsed
 * are left out of the result.
 */
using SpeechLib;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

namespace Pridelio.Speech
{
    public class DefaultVoiceProvider
    {
        public DefaultVoiceProvider()
        {

        }

        public Voice[] GetAvailableVoices()
        {
            List<Voice> voices = new List<Voice>();

            SpVoice sp = new SpVoice();
            ISpeechObjectTokens ts = sp.GetVoices("", "");

            for (int i = 0; i < ts.Count; i++)
            {
                Voice v = new Voice();
                v.Id = ts.Item(i).Id;
                v.Language = ts.Item(i).GetAttribute("Language");
                v.Name = ts.Item(i).GetDescription(0);
                v.Rate = 0;

                //Get A culture info for splitting sentences

                int lcid;

                try
                {
                    string[] parts = v.Language.Split(';');
                    // The first semicolon-separated entry is read as hexadecimal, so "409;9" gives
                    // 0x409 = 1033; a missing attribute or non-hex text throws and the voice is
                    // skipped.
                    lcid = Convert.ToInt32(parts[0], 16);
                }
                catch
                {
                    continue;
                }

                // Captures each run from a non-space character up to the first '.', '!' or '?'
                // followed by whitespace or the end, so "Hi. Go!" yields "Hi." and "Go!".
                v.SentenceSplitReqexp = @"(\S.+?[.!?])(?=\s+|$)";

                foreach (CultureInfo cc in CultureInfo.GetCultures(CultureTypes.AllCultures))
                {
                    if (cc.LCID == lcid)
                    {
                        string lt = ReadSentenceSplit(cc.IetfLanguageTag);
                        // No matching file keeps the default pattern set above.
                        if (lt == null)
                            break;
                        v.SentenceSplitReqexp = lt;
                        break;
                    }
                }

                v.provider = this;
                voices.Add(v);
            }

            return voices.ToArray();
        }

        /// <summary>
        /// Returns the whole text of the first file whose name without extension equals the tag, or
        /// null when none matches or the folder cannot be read.
        /// </summary>
        string ReadSentenceSplit(string lang)
        {
            try
            {
                string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "TTS");
                DirectoryInfo d = new DirectoryInfo(path);
                FileInfo[] files = d.GetFiles();
                foreach (FileInfo file in files)
                {
                    string n = Path.GetFileNameWithoutExtension(file.Name);
                    if (n != lang)
                        continue;
                    string regexp = File.ReadAllText(file.FullName);
                    return regexp;
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
