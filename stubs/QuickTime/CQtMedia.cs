// Stand-in for the QuickTime media object that a video annotation carries (TAnnotation.iQtMedia):
// the QuickTime player is outside code; this keeps only the full-screen switch that 016 calls.
namespace QuickTime
{
	public class CQtMedia
	{
		public bool FullScreen;

		public void QtSetFullScreen()
		{
			FullScreen = true;
		}

		public void QtExitFullScreen()
		{
			FullScreen = false;
		}
	}
}
