/*
 * Carries one offline flow's state from step to step: the form that owns the dialogs, the helpers
 * the steps call, and the values steps collect. These include the token set by AskTokenProcess and
 * the installation ids set by AskInstallationIdProcess, which request steps copy into the request
 * file.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Pridelio.ActivationTool.Core.Offline.Processes;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
	internal class OfflineFlowData
	{
		public Form UiOwner { get; set; }
		public string ClientMachineId { get; set; }
		public object InputData { get; set; }
		public IApplicationSharedAction CommunicationPoint { get; set; }
		public ValidationHelper Validation { get; set; }

		public XmlRsaManager XmlRsaManager { get; set; }
		public LicenseHelper LicenseHelper { get; set; }
		public InstallationHelper InstallationHelper { get; set; }
		public ProcessesHelper ProcessHelper { get; set; }
		
		public string Token { get; set; }
		public int[] InstallationIds { get; set; }
		public string[] SWIDs { get; set; }

		public LicenseProcessType ProcessType { get; set; }
		public List<int> AllInstallations { get; set; }
	}
}
