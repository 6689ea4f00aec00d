namespace App.Host
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
	partial class ApplicationHost : global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase
	{
		public ApplicationHost()
		{
		}
	}
}
