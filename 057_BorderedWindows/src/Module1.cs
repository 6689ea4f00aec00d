using System.Drawing;

namespace BorderedWindows
{
	internal static class Module1
	{
		/// <summary>
		/// Blends a_color towards a_with by a_amount (0 keeps a_color, 1 gives a_with); the edge
		/// painters use it for the light and dark frame lines.
		/// </summary>
		public static Color MixColor(Color a_color, Color a_with, float a_amount)
		{
			return Color.FromArgb(
				(int)(a_color.A + (a_with.A - a_color.A) * a_amount),
				(int)(a_color.R + (a_with.R - a_color.R) * a_amount),
				(int)(a_color.G + (a_with.G - a_color.G) * a_amount),
				(int)(a_color.B + (a_with.B - a_color.B) * a_amount));
		}
	}
}
