/*
 * Declares two internal contracts. IFileTransferHost is the set of operations a FileTransfer2
 * transfer is driven through: handing in raw packets, starting, pausing, continuing, writing
 * blocks at a position, setting status and rate, retrying, requesting missing data, checking the
 * hash, and ending, completing, finishing or failing it, plus a LockObject property.
 * IListenHandler takes a single request to listen on a path.
 */
using SYNEVEL.FileUtility;
using FileShares;

namespace App.FileTransfer
{
	internal interface IFileTransferHost
	{
		void HandlePacket(object a_Classroom, object a_Dest, object a_Sender, byte[] a_Data, int a_DataLen);
		void StartTransfer(FileTransfer2 a_Transfer);
		void RemoveClient(FileTransfer2 a_Transfer, object a_Client);
		void EndTransfer(FileTransfer2 a_Transfer);
		void PauseTransfer(FileTransfer2 a_Transfer);
		void ContinueTransfer(FileTransfer2 a_Transfer);
		void WriteBlock(FileTransfer2 a_Transfer, byte[] a_Data, int a_Length, int a_Position);
		void SetTransferStatus(FileTransfer2 a_Transfer, FileTransferStatus a_Status);
		void CompleteTransfer(FileTransfer2 a_Transfer);
		void FailTransfer(FileTransfer2 a_Transfer);
		void SetMaxRate(FileTransfer2 a_Transfer, int a_Rate);
		void RetryTransfer(FileTransfer2 a_Transfer);
		void RequestMissing(FileTransfer2 a_Transfer);
		void CheckHash(FileTransfer2 a_Transfer);
		void FinishTransfer(FileTransfer2 a_Transfer);
		object LockObject { get; }
	}

	internal interface IListenHandler
	{
		void RequestListen(object a_Classroom, object a_Dest, object a_Receiver, string a_Path);
	}
}
