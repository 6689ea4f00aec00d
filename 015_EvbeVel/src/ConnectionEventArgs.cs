/*
 * Event arguments carrying a connection status that is fixed in the constructor, with a matching
 * handler delegate type nested inside.
 */
using System;
namespace EvbeVel
{
	public class ConnectionEventArgs : System.EventArgs  
	{
		public delegate void ConnectionEventDelegate(object sender, 
			ConnectionEventArgs e);

		public ConnectionEventArgs(ConnectionStatus status) : base()
		{
			m_Status = status;
		}
		
		public ConnectionStatus ConnectionStatus
		{
			get
			{
				return m_Status;
			}
		}
		private ConnectionStatus m_Status;
	};

}
