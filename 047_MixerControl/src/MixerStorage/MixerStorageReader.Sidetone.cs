using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using MixerControl;

namespace MixerStorage
{
    // The other half of MixerStorageReader: the sidetone node it reads and the file it reads back.
    partial class MixerStorageReader
    {
        private static readonly string[] deviceNodes = { "Playback", "Microphone", "LineIn", "Loopback" };

        private void ReadSidetone(XmlReader reader, SidetoneDevice sidetone)
        {
            try
            {
                if (reader.ReadToDescendant("IsMuted"))
                {
                    sidetone.IsMuted = bool.Parse(reader.ReadString());
                }
                if (reader.ReadToNextSibling("Volume"))
                {
                    sidetone.Volume = float.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
                }
            }
            finally
            {
                reader.Close();
            }
        }

        public void Save(Dictionary<int, AudioDevice> devices, Dictionary<int, float> volumes, SidetoneDevice sidetone)
        {
            var settings = new XmlWriterSettings() { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(this.fileName, settings))
            {
                this.WriteHeader(writer);
                foreach (KeyValuePair<int, AudioDevice> pair in devices)
                {
                    writer.WriteStartElement(deviceNodes[pair.Key]);
                    this.WriteValue(writer, "DeviceName", pair.Value.DeviceName);
                    this.WriteValue(writer, "FullName", pair.Value.FullName);
                    this.WriteValue(writer, "LineName", pair.Value.LineName);
                    this.WriteValue(writer, "Type", ((int)pair.Value.Type).ToString(CultureInfo.InvariantCulture));
                    this.WriteValue(writer, "HardWareID", pair.Value.HardwareId);
                    if (volumes.ContainsKey(pair.Key))
                    {
                        this.WriteValue(writer, "Volume", volumes[pair.Key].ToString("R", CultureInfo.InvariantCulture));
                    }
                    writer.WriteEndElement();
                }
                if (sidetone != null)
                {
                    writer.WriteStartElement("Sidetone");
                    this.WriteValue(writer, "IsMuted", ((bool)sidetone.IsMuted).ToString());
                    this.WriteValue(writer, "Volume", ((float)sidetone.Volume).ToString("R", CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                this.WriteFooter(writer);
            }
        }

        // A full end tag, so that the reader's ReadString and ReadToNextSibling also step over empty values.
        private void WriteValue(XmlWriter writer, string name, string value)
        {
            writer.WriteStartElement(name);
            writer.WriteString(value ?? "");
            writer.WriteFullEndElement();
        }
    }
}
