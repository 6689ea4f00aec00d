/*
 * Reads and writes SubRip text: numbered blocks made of an index line, a timing line "hh:mm:ss,mmm
 * --> hh:mm:ss,mmm", text lines and a blank line. ParseSrtFile moves through three states per
 * block, index then timing then text. WriteFile writes the same layout from times in milliseconds.
 */
using System.Collections.Generic;
using System.IO;

namespace NSubtitles
{
	public class SubRipParser
	{

		private enum SubtitleState {
			Subtitle_Index,
			Subtitle_Timing,
			Subtitle_Text
		};
	
		private	const long	MS_PER_HOUR = 3600000;
		private	const long	MS_PER_MIN	= 60000;
		private	const long	MS_PER_SEC	= 1000;
		private	const long	MS_PER_MSEC	= 1;

		public static List<Subtitle> ParseSrtFile (string filename) {
			List<Subtitle> list = new List<Subtitle> ();
			string line;
			int subTitle = 1;
			SubtitleState subTitleState = SubtitleState.Subtitle_Index;

			//
			//	Load file
			//
			StreamReader reader = new StreamReader (filename);

			//
			//	Subtitle properties
			//
			long begin = 0;
			long end = 0;
			string text = string.Format ("");

			// Any exception on a line, such as a non-numeric index or a short timing line, is
			// swallowed and the state stays the same, so the next line is tried in that state. A
			// stray blank line before an index is skipped this way.
			while ((line = reader.ReadLine ()) != null) {
				try {
					switch (subTitleState) {
					case SubtitleState.Subtitle_Index:
						char[] IndexDelimiterChars = {':',',',' '};
						string[] Indexwords = line.Split (IndexDelimiterChars);
						int IndexValue = System.Convert.ToInt32 (Indexwords [0], 10);
						subTitle = IndexValue;
						if (IndexValue == subTitle) {
							subTitle++;
							subTitleState = SubtitleState.Subtitle_Timing;
						}
						break;

					case SubtitleState.Subtitle_Timing:
						char[] TimeDelimiterChars = {':',',',' '};
						string[] Timewords = line.Split (TimeDelimiterChars);
						// Splitting "00:01:02,500 --> 00:01:05,000" on ':', ',' and ' ' gives
						// begin words 0-3, the arrow as word 4 and end words 5-8. The begin is
						// then 62500 ms and the end 65000 ms.
						begin = System.Convert.ToInt64(Timewords[0], 10) * MS_PER_HOUR + 
							System.Convert.ToInt64(Timewords[1], 10) * MS_PER_MIN +
							System.Convert.ToInt64(Timewords[2], 10) * MS_PER_SEC +
							System.Convert.ToInt64(Timewords[3], 10);

						end = System.Convert.ToInt64(Timewords[5], 10) * MS_PER_HOUR + 
							System.Convert.ToInt64(Timewords[6], 10) * MS_PER_MIN +
							System.Convert.ToInt64(Timewords[7], 10) * MS_PER_SEC +
							System.Convert.ToInt64(Timewords[8], 10);
						subTitleState = SubtitleState.Subtitle_Text;
						break;

					case SubtitleState.Subtitle_Text:
						//
						//	Need to keep all texts together
						//
						if (line.Length == 0) {

							//
							//	End of definition, adding
							//
							list.Add (new Subtitle (begin, end, text));
							subTitleState = SubtitleState.Subtitle_Index;

							//
							//	Reset
							//
							begin = 0;
							end = 0;
							text = string.Format ("");

						} else if (text.Length != 0) {

							// Text lines are joined with CRLF until a blank line closes the block.
							text = string.Format ("{0}\r\n{1}", text, line);

						} else {

							text = string.Format ("{0}", line);

						}
						break;
					}
				} catch (System.Exception ) {
					//
					//	Parsing errors are ignored
					//
				}
			}

			//
			//	Only adding last entry if it wasn't already added.
			//
			if (subTitleState == SubtitleState.Subtitle_Text)
				list.Add (new Subtitle (begin, end, text));
			
			//
			//	Close things that where opened
			//
			reader.Close ();
			return (list);
		}

		public static void WriteFile (string filename, List<Subtitle> list) {
			//
			//	Create file stream
			//
			TextWriter tw = new StreamWriter (filename);

			//
			//	Write it to disk
			//
			int subtitleIndex = 1;
			System.TimeSpan beginTimespan;
			System.TimeSpan endTimespan;

			foreach (Subtitle s in list) {
				// TimeSpan counts 10,000 ticks per millisecond, so this turns milliseconds into a
				// span whose parts are printed zero-padded. Entries are renumbered from 1 in list
				// order.
				beginTimespan = new System.TimeSpan (s.Begin.Time * 10000);
				endTimespan = new System.TimeSpan (s.End.Time * 10000);

				tw.WriteLine(subtitleIndex.ToString());
				tw.Write (beginTimespan.Hours.ToString("00"));
				tw.Write (":");
				tw.Write (beginTimespan.Minutes.ToString("00"));
				tw.Write (":");
				tw.Write (beginTimespan.Seconds.ToString("00"));
				tw.Write (",");
				tw.Write (beginTimespan.Milliseconds.ToString("000"));
				tw.Write (" --> ");
				tw.Write (endTimespan.Hours.ToString("00"));
				tw.Write (":");
				tw.Write (endTimespan.Minutes.ToString("00"));
				tw.Write (":");
				tw.Write (endTimespan.Seconds.ToString("00"));
				tw.Write (",");
				tw.WriteLine (endTimespan.Milliseconds.ToString("000"));
				// Text parsed from several lines holds CRLF breaks, so it is written back as
				// separate lines.
				tw.WriteLine (s.Text);
				tw.WriteLine ("");

				subtitleIndex++;
			}

			tw.Close ();
		}
	}
}
