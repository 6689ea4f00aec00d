using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MixerStorage;
using WIN32API.CORE.WinMM;

namespace MixerControl
{
	// The other half of Mixer: the devices come from the sound device stand-in (stubs/SoundDevices).
	public partial class Mixer
	{
		private static readonly string LogId = "MixerControl";
		private Action<string, bool> deviceChangedHandler;

		public Mixer()
		{
			this.syncRoot = new object();
			this.deviceAssociations = new Dictionary<int, AudioDevice>();
			this.deviceVolumes = new Dictionary<int, float>();
			this.currentVolumes = new Dictionary<int, float>();
			this.volumeChangedSubscribers = new List<Mixer.VolumeChangedHandler>();
			this.selectedDevice = StudyAudioDevice.Microphone;
			this.configurationDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine("Pridelio", "Study")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(this.configurationDirectory);
			this.configurationFile = "AudioDeviceAssociations.xml";
			this.configurationPath = this.configurationDirectory + this.configurationFile;
			this.volumeUpdateTimer = new Timer(this.OnVolumeUpdateTimer, null, VolumeUpdateTime, VolumeUpdateTime);
			this.deviceChangedHandler = this.OnSoundDeviceChanged;
			SoundDevices.DeviceChanged += this.deviceChangedHandler;
		}

		public List<AudioDevice> GetAudioDevices(DeviceType type)
		{
			var list = new List<AudioDevice>();
			foreach (SoundDevice sound in SoundDevices.List())
			{
				if (type == DeviceType.CaptureAndPlayback || sound.IsCapture == (type == DeviceType.Capture))
				{
					var device = new AudioDevice();
					device.FullName = sound.Name;
					device.DeviceName = sound.Name;
					device.Type = sound.IsCapture ? DeviceType.Capture : DeviceType.Playback;
					device.IsDefault = sound.IsDefault;
					list.Add(device);
				}
			}
			return list;
		}

		// Playback and its loopback use the playback devices; the microphone and line-in the capture devices.
		public List<AudioDevice> GetAudioDevices(StudyAudioDevice study)
		{
			if (study == StudyAudioDevice.Playback || study == StudyAudioDevice.Loopback)
			{
				return this.GetAudioDevices(DeviceType.Playback);
			}
			return this.GetAudioDevices(DeviceType.Capture);
		}

		public void AssociateDevice(StudyAudioDevice study, AudioDevice device)
		{
			Monitor.Enter(this.syncRoot);
			try
			{
				AudioDevice old = this.GetAssociatedDevice(study);
				if (device == null || !device.Equals(old))
				{
					// The role's stored volume belonged to the previous device.
					this.deviceVolumes.Remove((int)study);
					this.currentVolumes.Remove((int)study);
				}
				if (device == null)
				{
					this.deviceAssociations.Remove((int)study);
				}
				else
				{
					this.deviceAssociations[(int)study] = device;
				}
				if (study == StudyAudioDevice.Playback)
				{
					this.RefreshSidetone();
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
			this.OnDeviceAssociationsChanged(EventArgs.Empty);
		}

		// Binds each role again to the device of the same name, else to the default device, else to none.
		public void AssociateNearestDevices()
		{
			bool changed = false;
			Monitor.Enter(this.syncRoot);
			try
			{
				foreach (int key in new List<int>(this.deviceAssociations.Keys))
				{
					AudioDevice device = this.deviceAssociations[key];
					List<AudioDevice> devices = this.GetAudioDevices((StudyAudioDevice)key);
					AudioDevice nearest = devices.Find(d => d.Equals(device));
					if (nearest == null && key != (int)StudyAudioDevice.LineIn)
					{
						nearest = devices.Find(d => d.IsDefault);
					}
					if (nearest == null)
					{
						this.deviceAssociations.Remove(key);
						changed = true;
					}
					else
					{
						changed |= !nearest.Equals(device);
						this.deviceAssociations[key] = nearest;
					}
				}
				this.RefreshSidetone();
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
			if (changed)
			{
				this.OnDeviceAssociationsChanged(EventArgs.Empty);
			}
		}

		private void ApplyVolume(StudyAudioDevice study, float volume, bool store)
		{
			Monitor.Enter(this.syncRoot);
			try
			{
				AudioDevice device = this.GetAssociatedDevice(study);
				if (device == null)
				{
					throw new InvalidOperationException("No device associated to " + study);
				}
				SoundDevices.SetVolume(device.DeviceName, volume);
				if (store)
				{
					this.deviceVolumes[(int)study] = volume;
				}
				this.currentVolumes[(int)study] = volume;
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
		}

		public float GetVolume(StudyAudioDevice study)
		{
			AudioDevice device = this.GetAssociatedDevice(study);
			if (device == null)
			{
				throw new InvalidOperationException("No device associated to " + study);
			}
			return SoundDevices.Find(device.DeviceName).Volume;
		}

		// Applies the stored volume of each role to its device.
		public void ResetVolumes()
		{
			Monitor.Enter(this.syncRoot);
			try
			{
				foreach (KeyValuePair<int, float> pair in new Dictionary<int, float>(this.deviceVolumes))
				{
					try
					{
						this.ApplyVolume((StudyAudioDevice)pair.Key, pair.Value, false);
					}
					catch (InvalidOperationException ex)
					{
						Logger.LoggerClient.Log.LogWarning(LogId, "Mixer::ResetVolumes: " + ex.Message);
					}
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
		}

		private void OnVolumeUpdateTimer(object state)
		{
			var changes = new List<VolumeChangedEventArgs>();
			Monitor.Enter(this.syncRoot);
			try
			{
				foreach (int key in this.deviceAssociations.Keys)
				{
					float volume;
					float current;
					try
					{
						volume = this.GetVolume((StudyAudioDevice)key);
					}
					catch (InvalidOperationException)
					{
						continue;
					}
					if (this.currentVolumes.TryGetValue(key, out current) && current != volume)
					{
						changes.Add(new VolumeChangedEventArgs((StudyAudioDevice)key, volume));
					}
					this.currentVolumes[key] = volume;
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
			foreach (VolumeChangedEventArgs change in changes)
			{
				this.raise_volumeChanged(this, change);
			}
		}

		// The sidetone belongs to the playback device (a headset mixes the microphone back in).
		private SoundDevice GetSidetoneDevice()
		{
			AudioDevice device = this.GetAssociatedDevice(StudyAudioDevice.Playback);
			SoundDevice sound = device == null ? null : SoundDevices.List().Find(d => d.Name == device.DeviceName);
			if (sound == null || !sound.HasSidetone)
			{
				throw new InvalidOperationException("The playback device has no sidetone");
			}
			return sound;
		}

		public void SetSidetoneMute(bool mute)
		{
			this.GetSidetoneDevice().SidetoneMuted = mute;
			this.sidetoneMuted = mute;
		}

		public bool GetSidetoneMute()
		{
			return this.GetSidetoneDevice().SidetoneMuted;
		}

		public void SetSidetoneVolume(float volume)
		{
			this.GetSidetoneDevice().SidetoneVolume = volume;
			this.sidetoneVolume = volume;
		}

		public float GetSidetoneVolume()
		{
			return this.GetSidetoneDevice().SidetoneVolume;
		}

		public void RefreshSidetone()
		{
			try
			{
				SoundDevice sound = this.GetSidetoneDevice();
				this.isSidetoneSupported = true;
				this.sidetoneMuted = sound.SidetoneMuted;
				this.sidetoneVolume = sound.SidetoneVolume;
			}
			catch (InvalidOperationException)
			{
				this.isSidetoneSupported = false;
			}
			this.raise_SidetoneChanged(this, new SidetoneChangedEventArgs(this.isSidetoneSupported, this.sidetoneVolume, this.sidetoneMuted));
		}

		public void SaveConfiguration(string file)
		{
			Monitor.Enter(this.syncRoot);
			try
			{
				Logger.LoggerClient.Log.LogInformation(LogId, "Mixer::SaveConfiguration: saving " + file);
				var volumes = new Dictionary<int, float>(this.deviceVolumes);
				foreach (int key in this.deviceAssociations.Keys)
				{
					if (!volumes.ContainsKey(key))
					{
						try
						{
							volumes[key] = this.GetVolume((StudyAudioDevice)key);
						}
						catch (InvalidOperationException)
						{
						}
					}
				}
				SidetoneDevice sidetone = null;
				if (this.isSidetoneSupported)
				{
					sidetone = new SidetoneDevice();
					sidetone.IsMuted = this.sidetoneMuted;
					sidetone.Volume = this.sidetoneVolume;
				}
				new MixerStorageReader(this.configurationDirectory + file).Save(this.deviceAssociations, volumes, sidetone);
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
		}

		public void SelectActiveCaptureDevice(StudyAudioDevice study)
		{
			this.selectedDevice = study;
		}

		public void GetActiveCaptureDevice(out StudyAudioDevice study)
		{
			study = this.selectedDevice;
		}

		// Puts the stored selections in force on the devices: the roles' volumes and the sidetone.
		public void ActivateDeviceSelections()
		{
			Logger.LoggerClient.Log.LogInformation(LogId, "Mixer::ActivateDeviceSelections: active capture device " + this.selectedDevice);
			this.ResetVolumes();
			this.RefreshSidetone();
		}

		public override unsafe void OnAudioDeviceEvent(char* pwstrDeviceId, AudioDeviceEventType eventType)
		{
			Logger.LoggerClient.Log.LogInformation(LogId, "Mixer::OnAudioDeviceEvent: " + eventType + " " + new string(pwstrDeviceId));
			this.AssociateNearestDevices();
			this.raise_AudioDeviceEventOccured(this, EventArgs.Empty);
		}

		private unsafe void OnSoundDeviceChanged(string name, bool present)
		{
			fixed (char* id = name)
			{
				this.OnAudioDeviceEvent(id, present ? AudioDeviceEventType.DeviceAdded : AudioDeviceEventType.DeviceRemoved);
			}
		}

		private void ReleaseManagedResources()
		{
			SoundDevices.DeviceChanged -= this.deviceChangedHandler;
			IDisposable timer = this.volumeUpdateTimer;
			if (timer != null)
			{
				timer.Dispose();
			}
			this.volumeUpdateTimer = null;
			this.SetVolumeResetInterval(0);
			this.StopReceivingSoundDeviceEvents();
		}
	}
}
