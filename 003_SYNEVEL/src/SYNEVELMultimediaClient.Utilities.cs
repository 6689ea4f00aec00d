using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using EvbeVel;
using Pridelio.ExternalApplicationUtil;
using SYNEVEL.FileUtility;
using Streamer;
using WorkstationUtil;
using Roundabout;

namespace SYNEVEL
{
	/// <summary>
	/// Result codes of the client's methods.
	/// </summary>
	public class Defs
	{
		/// <summary>The call did its work.</summary>
		public const int err_success = 0;
		/// <summary>Nothing was there to do.</summary>
		public const int err_ok = 1;
	}

	/// <summary>
	/// An event handler and its arguments, raised on a thread-pool thread.
	/// </summary>
	public class ObjectParams
	{
		public Delegate eMethod;
		public object[] aParams;
	}

	/// <summary>
	/// Creation of the utilities, the connection and the members the interfaces name.
	/// </summary>
	public partial class SYNEVELMultimediaClient : ICommonOwner
	{
		public SYNEVELMultimediaClient()
		{
			m_objMultipleStream = new object();
			m_vecDeviceListByUrl = new Dictionary<string, List<MixerControl.StudyAudioDevice>>();
			m_DesiredRecordingDevice = MixerControl.StudyAudioDevice.Capture;
			m_CurrentCaptureDevice = MixerControl.StudyAudioDevice.Capture;
		}

		/// <summary>
		///		Creates the utilities the topology names (ReleaseUtility releases them).
		/// </summary>
		private void CreateUtilities( SYNEVELUtilityInfoBag a_Utilities )
		{
			if ( a_Utilities.SYNEVELIsUtil( 8 ) && m_Mixer == null )
			{
				m_Mixer = new MixerControl.Mixer();
				m_Mixer.VolumeChanged += new MixerControl.Mixer.VolumeChangedHandler( OnVolumeChanged );
				m_Mixer.SidetoneChanged += new MixerControl.Mixer.SidetoneChangedHandler( OnSidetoneChanged );
				m_Mixer.DeviceAssociationsChanged += new EventHandler( OnMixerDevicesAssociationChanged );
				m_Mixer.AudioDeviceEventOccured += new EventHandler( OnMixerDeviceListChanged );
			}

			if ( a_Utilities.SYNEVELIsUtil( 1 ) && m_Audio == null )
			{
				m_Audio = new CAudioInterface( this );
				m_Audio.LoadEngine();
			}

			if ( a_Utilities.SYNEVELIsUtil( (int)etUtilType.cam_files ) && m_Transfer == null )
				m_Transfer = new IFileUtil( this );

			if ( a_Utilities.SYNEVELIsUtil( 3 ) && m_ThumbCapture == null )
			{
				m_ThumbCapture = new ThumbCapture.Capture();
				m_ThumbCapture.OnData += new ThumbCapture.ThumbCaptureDataCallback( OnThumbCaptureData );
				m_ThumbCapture.OnThumbnail += new ThumbCapture.ThumbnailReceivedCallback( OnThumbnailReceived );
				m_ThumbCapture.OnSnapshot += new ThumbCapture.SnapshotReceivedCallback( OnSnapshotReceived );
			}

			if ( a_Utilities.SYNEVELIsUtil( 5 ) && m_Marker == null )
				m_Marker = new MarkerTool.Marker( this );

			if ( a_Utilities.SYNEVELIsUtil( 6 ) && m_WksUtil == null )
			{
				m_WksUtil = new CWorkstationUtil( this );
				m_DocumentOpener = new DocManager.DocumentOpener();
				m_DocumentOpener.DocumentClosed += new DocManager.DocumentOpener.eventDocumentClosed( OnDocumentClosed );
			}

			if ( a_Utilities.SYNEVELIsUtil( 7 ) && m_PlayerMgr == null )
			{
				m_PlayerMgr = new NPlayerApi.CPlayerApi();
				m_PlayerMgr.SynevelInstance = this;
				m_PlayerMgr.iReceiver = this;
				m_PlayerMgr.EventCallback += new NCommon.eventcallbackdelegate( EventCallbackFunction );
				m_PlayerMgr.AnnotationCallback += new NCommon.annotationcallbackdelegate( EventCallbackFunction );
				m_PlayerMgr.EventTimelineInfo += new NCommon.timelineinfoeventdelegate( TimelineCallback );
			}

			if ( a_Utilities.SYNEVELIsUtil( 9 ) && m_Streamer == null )
				m_Streamer = new StreamerControl();

			if ( a_Utilities.SYNEVELIsUtil( (int)etUtilType.cam_whiteboard ) && m_Whiteboards == null )
				m_Whiteboards = new Dictionary<ClassroomSession, Whiteboard.Client>();

			if ( a_Utilities.SYNEVELIsUtil( (int)etUtilType.cam_extapp ) && m_ExternAppUtilConnection == null )
				m_ExternAppUtilConnection = (SYNEVELSideExtAppUtilConnection)ExternalAppUtilConnection.GetExtAppConnection(
					ExtUtilConnectionCommons.ConnectionType.SYNEVELConnection, this );
		}

		#region Connection

		/// <summary>
		///		Connects to the server: a_Address is its host ("host" or "host:port") for DNS_or_IP,
		///		otherwise the name the server finder looks up.
		/// </summary>
		public virtual int Connect( string a_Address, string a_ApplicationType, AddressType a_AddressType )
		{
			if ( a_Address == null )
				return 1;

			if ( m_Client == null )
			{
				m_Client = new Roundabout.ConnectivityClient();
				m_Client.UserCustomInfo = a_ApplicationType;
				m_Client.DataReceived += new ClientEvents.DataReceivedCallback( ClientDataReceived );
				m_Client.Connected += new ClientEvents.ConnectedCallback( ClientConnected );
				m_Client.Disconnected += new ClientEvents.DisconnectedCallback( ClientDisconnected );
				m_Client.ConnectionProblem += new ClientEvents.DisconnectedCallback( ClientConnectionProblem );
				m_Client.ClientLeft += new ClientEvents.ClientChangedCallback( ClientLeft );
				InitUpdateClient();
			}

			if ( a_AddressType == AddressType.DNS_or_IP )
			{
				int colon = a_Address.LastIndexOf( ':' );
				if ( colon > 0 )
				{
					m_Client.Port = Convert.ToInt32( a_Address.Substring( colon + 1 ) );
					a_Address = a_Address.Substring( 0, colon );
				}
				m_Client.Connect( a_Address );
				return Defs.err_success;
			}

			m_strCrossroad = a_Address;
			if ( m_Finder == null )
				m_Finder = new Roundabout.Finder();

			m_Thread = new Thread( new ThreadStart( ConnectionThread ) );
			m_Thread.IsBackground = true;
			m_Thread.Start();

			return Defs.err_success;
		}

		/// <summary>
		///		Sends data to the clients of the bag over the connection.
		/// </summary>
		public virtual int SendDataTo( SYNEVELAddressBag a_IDs, byte[] a_Data, int a_DataLength )
		{
			if ( m_Client == null )
				return 2;

			if ( a_IDs == null || a_Data == null )
				return 1;

			List<int> ids = new List<int>();
			foreach ( SYNEVELClientAddress address in a_IDs.m_list )
				ids.Add( address.m_lWsId );

			m_Client.SendData( ids, a_Data, a_DataLength );
			return Defs.err_success;
		}

		public virtual int SendData( object a_pClassRoom, object a_pTo, object a_pData, PacketClass a_PacketClass )
		{
			if ( a_PacketClass == PacketClass.WHITEBOARD )
				return SendData( a_pClassRoom, a_pTo, a_pData, etUtilType.cam_whiteboard.ToString() );

			return SendData( a_pClassRoom, a_pTo, a_pData, a_PacketClass.ToString() );
		}

		#endregion

		#region Audio

		public virtual int StartAudio( string a_strAddress )
		{
			if ( m_Audio == null )
				return 2;

			if ( a_strAddress == null )
				return 1;

			return m_Audio.StartAudio( a_strAddress );
		}

		public virtual int StopAudio( string a_strAddress )
		{
			if ( m_Audio == null )
				return 2;

			if ( a_strAddress == null )
				return 1;

			RemoveMixerDevices( a_strAddress );
			UpdateAudioEngineInputDevices();

			return m_Audio.StopAudio( a_strAddress );
		}

		public virtual void StartExternalPlaybackStream()
		{
			if ( m_Audio != null )
			{
				// Start receiving for external stream.
				m_Audio.StartRecord( 1, GetActivePlaybackDevice(), false, m_ExternalReceiver );
			}
		}

		public virtual void ActivateDeviceSelections()
		{
			if ( m_Mixer != null )
				m_Mixer.ActivateDeviceSelections();
		}

		public virtual void SYNEVELGetSelectedMixerDevice( ref int a_Device )
		{
			if ( m_Mixer != null )
			{
				MixerControl.StudyAudioDevice device;
				m_Mixer.GetActiveCaptureDevice( out device );
				a_Device = (int)device;
			}
		}

		#endregion

		#region Streamer

		public virtual int StreamerCtrlSendCommand( Hashtable a_pServer, Streamer.Commands a_Cmd, Hashtable a_pSetProps, ref Hashtable a_pGetProps )
		{
			if ( m_Streamer == null )
				return 2;

			try
			{
				m_Streamer.SendCommand( a_pServer, a_Cmd, a_pSetProps, ref a_pGetProps );
			}
			catch ( Exception e )
			{
				printerror( "StreamerCtrlSendCommand " + a_Cmd + " failed", e );
				return -1;
			}

			return Defs.err_success;
		}

		/// <summary>
		///		Starts a stream on a server; a_OutStream receives its properties and address.
		/// </summary>
		public virtual int StartStream( Hashtable a_strServer, Hashtable a_StreamProperties, ref Hashtable a_OutStream )
		{
			Hashtable stream = new Hashtable();

			int result = StreamerCtrlSendCommand( a_strServer, Commands.Start, a_StreamProperties, ref stream );
			if ( result != Defs.err_success )
				return result;

			result = StreamerCtrlSendCommand( a_strServer, Commands.GetMmsFileURLIP, null, ref stream );
			a_OutStream = stream;

			return result;
		}

		/// <summary>
		///		Starts the stream of the server with the address.
		/// </summary>
		public virtual int ShowStream( string a_strAddress )
		{
			Hashtable server = null;
			Hashtable properties = null;

			int result = GetServer( a_strAddress, ref server );
			if ( result != Defs.err_success )
				return result;

			return StreamerCtrlSendCommand( server, Commands.Start, null, ref properties );
		}

		/// <summary>
		///		Stops the stream of the server with the address.
		/// </summary>
		public virtual int HideStream( string a_strAddress )
		{
			Hashtable server = null;
			Hashtable properties = null;

			int result = GetServer( a_strAddress, ref server );
			if ( result != Defs.err_success )
				return result;

			return StreamerCtrlSendCommand( server, Commands.Stop, null, ref properties );
		}

		#endregion

		#region External applications, browser, marker

		public virtual int ExternalAppStart( int a_Util, object a_Classroom, object a_Destination )
		{
			if ( m_ExternAppUtilConnection == null )
				return 2;

			m_ExternAppUtilConnection.Start( a_Util, a_Classroom.ToString(), a_Destination.ToString() );
			return Defs.err_success;
		}

		public virtual int ExternalAppStop( int a_Util, object a_Classroom, object a_Destination )
		{
			if ( m_ExternAppUtilConnection == null )
				return 2;

			m_ExternAppUtilConnection.Stop( a_Util, a_Classroom.ToString(), a_Destination.ToString() );
			return Defs.err_success;
		}

		/// <summary>
		///		Hands the browser command's properties to the browser plug-in.
		/// </summary>
		public virtual int ExecuteBrowserCommand( object a_Classroom, object a_Session, SYNEVELPropertyBag a_Properties )
		{
			if ( m_ExternAppUtilConnection == null )
				return 2;

			if ( a_Properties == null )
				return 1;

			Hashtable properties = new Hashtable();
			foreach ( SYNEVELProperty property in a_Properties )
				properties[property.m_Name] = property.m_Value.m_strValue;

			return ExternalAppProperties( (int)etUtilType.SYNEVEL_UTIL_BROWSER, a_Classroom, a_Session, properties );
		}

		public virtual int MarkerGetProperty( object a_pClassRoom, object a_PropertyType, object a_PropertyValue )
		{
			if ( m_Marker == null )
				return 2;

			EvbeVelDefs.MarkerProperty type = (EvbeVelDefs.MarkerProperty)Convert.ToInt32( a_PropertyType );

			m_Marker.GetProperty( (MarkerTool.MarkerToolCanvas.Property)type, a_PropertyValue );

			return Defs.err_success;
		}

		#endregion

		#region Invoker

		/// <summary>
		///		Raises the event of an ObjectParams with its arguments.
		/// </summary>
		private void InvokeMethod( object state )
		{
			ObjectParams call = (ObjectParams)state;
			try
			{
				call.eMethod.DynamicInvoke( call.aParams );
			}
			catch ( Exception e )
			{
				printerror( "Event handler " + call.eMethod.Method.Name + " failed", e );
			}
		}

		#endregion
	}
}
