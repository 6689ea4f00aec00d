// Stand-in for the video box control that the DirectX part keeps for showing video: a black picture box (no video
// decoder exists here).
using System.Drawing;
using System.Windows.Forms;

namespace NDirectX
{
	public class VideoBox : PictureBox
	{
		public VideoBox()
		{
			BackColor = Color.Black;
		}
	}
}
