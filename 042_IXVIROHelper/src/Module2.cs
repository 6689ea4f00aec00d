/*
 * Declares the callback signatures for received packets and for process start and exit notices.
 */
#region using

using System.Windows.Forms;

#endregion
#region namespace

namespace IXVIRO.Helper
{
#endregion namespace

	public delegate void OnPacketReceived( PacketEventArgs a_Args );
	public delegate void OnProcessStarted( ProcessEventArgs a_Args );
	public delegate void OnProcessExited( ProcessEventArgs a_Args );

}
