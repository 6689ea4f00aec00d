using System;
using EvbeVel;
using NCommon;
using SYNEVEL.FileUtility;
using ScreenTransfer;
using Workstation;

namespace SYNEVEL
{
	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCMarker.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnMarkerClosed();

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCScreen.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnScreenTransferStart( SYNEVELClientAddress a_Client,
		ref ScreenView a_ScreenView );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCScreen.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnScreenTransferStop( SYNEVELClientAddress a_Client );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCScreen.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnScreenError( SYNEVELClientAddress a_Client,
		int a_iErrorCode, string a_sErrorString );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCScreen.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public unsafe delegate int SYNEVELOnSnapshotReceived( SYNEVELClientAddress a_Client,
		int* ar_rhvndWindow );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCScreen.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public unsafe delegate int SYNEVELOnThumbnailReceiveStart( SYNEVELClientAddress a_Client,
		int* ar_rhvndWindow );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCScreen.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnThumbnailReceiveStop( SYNEVELClientAddress a_Client );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCScreen.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public unsafe delegate int SYNEVELOnThumbnailUpdated( SYNEVELClientAddress a_Client,
		int* ar_rhvndWindow );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCWorkstation.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnApplicationClosed( SYNEVELClientAddress a_Client,
		SYNEVELApplicationInfo a_sAppName );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCWorkstation.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnApplicationStarted( SYNEVELClientAddress a_Client, 
		SYNEVELApplicationInfo a_sAppName );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCWorkstation.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnApplicationBlocked( string a_sAppName );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCWorkstation.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnApplicationListArrived( 
		SYNEVELClientAddress a_synevelFromAddress, SYNEVELApplicationInfoBag a_sApplicationList );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCWorkstation.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnDocumentClosed( SYNEVELClientAddress a_Client,
		string a_sDocName );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCWhiteboard.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnWhiteboardClosed(object a_pClassRoom, object a_pSession);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCPlayer.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnPlayerAnnotationCallback( 
		TAnnotationCallType aAnnotationCallType, 
		ref TAnnotation aAnnotation );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCPlayer.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnPlayerEventCallback( TEventCallback aEventCallback );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCPlayer.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate void SYNEVELOnPlayerTimelineInfo( TimelineInfo info );

	/// <summary>
	/// Callback to SYNEVEL-component holder application to get sended messages.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnSendObject( object a_pClassRoom, object a_pSession,
		object a_pData, string a_strPacketClass );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of IEvbeVel.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnError();
	
	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCAudio.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnAudioConnectionStatusChanged( int a_iStatus );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCAudio.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnAudioError( int a_iError );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCAudio.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnAudioLevel( int iOutEnergy, int iInEnergy );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCConnection.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELConnectionStatusChanged(ConnectionEventArgs p0);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCConnection.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELConnected(bool bReconnected);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCConnection.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnDataReceived( SYNEVELClientAddress a_synevelFromAddress, byte[] a_Data );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCConnection.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnDisConnected( bool a_blReconnecting );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCConnection.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnMembersChanged(SYNEVELClientAddress a_Client, 
		bool a_Left);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCConnection.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnRemoteResponse( SYNEVELClientAddress a_synevelFromAddress,
		int a_iErrorCode, string a_sErrorString );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCConnection.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELOnConnectionProblem();

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCConnection.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELSetScreenClientProperty( 
		SYNEVELClientAddress a_From, SYNEVELProperty a_Property );

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCExternalApplication.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELStopRemoteControl(object a_Classroom, object a_To, 
		string a_IP);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCExternalApplication.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELStartRemoteControlReceive(object a_Classroom, 
		object a_To);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCExternalApplication.
	/// </summary>
	/// <returns>
	/// Returns SYNEVELReturnValue-type integer results of operation.
	/// </returns>
	public delegate int SYNEVELStartRemoteControl(object a_Classroom, object a_To, 
		string a_IP, int a_Hwnd);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCMixer.
	/// </summary>
	public delegate int SYNEVELOnMixerVolumeChanged(object p0,object p1);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCMixer.
	/// </summary>
	public delegate int SYNEVELOnMixerAudioDeviceEventOccured(object p0,object p1);

	/// <summary>
	/// Callback to SYNEVELImpl implementation of ICMCMixer.
	/// </summary>
	public delegate int SYNEVELOnMixerSidetoneChanged(object p0,object p1);

	/// <summary>
	/// Callback to whiteboard holder implementations.
	/// </summary>
	public delegate int SYNEVELOnSnapsReceived (object classroom , 
		object sender , System.Drawing.Bitmap bmp );

	/// <summary>
	/// Callback to whiteboard holder implementations.
	/// </summary>
	public delegate int SYNEVELOnThumbnailReceived (object classroom , 
		object sender , System.Drawing.Bitmap bmp );

	/// <summary>
	/// Callback to application implementations.
	/// </summary>
	public delegate int SYNEVELOnFileUtilStartTransfer (IFileTransfer a_Transfer);

	/// <summary>
	/// Callback to application implementations.
	/// </summary>
	public delegate int SYNEVELOnFileUtilFileListReceived (object a_Classroom, 
		object a_Client, string a_Path, System.IO.FileInfo[] a_Files, bool a_IsShare);

	/// <summary>
	/// Callback to application implementations.
	/// </summary>
	public delegate int SYNEVELOnFileUtilFolderUpdated (object a_Classroom , 
		object a_Sender , string a_Path, bool a_IsShare);

	/// <summary>
	/// Callback to application implementations.
	/// </summary>
	public delegate int SYNEVELOnFileUtilShareListReceived (object a_Classroom, 
		object a_Client, IShareItem[] a_Shares);

	/// <summary>
	/// Callback to application implementations.
	/// </summary>
	public delegate int SYNEVELOnFileUtilFolderShare (IShareItem a_Share, bool a_Removed);

	/// <summary>
	/// Callback to ICMCProperty implementer implementations.
	/// </summary>
	public delegate int SYNEVELOnPropertyChanged (string a_Name, 
		object a_Value, bool a_Hidden , bool a_Remove );

	/// <summary>
	/// Callback to SYNEVELImpl implementation to ICMCExternalApplication.
	/// </summary>
	public delegate int DelegateDeleteScreenServer();

	/// <summary>
	/// Callback to SYNEVELImpl implementation to ICMCExternalApplication.
	/// </summary>
	public delegate void DelegateCreateScreenClient();

	/// <summary>
	/// Callback to SYNEVELImpl implementation to ICMCExternalApplication.
	/// </summary>
	public delegate void DelegateCreateScreenServer();

	/// <summary>
	/// Callback to SYNEVELImpl implementation to ICMCExternalApplication.
	/// </summary>
	public delegate void DelegateUpdateFileTransferError(string src , string dst, string error);
	
	/// <summary>
	/// Callback to SYNEVELImpl implementation to ICMCExternalApplication.
	/// </summary>
	public delegate void DelegateUpdateFileTransferFinished(string src , string dst);
	
	/// <summary>
	/// Callback to SYNEVELImpl implementation to ICMCExternalApplication.
	/// </summary>
	public delegate void DelegateUpdateFileTransferStarted(string src , string dst);

	/// <summary>
	/// Callback for license events.
	/// </summary>
	public delegate void LicenseEventHandler(EventArgs e);
}
