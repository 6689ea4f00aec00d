using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DocManager;
using EvbeVel;
using Xunit;

namespace Multimedia.Tests
{
	public class DocumentTests
	{
		[Fact]
		public void ADocumentOpensAndClosingItWithoutSavingEndsItAndTellsTheOwner()
		{
			// Without a desktop the shell runs an executable document itself.
			string folder = Path.Combine(Path.GetTempPath(), "mm-doc-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(folder);
			string marker = Path.Combine(folder, "opened");
			string document = Path.Combine(folder, "lesson.sh");
			File.WriteAllText(document, "#!/bin/sh\necho $$ > " + marker + "\nexec sleep 30\n");
			Process.Start("chmod", "+x " + document).WaitForExit();
			var opener = new DocumentOpener();
			var closed = new List<string>();
			opener.DocumentClosed += name => closed.Add(name);
			try
			{
				opener.Open(document, new Dictionary<string, string> { { EvbeVelDefs.RROBJ_DOCCTRL_PROP_DOCSTATE, EvbeVelDefs.RROBJ_DOCSTATE_NAME_OPENED } });
				for (int i = 0; i < 100 && !File.Exists(marker); i++) Thread.Sleep(50);
				Thread.Sleep(100);
				var running = Process.GetProcessById(int.Parse(File.ReadAllText(marker).Trim()));

				opener.Close(document, new Dictionary<string, string> { { EvbeVelDefs.RROBJ_DOCCTRL_PROP_EXITTYPE, EvbeVelDefs.RROBJ_DOCEXITTYPE_NAME_NOSAVE } });

				Assert.Equal(new[] { document }, closed);
				Assert.True(running.WaitForExit(5000));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
