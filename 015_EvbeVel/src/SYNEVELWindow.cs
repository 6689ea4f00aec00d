namespace EvbeVel
{
	/// <summary>
	/// Summary description for SYNEVELWindow.
	/// </summary>
	public class SYNEVELWindow
	{
		private object m_Picture;
		public object Picture
		{
			get{ return m_Picture;}
			set{ m_Picture=value;}
		}
		public SYNEVELWindow()
		{
		}
	}
}
