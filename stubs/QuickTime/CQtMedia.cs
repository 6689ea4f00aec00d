// Stand-in for the QuickTime media object that a video annotation carries (TAnnotation.iQtMedia):
// the QuickTime player is outside code; this keeps only the full-screen switch that 016 calls.
namespace QuickTime
{
	public class CQtMedia
	{
		public void QtSetFullScreen() { }

		public void QtExitFullScreen() { }
	}
}
