using NCommon;

using System;
using System.Windows.Forms;

namespace BasicDisplayControl
{
	/// <summary>
	///    Type of Events that can occur in the DisplayBasic control.
	/// </summary>
	public enum EventTypeDisplayBasic
	{
		None = 0,
		NewPosition,
		SeekStart,
		CurrentPositionMoving,
		LeftTabMoved,
		RightTabMoved,
		CurrentPositionLowerRightMouseUp,
		CurrentPositionUpperRightMouseUp
	}

	/// <summary>
	///    Delegate used for the DisplayBasic event handler.
	/// </summary>
	public delegate void DisplayBasicEventHandler (object sender, MyEventArgs e);
}
