/*
 * Callbacks that a file utility's owner implements, with fixed dispatch ids one to six. They cover
 * sending a packet and being told about folder updates, shares, received file and share lists, and
 * transfer starts.
 */
using System.Runtime.InteropServices;

namespace EvbeVel
{
	public interface IFileUtilOwner
	{
		[DispId(1)]
		int SendData(object a_pClassRoom, object a_pTo, object a_pData, string a_strPacketClass);
		/// <summary>
		/// Each bool here is marshaled as a single byte.
		/// </summary>
		[DispId(2)]
		void OnFolderUpdated (object a_Classroom, object a_Sender, string a_Path, [MarshalAs(UnmanagedType.U1)] bool a_IsShare);
		[DispId(3)]
		void OnFolderShare   (object a_Share, [MarshalAs(UnmanagedType.U1)] bool a_Removed);
		[DispId(4)]
		void OnFileListReceived   (object a_Classroom, object a_Client, string a_Path, object[] a_Files, [MarshalAs(UnmanagedType.U1)] bool a_IsShare);
		[DispId(5)]
		void OnShareListReceived  (object a_Classroom, object a_Client, object [] a_Shares);
		[DispId(6)]
		void OnStartTransfer (object a_Transfer);
	}
}
