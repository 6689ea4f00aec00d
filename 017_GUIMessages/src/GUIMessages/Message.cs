/*
 * Serializable general-purpose message: a MessageTypes tag plus one string, one integer and one
 * boolean payload slot, with nothing tying a payload slot to a type.
 */
using System;

namespace GUIMessages
{
	[Serializable()]
	public class Message
	{
		public enum MessageTypes
		{
			NameRequest,
			PositionRequest,
			NameAndPositionRequest,
			
			APTestIDRequest,
			APTestIDRetval,
			LDAP_Username
		}
		
		#region Vars
		
		private MessageTypes _Type;
		private string _MessageString;
		private int _MessageInteger;
		private bool _MessageBoolean;
		
		#endregion
		
		/// <summary>
		/// Nothing is set here, so MessageString stays null, MessageInteger 0, MessageBoolean false
		/// and Type NameRequest, the first enum value.
		/// </summary>
		public Message()
		{
		}
		
		#region Properties
		
		public MessageTypes Type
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
		
		public string MessageString
		{
			get
			{
				return _MessageString;
			}
			set
			{
				_MessageString = value;
			}
		}		
		
		public int MessageInteger
		{
			get
			{
				return _MessageInteger;
			}
			set
			{
				_MessageInteger = value;
			}
		}
		
		public bool MessageBoolean
		{
			get
			{
				return _MessageBoolean;
			}
			set
			{
				_MessageBoolean = value;
			}
		}
		
		#endregion
	}
}
