/*
 * Declares browser operations aimed at a destination item in a classroom. Each of the five methods
 * takes the classroom and the destination first and returns a bool, and the Events property
 * exposes an IBrowserEvents object alongside them.
 */
namespace IXVIRO.OperationInterfaces
{
	public interface IBrowserOperations
	{
		bool	OpenBrowser(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, IXVIRO.Objects.IPropertyBag a_pBrowserProperties);
        bool	CloseBrowser(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination);


		/// <summary>
		/// The master variants take a target IUser where OpenBrowser takes a property bag.
		/// </summary>
		bool	OpenMasterBrowser(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, IXVIRO.Objects.IUser a_pToUser);
		bool	CloseMasterBrowser(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, IXVIRO.Objects.IUser a_pToUser);
		
        bool	BrowserCommand(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem	a_pDestination, IXVIRO.Objects.IPropertyBag a_pBrowserProperties);
		IXVIRO.Events.IBrowserEvents			Events			{ get; }
	}
}
