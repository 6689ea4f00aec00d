using System.Runtime.InteropServices;


namespace EvbeVel
{
	/// <summary>
	/// Summary description for ICommanOwner.
	/// </summary>
	public interface ICommonOwner
	{
		[DispId(3), ComVisible(true)]
		int SendData(object a_pClassRoom, object a_pTo, object a_pData, string a_strPacketClass);
	}
}
