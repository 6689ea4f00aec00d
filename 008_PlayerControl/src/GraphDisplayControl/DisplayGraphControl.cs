using NCommon;

using System;
using System.Windows.Forms;

namespace GraphDisplayControl
{
	/// <summary>
	///    Support of MouseDown, MouseUp and MouseMove events with new delegates. 
	/// </summary>
	public enum EventTypeDisplayGraph
	{
		None = 0,
		Clicked,
		Moving,
		Changed,
		SeekStart,
		CurrentPositionMoving,
		NewPosition
	}

	/// <summary>
	///    Delegate used for the DisplayGraph event handler. 
	/// </summary>
	public delegate void DisplayGraphEventHandler (object sender,MyEventArgs e);
}
