/*
 * License step that works like the activation step, except that its result carries the
 * ReActivation process type.
 */
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
	internal class ReactivationLicenseProcess : ActivationLicenseProcess
	{
		public ReactivationLicenseProcess(IOfflineProcess next)
			: base(next)
		{
		}

		protected override ValidationResult ProcessLicence(OfflineFlowData context, string licensePath)
		{
			return ProcessLicence(context, licensePath, LicenseProcessType.ReActivation);
		}

	}
}
