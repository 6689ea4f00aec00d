/*
 * What FrmMain hands to the whiteboard client (065) and what it uses around its own forms:
 * the events of the client side, the title text callback and the arguments of loading and
 * saving .swb files.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;

namespace WhiteboardClientGUI
{
	public delegate void ClientSendData(ArrayList message);
	public delegate void ClientSendObject(object graph);
	public delegate void ClientSendMessageString(string message);
	public delegate void ClientSendCurrentCulture();
	public delegate void ClientSendAutoPaste();
	public delegate void ClientSendFitToScreen();
	public delegate void ClientSendClose();
	public delegate void delegateSetTitelText(string text);
	public delegate void CancelHandler();

	/// <summary>
	/// Formatter and stream of one .swb file being loaded or saved.
	/// </summary>
	public class SerializationEventArgs : EventArgs
	{
		private IFormatter formatter;
		private Stream serializationStream;
		private string fileName;

		public SerializationEventArgs(IFormatter formatter, Stream serializationStream, string fileName)
		{
			this.formatter = formatter;
			this.serializationStream = serializationStream;
			this.fileName = fileName;
		}

		public IFormatter Formatter
		{
			get { return formatter; }
		}

		public Stream SerializationStream
		{
			get { return serializationStream; }
		}
	}
}
