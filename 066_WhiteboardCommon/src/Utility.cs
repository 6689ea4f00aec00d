/*
 * Provides two static helpers: the byte length of a marker plus the shared delimiter, and the
 * integer that follows '=' in a message string.
 */
using System;
using System.Diagnostics;

namespace Whiteboard.Common
{
	public class Utility
	{
		private Utility()
		{
		}

		public static int GetHeaderLength(byte[] header)
		{
			int delimlength = Constants.WBDELIM.Length;
			return (header.Length + delimlength);
		}

		public static int ParseUpcomingByteSize(string message)
		{
			int size = 0;
			int equalindex = message.IndexOf(Constants.CMD_CMDPARAMDELIM);
			// If there is no '=', IndexOf gives -1 and the whole message is parsed.
			// "BYTESIZE=1000" yields 1000, while a negative, non-numeric or too-large value yields
			// 0 after a trace line.
			string sizestr = message.Substring(equalindex + 1);

			try
			{
				size = Int32.Parse(sizestr);
				if (size < 0)
				{
					Trace.WriteLine("Whiteboard: negative bytesize in parsing.");
					size = 0;
				}
			}
			catch(ArgumentNullException)
			{
				Trace.WriteLine("Whiteboard: bytesize part null in parsing.");
			}
			catch(FormatException)
			{
				Trace.WriteLine("Whiteboard: bytesize parsing format error.");
			}
			catch(OverflowException)
			{
				Trace.WriteLine("Whiteboard: overflow in bytesize parsing.");
			}

			return size;
		}
	}
}
