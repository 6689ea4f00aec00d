namespace EvbeVel
{
	/// <summary>
	/// Summary description for SYNEVELClientState.
	/// </summary>
	public class SYNEVELClientState
	{
		public SYNEVELClientState()
		{
			
		}
	}
}
