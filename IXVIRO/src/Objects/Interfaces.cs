using IXVIRO.Enums;

namespace IXVIRO.Objects
{
	/// <summary>Anything a state or an object can be sent to: a classroom, a session or a user.</summary>
	public interface IItem
	{
	}

	public interface IStateListOwner
	{
		IStateList StateListInterface { get; }
	}

	public interface IUserListOwner
	{
		IUserList UserListInterface { get; }
	}

	public interface IUser : IItem, IStateListOwner
	{
		UserType Type { get; }
		/// <summary>The user without its states, as it travels in a state's value.</summary>
		IUser Simple { get; }
	}

	public interface IClassRoom : IItem, IUserListOwner, IStateListOwner
	{
		string Name { get; }
	}

	public interface ISession : IItem, IUserListOwner, IStateListOwner
	{
		string SessionId { get; }
	}

	public interface IUserList
	{
		int Count { get; }
		IUser GetUserInterface(int a_iIndex);
		/// <summary>This list's own copy of the given user, or null.</summary>
		IUser GetUserInterface(IUser a_pUser);
	}

	/// <summary>
	/// A node of the state tree: its value, who set it, and the nodes under it.
	/// </summary>
	public interface IStateList
	{
		object Value { get; }
		IUser Creator { get; }
		int Count { get; }
		IStateList GetStateListInterface(int a_iIndex);
		object GetProperty(string a_strName);
		IStateList GetStateInterface(string a_strName);
	}

	public interface IPropertyBag
	{
		void Add(string a_strName, object a_Value);
		void SetProperty(string a_strName, object a_Value);
		/// <summary>Every machine sees the change, not only the machine of the user that holds it.</summary>
		bool VisibleToAll { get; set; }
		/// <summary>Set on a classroom or session, the state goes to each of its users.</summary>
		bool Inherit { get; set; }
		/// <summary>Set on a classroom, the state goes to each of its sessions as well.</summary>
		bool SessionsInherit { get; set; }
	}
}
