/*
 * Keeps the mapping from each StudyAudioDevice role to a system audio device, plus per-role
 * volumes and sidetone state, and raises change events. LoadConfiguration rebuilds the mapping
 * under syncRoot: it clears it, fills in system defaults, lets MixerStorageReader overwrite
 * entries from the XML file, then reapplies volumes and sidetone and calls
 * AssociateNearestDevices. A WMI watcher on Win32_SoundDevice is started and stopped explicitly,
 * and it triggers the same AssociateNearestDevices call on hardware events. An optional timer
 * calls ResetVolumes periodically. VolumeChanged subscriptions pass through a de-duplicating list,
 * and the update timer is torn down when the last subscriber leaves.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using MixerStorage;
using WIN32API.CORE.WinMM;

namespace MixerControl
{
	public partial class Mixer : IAudioDeviceEventInterface, IDisposable
	{
	    public const int VolumeUpdateTime = 1000;
	    private Mixer.SidetoneChangedHandler sidetoneChanged;
	    private EventHandler deviceAssociationsChanged;
	    private EventHandler audioDeviceEventOccured;
	    private Mixer.VolumeChangedHandler volumeChangedHandlers;
	    /// <summary>
	    /// Mirrors the handlers combined into volumeChanged so duplicates can be rejected and the
	    /// last removal detected; guarded by syncRoot.
	    /// </summary>
	    private List<Mixer.VolumeChangedHandler> volumeChangedSubscribers;
	    private Timer volumeResetTimer;
	    private Timer volumeUpdateTimer;
	    /// <summary>
	    /// Keyed by the role cast to int, so alias names such as Speech and Playback share key 0.
	    /// </summary>
	    private Dictionary<int, AudioDevice> deviceAssociations;
	    /// <summary>
	    /// Per-role volumes read from the configuration file, keyed like deviceAssociations.
	    /// </summary>
	    private Dictionary<int, float> deviceVolumes;
	    private Dictionary<int, float> currentVolumes;
	    private bool sidetoneMuted;
	    private float sidetoneVolume;
	    private unsafe MMDeviceEnumerator* deviceEnumerator;
	    private StudyAudioDevice selectedDevice;
	    private string configurationDirectory;
	    private string configurationFile;
	    /// <summary>
	    /// Guards the maps, configuration loading and VolumeChanged subscriptions. Monitor is
	    /// re-entrant, so LoadConfiguration can call ResetAssociations while holding it.
	    /// </summary>
	    private object syncRoot;
	    private object tag;
	    private bool isSidetoneSupported;
	    /// <summary>
	    /// Directory plus file name from the last LoadConfiguration, set before the file is read;
	    /// Export and Import use it.
	    /// </summary>
	    private string configurationPath;
	    private ManagementEventWatcher managementEventWatcher;
	    /// <summary>
	    /// Kept so StopReceivingSoundDeviceEvents can detach the same delegate that was attached.
	    /// </summary>
	    private EventArrivedEventHandler eventArrivedHandler;

        public event Mixer.VolumeChangedHandler VolumeChanged
		{
			add
            {
                Monitor.Enter(this.syncRoot);
                try
                {
                    // List.Contains uses delegate equality (same target and method), so
                    // subscribing the same method on the same object twice is ignored.
                    if (!this.volumeChangedSubscribers.Contains(value))
                    {
                        this.volumeChanged += value;
                        this.volumeChangedSubscribers.Add(value);
                    }
                }
                finally
                {
                    Monitor.Exit(this.syncRoot);
                }
            }
			
			remove
            {
                Monitor.Enter(this.syncRoot);
                try
                {
                    if (this.volumeChangedSubscribers.Count != 0)
                    {
                        if (this.volumeChangedSubscribers.Contains(value))
                        {
                            this.volumeChanged -= value;
                            this.volumeChangedSubscribers.Remove(value);
                        }
                        // Reached with a zero count only when this removal emptied the list; the
                        // volume update timer is then disposed and cleared.
                        if (this.volumeChangedSubscribers.Count == 0 && this.volumeUpdateTimer != null)
                        {
                            this.volumeUpdateTimer.Dispose();
                            this.volumeUpdateTimer = null;
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(this.syncRoot);
                }
            }
        }

        public event Mixer.SidetoneChangedHandler SidetoneChanged
		{
			// Synchronized locks the Mixer instance itself, not syncRoot, for these accessors.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
            {
                this.sidetoneChanged = (Mixer.SidetoneChangedHandler)Delegate.Combine(this.sidetoneChanged, value);
            }
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
            {
                this.sidetoneChanged = (Mixer.SidetoneChangedHandler)Delegate.Remove(this.sidetoneChanged, value);
            }
        }

        protected void raise_SidetoneChanged(object value0, SidetoneChangedEventArgs value1)
		{
			// Copying the delegate first keeps a concurrent unsubscribe from leaving null between
			// the check and the call.
			Mixer.SidetoneChangedHandler handler = this.sidetoneChanged;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		public event EventHandler DeviceAssociationsChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
            {
                this.deviceAssociationsChanged = (EventHandler)Delegate.Combine(this.deviceAssociationsChanged, value);
            }
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
            {
                this.deviceAssociationsChanged = (EventHandler)Delegate.Remove(this.deviceAssociationsChanged, value);
            }
        }

        protected void raise_DeviceAssociationsChanged(object value0, EventArgs value1)
		{
			EventHandler handler = this.deviceAssociationsChanged;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}
		
		public event EventHandler AudioDeviceEventOccured
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
            {
                this.audioDeviceEventOccured = (EventHandler)Delegate.Combine(this.audioDeviceEventOccured, value);
            }
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
            {
                this.audioDeviceEventOccured = (EventHandler)Delegate.Remove(this.audioDeviceEventOccured, value);
            }
        }

        protected void raise_AudioDeviceEventOccured(object value0, EventArgs value1)
		{
			EventHandler handler = this.audioDeviceEventOccured;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		private void ReleaseUnmanagedResources()
		{
			this.StopReceivingSoundDeviceEvents();
		}

		public AudioDevice GetAssociatedDevice(StudyAudioDevice study)
		{
			AudioDevice result;
			Monitor.Enter(this.syncRoot);
			try
			{
				// A role with no association yields null; aliases resolve to the same entry
				// because lookup uses the integer value.
				if (this.deviceAssociations.ContainsKey((int)study))
				{
					result = this.deviceAssociations[(int)study];
				}
				else
				{
					result = null;
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
			return result;
		}
		
		public void SetVolume(StudyAudioDevice study, float volume)
		{
			this.ApplyVolume(study, volume, true);
		}

		/// <summary>
		/// Zero disposes the reset timer; any other value starts or restarts it with no delay, so
		/// ResetVolumes runs at once on a thread-pool thread and then every ms milliseconds, e.g.
		/// 5000 gives an immediate reset and one every five seconds.
		/// </summary>
		public void SetVolumeResetInterval(int ms)
		{
			if (ms == 0)
			{
				IDisposable timer = this.volumeResetTimer;
				if (timer != null)
				{
					timer.Dispose();
				}
				this.volumeResetTimer = null;
			}
			else
			{
				Timer timer = this.volumeResetTimer;
				if (timer == null)
				{
					this.volumeResetTimer = new Timer(this.OnVolumeResetTimer, null, 0, ms);
				}
				else
				{
					timer.Change(0, ms);
				}
			}
		}
		
		private void OnVolumeResetTimer(object state)
		{
			this.ResetVolumes();
		}
		
		/// <summary>
		/// A null field means no stored value and is skipped. A fresh SidetoneDevice holds false
		/// and 0f, so after loading a file with no Sidetone element this calls
		/// SetSidetoneMute(false) and SetSidetoneVolume(0f).
		/// </summary>
		public void ResetSidetone(SidetoneDevice sidetoneDevice)
		{
		    if (sidetoneDevice == null)
		    {
		        return;
		    }
		    // An InvalidOperationException from either setter is swallowed; if the mute call
		    // throws, the volume is not applied.
		    try
		    {
		        var isMuted = sidetoneDevice.IsMuted;
		        if (isMuted != null)
		        {
		            this.SetSidetoneMute((bool)isMuted);
		        }
		        var volume = sidetoneDevice.Volume;
		        if (volume != null)
		        {
		            this.SetSidetoneVolume((float)volume);
		        }
		    }
		    catch (InvalidOperationException)
		    {
			}
		}
		
		/// <summary>
		/// Defaults go in first, then file entries overwrite them role by role. A missing file is
		/// logged and leaves the defaults; other errors, such as a missing Mixer or Devices node or
		/// a bad number, propagate after any entries already read.
		/// </summary>
		public void LoadConfiguration(string file)
		{
			if (file == null)
			{
				throw new ArgumentNullException("file", "Filename must be provided");
			}
			Monitor.Enter(this.syncRoot);
			try
			{
				try
				{
					Logger.LoggerClient.Log.LogInformation("MixerControl", "Mixer::LoadConfiguration: loading audio configuration...");
					this.ResetAssociations();
					InvalidOperationException ex = null;
					// A failure to read system defaults is logged and loading continues, so the
					// file can still fill the maps.
					try
					{
						this.SetDefaultAssociations();
					}
					catch (InvalidOperationException ex2)
					{
						ex = ex2;
						Logger.LoggerClient.Log.LogWarning("MixerControl", "Mixer::LoadConfiguration::SetDefaultAssociations exception occured. Details: " + ex.ToString());
					}
					// Plain concatenation, so the directory must end with a separator: "cfg\\" +
					// "mixer.xml" gives "cfg\\mixer.xml". The path is stored even if the file is
					// missing.
					this.configurationPath = this.configurationDirectory + file;

					var mixerStorage = new MixerStorageReader(this.configurationDirectory + file);

					var sidetoneDevice = new SidetoneDevice();

					// Writes straight into the live dictionaries, replacing the default for each
					// role found in the file.
					mixerStorage.Load(this.deviceAssociations, this.deviceVolumes, sidetoneDevice);

					// Runs only after the file was read; a missing file jumps to the catch and
					// skips these steps.
					this.ResetVolumes();
					this.ResetSidetone(sidetoneDevice);
					this.RefreshSidetone();
					this.AssociateNearestDevices();
				}
				catch (System.IO.FileNotFoundException ex3)
				{
					Logger.LoggerClient.Log.LogWarning("MixerControl", "Mixer::LoadConfiguration: FileNotFoundException occured. Details: " + ex3.ToString());
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
		}

		public void LoadConfiguration()
		{
			this.LoadConfiguration(this.configurationFile);
		}

		public void SaveConfiguration()
		{
			this.SaveConfiguration(this.configurationFile);
		}

		public string ExportDeviceAssociations()
		{
			var text = (string)null;
			try
			{
				// Yields the raw file text, or null on any failure, including a null path before
				// the first LoadConfiguration.
				text = System.IO.File.ReadAllText(this.configurationPath);
			}
			catch (Exception ex)
			{
				Logger.LoggerClient.Log.LogError("MixerControl", "Mixer::ExportDeviceAssociations Exception occured: " + ex.ToString());
			}
			return text;
		}

		public void ImportDeviceAssociations(string p)
		{
			try
			{
				// Overwrites the file without reloading it, so the maps change only on the next
				// LoadConfiguration; no lock is taken.
				System.IO.File.WriteAllText(this.configurationPath, p);
			}
			catch (Exception ex)
			{
				Logger.LoggerClient.Log.LogError("MixerControl", "Mixer::ImportDeviceAssociations Exception occured: " + ex.ToString());
			}
		}
		
		/// <summary>
		/// Clears in place rather than replacing, since LoadConfiguration hands these same
		/// instances to the reader.
		/// </summary>
		public void ResetAssociations()
		{
			Monitor.Enter(this.syncRoot);
			try
			{
				var dictionary = this.deviceAssociations;
				if (dictionary != null)
				{
					dictionary.Clear();
				}
				var dictionary2 = this.deviceVolumes;
				if (dictionary2 != null)
				{
					dictionary2.Clear();
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
		}
		
		/// <summary>
		/// The default capture device becomes Microphone; the default playback device becomes both
		/// Playback and Loopback. LineIn gets no default, and no lock is taken here.
		/// </summary>
		public void SetDefaultAssociations()
		{
			var audioDevices = this.GetAudioDevices(DeviceType.Capture);
			foreach (AudioDevice current in audioDevices)
			{
				if (current.IsDefault)
				{
					this.AssociateDevice(StudyAudioDevice.Microphone, current);
				}
			}
			var audioDevices2 = this.GetAudioDevices(DeviceType.Playback);
			foreach (AudioDevice audioDevice in audioDevices2)
			{
				if (audioDevice.IsDefault)
				{
					this.AssociateDevice(StudyAudioDevice.Playback, audioDevice);
					this.AssociateDevice(StudyAudioDevice.Loopback, audioDevice);
				}
			}
		}

		/// <summary>
		/// Caller-owned value; the mixer only stores it.
		/// </summary>
		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		public bool IsSidetoneSupported
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isSidetoneSupported;
			}
		}

		/// <summary>
		/// Returns at once if a watcher already exists; setup errors are logged, not thrown.
		/// </summary>
		public void StartReceivingSoundDeviceEvents()
		{
			WqlEventQuery wqlEventQuery = null;
			ManagementScope managementScope = null;
			if (this.managementEventWatcher != null)
			{
				Logger.LoggerClient.Log.LogInformation("MixerControl", "Object is already receiving sound device events. Returning...");
				return;
			}
			try
			{
			    managementScope = new ManagementScope("root\\CIMV2")
			    {
			        Options =
			        {
			            EnablePrivileges = true
			        }
			    };
				Logger.LoggerClient.Log.LogInformation("MixerControl", "Setting up ManagementEventWatcher for sound devices...");
				wqlEventQuery = new WqlEventQuery();
				// __InstanceOperationEvent covers creation, modification and deletion of
				// Win32_SoundDevice instances, and the two-second WITHIN interval sets how often
				// WMI polls.
				wqlEventQuery.EventClassName = "__InstanceOperationEvent";
				wqlEventQuery.WithinInterval = new TimeSpan(0, 0, 2);
				wqlEventQuery.Condition = "TargetInstance ISA 'Win32_SoundDevice' ";
				this.managementEventWatcher = new ManagementEventWatcher(managementScope, wqlEventQuery);
				Logger.LoggerClient.Log.LogInformation("MixerControl", "ManagementEventWatcher set.");
			}
			catch (Exception ex)
			{
				Logger.LoggerClient.Log.LogError("MixerControl", ex.ToString());
			}
			try
			{
				Logger.LoggerClient.Log.LogInformation("MixerControl", "Setting up handler and starting to listen USB events...");
				var value = new EventArrivedEventHandler(this.OnSoundDeviceEvent);
				this.eventArrivedHandler = value;
				// If setup above failed, the watcher is null here and this throws; the catch logs
				// it and leaves the field null, so a later call can try again.
				this.managementEventWatcher.EventArrived += value;
				this.managementEventWatcher.Start();
				Logger.LoggerClient.Log.LogInformation("MixerControl", "USB event handling started.");
			}
			catch (Exception ex2)
			{
				Logger.LoggerClient.Log.LogError("MixerControl", ex2.ToString());
				ManagementEventWatcher watcher = this.managementEventWatcher;
				if (watcher != null)
				{
					watcher.Stop();
					watcher.Dispose();
				}
				this.managementEventWatcher = null;
			}
		}

		/// <summary>
		/// Stops, detaches and disposes the watcher and clears the field; with no watcher it only
		/// logs, and errors are logged rather than thrown.
		/// </summary>
		public void StopReceivingSoundDeviceEvents()
		{
			try
			{
				Logger.LoggerClient.Log.LogInformation("MixerControl", "Disabling device event handling...");
				ManagementEventWatcher watcher = this.managementEventWatcher;
				if (watcher != null)
				{
					watcher.Stop();
					var value = this.eventArrivedHandler;
					if (value != null)
					{
						this.managementEventWatcher.EventArrived -= value;
					}
					watcher.Dispose();
					Logger.LoggerClient.Log.LogInformation("MixerControl", "Device event handling disabled.");
					this.managementEventWatcher = null;
				}
				else
				{
					Logger.LoggerClient.Log.LogInformation("MixerControl", "managementEventWatcher = null");
				}
			}
			catch (Exception ex)
			{
				Logger.LoggerClient.Log.LogError("MixerControl", ex.ToString());
			}
		}

		/// <summary>
		/// Raised asynchronously by the watcher for each sound-device event; no lock is taken here.
		/// </summary>
		private void OnSoundDeviceEvent(object sender, EventArrivedEventArgs e)
		{
			Logger.LoggerClient.Log.LogInformation("MixerControl", "Event received from Win32_SoundDevice...");
			this.AssociateNearestDevices();
		}

		private void OnDeviceAssociationsChanged(EventArgs e)
		{
			EventHandler handler = this.deviceAssociationsChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Private backing event that actually stores VolumeChanged handlers; the public accessors
		/// add to it only after checking volumeChangedSubscribers.
		/// </summary>
		private event Mixer.VolumeChangedHandler volumeChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
            {
                this.volumeChangedHandlers = (Mixer.VolumeChangedHandler)Delegate.Combine(this.volumeChangedHandlers, value);
            }
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
            {
                this.volumeChangedHandlers = (Mixer.VolumeChangedHandler)Delegate.Remove(this.volumeChangedHandlers, value);
            }
		}

		protected void raise_volumeChanged(object value0, VolumeChangedEventArgs value1)
		{
			Mixer.VolumeChangedHandler handler = this.volumeChangedHandlers;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

        /// <summary>
        /// True runs ReleaseManagedResources; false only stops the WMI watcher.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            if (p)
            {
                this.ReleaseManagedResources();
            }
            else
            {
                this.StopReceivingSoundDeviceEvents();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime not to finalize this object, since cleanup already ran.
            GC.SuppressFinalize(this);
        }
        public delegate void SidetoneChangedHandler(object sender, SidetoneChangedEventArgs arg);
		public delegate void VolumeChangedHandler(object sender, VolumeChangedEventArgs arg);
	}
}
