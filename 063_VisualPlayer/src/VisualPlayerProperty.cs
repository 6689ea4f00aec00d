/*
 * Keys for visual player properties. None comes first, so it is the enum's default value.
 */
namespace VisualPlayer
{
	public enum VisualPlayerProperty
	{
		None,
		TitleText,
		HalfText,
		DefaultText,
		DoubleText,
		Subtitle,
		SubtitleTitleText,
		Image,
		Text,
		TeaserText,
	};
}
