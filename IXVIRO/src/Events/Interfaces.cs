using IXVIRO.Enums;
using IXVIRO.Objects;

namespace IXVIRO.Events
{
	public delegate void IXVIROUserPropertyChanged(IClassRoom a_pClassRoom, IUser a_pUser, string a_strName, IStateList a_pValue, StateOperation a_StateOperation);
	public delegate void IXVIROSessionPropertyChanged(IClassRoom a_pClassRoom, ISession a_pSession, string a_strName, IStateList a_pValue, StateOperation a_StateOperation);
	public delegate void IXVIROClassRoomSessionChanged(IClassRoom a_pClassRoom, ISession a_pSession, StateOperation a_StateOperation);
	public delegate void IXVIROSessionUserChanged(IClassRoom a_pClassRoom, ISession a_pSession, IUser a_pUser, StateOperation a_StateOperation);
	public delegate void IXVIROSessionObjectReceived(IUser a_pFrom, IClassRoom a_pClassRoom, ISession a_pSession, object a_pObject);
	public delegate void IXVIROUserObjectReceived(IUser a_pFrom, IClassRoom a_pClassRoom, object a_pObject);
	public delegate void IXVIRODisconnected();

	/// <summary>
	/// The state manager's events. A hooked name may hold wildcards (Names.Wildcards); the
	/// handler's delegate type tells whether it hooks user or session states.
	/// </summary>
	public interface IStateManagerEvents
	{
		void HookProperty(string a_strName, IXVIROUserPropertyChanged a_Handler);
		void HookProperty(string a_strName, IXVIROSessionPropertyChanged a_Handler);
		void UnhookProperty(string a_strName, IXVIROUserPropertyChanged a_Handler);
		void UnhookProperty(string a_strName, IXVIROSessionPropertyChanged a_Handler);

		event IXVIROClassRoomSessionChanged eventClassRoomSessionChanged;
		event IXVIROSessionUserChanged eventSessionUserChanged;
		event IXVIRODisconnected eventDisconnected;
	}

	public interface ICommonEvents
	{
		event IXVIROSessionObjectReceived eventSessionObjectReceived;
		event IXVIROUserObjectReceived eventUserObjectReceived;
	}

	// The utilities' events (060's operation interfaces); their members come with the utilities.
	public interface IBrowserEvents { }
	public interface IFileEvents { }
	public interface IMarkerEvents { }
	public interface IMixerEvents { }
	public interface IPlayerEvents { }
	public interface IRelayEvents { }
	public interface IScreenEvents { }
	public interface IStreamerEvents { }
	public interface IUpdateEvents { }
	public interface IWhiteboardEvents { }
	public interface IWorkstationEvents { }

	/// <summary>A shared folder as IFileOperations.GetLocalShare hands it back.</summary>
	public interface IFileShareItem { }
}
