/*
 * Reactivation request step: after the file is saved, the flow ends with
 * HandleOfflineReactivation's result.
 */
using Pridelio.ActivationTool.Core.Offline.Base;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
	internal class ReactivationRequestProcess : RequestProcess
	{
		protected override void Complete(OfflineFlowData context)
		{
			this.FinishFlow(context, context.ProcessHelper.HandleOfflineReactivation());
		}
	}
}
