namespace SYNEVEL.FileUtility.Commands
{	
	#region Transfer protocol definitions
	internal enum PacketCommand
	{
	  New = 0,
	  Abort = 1,
	  Pause = 2,
	  Continue = 3,
	  Data = 4,
	  Error = 5,
    /// <summary>
    /// List of available shared files
    /// </summary>
	  ShareList = 6,
    /// <summary>
    /// List of files in a shared folder
    /// </summary>
	  ShareFileList = 7,
	  Missing = 8,
	  Sending_Done = 9,
	  Status = 10,
	  KeepAlive = 11,
    /// <summary>
    /// Listen to changes in a folder
    /// </summary>
	  ListenFolder = 12,
    /// <summary>
    /// Remove listener
    /// </summary>
	  RemoveListenFolder = 13,
    /// <summary>
    /// Folder updated
    /// </summary>
	  FolderUpdated = 14,
    /// <summary>
    /// Specify current transfertype (unicast, multicast)
    /// </summary>
	  TransferMethod = 15,
    /// <summary>
    /// Max Transfer rate
    /// </summary>
	  MaxTransferRate = 16,
	}
  #endregion
}
