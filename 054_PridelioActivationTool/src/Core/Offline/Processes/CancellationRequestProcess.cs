/*
 * Cancellation request step that also writes the selected installation ids into the request. It
 * then finishes the flow with HandleOfflineCancellation for the first id, so InstallationIds must
 * hold at least one id by then.
 */
using Pridelio.ActivationTool.Core.Offline.Base;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
	internal class CancellationRequestProcess : RequestProcess
	{
		protected override RequestFileData GenerateRequest(OfflineFlowData context)
		{
			RequestFileData request = base.GenerateRequest(context);
			request.InstallationIds = context.InstallationIds;
			request.SWIDs = context.SWIDs;

			return request;
		}

		protected override void Complete(OfflineFlowData context)
		{
			this.FinishFlow(context, context.ProcessHelper.HandleOfflineCancellation(context.InstallationIds[0]));
		}
	}
}
