/*
 * Carries an EventTypeChat value inside EventArgs, telling handlers which chat action happened.
 */
using System;
using System.Windows.Forms;

namespace ChatControl
{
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
			// Writable, so the type can change after construction.
			set {event_ = value;}
		}
	}
}
