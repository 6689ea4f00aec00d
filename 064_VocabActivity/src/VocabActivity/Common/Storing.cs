/*
 * Reads and writes vocabulary tests in a line-based text format. The file begins with "@key=value"
 * header lines, then an instructions block between begin and end markers, then one
 * "word=answer1,answer2" line per entry. Save writes this format, and Load reads a file into one
 * string. LoadFromString parses that string through LoadFromTabString and then assigns a fresh id
 * from CreatorForm.NextId. GetStoreFolder chooses the folder.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace VocabActivity.Common
{
    public class Storing
    {
        public static void SetDefaultFolder(string folder)
        {
            defaultfolder = folder;
        }
        static string defaultfolder;

        public static string GetStoreFolder()
        {
            // The default folder is used only when it is set, non-empty and exists; otherwise the
            // user's Personal folder is returned.
            if (defaultfolder != null && defaultfolder != "" &&
                System.IO.Directory.Exists(defaultfolder))
                return defaultfolder;
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }
        #region Serialization

        public static void Save(string file, TestInfo info)
        {
            System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
            sw.WriteLine("@title=" + info.Name);
            // TimeSpan.MinValue means no time line is written; otherwise whole seconds are
            // written, so 90.7 s becomes 90.
            if (info.Time != TimeSpan.MinValue)
                sw.WriteLine("@time=" + (int)info.Time.TotalSeconds);
            sw.WriteLine("@random=" + info.Random);
            sw.WriteLine("@instructions begin");
            string instr = info.Instructions ?? "";
            sw.Write(instr);
            // Adds a line break only when the text lacks one, so the end marker always starts its
            // own line.
            if (instr.Length > 0 && !instr.EndsWith("\n"))
                sw.Write("\r\n");
            sw.WriteLine("@instructions end");

            foreach (TestEntry e in info.Words)
            {
                sw.Write(e.Vocab + "=");
                // An entry with no answers is written as "word=", which reloads as one
                // empty-string answer.
                for (int i = 0; i < e.Answers.Length; i++)
                {
                    sw.Write(e.Answers[i]);
                    if (i != e.Answers.Length - 1)
                        sw.Write(",");
                }
                sw.Write("\r\n");
            }
            sw.Flush();
            fs.Flush();
            sw.Close();
            fs.Close();
            fs.Dispose();
        }
        public static TestInfo LoadFromTabString(string str)
        {
            // Starts with id -1 and zero time, and header lines override these.
            TestInfo info = new TestInfo(-1);
            info.Name = null;
            info.Instructions = null;
            info.Time = TimeSpan.Zero;
            System.IO.StringReader ms = new System.IO.StringReader(str);
            string line;
            int temp_id = 1;
            while ((line = ms.ReadLine()) != null)
            {
                if (line.IndexOf("@") == 0)
                {
                    //@title,@id:
                    string[] attr = line.Split(new char[] { '=' }, 2);
                    for (int i = 0; i < attr.Length; i++)
                        attr[i] = attr[i].Trim();
                    if (attr.Length == 2)
                    {
                        if (attr[0].ToLowerInvariant().Equals("@id"))
                            info.Id = Convert.ToInt32(attr[1]);
                        if (attr[0].ToLowerInvariant().Equals("@title"))
                            info.Name = attr[1];
                        if (attr[0].ToLowerInvariant().Equals("@time"))
                            info.Time = new TimeSpan(0, 0, Convert.ToInt32(attr[1]));
                        if (attr[0].ToLowerInvariant().Equals("@random"))
                            info.Random = Convert.ToInt32(attr[1]);
                    }
                    else if (line.ToLowerInvariant().Equals("@instructions begin"))
                    {
                        string t = "";
                        // Copies lines until the end marker or the end of input, with each line
                        // ending in "\r\n".
                        while ((line = ms.ReadLine()) != null)
                        {
                            if (line.ToLowerInvariant().Equals("@instructions end"))
                                break;
                            t += line + "\r\n";
                        }
                        info.Instructions = t;
                    }

                    continue;
                }
                // Tab or '=' separates word from answers; "house\tHaus, Heim" gives Vocab "house"
                // and answers "Haus","Heim". Any third part is ignored, and a blank line becomes
                // an entry with empty Vocab and no answers.
                string[] t2 = line.Split(new char[] { '\t', '=' });
                for (int i = 0; i < t2.Length; i++)
                    t2[i] = t2[i].Trim();
                TestEntry entry = new TestEntry();
                if (t2.Length == 1)
                {
                    entry.Vocab = t2[0];
                    entry.Answers = new string[0];
                }
                if (t2.Length >= 2)
                {
                    entry.Vocab = t2[0];
                    entry.Answers = t2[1].Split(new char[] { ',' });
                    for (int i = 0; i < entry.Answers.Length; i++)
                        entry.Answers[i] = entry.Answers[i].Trim();
                }
                // Entries are numbered from 1 in file order.
                entry.id = temp_id++;
                info.Words.Add(entry);
            }
            return info;
        }
        public static TestInfo LoadFromString(string str)
        {
            TestInfo rt = LoadFromTabString(str);
            // Replaces any @id read from the text with the next global id.
            rt.Id = CreatorForm.NextId++;
            return rt;
        }
        public static TestInfo Load(string file)
        {
            System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.StreamReader sr = new System.IO.StreamReader(fs);
            string total = "";
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Lines are rejoined with "\n" so that LoadFromTabString can split them again with
                // ReadLine.
                total += line + "\n";
            }
            sr.Close();
            fs.Dispose();
            return LoadFromString(total);
        }
        #endregion
    }

}
