/*
 * Makes short random keywords and reads or replaces the keyword element inside the top-level
 * definitions element of an XML document. MffHelper passes the XML text of a package file through
 * GetKeyword and AddKeyword.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography;

namespace DRM
{
	public class Keyword
	{
		/// <summary>
		/// Salts the title with 8 random bytes formatted like "1A-2B-...", so the same title gives
		/// a different keyword on each call. Only the first 4 bytes of the MD5 hash are kept, which
		/// gives 8 uppercase hex characters.
		/// </summary>
		public static string TitleToKeyword(string title)
		{
			byte[] random = new byte[8];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(random);
			title = title + BitConverter.ToString(random);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] data = md5.ComputeHash(Encoding.Unicode.GetBytes(title));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Math.Min(data.Length, 4); i++)
				sb.Append(data[i].ToString("X2"));
			return sb.ToString();
		}

		/// <summary>
		/// Returns the inner text of the keyword element under the root definitions element, or
		/// null if either is missing. With the layout AddKeyword writes, this is the text of its
		/// single string child. Setting XmlResolver to null stops external resources from being
		/// resolved while loading.
		/// </summary>
		public static string GetKeyword(string xml)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xml);
			XmlNode nodeDefs = FindNode(xmlDoc.ChildNodes, Common.Constants.Definitions);
			if (nodeDefs == null)
				return null;

			nodeDefs = FindNode(nodeDefs.ChildNodes, Common.Constants.MfxKeywordList);
			if (nodeDefs == null)
				return null;
			return nodeDefs.InnerText;
		}

		/// <summary>
		/// Checks only the direct children, by qualified name, and returns the first match.
		/// </summary>
		private static XmlNode FindNode(XmlNodeList list, string name)
		{
			foreach (XmlNode node in list)
			{
				if (node.Name == name)
					return node;
			}
			return null;
		}

		/// <summary>
		/// Replaces any existing keyword element with a new one holding one string child whose text
		/// is key, then serialises the whole document back to text. Returns null when there is no
		/// root definitions element.
		/// </summary>
		public static string AddKeyword(string xml, string key)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xml);
			XmlNode nodeDefs = FindNode(xmlDoc.ChildNodes, Common.Constants.Definitions);
			if (nodeDefs == null)
				return null;

			XmlNode keyNode = FindNode(nodeDefs.ChildNodes, Common.Constants.MfxKeywordList);
			if (keyNode != null)
				nodeDefs.RemoveChild(keyNode);

			keyNode = xmlDoc.CreateNode(XmlNodeType.Element, Common.Constants.MfxKeywordList, "");
			XmlNode innerNode = xmlDoc.CreateNode(XmlNodeType.Element, "string", "");
			innerNode.InnerText = key;
			keyNode.AppendChild(innerNode);

			nodeDefs.AppendChild(keyNode);

			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);
			xmlDoc.WriteTo(xw);
			// Closing the XML writer flushes it, so sw holds the full text before ToString.
			xw.Close();
			sw.Close();
			return sw.ToString();
		}
	}
}
