namespace IXVIRO.OperationInterfaces
{
	public interface IAudioOperations
	{
		bool	SetProperties(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IUser a_pUser, IXVIRO.Objects.ISession a_pSession,
							IXVIRO.Objects.IPropertyBag a_pProperties, IXVIRO.Enums.UtilPropertySetType a_SetType);
	}
}
