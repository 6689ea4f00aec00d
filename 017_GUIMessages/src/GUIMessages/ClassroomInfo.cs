/*
 * Serializable holder for a classroom name, which starts as an empty string rather than null.
 */
using System;

namespace GUIMessages
{
	[Serializable()]
	public class ClassroomInfo
	{
		private string _ClassroomName;

		public ClassroomInfo()
		{
			_ClassroomName = "";
		}
		
		public string ClassroomName
		{
			get
			{
				return _ClassroomName;
			}
			set
			{
				_ClassroomName = value;
			}
		}
	}
}
