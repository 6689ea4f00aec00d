/*
 * Serializable chat line from a user, with sender ID, sender name and text, the same fields as
 * ChatMessage but without its type.
 */
using System;

namespace GUIMessages
{
	[Serializable()]
	public class UserMessage
	{
		#region Vars
		
		private int _SenderUniqueID;
		private string _Message;
		private string _SenderName;
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Text and name start empty, not null, and SenderUniqueID defaults to 0.
		/// </summary>
		public UserMessage()
		{
			_Message = "";
			_SenderName = "";
		}
		
		#endregion
		
		#region Properties
		
		public int SenderUniqueID
		{
			get
			{
				return _SenderUniqueID;
			}
			set
			{
				_SenderUniqueID = value;
			}
		}
		
		public string SenderName
		{
			get
			{
				return _SenderName;
			}
			set
			{
				_SenderName = value;
			}
		}
		
		public string Message
		{
			get
			{
				return _Message;
			}
			set
			{
				_Message = value;
			}
		}
		
		#endregion
	}
}
