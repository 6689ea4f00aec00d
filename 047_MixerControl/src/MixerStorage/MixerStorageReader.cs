/*
 * Reads the mixer XML file into caller-supplied maps: a Mixer element with Metadata holding
 * FileVersion, then Devices with one child per role plus Sidetone. Load hands subtree readers down
 * through ReadMixer, ReadDevices and ReadDevice; each level closes its own reader, leaving the
 * parent on that element's end tag. Entries read overwrite existing keys, and absent ones leave
 * the maps untouched. A version mismatch only warns, while structural gaps throw
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using MixerControl;

namespace MixerStorage
{
    partial class MixerStorageReader
    {
        private string fileName;
        public MixerStorageReader(string fileName)
        {
            this.fileName = fileName;
        }

        public void Load(Dictionary<int, AudioDevice> devices, Dictionary<int, float> volumes, SidetoneDevice sidetone)
        {
            var xmlReaderSettings = new XmlReaderSettings()
            {
                ConformanceLevel = ConformanceLevel.Document,
                IgnoreWhitespace = true,
                IgnoreComments = true
            };

            XmlReader xmlReader = null;
            try
            {
                xmlReader = XmlReader.Create(this.fileName, xmlReaderSettings);
            }
            catch (System.IO.FileNotFoundException)
            {
                throw;
            }

            try
            {
                // Takes the first Mixer element anywhere in the document; without one the load
                // throws, and the finally still closes the reader.
                if (!xmlReader.ReadToDescendant("Mixer"))
                {
                    throw new InvalidOperationException("Couldn't find Mixer root node in " + this.fileName);
                }
                this.ReadMixer(xmlReader.ReadSubtree(), devices, volumes, sidetone);
            }
            finally
            {
                xmlReader.Close();
            }
        }

        /// <summary>
        /// Opens Mixer, writes a complete Metadata block with FileVersion 1.0, the value
        /// ReadMetadata expects, and leaves Devices open; WriteFooter closes Devices and then
        /// Mixer, so role elements go between the two.
        /// </summary>
        private void WriteHeader(XmlWriter writer)
        {
            writer.WriteStartElement("Mixer");
            writer.WriteStartElement("Metadata");
            writer.WriteElementString("FileVersion", "1.0");
            writer.WriteEndElement();
            writer.WriteStartElement("Devices");
        }

        private void ReadMixer(XmlReader reader, Dictionary<int, AudioDevice> devices, Dictionary<int, float> volumes, SidetoneDevice sidetone)
        {
            try
            {
                // Devices is sought only among siblings after the reader's position, so it must
                // come after Metadata.
                if (reader.ReadToDescendant("Metadata"))
                {
                    this.ReadMetadata(reader.ReadSubtree());
                }
                if (reader.ReadToNextSibling("Devices"))
                {
                    this.ReadDevices(reader.ReadSubtree(), devices, volumes, sidetone);
                }
                else
                {
                    throw new InvalidOperationException("Mixer xml devices node not found in " + this.fileName);
                }
            }
            finally
            {
                reader.Close();
            }
        }

        private void WriteFooter(XmlWriter writer)
        {
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private void ReadMetadata(XmlReader reader)
        {
            try
            {
                if (reader.ReadToDescendant("FileVersion"))
                {
                    var version = reader.ReadString();
                    // A mismatch only warns: a FileVersion of 2.0 logs "Detected version: 2.0"
                    // with the file name, and reading goes on.
                    if (version == null || version.Equals(""))
                    {
                        this.LogWarning("Mixer file version is empty in " + this.fileName);
                    }
                    else if (!version.Equals("1.0"))
                    {
                        this.LogWarning(string.Concat(string.Concat(string.Concat(string.Concat(string.Concat("Incorrect mixer file version. Required version: ", "1.0"), ". Detected version: "), version), " in "), this.fileName));
                    }
                }
                else
                {
                    this.LogWarning("Mixer file is missing version node in " + this.fileName);
                }
            }
            finally
            {
                reader.Close();
            }
        }

        private void LogWarning(string message)
        {
            Logger.LoggerClient.Log.LogWarning("MixerControl", "MixerStorage WARNING: " + message);
        }

        private void ReadDevice(XmlReader reader, Dictionary<int, AudioDevice> devices, Dictionary<int, float> volumes, StudyAudioDevice studyDevice)
        {
            try
            {
                var audioDevice = new AudioDevice();
                // Expected child order is DeviceName, FullName, LineName, Type, HardWareID,
                // Volume, all case-sensitive. Each later name is sought only among following
                // siblings, so a missing or out-of-order element can leave it and those after it
                // unread.
                if (reader.ReadToDescendant("DeviceName"))
                {
                    audioDevice.DeviceName = reader.ReadString();
                }
                if (reader.ReadToNextSibling("FullName"))
                {
                    audioDevice.FullName = reader.ReadString();
                }
                if (reader.ReadToNextSibling("LineName"))
                {
                    audioDevice.LineName = reader.ReadString();
                }
                if (reader.ReadToNextSibling("Type"))
                {
                    // Current culture, no range check: "1" gives Playback, "7" is stored as-is,
                    // and non-numeric text throws FormatException.
                    audioDevice.Type = (DeviceType)int.Parse(reader.ReadString());
                }
                // Stored before HardWareID and Volume are read, so a failing Volume parse still
                // leaves the device mapped; a later element for the same role replaces it.
                devices[(int)studyDevice] = audioDevice;
                if (reader.ReadToNextSibling("HardWareID"))
                {
                    audioDevice.HardwareId = reader.ReadString();
                }
                if (reader.ReadToNextSibling("Volume"))
                {
                    float value = 0.5f;
                    // Invariant culture, so "0.75" parses the same on any locale, while "0,75"
                    // throws FormatException.
                    value = float.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                    volumes[(int)studyDevice] = value;
                }
            }
            finally
            {
                reader.Close();
            }
        }
        private void ReadDevices(XmlReader reader, Dictionary<int, AudioDevice> devices, Dictionary<int, float> volumes, SidetoneDevice sidetone)
        {
            try
            {
                // Visits every node of the Devices subtree and dispatches on element name; unknown
                // names are skipped.
                while (reader.Read())
                {
                    if (reader.LocalName.Equals("Playback"))
                    {
                        // After ReadDevice closes its subtree reader, this reader sits on the
                        // child's end tag, so the next Read moves past the child instead of
                        // walking into it.
                        this.ReadDevice(reader.ReadSubtree(), devices, volumes, StudyAudioDevice.Playback);
                    }
                    else if (reader.LocalName.Equals("Microphone"))
                    {
                        this.ReadDevice(reader.ReadSubtree(), devices, volumes, StudyAudioDevice.Microphone);
                    }
                    else if (reader.LocalName.Equals("LineIn"))
                    {
                        this.ReadDevice(reader.ReadSubtree(), devices, volumes, StudyAudioDevice.LineIn);
                    }
                    else if (reader.LocalName.Equals("Loopback"))
                    {
                        this.ReadDevice(reader.ReadSubtree(), devices, volumes, StudyAudioDevice.Loopback);
                    }
                    else if (reader.LocalName.Equals("Sidetone"))
                    {
                        this.ReadSidetone(reader.ReadSubtree(), sidetone);
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }
    }
}
