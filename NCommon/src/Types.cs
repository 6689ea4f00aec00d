using System.IO;
using System.Windows.Forms;
using NSubtitles;
using QuickTime;

namespace NCommon
{
	/// <summary>
	/// One item of the lesson's timeline: a media file, text, image, subtitle list or bookmark
	/// with its start and period (milliseconds) on a track.
	/// </summary>
	public struct TAnnotation
	{
		public short iId;
		public TAnnotationType iType;
		public TAnnotationEffect iEffect;
		public TAVQTrackType iAVQTrackType;
		public string iFilename;
		public string iLabel;
		public string iData;
		public long iStartPos;
		public long iSeekPosition;
		public long iPeriod;
		public long iLength;
		public short iGuiSlot;
		public int VideoWidth;
		public int VideoHeight;
		public CSubtitles iSubtitles;
		public Form iForm;
		public object iOwner;
		public CQtMedia iQtMedia;
	}

	/// <summary>
	/// The stretch of a track that a level graph is made for.
	/// </summary>
	public struct TAnnotationGraphInfo
	{
		public long iSeekPos;
		public long iPeriod;
	}

	/// <summary>
	/// Levels of a track from iStartPos over iPeriod, one sample per step.
	/// </summary>
	public struct TGraphData
	{
		public short[] iData;
		public long iStartPos;
		public long iPeriod;
	}

	/// <summary>
	/// The timeline's position as it moves, sent to the host.
	/// </summary>
	public struct TimelineInfo
	{
		public long iPosition;
		public long iLength;
	}

	/// <summary>
	/// A student recording and where it lies on the timeline.
	/// </summary>
	public class Studentfiles
	{
		public string iPath;
		public long timelinepos;
		public long seekposition;
		public long period;
	}

	public class CGlobalDefs
	{
		public const int ZeroValue = 0;
		public const int OneValue = 1;
	}

	public class CCommon
	{
		public static TAnnotation AnnotationConstruct()
		{
			TAnnotation annotation = new TAnnotation();
			annotation.iFilename = "";
			annotation.iLabel = "";
			annotation.iData = "";
			annotation.iSubtitles = new CSubtitles();
			return annotation;
		}

		public static bool IsAudio(string aFilename)
		{
			return HasExtension(aFilename, ".wav", ".mp3", ".wma", ".ogg");
		}

		public static bool IsVideo(string aFilename)
		{
			return HasExtension(aFilename, ".avi", ".mpg", ".mpeg", ".wmv", ".asf", ".mp4", ".vob");
		}

		public static bool IsQuickTime(string aFilename)
		{
			return HasExtension(aFilename, ".mov", ".qt", ".sdp");
		}

		public static bool IsSupportedFile(string aFilename)
		{
			return IsAudio(aFilename) || IsVideo(aFilename) || IsQuickTime(aFilename) || HasExtension(aFilename, ".mff");
		}

		private static bool HasExtension(string aFilename, params string[] aExtensions)
		{
			string extension = Path.GetExtension(aFilename ?? "").ToLowerInvariant();
			return System.Array.IndexOf(aExtensions, extension) >= 0;
		}
	}
}
