/*
 * Offline step that asks for text and passes it to UpdateInput. True moves the flow on through
 * Complete, false shows the prompt again, and cancelling ends the flow with UserCancel. The base
 * UpdateInput accepts any input without storing it.
 */
using System.Windows.Forms;
using Pridelio.ActivationTool.Exceptions;
using Pridelio.ActivationTool.Properties;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
	internal class UserInputProcess : BaseOfflineProcess
	{
		private readonly string message;

		public UserInputProcess(string message)
		{
			this.message = message;
		}

		public UserInputProcess(string message, IOfflineProcess next)
			: base(next)
		{
			this.message = message;
		}

		public override void Execute(OfflineFlowData context)
		{
			bool canContinue;
			
			do
			{
				canContinue = true;
				TextInputDialog.RequestText(context.UiOwner, message, false, 
					delegate(string input)
					{
						if (this.UpdateInput(context, input))
						{
							this.Complete(context);
						}
						else
						{
							canContinue = false;
						}
					}, 
					delegate
					{
						Cancel(context);
					});
			}
			while (!canContinue);
		}

		protected virtual bool UpdateInput(OfflineFlowData context, string inputData)
		{
			return true;
		}
	}
}
