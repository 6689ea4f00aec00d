/*
 * Holds product codes as public static string fields rather than constants, so any code can
 * reassign them at run time.
 */
namespace EvbeVel
{
	/// <summary>
	/// All programs are included here with a product code.
	/// </summary>
	public struct ProductCodes
	{
		// STUDY web
		public static string STUDY_1200 = "6.0.0.0";
		public static string STUDY_700  = "7.0.0.0";
		public static string STUDY_500  = "4.0.0.0";
		public static string LITE_RECORDER = "5.0.0.0";
		public static string STUDY_PRIMARY = "5.1.0.0";
		/// <summary>
		/// Unlike the four-part strings above, these are short numeric strings, some with one
		/// decimal part.
		/// </summary>
		public static string AP_EXAM    = "765";
		public static string VOCAB      = "232.1";
		public static string MP3        = "420.1";
		public static string TTS        = "612.0";
		// STUDY web
		public static string CONTENT_TUTOR    = "210";
		/// <summary>
		/// CONTENT_BOTH and CONTENT_CLASSROOM both hold "640", so a lookup by value cannot tell
		/// them apart.
		/// </summary>
		public static string CONTENT_BOTH     = "640";
		public static string CONTENT_CLASSROOM= "640";
		public static string CONTENT_SOLO     = "230";

		/// <summary>
		/// From here the values are readable titles, except ADMINTOOL.
		/// </summary>
		public static string LISTENING_COMPREHENSION = "Listening Comprehension";
		public static string MODEL_IMITATION         = "Model Imitation";
		public static string READING_PRACTICE        = "Reading Practice";
		public static string ROUND_TABLE_DISCUSSION  = "Round Table Discussion";
		public static string EXERCISE                = "Exercise";
		public static string ADMINTOOL               = "380";
	}
}
