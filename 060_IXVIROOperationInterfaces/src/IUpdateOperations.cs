/*
 * Exposes only an IUpdateEvents object through Events and declares no operations.
 */
namespace IXVIRO.OperationInterfaces
{
	public interface IUpdateOperations
	{
		IXVIRO.Events.IUpdateEvents	Events			{ get; }
	}
}
