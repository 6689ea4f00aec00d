namespace EvbeVel
{
	/// <summary>
	/// The owner of a licence client (the multimedia client).
	/// </summary>
	public interface ILicenseClientOwner
	{
	}
}
