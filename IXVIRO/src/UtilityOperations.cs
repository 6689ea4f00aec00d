using System.Collections.Generic;
using IXVIRO.Enums;
using IXVIRO.Events;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;
using SYNEVEL;

namespace IXVIRO
{
	/// <summary>
	/// The file operations: 003's file utility, which reaches the destination's machine itself.
	/// </summary>
	internal class FileOperations : IFileOperations
	{
		private StateManager m_Manager;

		internal FileOperations(StateManager a_Manager)
		{
			m_Manager = a_Manager;
		}

		private SYNEVELMultimediaClient Client
		{
			get { return m_Manager.MultimediaClient; }
		}

		// No part reads the file events; 003 raises them (m_eFileUtil*).
		public IFileEvents Events
		{
			get { return null; }
		}

		// The multicast group a file sent to a classroom or a session reaches all its users on (037's multicast path).
		private const string FileGroup = "239.255.61.31";

		/// <summary>
		/// Sends a_File into the share a_RemotePath of the destination's users: a user's machine connects to this
		/// machine's address, a classroom's or a session's users receive it on the file group.
		/// </summary>
		public void Send(IClassRoom a_Classroom, IItem a_Dest, string a_File, string a_RemotePath, object a_Tag)
		{
			Client.SendFile(a_Classroom, a_Dest, a_RemotePath, a_File, a_Dest is IUser ? m_Manager.Address : FileGroup, a_Tag);
		}

		public void Get(IClassRoom a_Classroom, IItem a_Dest, string a_File, string a_RemotePath, object a_Tag)
		{
			Client.GetFile(a_Classroom, a_Dest, a_RemotePath, a_File, m_Manager.Address, a_Tag);
		}

		public void Share(IClassRoom a_Classroom, IItem a_Dest, string a_Path, string a_Name, int a_AccessRights)
		{
			Client.Share(a_Classroom, a_Dest, a_Path, a_Name, a_AccessRights);
		}

		public void RemoveShare(IClassRoom a_Classroom, IItem a_Dest, string a_Name)
		{
			Client.RemoveShare(a_Classroom, a_Dest, a_Name);
		}

		public void ListShares(IClassRoom a_Classroom, IItem a_Dest)
		{
			Client.ListShares(a_Classroom, a_Dest);
		}

		public void ListShareFiles(IClassRoom a_Classroom, IItem a_Dest, string a_Name)
		{
			Client.ListShareFiles(a_Classroom, a_Dest, a_Name);
		}

		// 003's share (IShareItem) is no IFileShareItem, whose members come with no caller.
		public IFileShareItem GetLocalShare(IClassRoom a_Classroom, IItem a_Dest, string a_Name)
		{
			return null;
		}

		public void WatchFolder(IClassRoom a_Classroom, IItem a_Dest, string a_Path)
		{
			Client.WatchFolder(a_Classroom, a_Dest, a_Path);
		}

		public void RemoveWatchFolder(IClassRoom a_Classroom, IItem a_Dest, string a_Path)
		{
			Client.RemoveWatchFolder(a_Classroom, a_Dest, a_Path);
		}

		public void ListenFolder(IClassRoom a_Classroom, IItem a_Dest, string a_RemotePath)
		{
			Client.ListenFolder(a_Classroom, a_Dest, m_Manager.Me, a_RemotePath);
		}

		public void RemoveListenFolder(IClassRoom a_Classroom, IItem a_Dest, string a_RemotePath)
		{
			Client.RemoveListenFolder(a_Classroom, a_Dest, m_Manager.Me, a_RemotePath);
		}
	}

	/// <summary>
	/// The workstation operations: documents open and close on the destination's machines (003's document opener).
	/// </summary>
	internal class WorkstationOperations : IWorkstationOperations
	{
		private StateManager m_Manager;

		internal WorkstationOperations(StateManager a_Manager)
		{
			m_Manager = a_Manager;
		}

		// No part reads the workstation events; 003 raises them (m_eDocumentClosed, ...).
		public IWorkstationEvents Events
		{
			get { return null; }
		}

		private static Dictionary<string, string> Properties(IPropertyBag a_pProperties)
		{
			Dictionary<string, string> properties = new Dictionary<string, string>();
			if (a_pProperties != null)
			{
				foreach (KeyValuePair<string, object> property in ((PropertyBag)a_pProperties).Properties)
					properties[property.Key] = property.Value == null ? null : property.Value.ToString();
			}
			return properties;
		}

		public bool OpenDocument(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strName, IPropertyBag a_pProperties)
		{
			return m_Manager.Call(a_pClassRoom, a_pDestination, "OpenDocument", a_strName, Properties(a_pProperties));
		}

		public bool CloseDocument(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strName, IPropertyBag a_pProperties)
		{
			return m_Manager.Call(a_pClassRoom, a_pDestination, "CloseDocument", a_strName, Properties(a_pProperties));
		}

		// No part calls the operations below; the workstation utility stands in for Windows' own (stubs/Workstation).
		public bool ExecuteProgram(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strName, IPropertyBag a_pProperties) { return false; }
		public bool EndProgram(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strName, IPropertyBag a_pProperties) { return false; }
		public bool OpenFile(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strName, FileOpenType a_OpenType) { return false; }
		public bool CloseFile(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strName, FileOpenType a_OpenType) { return false; }
		public bool Handout(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strName) { return false; }
		public bool RemoveHandout(IClassRoom a_pClassRoom, IItem a_pDestination, string a_strName) { return false; }
		public bool LockScreen(IClassRoom a_pClassRoom, IItem a_pDestination) { return false; }
		public bool UnlockScreen(IClassRoom a_pClassRoom, IItem a_pDestination) { return false; }
		public bool LockKeyboard(IClassRoom a_pClassRoom, IItem a_pDestination) { return false; }
		public bool UnlockKeyboard(IClassRoom a_pClassRoom, IItem a_pDestination) { return false; }
		public bool LockMouse(IClassRoom a_pClassRoom, IItem a_pDestination) { return false; }
		public bool UnlockMouse(IClassRoom a_pClassRoom, IItem a_pDestination) { return false; }
		public bool LockKeyboard() { return false; }
		public bool UnlockKeyboard() { return false; }
		public bool LockMouse() { return false; }
		public bool UnlockMouse() { return false; }
		public bool LockScreen() { return false; }
		public bool UnlockScreen() { return false; }
		public bool Shutdown(IClassRoom a_pClassRoom, IItem a_pDestination, bool a_bAllowSave) { return false; }
		public bool LogOff(IClassRoom a_pClassRoom, IItem a_pDestination, bool a_bAllowSave) { return false; }
		public bool Reboot(IClassRoom a_pClassRoom, IItem a_pDestination, bool a_bAllowSave) { return false; }
		public bool ExecuteShutdownCommand(IClassRoom a_pClassRoom, IItem a_pDestination, IPropertyBag a_pProperties) { return false; }
		public bool ExecuteLockCommand(IPropertyBag a_pProperties) { return false; }
		public bool GetOpenApplications(IClassRoom a_pClassroom, IItem a_pDestination) { return false; }
	}
}
