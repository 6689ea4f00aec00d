using EvbeVel;
using IXVIRO.Enums;
using IXVIRO.Events;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;

namespace IXVIRO
{
	/// <summary>
	/// The state manager's common operations: classrooms, sessions, states and objects.
	/// </summary>
	internal class CommonOperations : ICommonOperations
	{
		private StateManager m_Manager;
		private CommonEvents m_Events = new CommonEvents();

		internal CommonOperations(StateManager a_Manager)
		{
			m_Manager = a_Manager;
		}

		internal CommonEvents CommonEvents
		{
			get { return m_Events; }
		}

		public ICommonEvents Events
		{
			get { return m_Events; }
		}

		// No part reads the user property bag.
		public ISTMUserPropertyBag UserPropertyBag
		{
			get { return null; }
		}

		public bool JoinClassRoom(string a_strClassRoom, IPropertyBag a_pUserProperties)
		{
			return m_Manager.Join(a_strClassRoom, (PropertyBag)a_pUserProperties);
		}

		public bool LeaveClassRoom(IClassRoom a_pClassRoom)
		{
			return m_Manager.Leave(a_pClassRoom);
		}

		public bool RemoveUser(IClassRoom a_pClassRoom, IItem a_pDestination)
		{
			return m_Manager.Request(PacketKind.Leave, a_pClassRoom, a_pDestination, null, null);
		}

		public bool CreateSession(IClassRoom a_pClassRoom, string a_strSession, SessionType a_Type)
		{
			return m_Manager.Request(PacketKind.CreateSession, a_pClassRoom, null, new Session(a_strSession), null);
		}

		public bool DeleteSession(IClassRoom a_pClassRoom, ISession a_pSession)
		{
			return m_Manager.Request(PacketKind.DeleteSession, a_pClassRoom, null, a_pSession, null);
		}

		public bool AddUserToSession(IClassRoom a_pClassRoom, ISession a_pSession, IUser a_pUser)
		{
			return m_Manager.Request(PacketKind.AddUserToSession, a_pClassRoom, a_pUser, a_pSession, null);
		}

		public bool RemoveUserFromSession(IClassRoom a_pClassRoom, ISession a_pSession, IUser a_pUser)
		{
			return m_Manager.Request(PacketKind.RemoveUserFromSession, a_pClassRoom, a_pUser, a_pSession, null);
		}

		public bool SetState(IClassRoom a_pClassRoom, IItem a_pDestination, IPropertyBag a_pProperties)
		{
			return m_Manager.Request(PacketKind.SetState, a_pClassRoom, a_pDestination, null, (PropertyBag)a_pProperties);
		}

		public bool RemoveState(IClassRoom a_pClassRoom, IItem a_pDestination, IPropertyBag a_pProperties)
		{
			return m_Manager.Request(PacketKind.RemoveState, a_pClassRoom, a_pDestination, null, (PropertyBag)a_pProperties);
		}

		public bool RemoveState(IClassRoom a_pClassRoom, IItem a_pDestination, IStateList a_pStateList)
		{
			PropertyBag properties = new PropertyBag();
			properties.SetProperty(((StateList)a_pStateList).Name, null);
			return RemoveState(a_pClassRoom, a_pDestination, properties);
		}

		/// <summary>Sends an object to a user, or to the users of a session or classroom, but not to this user.</summary>
		public bool SendObject(IClassRoom a_pClassRoom, IItem a_pDestination, object a_pObject)
		{
			return SendObject(a_pClassRoom, a_pDestination, a_pObject, true);
		}

		public bool SendObject(IClassRoom a_pClassRoom, IItem a_pDestination, object a_pObject, bool a_bRemoveMeFromDest)
		{
			return m_Manager.SendObject(a_pClassRoom, a_pDestination, a_pObject, a_bRemoveMeFromDest);
		}

		// No part calls the queries, services and licences below; the state manager has none of them.
		public bool GetClassRoom(string a_strClassRoom) { return false; }
		public bool GetClassRoomList(IPropertyBag a_pClassRoomFilter, IPropertyBag a_pUserFilter) { return false; }
		public bool GetSessionUserList(IClassRoom a_pClassRoom, ISession a_pSession, IPropertyBag a_pUserFilter) { return false; }
		public bool GetClassRoomUserList(IClassRoom a_pClassRoom, IPropertyBag a_pUserFilter) { return false; }
		public bool GetSession(IClassRoom a_pClassRoom, ISession a_pSession) { return false; }
		public bool DeleteClassRoom(IClassRoom a_pClassRoom) { return false; }
		public bool SendObjectToService(object a_Object, string a_Id) { return false; }
		public bool RegisterService(string a_Id) { return false; }
		public bool UnRegisterService(string a_Id) { return false; }
		public bool SendObject(IClassRoom a_pClassRoom, IItem a_pDestination, object a_pObject, string a_Id) { return false; }
		public bool SendObject(IClassRoom a_pClassRoom, IItem a_pDestination, object a_pObject, string a_Id, bool a_bRemoveMeFromDest) { return false; }
		public bool MoveService(IUser a_Service, IClassRoom a_ToClassRoom) { return false; }
		public bool MoveService(IUser a_Service, IClassRoom a_ToClassRoom, ISession a_ToSession) { return false; }
		public bool RemoveService(IUser a_Service, IClassRoom a_ToClassRoom) { return false; }
		public bool RemoveService(IUser a_Service, IClassRoom a_ToClassRoom, ISession a_ToSession) { return false; }
		public bool ListServices() { return false; }
		public bool GetLicense(string a_ProductId) { return false; }
		public bool ReleaseLicense(string a_ProductId) { return false; }
		public bool LicensesInDB() { return false; }
		public bool QueryLicenseCount(string a_ProductId) { return false; }
	}
}
