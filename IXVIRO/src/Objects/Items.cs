using System;
using System.Collections.Generic;
using IXVIRO.Enums;

namespace IXVIRO.Objects
{
	/// <summary>
	/// A connected state manager's user. Its id is its Roundabout client's unique id, so objects
	/// reach its machine directly. A user is equal to every copy of itself, in any classroom.
	/// </summary>
	[Serializable]
	internal class User : IUser
	{
		private int m_iId;
		private UserType m_Type;
		private StateList m_States = new StateList("");

		internal User(int a_iId, UserType a_Type)
		{
			m_iId = a_iId;
			m_Type = a_Type;
		}

		internal int Id
		{
			get { return m_iId; }
		}

		internal StateList States
		{
			get { return m_States; }
		}

		public UserType Type
		{
			get { return m_Type; }
		}

		public IUser Simple
		{
			get { return new User(m_iId, m_Type); }
		}

		public IStateList StateListInterface
		{
			get { return m_States; }
		}

		public override bool Equals(object a_Other)
		{
			User other = a_Other as User;
			return other != null && other.m_iId == m_iId;
		}

		public override int GetHashCode()
		{
			return m_iId;
		}

		public override string ToString()
		{
			return m_Type + "_" + m_iId.ToString("X8");
		}
	}

	[Serializable]
	internal class UserList : List<User>, IUserList
	{
		public IUser GetUserInterface(int a_iIndex)
		{
			return this[a_iIndex];
		}

		public IUser GetUserInterface(IUser a_pUser)
		{
			return Find(delegate(User u) { return u.Equals(a_pUser); });
		}
	}

	[Serializable]
	internal class Session : ISession
	{
		private string m_strId;
		internal UserList Users = new UserList();
		internal StateList States = new StateList("");

		internal Session(string a_strId)
		{
			m_strId = a_strId;
		}

		public string SessionId
		{
			get { return m_strId; }
		}

		public IUserList UserListInterface
		{
			get { return Users; }
		}

		public IStateList StateListInterface
		{
			get { return States; }
		}

		public override bool Equals(object a_Other)
		{
			Session other = a_Other as Session;
			return other != null && other.m_strId == m_strId;
		}

		public override int GetHashCode()
		{
			return m_strId.GetHashCode();
		}
	}

	[Serializable]
	internal class ClassRoom : IClassRoom
	{
		private string m_strName;
		internal UserList Users = new UserList();
		internal List<Session> Sessions = new List<Session>();
		internal StateList States = new StateList("");

		internal ClassRoom(string a_strName)
		{
			m_strName = a_strName;
		}

		public string Name
		{
			get { return m_strName; }
		}

		public IUserList UserListInterface
		{
			get { return Users; }
		}

		public IStateList StateListInterface
		{
			get { return States; }
		}

		internal Session FindSession(ISession a_pSession)
		{
			return a_pSession == null ? null : Sessions.Find(delegate(Session s) { return s.SessionId == a_pSession.SessionId; });
		}

		/// <summary>Takes the contents of the server's copy, keeping this object the one the callers hold.</summary>
		internal void CopyFrom(ClassRoom a_Other)
		{
			Users = a_Other.Users;
			Sessions = a_Other.Sessions;
			States = a_Other.States;
		}

		public override bool Equals(object a_Other)
		{
			ClassRoom other = a_Other as ClassRoom;
			return other != null && other.m_strName == m_strName;
		}

		public override int GetHashCode()
		{
			return m_strName.GetHashCode();
		}
	}
}
