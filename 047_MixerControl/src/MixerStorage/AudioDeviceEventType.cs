namespace MixerStorage
{
	public enum AudioDeviceEventType
	{
		DeviceAdded,
		DeviceRemoved
	}
}
