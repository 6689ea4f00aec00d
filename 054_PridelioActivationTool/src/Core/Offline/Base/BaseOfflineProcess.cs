/*
 * Base for the steps of the offline licensing flow, linked as a chain. A step's Execute does its
 * work and calls Complete, which runs the next step with the same OfflineFlowData, or does nothing
 * when no next step is set. A flow ends when FinishFlow passes a ValidationResult to the context's
 * CommunicationPoint; Cancel does this with a UserCancel result.
 */
using System.Windows.Forms;
using Pridelio.ActivationTool.Core.Offline.Processes;
using Pridelio.ActivationTool.Exceptions;
using Pridelio.ActivationTool.Properties;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
	internal abstract class BaseOfflineProcess : IOfflineProcess
	{
		private IOfflineProcess nextProcess;

		protected BaseOfflineProcess()
		{
		}

		protected BaseOfflineProcess(IOfflineProcess next)
		{
			this.nextProcess = next;
		}


		public void SetNext(IOfflineProcess next)
		{
			this.nextProcess = next;
		}

		public abstract void Execute(OfflineFlowData context);
		
		/// <summary>
		/// Returns true unless the dialog invokes its first callback, which sets false; the second
		/// callback leaves it true.
		/// </summary>
		public virtual bool CancelMessage(OfflineFlowData context, string message)
		{
			bool result = true;

			MessageDialog.ShowMessage(context.UiOwner, message, false,
				delegate 
				{
					result = false;
				},
				delegate
				{ 

				}, null);

			return result;
		}

		public void Cancel(OfflineFlowData context)
		{
			ValidationResult result = new ValidationResult() {
				Result = false,
				ErrorCode = (int)EServerResponseType.ValidationResult,
				ErrorSubCode = (int)EProcessesValidationResult.UserCancel,
				ProcessType = context.ProcessType
			};

			FinishFlow(context, result);
		}

		public void FinishFlow(OfflineFlowData context, ValidationResult result)
		{
			context.CommunicationPoint.LicenseValidationResult(result);
		}

		protected virtual void Complete(OfflineFlowData context)
		{
			if (this.nextProcess != null)
			{
				this.nextProcess.Execute(context);
			}
		}
	}
}
