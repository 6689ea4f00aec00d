using System;

namespace PlayerControl
{
	/// <summary>
	///    Type of all events processed by this class.
	/// </summary>
	public enum EventTypeBookmark
	{
		/// <summary> 
		///    Nothing next to do. 
		/// </summary>
		None = 0,

		/// <summary>
		///    A set button has been clicked.
		/// </summary>
		Clicked,

		/// <summary>
		///    A new bookmark has to be set at the requested location.
		/// </summary>
		SetBookmark,

		/// <summary>
		///    A bookmark has to be removed at a given location.
		/// </summary>
		RemoveBookmark,

		/// <summary>
		///    A bookmark has to be named.
		/// </summary>
		NameBookmark,

		/// <summary>
		///    Dummy event, not in use.
		/// </summary>
		Last
	}

	/// <summary>
	///    Delegate used for the Bookmark event handler.
	/// </summary>
	public delegate void BookmarkEventHandler (object sender, MyBookmarkEventArgs e);

	/// <summary>
	///    Delegate used for the Bookmark event handler of the player.
	/// </summary>
	public delegate void MyBookmarkEventHandler (object sender, MyBookmarkEventArgs e);

	/// <summary>
	///    Used for any Event of the bookmarks: what is to be done.
	/// </summary>
	public class MyBookmarkEventArgs : EventArgs
	{
		public EventTypeBookmark Event {
			get { return _eventType; }
			set { _eventType = value; }
		}

		public MyBookmarkEventArgs (EventTypeBookmark type)
		{
			_eventType = type;
		}

		private EventTypeBookmark _eventType;
	}
}
