namespace NDim
{
	/// <summary>
	/// A player component that 049's CPlayerApi keeps and disposes; nothing in the project makes one or calls more.
	/// </summary>
	public class CDim : System.IDisposable
	{
		public void Dispose()
		{
		}
	}
}
