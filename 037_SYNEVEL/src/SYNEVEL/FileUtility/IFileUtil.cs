/*
 * Wraps a FileTransferManager behind a public facade. Calls that start or stop work (sending,
 * getting, aborting by IP, sharing, removing a share) are packed into argument arrays and queued
 * to the thread pool, so they return at once; lookups and listen requests call the manager
 * directly on the caller's thread. In the other direction, the manager's five events are caught by
 * private handlers that re-raise them on this object's own events and then pass the same data to
 * the owner, when there is one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using EvbeVel;
using App.FileTransfer;

namespace SYNEVEL.FileUtility
{
	public class IFileUtil : IFileUtilEvents
	{
		private FileUtilFolderShare m_FolderShare;
		private FileUtilFileListReceived m_FileListReceived;
		private FileUtilShareListReceived m_ShareListReceived;
		private FileUtilStartTransfer m_StartTransfer;
		private FileUtilFolderUpdated m_FolderUpdated;
		private FileTransferManager m_Manager;
		private IFileUtilOwner m_Owner;
		/// <summary>
		/// The same owner goes to the manager and is kept here; it may be null, since each handler
		/// checks it before use.
		/// </summary>
		public IFileUtil(IFileUtilOwner a_Owner)
		{
		  // These explicit nulls match the default state: no subscribers exist until an add
		  // accessor runs.
		  m_FolderShare = null;
		  m_FileListReceived = null;
		  m_ShareListReceived = null;
		  m_StartTransfer = null;
		  m_FolderUpdated = null;
			m_Owner = a_Owner;
			m_Manager = new FileTransferManager(a_Owner);
			// Each manager event is routed to a private On handler below, which re-raises it and
			// then informs the owner.
			m_Manager.eventStartTransfer += new FileUtilStartTransfer(OnStartTransfer);
			m_Manager.eventFileListReceived += new FileUtilFileListReceived(OnFileListReceived);
			m_Manager.eventShareListReceived += new FileUtilShareListReceived(OnShareListReceived);
			m_Manager.eventFolderShare += new FileUtilFolderShare(OnFolderShare);
			m_Manager.eventFolderUpdated += new FileUtilFolderUpdated(OnFolderUpdated);
		}

		/// <summary>
		/// Closes connection
		/// </summary>
		public void Close()
		{
			// Shutdown is the only teardown in this class; Dispose does not call it.
			m_Manager.Shutdown();
		}

		/// <summary>
		/// Pass data through FileUtil
		/// </summary>
		public void PassData(object a_Classroom, object a_Dest, object a_Sender, object a_Data)
		{
			// Runs synchronously on the caller's thread, unlike the queued operations below.
			m_Manager.PassData(a_Classroom, a_Dest, a_Sender, a_Data);
		}

		/// <summary>
		/// Send file
		/// </summary>
		public void Send(object a_Classroom, object a_Dest, string a_RemotePath, string a_File, string a_IP, object a_Tag)
		{
			// The values are passed positionally, so their order in the array must match the
			// parameters of SendFile.
			object[] args = new object[6];
			args[0] = a_Classroom;
			args[1] = a_Dest;
			args[2] = a_RemotePath;
			args[3] = a_File;
			args[4] = a_IP;
			args[5] = a_Tag;
			DelegateArgs item = new DelegateArgs(new FileTransferManager.StartTransferHandler(m_Manager.SendFile), args);
			// Queued work runs on a pool thread after this returns, and separate queued calls may
			// run concurrently or in any order, so a Share followed by RemoveShare is not
			// guaranteed to execute in that order.
			ThreadPool.QueueUserWorkItem(new WaitCallback(DelegateArgs.InvokeSafely), item);
		}

		/// <summary>
		/// Get file
		/// </summary>
		public void Get(object a_Classroom, object a_Dest, string a_RemotePath, string a_File, string a_IP, object a_Tag)
		{
			object[] args = new object[6];
			args[0] = a_Classroom;
			args[1] = a_Dest;
			args[2] = a_RemotePath;
			args[3] = a_File;
			args[4] = a_IP;
			args[5] = a_Tag;
			// Same packing as Send, but bound to GetFile through the StartTransferCallback
			// delegate type.
			DelegateArgs item = new DelegateArgs(new FileTransferManager.StartTransferCallback(m_Manager.GetFile), args);
			ThreadPool.QueueUserWorkItem(new WaitCallback(DelegateArgs.InvokeSafely), item);
		}

		/// <summary>
		/// Abort transfer
		/// </summary>
		public void AbortTransfer(string a_IP)
		{
			object[] args = new object[1];
			args[0] = a_IP;
			// The abort takes effect only when a pool thread runs AbortTransfersForIp, so a
			// transfer may still progress after this returns.
			DelegateArgs item = new DelegateArgs(new FileTransferManager.ListenerIpHandler(m_Manager.AbortTransfersForIp), args);
			ThreadPool.QueueUserWorkItem(new WaitCallback(DelegateArgs.InvokeSafely), item);
		}

		/// <summary>
		/// Share path
		/// </summary>
		public void Share(object a_Classroom, object a_Dest, string a_Path, string a_Name, int a_AccessRights)
		{
			object[] args = new object[5];
			args[0] = a_Classroom;
			args[1] = a_Dest;
			args[2] = a_Path;
			args[3] = a_Name;
			// The int is boxed into the object array and passed positionally to Share.
			args[4] = a_AccessRights;
			DelegateArgs item = new DelegateArgs(new FileTransferManager.AccessRightsHandler(m_Manager.Share), args);
			ThreadPool.QueueUserWorkItem(new WaitCallback(DelegateArgs.InvokeSafely), item);
		}

		/// <summary>
		/// Remove share
		/// </summary>
		public void RemoveShare(object a_Classroom, object a_Dest, string a_Name)
		{
			object[] args = new object[3];
			args[0] = a_Classroom;
			args[1] = a_Dest;
			args[2] = a_Name;
			DelegateArgs item = new DelegateArgs(new FileTransferManager.ShareNameHandler(m_Manager.RemoveShare), args);
			ThreadPool.QueueUserWorkItem(new WaitCallback(DelegateArgs.InvokeSafely), item);
		}

		/// <summary>
		/// Get local shared folder
		/// </summary>
		public IShareItem GetLocalShare(object a_Classroom, object a_Dest, string a_Path)
		{
			// Returns the manager's result directly; this lookup is synchronous, unlike Share.
			return m_Manager.FindShare(a_Classroom, a_Dest, a_Path);
		}

		/// <summary>
		/// Request shared folder on remote client
		/// </summary>
		public void GetShareList(object a_Classroom, object a_Dest)
		{
			// Calls the manager on the caller's thread and returns nothing, so any result can only
			// come back through an event.
			m_Manager.SendShareListRequest(a_Classroom, a_Dest);
		}

		/// <summary>
		/// Request remote shared files
		/// </summary>
		public void GetShareFileList(object a_Classroom, object a_Dest, string a_Path)
		{
			m_Manager.SendFileListRequest(a_Classroom, a_Dest, a_Path);
		}

		/// <summary>
		/// WatchFolder and RemoveWatchFolder take the same three arguments and call the manager
		/// synchronously, so watching starts or stops on the caller's thread.
		/// </summary>
		public void WatchFolder(object a_Classroom, object a_Dest, string a_Path)
		{
			m_Manager.StartListeningFolder(a_Classroom, a_Dest, a_Path);
		}

		public void RemoveWatchFolder(object a_Classroom, object a_Dest, string a_Path)
		{
			m_Manager.StopListeningFolder(a_Classroom, a_Dest, a_Path);
		}

		/// <summary>
		/// Listen for changes in remote directory
		/// </summary>
		public void ListenFolder(object a_Classroom, object a_Dest, object a_Listener, string a_RemotePath)
		{
			// Passes a separate listener object, unlike WatchFolder, which only takes classroom,
			// destination and path.
			m_Manager.ListenFolderFor(a_Classroom, a_Dest, a_Listener, a_RemotePath);
		}

		/// <summary>
		/// Remove listener
		/// </summary>
		public void RemoveListenFolder(object a_Classroom, object a_Dest, object a_Listener, string a_RemotePath)
		{
			m_Manager.StopListeningFolderFor(a_Classroom, a_Dest, a_Listener, a_RemotePath);
		}

		/// <summary>
		/// Receives FolderUpdatedEventArgs from the transfer manager
		/// </summary>
		private void OnFolderUpdated(FolderUpdatedEventArgs a_Args)
		{
			// Subscribers on this object are notified before the owner; if a subscriber throws,
			// the owner call is skipped.
			if(m_FolderUpdated != null)
				raise_eventFolderUpdated(a_Args);
			if (m_Owner != null)
				m_Owner.OnFolderUpdated(a_Args.Classroom,
						a_Args.Sender,
						a_Args.Path,
						a_Args.IsShare);
		}

		/// <summary>
		/// Receives FolderShareEventArgs from the transfer manager
		/// </summary>
		private void OnFolderShare(FolderShareEventArgs a_Args)
		{
			if(m_FolderShare != null)
				raise_eventFolderShare(a_Args);
			if (m_Owner != null)
				m_Owner.OnFolderShare(a_Args.Share, a_Args.Removed);
		}

		/// <summary>
		/// Receives FileListReceivedEventArgs from the transfer manager
		/// </summary>
		private void OnFileListReceived(FileListReceivedEventArgs a_Args)
		{
			if(m_FileListReceived != null)
				raise_eventFileListReceived(a_Args);
			if (m_Owner != null)
				m_Owner.OnFileListReceived(a_Args.Classroom,
						a_Args.Client,
						a_Args.Path,
						a_Args.Files,
						a_Args.IsShare);
		}

		/// <summary>
		/// Receives ShareListReceivedEventArgs from the transfer manager
		/// </summary>
		private void OnShareListReceived(ShareListReceivedEventArgs a_Args)
		{
			// Skipped when nobody has subscribed, though the owner is still told.
			if(m_ShareListReceived != null)
				raise_eventShareListReceived(a_Args);
			if (m_Owner != null)
				m_Owner.OnShareListReceived(a_Args.Classroom,
						a_Args.Sender,
						a_Args.Shares);
		}

		/// <summary>
		/// Receives StartTransferEventArgs from the transfer manager
		/// </summary>
		private void OnStartTransfer(StartTransferEventArgs a_Args)
		{
			if(m_StartTransfer != null)
				raise_eventStartTransfer(a_Args);
			if (m_Owner != null)
				m_Owner.OnStartTransfer(a_Args.Transfer);
		}

		/// <summary>
		/// The Synchronized accessors lock the instance, so concurrent add and remove calls do not
		/// lose handlers while the delegate is combined.
		/// </summary>
		public virtual event FileUtilFolderShare eventFolderShare {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_FolderShare = (FileUtilFolderShare) System.Delegate.Combine(m_FolderShare, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_FolderShare = (FileUtilFolderShare) System.Delegate.Remove(m_FolderShare, value);
			}
		}

		[SpecialName]
		protected virtual void raise_eventFolderShare(FolderShareEventArgs a_Args) {
			// Copying to a local first means a handler removed on another thread between the check
			// and the call cannot leave a null reference to invoke.
			FileUtilFolderShare handler = this.m_FolderShare;
			if (handler != null) {
				handler(a_Args);
			}
		}

		/// <summary>
		/// Same locking and copy-before-invoke pattern as eventFolderShare.
		/// </summary>
		public virtual event FileUtilFileListReceived eventFileListReceived {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_FileListReceived = (FileUtilFileListReceived) System.Delegate.Combine(m_FileListReceived, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_FileListReceived = (FileUtilFileListReceived) System.Delegate.Remove(m_FileListReceived, value);
			}
		}

		[SpecialName]
		protected virtual void raise_eventFileListReceived(FileListReceivedEventArgs a_Args) {
			FileUtilFileListReceived handler = this.m_FileListReceived;
			if (handler != null) {
				handler(a_Args);
			}
		}

		public virtual event FileUtilShareListReceived eventShareListReceived {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_ShareListReceived = (FileUtilShareListReceived) System.Delegate.Combine(m_ShareListReceived, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_ShareListReceived = (FileUtilShareListReceived) System.Delegate.Remove(m_ShareListReceived, value);
			}
		}

		[SpecialName]
		protected virtual void raise_eventShareListReceived(ShareListReceivedEventArgs a_Args) {
			FileUtilShareListReceived handler = this.m_ShareListReceived;
			if (handler != null) {
				handler(a_Args);
			}
		}

		public virtual event FileUtilStartTransfer eventStartTransfer {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_StartTransfer = (FileUtilStartTransfer) System.Delegate.Combine(m_StartTransfer, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_StartTransfer = (FileUtilStartTransfer) System.Delegate.Remove(m_StartTransfer, value);
			}
		}

		[SpecialName]
		protected virtual void raise_eventStartTransfer(StartTransferEventArgs a_Args) {
			FileUtilStartTransfer handler = this.m_StartTransfer;
			if (handler != null) {
				handler(a_Args);
			}
		}

		public virtual event FileUtilFolderUpdated eventFolderUpdated {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_FolderUpdated = (FileUtilFolderUpdated) System.Delegate.Combine(m_FolderUpdated, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_FolderUpdated = (FileUtilFolderUpdated) System.Delegate.Remove(m_FolderUpdated, value);
			}
		}

		[SpecialName]
		protected virtual void raise_eventFolderUpdated(FolderUpdatedEventArgs a_Args) {
			FileUtilFolderUpdated handler = this.m_FolderUpdated;
			if (handler != null) {
				handler(a_Args);
			}
		}

		/// <summary>
		/// Only suppresses finalization; it does not shut down the manager, so Close is still
		/// needed.
		/// </summary>
		public void Dispose() {
		  GC.SuppressFinalize(this);
		}
	}
}
