/*
 * XmlSerializer helpers. SerializeToStream returns a new MemoryStream over a copy of the buffer's
 * bytes, positioned at the start, so it stays readable after the buffer is disposed.
 * SerializeToXML loads that stream into an XmlDocument.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
	internal class SerializationHelper
	{
		public static Stream SerializeToStream<T>(T value)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			MemoryStream buffer;

			using (buffer = new MemoryStream())
			{
				serializer.Serialize(buffer, value);

				return new MemoryStream(buffer.ToArray());
			}
		}

		public static XmlDocument SerializeToXML<T>(T value)
		{
			XmlDocument result = new XmlDocument();
			result.Load(SerializeToStream(value));
			return result;
		}

		public static T DeserializeFromStream<T>(Stream stream)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			return (T)serializer.Deserialize(stream);
		}
	}
}
