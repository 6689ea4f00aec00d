namespace App.Host
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
	sealed partial class ComputerHost : global::Microsoft.VisualBasic.Devices.Computer
	{
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		public ComputerHost()
		{
		}
	}
}
