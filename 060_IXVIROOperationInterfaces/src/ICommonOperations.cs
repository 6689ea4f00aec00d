/*
 * Declares the general classroom contract. It covers looking up, joining, leaving and deleting
 * classrooms, and creating and deleting sessions and changing their users. It also covers sending
 * objects to destinations or to services named by string ids, setting and removing state, moving
 * and removing services, and license queries. Every method returns only a bool, even list and
 * lookup requests such as GetClassRoomList. The only members that hand back objects are the two
 * properties, UserPropertyBag and Events.
 */
using EvbeVel;

namespace IXVIRO.OperationInterfaces
{
	public interface ICommonOperations
    {

        #region Custom Properties Collection

        ISTMUserPropertyBag UserPropertyBag { get; }

        #endregion

		/// <summary>
		/// GetClassRoom and JoinClassRoom name the classroom by a string, while the later members
		/// take an IClassRoom object.
		/// </summary>
		bool	GetClassRoom(	string				a_strClassRoom);
		bool	GetClassRoomList(IXVIRO.Objects.IPropertyBag a_pClassRoomFilter,
								IXVIRO.Objects.IPropertyBag a_pUserFilter);
		bool	GetSessionUserList(	IXVIRO.Objects.IClassRoom a_pClassRoom, 
									IXVIRO.Objects.ISession	a_pSession,
									IXVIRO.Objects.IPropertyBag				a_pUserFilter);
        bool    GetClassRoomUserList(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IPropertyBag a_pUserFilter);
		bool	GetSession(			IXVIRO.Objects.IClassRoom	a_pClassRoom,
									IXVIRO.Objects.ISession	a_pSession);
		bool	JoinClassRoom(		string					a_strClassRoom,
									IXVIRO.Objects.IPropertyBag				a_pUserProperties);
		bool	LeaveClassRoom(		IXVIRO.Objects.IClassRoom	a_pClassRoom);
		bool	DeleteClassRoom(	IXVIRO.Objects.IClassRoom	a_pClassRoom);
		bool	CreateSession(		IXVIRO.Objects.IClassRoom	a_pClassRoom, 
									string					a_strSession,
									IXVIRO.Enums.SessionType	a_Type);

		bool	DeleteSession(		IXVIRO.Objects.IClassRoom	a_pClassRoom,
									IXVIRO.Objects.ISession	a_pSession);

		bool	AddUserToSession(	IXVIRO.Objects.IClassRoom	a_pClassRoom,
									IXVIRO.Objects.ISession	a_pSession,
									IXVIRO.Objects.IUser		a_pUser);
		bool	RemoveUserFromSession(IXVIRO.Objects.IClassRoom a_pClassRoom,
									IXVIRO.Objects.ISession	a_pSession,
									IXVIRO.Objects.IUser		a_pUser);
		bool	RemoveUser(			IXVIRO.Objects.IClassRoom	a_pClassRoom,
									IXVIRO.Objects.IItem		a_pDestination);

        
        /// <summary>
        /// SendObject has four overloads; they differ only in whether the string id and the
        /// a_bRemoveMeFromDest flag are given.
        /// </summary>
        bool    SendObject(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, object a_pObject);
        bool    SendObject(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, object a_pObject, bool a_bRemoveMeFromDest);

        /// <summary>
        /// These three members name a service only by the string a_Id, with no classroom or
        /// destination; the same kind of id is passed to the two SendObject overloads below.
        /// </summary>
        bool    SendObjectToService(object a_Object, string a_Id);
        bool    RegisterService(string a_Id);
        bool    UnRegisterService(string a_Id);
        bool    SendObject(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, object a_pObject, string a_Id);
        bool    SendObject(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, object a_pObject, string a_Id, bool a_bRemoveMeFromDest);
        
		bool	SetState(	IXVIRO.Objects.IClassRoom	a_pClassRoom,
							IXVIRO.Objects.IItem		a_pDestination,
							IXVIRO.Objects.IPropertyBag				a_pProperties);
		bool	RemoveState(IXVIRO.Objects.IClassRoom	a_pClassRoom,
							IXVIRO.Objects.IItem		a_pDestination,
							IXVIRO.Objects.IPropertyBag				a_pProperties);
		/// <summary>
		/// RemoveState is overloaded: the form above takes a property bag as SetState does, and
		/// this one takes an IStateList.
		/// </summary>
		bool	RemoveState(IXVIRO.Objects.IClassRoom	a_pClassRoom,
							IXVIRO.Objects.IItem		a_pDestination,
							IXVIRO.Objects.IStateList				a_pStateList);
		
		/// <summary>
		/// MoveService and RemoveService each have one overload with a target ISession and one
		/// without; the service itself is passed as an IUser.
		/// </summary>
		bool	MoveService(IXVIRO.Objects.IUser		a_Service,
							IXVIRO.Objects.IClassRoom	a_ToClassRoom);
		bool	MoveService(IXVIRO.Objects.IUser		a_Service,
							IXVIRO.Objects.IClassRoom	a_ToClassRoom,
							IXVIRO.Objects.ISession	a_ToSession);
		bool	RemoveService(IXVIRO.Objects.IUser		a_Service,
							 IXVIRO.Objects.IClassRoom	a_ToClassRoom);
		bool	RemoveService(IXVIRO.Objects.IUser		a_Service,
							 IXVIRO.Objects.IClassRoom	a_ToClassRoom,
							 IXVIRO.Objects.ISession	a_ToSession);
		bool	ListServices();

		/// <summary>
		/// The license members take a product id string, except LicensesInDB, which takes no
		/// arguments.
		/// </summary>
		bool	GetLicense(string					a_ProductId);
		bool	ReleaseLicense(string 				a_ProductId);
		bool	LicensesInDB();
		bool	QueryLicenseCount(string			a_ProductId);

		IXVIRO.Events.ICommonEvents			Events			{ get; }
	}
}
