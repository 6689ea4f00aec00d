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

		/// <summary>
		/// Records the range [a_Pos, a_Pos + a_Len); a range at the same position keeps the longer length.
		/// </summary>
		public void Add(int a_Pos, int a_Len)
		{
			lock (this)
			{
				int index = this.m_Ranges.IndexOfKey(a_Pos);
				if (index == -1)
				{
					this.m_Ranges.Add(a_Pos, a_Len);
				}
				else if ((int)this.m_Ranges.GetByIndex(index) < a_Len)
				{
					this.m_Ranges.SetByIndex(index, a_Len);
				}
			}
		}

		/// <summary>
		/// Joins overlapping and adjacent ranges.
		/// </summary>
		public void Sort()
		{
			lock (this)
			{
				SortedList merged = new SortedList();
				int pos = -1;
				int end = -1;
				foreach (DictionaryEntry range in this.m_Ranges)
				{
					int start = (int)range.Key;
					int stop = start + (int)range.Value;
					if (pos != -1 && start <= end)
					{
						end = System.Math.Max(end, stop);
						continue;
					}
					if (pos != -1)
					{
						merged.Add(pos, end - pos);
					}
					pos = start;
					end = stop;
				}
				if (pos != -1)
				{
					merged.Add(pos, end - pos);
				}
				this.m_Ranges = merged;
			}
		}

		/// <summary>
		/// The pieces of [a_Pos, a_Pos + a_Len) that no recorded range covers, as Missing items.
		/// </summary>
		public ArrayList GetMissing(int a_Pos, int a_Len)
		{
			ArrayList missing = new ArrayList();
			lock (this)
			{
				this.Sort();
				int pos = a_Pos;
				foreach (DictionaryEntry range in this.m_Ranges)
				{
					int start = (int)range.Key;
					if (start > pos)
					{
						Missing piece = Module1.And(pos, start - pos, a_Pos, a_Len);
						if (piece != null)
						{
							missing.Add(piece);
						}
					}
					pos = System.Math.Max(pos, start + (int)range.Value);
				}
				if (pos < a_Pos + a_Len)
				{
					Missing piece = new Missing();
					piece.Pos = pos;
					piece.Len = a_Pos + a_Len - pos;
					missing.Add(piece);
				}
			}
			return missing;
		}

		private int m_Length;

		private SortedList m_Ranges;
	}
}
