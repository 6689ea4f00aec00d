/*
 * Instance fields hold the colors and column widths that an annotation row reads from its own copy
 * when laying out and highlighting.
 */
namespace Subtitle
{
	/// <summary>
	/// Colors and column sizes used by the annotation rows.
	/// </summary>
	public class Constants
	{

		public System.Drawing.Color COLOR_BOTTOM_BG		= System.Drawing.Color.FromArgb(202, 224, 244);
		public System.Drawing.Color COLOR_ANNO_HILIGHT	= System.Drawing.Color.FromArgb(254, 213, 211);
		public System.Drawing.Color COLOR_STATUS		= System.Drawing.Color.FromArgb(85, 141, 194);

		/// <summary>
		/// Row layout subtracts these four widths from the row width to size the text box.
		/// </summary>
		public int COLWIDTH_PLAY		= 60;
		public int COLWIDTH_DURATION	= 80;
		public int COLWIDTH_START		= 80;
		public int COLWIDTH_ICON		= 22;

		public int VIEW_HEIGHT			= 22;

		public string DefaultSeparators	= @".,:;%0A";	

	}
}
