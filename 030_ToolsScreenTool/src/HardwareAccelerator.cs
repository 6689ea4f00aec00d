/*
 * Finds the registry key of the primary display device and changes that adapter's
 * "Acceleration.Level" value under HKEY_LOCAL_MACHINE. The constructor runs EnumDisplayDevices
 * once and stores the key path; without a primary device found, both public methods return false.
 * SetHardwareAccelerationLevel records the value present before the first change, and
 * ResetHardwareAcceleration writes that value back, or deletes it if none existed. After each
 * write the current display mode is read and applied again with ChangeDisplaySettings. A reset is
 * meant to follow a set; calling it first passes a null value and deletes the entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;

namespace Tools.ScreenTool
{
    public class HardwareAccelerator
    {
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int DISP_CHANGE_SUCCESSFUL = 0;
        /// <summary>
        /// Value read before the first set; null if the entry did not exist. Reset writes it back.
        /// </summary>
        private object accelerationLevelObject;
        /// <summary>
        /// True between a set and the next reset, so later sets do not overwrite the recorded
        /// value.
        /// </summary>
        private bool accelerationLevelSaved;
        /// <summary>
        /// Path relative to HKEY_LOCAL_MACHINE, or null when no primary device was found.
        /// </summary>
        private string keyName;

        public HardwareAccelerator()
        {
            int i = 0;
            int j = 0;
            DISPLAY_DEVICE DD = new DISPLAY_DEVICE();
            try
            {
            // The same buffer is reused for each index. The loop ends when the call returns false
            // for an index past the last device.
            while (EnumDisplayDevices(null, i++, DD.Data, 0))
            {
                // Keys without "System\" are skipped. The part from that word onward is kept so it
                // can be opened under Registry.LocalMachine.
                j = DD.DeviceKey.IndexOf("System\\");
                if (j != -1)
                {
                    int d = Convert.ToInt32(DD.StateFlags);

                    Trace.WriteLine(DD.DeviceKey.ToString());
                    Trace.WriteLine(d.ToString());

                    // StateFlags is a bit mask, so only the primary bit is tested. If several
                    // devices had it, the last one wins.
                    if ((DD.StateFlags & StateFlags.DISPLAY_DEVICE_PRIMARY_DEVICE) == StateFlags.DISPLAY_DEVICE_PRIMARY_DEVICE)
                    {
                        keyName = DD.DeviceKey.Substring(j);
                    }

                }
            }
            }
            catch (TypeLoadException)
            {
                // No user32 display calls on this system (DllNotFound or EntryPointNotFound):
                // no display key is found, so both methods return false.
            }
            // DD is never null here. This only drops the 840-byte buffer.
            if (DD != null)
            {
                DD.Dispose();
                DD = null;
            }
        }

        public bool SetHardwareAccelerationLevel(int accelerationLevel)
        {
            return this.SetHardwareAccelerationLevelInternal(accelerationLevel, false);
        }

        public bool ResetHardwareAcceleration()
        {
            return this.SetHardwareAccelerationLevelInternal(accelerationLevelObject, true);
        }

        private bool SetHardwareAccelerationLevelInternal(object accelerationLevel, bool isReset)
        {
            if (this.keyName == null)
            {
                return false;
            }
            // Opened writable. This is null if the key does not exist, which leads to returning
            // false.
            RegistryKey keyName = Registry.LocalMachine.OpenSubKey(this.keyName, true);
            if (keyName != null)
            {
                // Trace: Set(5) with an existing value 2 records 2. Set(3) keeps 2. Reset writes 2
                // and clears the flag, so the next set records again.
                if (!isReset && !this.accelerationLevelSaved)
                {
                    this.accelerationLevelObject = keyName.GetValue("Acceleration.Level");
                }
                this.accelerationLevelSaved = !isReset;
                // Null comes from a reset whose recorded value was missing, so the entry is
                // removed rather than written.
                if (accelerationLevel == null)
                {
                    keyName.DeleteValue("Acceleration.Level");
                }
                else
                {
                    // A boxed int from SetHardwareAccelerationLevel is stored as a DWORD.
                    keyName.SetValue("Acceleration.Level", accelerationLevel);
                }
                // The two 32-character strings fill the fixed ByValTStr fields, and dmSize gives
                // the API the marshaled size.
                DEVMODE dm = new DEVMODE();
                dm.dmDeviceName = new String(new char[32]);
                dm.dmFormName = new String(new char[32]);
                dm.dmSize = (short)Marshal.SizeOf(dm);
                // A null device and -1 mean the current mode of the primary display. Applying that
                // mode again with flags 0 follows the registry change. The result is ignored, and
                // true is returned either way.
                if (0 != EnumDisplaySettings(null, -1, ref dm))
                {
                    ChangeDisplaySettings(ref dm, 0);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The native DISPLAY_DEVICE is built by hand as a byte buffer. 4+64+256+4+256+256 = 840
        /// bytes, matching the offsets below, and cb must hold that size before the call.
        /// </summary>
        private class DISPLAY_DEVICE
        {
            private byte[] _data;

            /// <summary>
            /// After this, Data is null and every property throws.
            /// </summary>
            public void Dispose()
            {
                if (_data != null)
                {
                    _data = null;
                }
            }

            // DISPLAY_DEVICE.cb (32 bits = 4 bytes)
            // Offset: 0
            public int cb
            {
                get { return BitConverter.ToInt32(Data, 0); }
                set { BitConverter.GetBytes(value).CopyTo(Data, 0); }
            }

            // DISPLAY_DEVICE.DeviceName[32] (16bit * 32 = 512 bits = 64 bytes)
            // Offset: 4
            public string DeviceName
            {
                get
                {
                    // Each string is read as UTF-16 from a fixed-width field, and trailing null
                    // padding is cut off.
                    string value = Encoding.Unicode.GetString(Data, 4, 64);
                    return value.TrimEnd(new char[] { '\0' } );
                }
            }

            // DISPLAY_DEVICE.DeviceString[128] (16bit * 128 = 2048 bits = 256 bytes)
            // Offset: 68
            public string DeviceString
            {
                get
                {
                    string value = Encoding.Unicode.GetString(Data, 68, 256);
                    return value.TrimEnd(new char[] { '\0' });
                }
            }

            // DISPLAY_DEVICE.StateFlags (32 bits = 4 bytes)
            // Offset: 324
            public StateFlags StateFlags
            {
                get { return (StateFlags)BitConverter.ToInt32(Data, 324); }
            }

            // DISPLAY_DEVICE.DeviceID[128] (16bit * 128 = 2048 bits = 256 bytes)
            // Offset: 328
            public string DeviceID
            {
                get
                {
                    string value = Encoding.Unicode.GetString(Data, 328, 256);
                    return value.TrimEnd(new char[] { '\0' });
                }
            }
            // DISPLAY_DEVICE.DeviceKey[128] (16bit * 128 = 2048 bits = 256 bytes)
            // Offset: 584
            public string DeviceKey
            {
                get
                {
                    string value = Encoding.Unicode.GetString(Data, 584, 256);
                    return value.TrimEnd(new char[] { '\0' });
                }
            }

            public override string ToString()
            {
                return string.Format("{0}: {1}", this.DeviceName, this.DeviceString);
            }

            public byte[] Data
            {
                get { return _data; }
            }

            public DISPLAY_DEVICE()
            {
                _data = new byte[840];
                this.cb = _data.Length;
            }
        }

        /// <summary>
        /// Marshaling is positional, so field order and sizes must match the native DEVMODE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public short dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        };

        [Flags]
        private enum StateFlags
        {
            /// <summary>
            /// The only flag tested, as a mask in the constructor.
            /// </summary>
            DISPLAY_DEVICE_PRIMARY_DEVICE = 0x00000004
        }

        private enum ChangeDisplaySettingsFlags
        {
            CDS_DYNAMIC = 0x00000000,
            CDS_UPDATEREGISTRY = 0x00000001,
            CDS_TEST = 0x00000002,
            CDS_GLOBAL = 0x00000008,
            CDS_FULLSCREEN = 0x00000004,
            CDS_RESET = 0x40000000
        }

        /// <summary>
        /// Fills the raw buffer that DISPLAY_DEVICE parses.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, int iDevNum, byte[] lpDisplayDevice, int dwFlags);

        /// <summary>
        /// Returns nonzero on success.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int EnumDisplaySettings(string deviceName, int gMode, ref DEVMODE ipDevMode);

        /// <summary>
        /// The flags value 0 matches CDS_DYNAMIC in the enum above.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int ChangeDisplaySettings(ref DEVMODE lpDevMode, int dwFlags);
    }
}
