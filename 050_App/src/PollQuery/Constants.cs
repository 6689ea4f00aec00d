/*
 * Shared constants for the poll client: the state property names, the resource base name, the
 * answer letters, the no-answer marker, the total-count key and the two interface colours.
 */
using Microsoft.VisualBasic;
using System.Drawing;

namespace PollQuery
{
    public static class Constants
    {
      internal const string ResourceBaseName = "StudyLocalization";
      /// <summary>
      /// Ten answer letters from A to J; GetAnswerResults tallies only values found in this array
      /// or equal to NoAnswer.
      /// </summary>
      internal static string[] AnswerChoices = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J" };
      internal static Color LightBackground = Color.FromArgb(229, 240, 250);
      internal static Color AccentColor = Color.FromArgb(85, 141, 194);
      internal const string NoAnswer = "NA";
      internal const string QuestionMarker = "Q";
      internal const string CountKey = "Count";
      public const string PN_POLLQUERY = "PollQuery";
      public const string PN_POLLQUERY_LANGUAGE = "PollQuery/Language";
      public const string PN_POLLQUERY_TARGET = "PollQuery/Target";
      public const string PN_POLLQUERY_VIEWEXISTS = "PollQuery/ViewExists";

    }
}
