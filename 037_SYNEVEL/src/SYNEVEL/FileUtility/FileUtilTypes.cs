/*
 * Defines the public vocabulary of the file utility: one-argument event delegates, the error,
 * phase, status and direction enums, and interfaces for a transfer, its events, the utility's
 * events, a share entry and a receiver.
 */
using System;
using System.Collections;
using System.IO;

namespace SYNEVEL.FileUtility
{
	/// <summary>
	/// Each delegate carries a single event-args object, so event data is read from the args type
	/// rather than from separate parameters.
	/// </summary>
	public delegate void FileTransferEnded(TransferEndedEventArgs a_Args);
	public delegate void FileTransferUpdated(TransferUpdatedEventArgs a_Args);
	public delegate void FileUtilFileListReceived(FileListReceivedEventArgs a_Args);
	public delegate void FileUtilFolderShare(FolderShareEventArgs a_Args);
	public delegate void FileUtilFolderUpdated(FolderUpdatedEventArgs a_Args);
	public delegate void FileUtilShareListReceived(ShareListReceivedEventArgs a_Args);
	public delegate void FileUtilStartTransfer(StartTransferEventArgs a_Args);

	/// <summary>
	/// OK is 0, so a default-initialized error value reads as no error.
	/// </summary>
	public enum FileTransferError
	{
		OK = 0,
		FileNotFound = 1,
		PathNotShared = 2,
		NoReceivers = 3,
		TooManyLostPackets = 4,
		StreamOpenFailed = 5,
		StreamNotSet = 6,
		TransferCorrupted = 7,
		SocketReadFailed = 8,
		AllReceiversAborted = 9,
		SocketOpenFailed = 10,
	}

	public enum FileTransferPhase
	{
		None = 0,
		CollectClients = 1,
		CollectMissing = 2,
		Send = 3,
	}

	/// <summary>
	/// Paused is 0, so an unassigned status reads as Paused; ReceiverInfo sets Waiting itself in
	/// its constructor.
	/// </summary>
	public enum FileTransferStatus
	{
		Paused = 0,
		Waiting = 1,
		Aborted = 2,
		Sending = 3,
		Receiving = 4,
		Completed = 5,
		Waiting_Complete = 6,
		Repairing = 7,
		Checking_Hash = 8,
	}

	public enum FileTransferType
	{
		Send = 0,
		Receive = 1,
	}

	public interface IFileTransferEvents
	{
		event FileTransferUpdated eventTransferUpdated;
		event FileTransferEnded eventTransferEnded;
	}

	/// <summary>
	/// Combines the transfer description with its two events and IDisposable; SaveTo, MaxRate,
	/// Timeout, UseTimeout and Parity are the only settable members.
	/// </summary>
	public interface IFileTransfer : IFileTransferEvents, IDisposable
	{
		object Classroom { get; }
		object Destination { get; }
		object Sender { get; }
		object Tag { get; }
		FileTransferStatus Status { get; }
		FileTransferError Error { get; }
		string Filename { get; }
		int Length { get; }
		int PacketSize { get; }
		FileTransferType Type { get; }
		FileStream SaveTo { get; set; }
		int MaxRate { get; set; }
		double BytesPerSec { get; }
		int Timeout { get; set; }
		bool UseTimeout { get; set; }
		string IP { get; }
		bool UseMulticast { get; }
		int Port { get; }
		int Parity { get; set; }
		string FullFilename { get; }
		int ProcessedBytes { get; }
		ArrayList Receivers { get; }
		void Abort();
		void Pause();
		void Continue();
	}

	public interface IFileUtilEvents
	{
		event FileUtilFolderShare eventFolderShare;
		event FileUtilFileListReceived eventFileListReceived;
		event FileUtilShareListReceived eventShareListReceived;
		event FileUtilStartTransfer eventStartTransfer;
		event FileUtilFolderUpdated eventFolderUpdated;
	}

	public interface IShareItem
	{
		string Path { get; }
		string Name { get; }
		int AccessRights { get; }
	}

	/// <summary>
	/// Read-only view of a receiver; ReceiverInfo implements it and keeps its setters outside this
	/// interface.
	/// </summary>
	public interface ITransferReceiver
	{
		object Client { get; }
		FileTransferStatus Status { get; }
		FileTransferError Error { get; }
	}
}
