/*
 * Offline uninstall step. The request lists every known installation and the product ids, and
 * completion removes those products' licenses locally before finishing the flow.
 */
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
	class UninstallRequestProcess : RequestProcess
	{
		protected override RequestFileData GenerateRequest(OfflineFlowData context)
		{
			var request = base.GenerateRequest(context);
			request.InstallationIds = context.AllInstallations.ToArray();
			request.SWIDs = context.SWIDs;
			return request;
		}

		protected override void Complete(OfflineFlowData context)
		{
			FinishFlow(context, context.ProcessHelper.HandleOfflineUninstallation(context.SWIDs));
		}
	}
}
