/*
 * Each Subtitle owns a begin and an end SubtitleAction that point back to it, which lets
 * CSubtitles get from a fired action to its text. The two comparers order actions and subtitles by
 * time and never return zero, so a SortedList accepts entries with equal times instead of
 * rejecting them as duplicate keys.
 */
using System.Collections.Generic;

namespace NSubtitles
{
	public	abstract class SubtitleIface
	{
		public abstract string GetText ();
	}

	public	abstract class SubtitleOwnerIface
	{
		public	abstract void SubtitleActionCallback (SubtitleActionE action, string text);
	}

	public	class SubtitleAction {

		public long Time;
		public SubtitleActionE Action;
		public SubtitleIface Subtitle;
	
		public SubtitleAction (long time, SubtitleActionE action, SubtitleIface subtitle) {
			Time = time;
			Action = action;
			Subtitle = subtitle;
		}
	}

	public enum SubtitleActionE {
		SubtitleInvalid=0,
		SubtitleBegin,
		SubtitleEnd
	};

	/// <summary>
	/// Defines a subtitle
	/// </summary>
	public class Subtitle 
		: SubtitleIface
	{
		public SubtitleAction Begin;
		public SubtitleAction End;
		public string	Text;

		public Subtitle () {
			Begin = new SubtitleAction (0, SubtitleActionE.SubtitleInvalid, this);
			End = new SubtitleAction (0, SubtitleActionE.SubtitleInvalid, this);
			Text = string.Empty;
		}

		public Subtitle (long begin, long end, string text) {
			Begin = new SubtitleAction (begin, SubtitleActionE.SubtitleBegin, this);
			End = new SubtitleAction (end, SubtitleActionE.SubtitleEnd, this);
			Text = string.Format ("{0}", text);
		}

		~Subtitle () {
			Begin = null;
			End = null;
			Text = null;
		}

		public override string GetText () {
			return (Text);
		}
	}

	public	class SubtitleActionComparer
		: IComparer<SubtitleAction>
	{
		int  IComparer<SubtitleAction>.Compare (SubtitleAction x, SubtitleAction y) {

			// With equal times, an end sorts after a begin and any other pair returns -1. Example:
			// an end and a begin both at 4000 ms put the begin first.
			int offset = (int)(x.Time - y.Time);

			if (offset == 0) {
				if (x.Action == SubtitleActionE.SubtitleEnd &&
					y.Action == SubtitleActionE.SubtitleBegin) {
					offset = 1;
				} else {
					offset = -1;
				}
			}

			return (offset);
		}
	}

	public	class SubtitleComparer
		: IComparer<Subtitle>
	{
		int	IComparer<Subtitle>.Compare (Subtitle x, Subtitle y) {
			int lret;
			
			lret = (int)(x.Begin.Time - y.Begin.Time);

			//
			//	Not usefull for our program
			//
			if (lret == 0) {
				return (-1);
			}

			return (lret);
		}
	}
}
