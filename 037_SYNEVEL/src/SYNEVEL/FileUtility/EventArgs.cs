/*
 * Event-data classes that carry transfers, shares, file lists and folder updates to handlers. Each
 * is a plain holder whose constructor copies its arguments into public fields without checks.
 * Fields such as Classroom, Client and Sender are typed object, so handlers must cast them to
 * whatever the raiser passed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.IO;
using Logger;

namespace SYNEVEL.FileUtility
{
	public class TransferUpdatedEventArgs : EventArgs
	{
		public TransferUpdatedEventArgs(IFileTransfer a_Transfer)
		{
			this.Transfer = a_Transfer;
		}

		public IFileTransfer Transfer;
	}

	public class TransferEndedEventArgs : EventArgs
	{
		public TransferEndedEventArgs(IFileTransfer a_Transfer)
		{
			this.Transfer = a_Transfer;
		}

		public IFileTransfer Transfer;
	}

	public class FolderShareEventArgs : EventArgs
	{
		/// <summary>
		/// MarshalAs U1 makes the flag travel as a single byte across interop; managed callers see
		/// an ordinary bool.
		/// </summary>
		public FolderShareEventArgs(IShareItem a_Share, [MarshalAs(UnmanagedType.U1)] bool a_Removed)
		{
			this.Share = a_Share;
			this.Removed = a_Removed;
		}

		public IShareItem Share;

		public bool Removed;
	}

	public class FileListReceivedEventArgs : EventArgs
	{
		public FileListReceivedEventArgs(object a_Classroom, object a_Client, string a_Path, FileInfo[] a_Files, [MarshalAs(UnmanagedType.U1)] bool a_IsShare)
		{
			this.Classroom = a_Classroom;
			this.Client = a_Client;
			this.Path = a_Path;
			// Stores the caller's array reference, so later changes to that array show through
			// this field.
			this.Files = a_Files;
			this.IsShare = a_IsShare;
		}

		public bool IsShare;

		public object Classroom;

		public object Client;

		public string Path;

		public FileInfo[] Files;
	}

	public class ShareListReceivedEventArgs : EventArgs
	{
		public ShareListReceivedEventArgs(object a_Classroom, object a_Destination, object a_Sender, IShareItem[] a_Shares)
		{
			this.Classroom = a_Classroom;
			this.Destination = a_Destination;
			this.Sender = a_Sender;
			this.Shares = a_Shares;
		}

		public object Classroom;

		public object Destination;

		public object Sender;

		public IShareItem[] Shares;
	}

	public class StartTransferEventArgs : EventArgs
	{
		public StartTransferEventArgs(IFileTransfer a_Transfer)
		{
			this.Transfer = a_Transfer;
		}

		public IFileTransfer Transfer;
	}

	public class FolderUpdatedEventArgs : EventArgs
	{
		public FolderUpdatedEventArgs(object a_Classroom, object a_Sender, string a_Path, [MarshalAs(UnmanagedType.U1)] bool a_IsShare)
		{
			this.Classroom = a_Classroom;
			this.Sender = a_Sender;
			this.Path = a_Path;
			this.IsShare = a_IsShare;
		}

		public object Classroom;

		public object Sender;

		public string Path;

		public bool IsShare;
	}
}
