namespace Streamer
{
	/// <summary>
	/// Streamer command ids.
	/// </summary>
	public enum Commands
	{
		Play=0,
		Stop=1,
		Status=2,
		List=3,
		SetNetwork=4,
		GetStreamSDP=5,
		GetDllVersion=6,
		RemoveFile=7,
		GetHostname=8,
		SetHostname=9,
		ChangePassword=10,
		SetMulticastBase=11,
		GetMulticastBase=12,
		PauseOrContinue=13,
		Rename=14,
		// The names the bridge (021) and the client (003) use for the same commands.
		Start=Play,
		StartStop=PauseOrContinue,
		StreamStatusList=Status,
		Administrator_State=Status,
		StreamFileList=List,
		File_List=List,
		GetMmsFileURLIP=GetStreamSDP,
		Stream_Info=GetStreamSDP,
		Stop_Stream=Stop
	}

	/// <summary>
	/// Streamer property ids
	/// </summary>
	public enum Properties
	{
		Id=0, // The identification number of the stream.
		Source=1, // The source to stream from (TV|VGA|S-VID|FFMPEG)
		File=2, // The filename to stream to.
		Config=3, // The config file to setup a stream.
		Ip=4, // The streaming servers own IP.
		Netmask=5, // The streaming servers netmask.
		Quality=6, // The requested quality of the stream. (1-100)
		ServerAddress=7, // The servers multicast address.
		StreamFileNames=8, // The list of possible available media files to stream.
		StreamStatusList=9, // The list of possible available streams.
		StreamSdpAddress=10, // The address the SDP file for the specific is accessible from.
		DllVersion=11, // The version of the used  streamer library.
		Username=12, // The username to use to login.
		Password=13 , // The password to use to login.
		Size=14, // The size of the current media to stream.
		FileSize=15,
		Deinterlace=16 , // Whether to deinterlace the media.
		Hostname=17, // The hostname of the host.
		NewPassword=18, // The new password to use.
		MulticastBase=19, // The multicast base octets.
		DHCPHost=20, // Use DHCP to retrieve IP.
		Gateway=21, // The hosts gateway address.
		Norm=22, // Read-only property for the current norm.
		StreamIndex=23,
		Unknown=24,
		IsAlive=25,
		IsConnected=26,
		Input=27,
		OldFilename=28,
		NewFilename=29,
		LocalStreamerId=30,
		StreamName=31,
		Public=32,
		Player=33,
		// The names the bridge (021) and the client (003) use for the same properties.
		etype_StreamId=Id,
		etype_Source=Source,
		etype_IP=Ip,
		ServerName=Ip,
		ServerNumber=LocalStreamerId,
		etype_Address=StreamSdpAddress,
		MmsURLIP=StreamSdpAddress
	}

}
