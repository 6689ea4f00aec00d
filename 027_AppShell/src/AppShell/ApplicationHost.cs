using System.CodeDom.Compiler;
using System.ComponentModel;
using Microsoft.VisualBasic.CompilerServices;


namespace AppShell
{
	[GeneratedCode("MyTemplate", "8.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
	internal class ApplicationHost : Microsoft.VisualBasic.ApplicationServices.ApplicationBase
	{
		public ApplicationHost()
		{
		}
	}
}
