/*
 * Declares file transfer, file sharing and folder-watching operations addressed to a destination
 * item in a classroom. Every method returns void except GetLocalShare, which returns an
 * IFileShareItem, so the other calls hand back no result themselves; IFileEvents is exposed
 * through Events. Several operations come in add and remove pairs: Share and RemoveShare,
 * WatchFolder and RemoveWatchFolder, ListenFolder and RemoveListenFolder.
 */
namespace IXVIRO.OperationInterfaces
{
	public interface IFileOperations
	{
		IXVIRO.Events.IFileEvents	Events			{ get; }
        /// <summary>
        /// Send and Get both carry an arbitrary a_Tag object alongside the file name and remote
        /// path.
        /// </summary>
        void									Send(IXVIRO.Objects.IClassRoom a_Classroom,
													IXVIRO.Objects.IItem	a_Dest,
													string a_File,
													string a_RemotePath,
													object a_Tag);

		void									Get(IXVIRO.Objects.IClassRoom a_Classroom,
													IXVIRO.Objects.IItem	a_Dest,
													string a_File,
													string a_RemotePath,
													object a_Tag);

		/// <summary>
		/// a_AccessRights is a plain int, and this interface places no limit on its values.
		/// </summary>
		void									Share(IXVIRO.Objects.IClassRoom a_Classroom,
													IXVIRO.Objects.IItem			a_Dest,
													string						a_Path,
													string						a_Name,
													int							a_AccessRights);
		
		void									RemoveShare(IXVIRO.Objects.IClassRoom a_Classroom,
															IXVIRO.Objects.IItem			a_Dest,
															string						a_Name);

		void									ListShares(IXVIRO.Objects.IClassRoom a_Classroom,
															IXVIRO.Objects.IItem			a_Dest);

		void									ListShareFiles(IXVIRO.Objects.IClassRoom a_Classroom,
															IXVIRO.Objects.IItem			a_Dest,
															string						a_Name);

		IXVIRO.Events.IFileShareItem				GetLocalShare(IXVIRO.Objects.IClassRoom a_Classroom,
																IXVIRO.Objects.IItem			a_Dest,
																string						a_Name);
		void									WatchFolder(IXVIRO.Objects.IClassRoom a_Classroom,
																IXVIRO.Objects.IItem			a_Dest,
																string						a_Path);
		void									RemoveWatchFolder(IXVIRO.Objects.IClassRoom a_Classroom,
																IXVIRO.Objects.IItem			a_Dest,
																string						a_Path);
		void									ListenFolder(IXVIRO.Objects.IClassRoom a_Classroom,
																IXVIRO.Objects.IItem			a_Dest,
																string						a_RemotePath);

		void									RemoveListenFolder(IXVIRO.Objects.IClassRoom a_Classroom,
																IXVIRO.Objects.IItem			a_Dest,
																string						a_RemotePath);

	}
}
