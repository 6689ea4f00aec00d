using System.Drawing;
using System.Drawing.Imaging;

namespace EvbeVel
{
	/// <summary>
	/// Holds Screen Data in the form of a Bitmap.
	/// </summary>
	public class SYNEVELScreenData
	{
		public unsafe byte* m_Data;
		public int m_lDataLenght;
		public System.Drawing.Bitmap m_pBitmap;
		public int m_Height;
		public int m_Width;
		public int m_PitsPerPixel;

		public SYNEVELScreenData()
		{
			
		}
	}
}
