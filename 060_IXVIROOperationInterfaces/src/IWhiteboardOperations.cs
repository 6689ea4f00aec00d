/*
 * Declares whiteboard control for a classroom destination: Start and Stop, Join and Leave, and
 * SetProperty with a property bag. All of these return void, and IWhiteboardEvents is exposed
 * through Events.
 */
namespace IXVIRO.OperationInterfaces
{
	public interface IWhiteboardOperations
	{
		IXVIRO.Events.IWhiteboardEvents		Events			{ get; }

		void							Start(IXVIRO.Objects.IClassRoom	a_pClassRoom,	IXVIRO.Objects.IItem	a_pDestination);

		void							Stop(IXVIRO.Objects.IClassRoom	a_pClassRoom,	IXVIRO.Objects.IItem	a_pDestination);

		void							Join(IXVIRO.Objects.IClassRoom a_pClassRoom,	IXVIRO.Objects.IItem a_pDestination);
		void							Leave(IXVIRO.Objects.IClassRoom a_pClassRoom,	IXVIRO.Objects.IItem a_pDestination);
		void							SetProperty(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IItem a_pDestination, IXVIRO.Objects.IPropertyBag a_pProperties);


}
}
