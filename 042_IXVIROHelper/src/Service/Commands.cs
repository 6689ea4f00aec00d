/*
 * Numbers the property kinds in packets for the helper service, starting at zero.
 */
namespace IXVIRO.Helper.Service
{
	public enum Commands
	{
		AddWatch = 0,
		RemoveWatch = 1,
		Arguments = 2,
		FileStartInfo = 3,
		AllowRun = 4,
		AllowRunRemove = 5,
		ListenTCP = 6,
		ListenUDP = 7,
		StartServiceCMD = 8,
		StopServiceCMD = 9,
		CrossroadFinder = 10,
		CrossroadList = 11,
		UserName = 12,
	}
}
