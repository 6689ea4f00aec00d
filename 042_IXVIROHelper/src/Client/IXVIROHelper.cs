/*
 * Starts local programs and reports each one to the helper service on this machine, so the service
 * watches its process id until it exits. It also sends service start and stop commands and asks
 * whether the service listens on TCP and UDP. HProcess.Start builds the process and, once it runs,
 * sends an AddWatch packet through Watches. An Exited handler then sends RemoveWatch and raises
 * eventProcessExited. Every request goes through Network.Send as a local TCP packet.
 */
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
		/// <summary>
		/// Lock shared by Start and the Exited handler; it keeps the add and remove messages for
		/// one process in order.
		/// </summary>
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

		public event OnProcessStarted eventProcessStarted;
		public event OnProcessExited eventProcessExited;

		public bool CreateNoWindow
		{
			get { return m_bCreateNoWindow; }
			set { m_bCreateNoWindow = value; }
		}

		public bool UseShellExecute
		{
			get { return m_bUseShellExecute; }
			set { m_bUseShellExecute = value; }
		}

		public bool WaitForExit
		{
			get { return m_bWaitForExit; }
			set { m_bWaitForExit = value; }
		}

		/// <summary> Starts a program watched by the helper service; with WaitForExit, returns when it has ended. </summary>
		public Process Start( String a_FileName, String a_Arguments )
		{
			ProcessStartInfo info = new ProcessStartInfo( a_FileName, a_Arguments );
			info.CreateNoWindow = m_bCreateNoWindow;
			info.UseShellExecute = m_bUseShellExecute;
			Process process = new Process();
			process.StartInfo = info;
			// Without this the Exited event is never raised, so the watch would never be removed.
			process.EnableRaisingEvents = true;
			// The handler runs on another thread, and waiting on the lock means RemoveWatch cannot
			// be sent before the AddWatch of the same process has finished.
			process.Exited += delegate
			{
				lock( m_Monitor )
				{
					Watches.Remove( process );
				}
				OnProcessExited handler = eventProcessExited;
				if( handler != null )
				{
					handler( new ProcessEventArgs( process ) );
				}
			};
			// Start and Add share the lock, so a process that exits at once still has its AddWatch
			// sent before its RemoveWatch. If Add throws, the started process keeps running and
			// the exception reaches the caller.
			lock( m_Monitor )
			{
				process.Start();
				Watches.Add( process, a_Arguments );
			}
			OnProcessStarted started = eventProcessStarted;
			if( started != null )
			{
				started( new ProcessEventArgs( process ) );
			}
			// Blocks the calling thread; the started event has already fired by then.
			if( m_bWaitForExit )
			{
				process.WaitForExit();
			}
			return process;
		}
	}

	public class Watches
	{
		/// <summary>
		/// Sends the argument text and then the process id as a decimal string in one packet; any
		/// reply is ignored.
		/// </summary>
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
		/// <summary>
		/// Asks the service through Module1.SendCommand and throws when no property comes back; U1
		/// marshals the result as a single byte.
		/// </summary>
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
