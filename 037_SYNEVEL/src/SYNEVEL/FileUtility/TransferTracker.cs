using System.Collections;

namespace SYNEVEL.FileUtility
{
	public partial class TransferTracker
	{
		public TransferTracker(int a_Length)
		{
			this.m_Length = a_Length;
			this.m_Ranges = new SortedList();
		}

		public ArrayList GetMissing()
		{
			return this.GetMissing(0, this.m_Length);
		}

		private int m_Length;

		private SortedList m_Ranges;
	}
}
