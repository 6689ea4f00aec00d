using System.Runtime.InteropServices;


namespace EvbeVel
{
	/// <summary>
	/// IWhiteboardOwner owner interface.
	/// </summary>
	public interface IWhiteboardOwner
	{
		/// <summary>
		/// <para>Send the data to the client.</para>
		/// </summary>
		/// <param name="a_pClassRoom">The textual ID or a handle to the classroom.</param>
		/// <param name="a_pTo">The destination client.</param>
		/// <param name="a_pData">The data buffer to be sent.</param>
		/// <param name="a_strPacketClass">The packet class.</param>
		[DispId(1)]
		int SendData(object a_pClassRoom, object a_pTo, object a_pData, string a_strPacketClass);
		int SendData(object a_pClassRoom, object a_pTo, object a_pData, PacketClass a_PacketClass);
		[DispId(2)]
		int OnClosed(object a_pClassRoom, object a_pSession);

	}
}
