using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace AppShell
{
	[GeneratedCode("MyTemplate", "8.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
	internal class ComputerHost : Microsoft.VisualBasic.Devices.Computer
	{
		[DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
		public ComputerHost()
		{
		}
	}
}
