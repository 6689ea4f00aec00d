using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DocManager;
using EvbeVel;
using Microsoft.Win32;
using Xunit;

namespace Controls.Tests
{
	// The viewer is a shell script named in the DocManager setting; it marks that it started.
	public class DocManagerTests : IDisposable
	{
		const string SettingKey = @"Software\Pridelio\Shared components\DocManager";
		readonly string folder = Path.Combine(Path.GetTempPath(), "controls-docmanager-" + Guid.NewGuid().ToString("N"));
		readonly string document, started;
		readonly List<string> closed = new List<string>();
		readonly DocumentOpener opener = new DocumentOpener();

		public DocManagerTests()
		{
			Directory.CreateDirectory(folder);
			document = Path.Combine(folder, "lesson.txt");
			started = Path.Combine(folder, "started");
			File.WriteAllText(document, "text");
			opener.DocumentClosed += name => { lock (closed) closed.Add(name); };
		}

		void Viewer(string seconds)
		{
			string script = Path.Combine(folder, "viewer.sh");
			File.WriteAllText(script, "#!/bin/sh\ntouch '" + started + "'\nexec sleep " + seconds + "\n");
			System.Diagnostics.Process.Start("chmod", "+x '" + script + "'").WaitForExit();
			using (var key = Registry.CurrentUser.CreateSubKey(SettingKey))
				key.SetValue("Viewer", script);
		}

		static Dictionary<string, string> State(string state, string exit = null)
		{
			var properties = new Dictionary<string, string> { { EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE, state } };
			if (exit != null) properties.Add(EvbeVelDefs.RROBJ_DOCCTRL_PROP_EXITTYPE, exit);
			return properties;
		}

		static bool Within(int milliseconds, Func<bool> condition)
		{
			for (int waited = 0; !condition(); waited += 50)
			{
				if (waited > milliseconds) return false;
				Thread.Sleep(50);
			}
			return true;
		}

		[Fact]
		public void ViewerExitReportsTheDocumentClosed()
		{
			Viewer("1");
			opener.Open(document, State(EvbeVelDefs.RROBJ_DOCSTATE_NAME_OPENED));
			Assert.True(Within(10000, () => { lock (closed) return closed.Count == 1; }));
			Assert.Equal(document, closed[0]);
			Assert.True(File.Exists(document));
		}

		[Fact]
		public void CloseWithDeleteKillsTheViewerAndDeletesTheDocument()
		{
			Viewer("30");
			opener.Open(document, State(EvbeVelDefs.RROBJ_DOCSTATE_NAME_OPENED));
			Assert.True(Within(10000, () => File.Exists(started)));
			Thread.Sleep(200);
			opener.Close(document, State(EvbeVelDefs.RROBJ_DOCSTATE_NAME_CLOSED, EvbeVelDefs.RROBJ_DOCEXITTYPE_NAME_DELETE));
			Assert.Equal(new[] { document }, closed.ToArray());
			Assert.True(Within(10000, () => !File.Exists(document)));
		}

		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(SettingKey, false);
			Directory.Delete(folder, true);
		}
	}
}
