/*
 * Describes one span as a start position and a length, as returned by Module1.And and
 * TransferTracker.GetMissing.
 */
namespace SYNEVEL.FileUtility
{
	public class Missing
	{
		public Missing()
		{
		}

		public int Pos;

		public int Len;
	}
}
