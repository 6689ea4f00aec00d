using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace IXVIRO.Helper
{
	public partial class XrdFinder
	{
		/// <summary>
		/// Asks the local helper service for the crossroad servers it has heard of
		/// (a serialized list of XrdInfo); the list stays as it was when the service does not answer.
		/// </summary>
		static private void Find()
		{
			RawPacket.Property property;
			try
			{
				property = Module1.SendCommand( Service.Commands.CrossroadList );
			}
			catch( Exception )
			{
				return;
			}
			if( property == null || property.DataLength == 0 )
			{
				return;
			}
			ArrayList list = new BinaryFormatter().Deserialize( new MemoryStream( property.Data ) ) as ArrayList;
			if( list == null )
			{
				return;
			}
			lock( m_AvailableList )
			{
				m_AvailableList.Clear();
				foreach( XrdInfo info in list )
				{
					if( !m_AvailableList.Contains( info ) )
					{
						m_AvailableList.Add( info );
					}
				}
			}
		}
	}
}
