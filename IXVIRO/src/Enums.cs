namespace IXVIRO.Enums
{
	/// <summary>What happened to a state, a session or a session's user.</summary>
	public enum StateOperation
	{
		Add,
		Remove,
		SO_Add = Add,
		SO_Remove = Remove
	}

	/// <summary>The kind of user a state manager connects as.</summary>
	public enum UserType
	{
		Administrator,
		Tutor,
		Student,
		IXVIRO_USER_TYPE_GROUP
	}

	public enum SessionType
	{
		Conferencing
	}

	public enum UtilPropertySetType
	{
		Override
	}

	public enum FileOpenType
	{
	}
}
