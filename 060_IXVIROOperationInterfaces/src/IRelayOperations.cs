/*
 * Declares relay-user management: creating users by UserType, optionally with a domain postfix
 * string, removing them, and paired StartUserOperation and EndUserOperation calls on a relay user.
 */
namespace IXVIRO.OperationInterfaces
{
	public interface IRelayOperations
	{
		void					CreateUser(		IXVIRO.Enums.UserType			a_Type);
		void					CreateUser(		IXVIRO.Enums.UserType			a_Type, string	a_DomainPostfix);

		void					RemoveUser(		IXVIRO.Objects.IUser			a_User);

		IXVIRO.Events.IRelayEvents	Events			{ get; }
		void					StartUserOperation(	IXVIRO.Objects.IUser		a_RelayUser);
		void					EndUserOperation(	IXVIRO.Objects.IUser		a_RelayUser);

	}
}
