/*
 * Maps each StyleGuideType key to a fixed color or integer layout value. Colors come from
 * GetPropertyColor and integer values from GetPropertyInt, and each method is a single switch over
 * the key. A key that a method does not handle falls to that method's default: a light blue color
 * from GetPropertyColor, or 0 from GetPropertyInt. The fields are private and are only read after
 * construction, so one instance gives the same answers to every caller.
 */
using System.Drawing;

namespace VisualPlayer.Class
{
	/// <summary>
	/// Color keys and integer keys share this enum, so the caller must pick the matching getter. A
	/// color key passed to GetPropertyInt returns 0, and an integer key passed to GetPropertyColor
	/// returns the default color.
	/// </summary>
	public enum StyleGuideType
	{
		PopupMainBackgroundColor,
		PopupSeparatorAreaBackgroundColor,
		PopupButtonAreaBackgroundColor,
		SubtitlePanelColor,
		ListBoxBackgroundColor,
		FileLabelBackgroundColor,
		ToolsLabelBackgroundColor,
		HelpLabelBackgroundColor,
		TextBlueForegroundColor,
		TextBlackForegroundColor,
		ActiveTextBackgroundColor,
		InactiveTextBackgroundColor,
		ButtonYellowBackgroundColor,
		PopupSeparatorAreaHeight,
		PopupButtonAreaHeight,
		PopupSeparatorAreaDY,
		PopupButtonAreaDY,
		PopupButtonCancelDX,
		PopupButtonCancelDY,
		PopupButtonApplyDX,
		PopupButtonApplyDY,
		PopupButtonHelpDX,
		PopupButtonHelpDY,
		PopupMarginTop,
		PopupMarginBottom,
		PopupMarginRight,
		PopupMarginLeft,
		PopupMarginControl,
		SubtitleMarginTop,
		SubtitleMarginBottom,
		SubtitleMarginRight,
		SubtitleMarginLeft,
		SubtitleMarginBetween,
		PleaseWaitBorderColor,
		PleaseWaitBorderWidth
	};

	public class StyleGuide
	{
		/// <summary>
		/// Integer layout values returned by GetPropertyInt. Several keys share one constant, so
		/// changing a constant changes every key that maps to it.
		/// </summary>
		private const int SeparatorHeight= 1;
		private const int ButtonAreaHeight= 40;
		private const int ButtonCancelDX= 8;
		private const int ButtonApplyGap= 8;
		private const int PopupTop= 8;
		private const int PopupBottom= 8;
		private const int SubtitleTop= 5;
		private const int SubtitleBottom= 5;
		private const int SubtitleRight= 5;
		private const int SubtitleLeft= 5;
		private const int SubtitleBetween= 5;
		private const int PopupRight= 8;
		private const int PopupLeft= 8;
		private const int ButtonDY= 10;
		private const int PopupControl= 8;
		private const int ButtonHelpDX= 8;
		private const int BorderWidth= 1;
		private Color m_mainBackgroundColor			= Color.FromArgb( 229, 240, 250 );
		/// <summary>
		/// Gray color returned for the PopupSeparatorAreaBackgroundColor key.
		/// </summary>
		private Color m_testColor					= Color.FromArgb( 157, 157, 161 );
		/// <summary>
		/// White color returned for the PopupButtonAreaBackgroundColor key.
		/// </summary>
		private Color m_mainSeparatorBackgroundColor  = Color.FromArgb( 255, 255, 255 );
		/// <summary>
		/// Returned by the default branch of GetPropertyColor, so every key without its own case
		/// gets this color, including all integer keys.
		/// </summary>
		private Color m_mainButtonBackgroundColor		= Color.FromArgb( 229, 240, 250 );
		private Color m_subtitlePanelColor			= Color.FromArgb( 229, 240, 250 );
		private Color m_listBoxBackgroundColor		= Color.FromArgb( 242, 242, 242 );
		private Color m_fileLabelBackgroundColor		= Color.FromArgb( 229, 240, 250 );
		private Color m_activeTextBackgroundColor		= Color.FromArgb( 229, 240, 250 );
		private Color m_inactiveTextBackgroundColor	= Color.FromArgb( 179, 210, 239 );
		private Color m_textBlueForegroundColor		= Color.FromArgb( 016, 076, 172 );
		private Color m_textBlackForegroundColor		= Color.Black;
		private Color m_buttonYellowBackgroundColor	= Color.FromArgb( 245, 224, 147 );
		private Color m_pleaseWaitBorderColor			= Color.FromArgb( 121, 121, 121 );

		public StyleGuide()
		{
		}

		/// <summary>
		/// Looks up the color for a key. The File, Tools and Help label keys share one field, and
		/// any key not listed falls through to m_mainButtonBackgroundColor (229, 240, 250).
		/// </summary>
		public Color GetPropertyColor( StyleGuideType property )
		{
			switch( property )
			{
				case StyleGuideType.PopupMainBackgroundColor:
					return m_mainBackgroundColor;
				case StyleGuideType.PopupSeparatorAreaBackgroundColor:
					return m_testColor;
				case StyleGuideType.PopupButtonAreaBackgroundColor:
					return m_mainSeparatorBackgroundColor;
				case StyleGuideType.SubtitlePanelColor:
					return m_subtitlePanelColor;
				case StyleGuideType.ListBoxBackgroundColor:
					return m_listBoxBackgroundColor;
				case StyleGuideType.PleaseWaitBorderColor:
					return m_pleaseWaitBorderColor;
				case StyleGuideType.FileLabelBackgroundColor:
					return m_fileLabelBackgroundColor;
				// Tools and Help labels reuse the file label color, so all three change together.
				case StyleGuideType.ToolsLabelBackgroundColor:
					return m_fileLabelBackgroundColor;
				case StyleGuideType.HelpLabelBackgroundColor:
					return m_fileLabelBackgroundColor;
				case StyleGuideType.ActiveTextBackgroundColor:
					return m_activeTextBackgroundColor;
				case StyleGuideType.InactiveTextBackgroundColor:
					return m_inactiveTextBackgroundColor;
				case StyleGuideType.TextBlueForegroundColor:
					return m_textBlueForegroundColor;
				case StyleGuideType.TextBlackForegroundColor:
					return m_textBlackForegroundColor;
				case StyleGuideType.ButtonYellowBackgroundColor:
					return m_buttonYellowBackgroundColor;
				default:
					return m_mainButtonBackgroundColor;
			}
		}

		/// <summary>
		/// Looks up the integer layout value for a key. Any key not listed, including every color
		/// key, returns 0.
		/// </summary>
		public int GetPropertyInt( StyleGuideType property )
		{
			switch( property )
			{
				// The separator area offset reuses ButtonAreaHeight (40), the same value as the
				// button area offset and height.
				case StyleGuideType.PopupSeparatorAreaDY:
					return ButtonAreaHeight;
				case StyleGuideType.PopupButtonAreaDY:
					return ButtonAreaHeight;
				case StyleGuideType.PopupButtonCancelDX:
					return ButtonCancelDX;
				// All three button vertical offsets share ButtonDY (10).
				case StyleGuideType.PopupButtonCancelDY:
				case StyleGuideType.PopupButtonApplyDY:
				case StyleGuideType.PopupButtonHelpDY:
					return ButtonDY;
				case StyleGuideType.PopupButtonApplyDX:
					// Derived rather than stored: the Cancel offset plus the gap, 8 + 8 = 16.
					return ButtonCancelDX + ButtonApplyGap;
				case StyleGuideType.PopupButtonHelpDX:
					return ButtonHelpDX;
				case StyleGuideType.PopupSeparatorAreaHeight:
					return SeparatorHeight;
				case StyleGuideType.PopupButtonAreaHeight:
					return ButtonAreaHeight;
				case StyleGuideType.PopupMarginTop:
					return PopupTop;
				case StyleGuideType.PopupMarginBottom:
					return PopupBottom;
				case StyleGuideType.PopupMarginRight:
					return PopupRight;
				case StyleGuideType.PopupMarginLeft:
					return PopupLeft;
				case StyleGuideType.SubtitleMarginTop:
					return SubtitleTop;
				case StyleGuideType.SubtitleMarginBottom:
					return SubtitleBottom;
				case StyleGuideType.SubtitleMarginRight:
					return SubtitleRight;
				case StyleGuideType.SubtitleMarginLeft:
					return SubtitleLeft;
				case StyleGuideType.SubtitleMarginBetween:
					return SubtitleBetween;
				case StyleGuideType.PopupMarginControl:
					return PopupControl;
				case StyleGuideType.PleaseWaitBorderWidth:
					return BorderWidth;
				default:
					return 0;
			}
		}
	}
}
