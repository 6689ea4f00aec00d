/*
 * Input step that accepts only the id of an installation already in the installation file and
 * stores it as a one-element InstallationIds.
 */
using System;
using System.Windows.Forms;
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.ActivationTool.Properties;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
	internal class AskInstallationIdProcess : UserInputProcess
	{
		public AskInstallationIdProcess(string message)
			: base(message)
		{
		}

		public AskInstallationIdProcess(string message, IOfflineProcess next)
			: base(message, next)
		{

		}

		protected override bool UpdateInput(OfflineFlowData context, string inputData)
		{
			int installationId;
			// NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 42 "
			// parses to 42. A parse failure, an id with no stored installation or a read error all
			// reach the message below, and returning false makes UserInputProcess ask again.
			if (int.TryParse(inputData, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out installationId))
			{
				try
				{
					var installations = context.InstallationHelper.GetAll();
					if (context.InstallationHelper.GetOneById(installations, installationId) != null)
					{
						context.InstallationIds = new int[1];
						context.InstallationIds[0] = installationId;
						return true;
					}
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError("Can not get installation id.", ex);
				}
			}

			this.ShowMessage(context.UiOwner, Resources.InstallationIdValidationMessageText);
			return false;
		}

		protected void ShowMessage(Form owner, string message)
		{
			new CustomMessageBox(message) {StartPosition = FormStartPosition.CenterParent}.ShowDialog(owner);
		}
	}
}
