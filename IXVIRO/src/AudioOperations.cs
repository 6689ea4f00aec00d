using IXVIRO.Enums;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;

namespace IXVIRO
{
	/// <summary>
	/// The audio operations. They belong to the multimedia client's audio utility (003's ICMCAudio),
	/// which the SYNEVEL issue joins here; until then no audio utility runs and nothing is set.
	/// </summary>
	internal class AudioOperations : IAudioOperations
	{
		public bool SetProperties(IClassRoom a_pClassRoom, IUser a_pUser, ISession a_pSession, IPropertyBag a_pProperties, UtilPropertySetType a_SetType)
		{
			return false;
		}
	}
}
