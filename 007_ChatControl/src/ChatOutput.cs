using System;
using System.Windows.Forms;

namespace ChatControl
{
	public delegate void MyChatEventHandler(object sender, MyEventArgs e);
	//-------------------------

	public class MyEventArgs : EventArgs
	{
		private EventTypeChat event_;
		public MyEventArgs(EventTypeChat type)
		{
			event_ = type;
		}
		public EventTypeChat Event
		{
			get {return event_;}
			set {event_ = value;}
		}
	}
	public enum ChatProperty
	{
		Text,
		LinkClicked
	}
	public enum ChatCommandType
	{
		Show,
		Hide,
		Enable,
		Disable,
		FocusToInput,
		ChatMode,
		SetLED_ON_Icon,
		SetLED_OFF_Icon,
		SetPhoneIcon,
		SetMicIcon,
		SetMuteMicIcon,
		SetRequestMicIcon,
		SetConference,
		SetMyUser
	}
	public enum ChatMode
	{
		NormalChat,
		RoundTable
	}
}
