using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IXVIRO.Helper.Client
{
	public class HProcess
	{
		private Network m_Network;
		private String m_LogName;
		private bool m_bCreateNoWindow;
		private bool m_bUseShellExecute;
		private bool m_bWaitForExit;
		private object m_Monitor = "Helper.HProcess.m_Monitor";
		
		public HProcess()
		{
			m_Network = null;
			m_bCreateNoWindow = false;
			m_bUseShellExecute = false;
			m_bWaitForExit = false;
		}
		
		private void Foo()
		{
			System.GC.SuppressFinalize( this );
		}
	}

	public class Watches
	{
		static public void Add( Process a_Process, string a_Arguments )
		{
			if( a_Process == null )
			{
				throw new ArgumentNullException( "Process" );
			}
			int pid = a_Process.Id;

			RawPacket packet = new RawPacket();
			RawPacket.Property property;
			property = new RawPacket.Property( (int)Service.Commands.Arguments, a_Arguments);
			packet.Add( property );
			property = new RawPacket.Property( (int)Service.Commands.AddWatch, pid.ToString() );
			packet.Add( property );
			
			Network.Send( ConnectionType.Local, packet );
		}

		static public void Remove( Process a_Process )
		{
			if( a_Process == null )
			{
				throw new ArgumentNullException( "Process" );
			}
			int pid = a_Process.Id;
			
			RawPacket packet = new RawPacket();
			RawPacket.Property property;
			property = new RawPacket.Property( (int)Service.Commands.RemoveWatch, pid.ToString() );
			packet.Add( property );
			
			Network.Send( ConnectionType.Local, packet );
		}
	}
	public class ServiceControl
	{
		static public void Start( string a_ServiceName )
		{
			RawPacket packet = new RawPacket();
			RawPacket.Property property;
			property = new RawPacket.Property( (int)Service.Commands.StartServiceCMD, a_ServiceName );
			packet.Add( property );
			Network.Send( ConnectionType.Local, packet );
		}

		static public void Stop( string a_ServiceName )
		{
			RawPacket packet = new RawPacket();
			RawPacket.Property property;
			property = new RawPacket.Property( (int)Service.Commands.StopServiceCMD, a_ServiceName );
			packet.Add( property );
			Network.Send( ConnectionType.Local, packet );
		}
	}
	public class Settings
	{
		static private String m_Password;
		
		static public String Password
		{
			get
			{
				return m_Password;
			}
			set
			{
				m_Password = value;
			}
		}
		static public bool ServiceListenTCP
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				RawPacket.Property property;
				property = Module1.SendCommand(Service.Commands.ListenTCP);
				if( property == null )
				{
					throw new Exception( "No response" );
				}
				return Convert.ToBoolean( property.Value );
			}
		}
		static public bool ServiceListenUDP
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				RawPacket.Property property;
				property = Module1.SendCommand(Service.Commands.ListenUDP);
				if( property == null )
				{
					throw new Exception( "No response" );
				}
				return Convert.ToBoolean( property.Value );
			}
		}
	}
}
