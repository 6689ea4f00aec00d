/*
 * Serializable data holder for one chat event: a type that enables, disables or clears the chat or
 * delivers a message, plus the sender's numeric ID, name and text.
 */
using System;

namespace GUIMessages
{
	[Serializable()]
	public class ChatMessage
	{
		public enum ChatMessageType
		{
			Enable,
			Disable,
			Message,
			Clear
		}
		
		#region Vars
		
		private ChatMessageType _Type;
		private int _SenderUniqueID;
		private string _SenderName;
		private string _Message;
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Strings start empty rather than null, while Type defaults to Enable, the first enum
		/// value, and SenderUniqueID to 0.
		/// </summary>
		public ChatMessage()
		{
			_Message = "";
			_SenderName = "";
		}
		
		#endregion
		
		#region Properties
		
		public ChatMessageType Type
		{
			get
			{
				return _Type;
			}
			set
			{
				_Type = value;
			}
		}
		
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
	}
	#endregion
}
