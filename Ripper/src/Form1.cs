namespace Ripper
{
	/// <summary>
	/// The CD ripper that 049's CPlayerApi cancels and disposes when it stops streaming; nothing in the project makes
	/// one or calls more.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		public void Cancel()
		{
		}
	}
}
