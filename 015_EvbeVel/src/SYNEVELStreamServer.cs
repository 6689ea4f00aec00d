/*
 * Serializable description of a stream server with its sources, files and streams, shown and
 * sorted by name.
 */
using System;

namespace EvbeVel
{
	[Serializable]
	public partial class SYNEVELStreamServer : IComparable
	{
		#region Data-fields
		public string name;
		public bool isAlive;
		public string[] availableSources;
		public SYNEVELStreamFileList files;
		public SYNEVELStreamStatusList streams;
		#endregion

		//Methods
		#region Misc functions
		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Compares names ordinally; a non-server argument compares as a null name, which sorts
		/// first.
		/// </summary>
		public int CompareTo(object obj)
		{
			return string.Compare(name, (obj as SYNEVELStreamServer)?.name, StringComparison.Ordinal);
		}
		#endregion
	}
}
