/*
 * Input step that stores the token when IsTokenValid accepts it; a rejected token returns false,
 * so the prompt comes back without a message.
 */
using Pridelio.ActivationTool.Core.Offline.Base;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
	internal class AskTokenProcess : UserInputProcess
	{
		public AskTokenProcess(string message)
			: base(message)
		{
		}

		public AskTokenProcess(string message, IOfflineProcess next)
			: base(message, next)
		{
		}

		protected override bool UpdateInput(OfflineFlowData context, string token)
		{
			if (context.Validation.IsTokenValid(token))
			{
				context.Token = token;
				return true;
			}
			return false;
		}
	}
}
