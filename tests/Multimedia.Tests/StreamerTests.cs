using System.Collections;
using System.IO;
using Streamer;
using Xunit;

namespace Multimedia.Tests
{
	public class StreamerTests
	{
		[Fact]
		public void TheLocalStreamerIsListedAndAnswersItsCommandsOnTheWorker()
		{
			var control = new StreamerControl();
			try
			{
				control.SetLocalStreamerConfigFilePath(Path.GetTempPath());
				var local = (Hashtable)Assert.Single(control.GetServers());
				Assert.Equal(0, local[Properties.ServerNumber]);

				Hashtable props = new Hashtable();
				control.SendCommand(local, Commands.GetMmsFileURLIP, props, ref props);
				Assert.StartsWith("mms://", (string)props[Properties.MmsURLIP]);
				Assert.EndsWith(":8080", (string)props[Properties.MmsURLIP]);
				control.SendCommand(local, Commands.StreamStatusList, null, ref props);
				Assert.Equal("Tutor video stream", ((Hashtable)Assert.Single(control.StreamStatusList))[Properties.StreamName]);

				// A remote server can be removed, a local streamer stays.
				control.AddServer(new Hashtable { { Properties.ServerName, "Streaming box" } });
				control.RemoveServer("STREAMING BOX");
				control.RemoveServer((string)local[Properties.ServerName]);
				Assert.Same(local, Assert.Single(control.GetServers()));
			}
			finally
			{
				control.Dispose();
			}
		}
	}
}
