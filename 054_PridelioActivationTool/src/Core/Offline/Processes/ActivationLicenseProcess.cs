/*
 * Offline step that asks the user for a license file, validates and stores it, and finishes the
 * flow with the result. ProcessLicence checks the license, registers its installation and lists
 * the license paths that are still valid. Any failure there returns null instead of a result.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Pridelio.ActivationTool.Core.Offline.Base;
using Pridelio.ActivationTool.Properties;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core.Offline.Processes
{
	internal class ActivationLicenseProcess : BaseOfflineProcess
	{
		public ActivationLicenseProcess(IOfflineProcess next)
			: base(next)
		{
		}

		public override void Execute(OfflineFlowData context)
		{
			bool contitueAskLicense;

			// The outer loop shows the prompt again when the file dialog closes without a file. A
			// file that fails processing leads to CancelMessage: true moves on through Complete
			// without a result, and false asks for another file. The prompt's second callback also
			// moves on through Complete.
			do
			{
				contitueAskLicense = false;
				MessageDialog.ShowMessage(context.UiOwner, Resources.AskLicenseMessageText, false, 
					delegate
					{
						bool ask;
						do
						{
							ask = false;
							string licensePath = AskLicenseFile(context);
							if (string.IsNullOrEmpty(licensePath))
							{
								contitueAskLicense = true;
							}
							else
							{
								ValidationResult result = ProcessLicence(context, licensePath);
								if (result != null)
								{
									FinishFlow(context, result);
								}
								else if (CancelMessage(context, Resources.LicenseValidationMessageText))
								{
									Complete(context);
								}
								else
								{
									ask = true;
								}
							}
						}
						while (ask);
					},
					delegate
					{
						Complete(context);
					}, null);
			}
			while (contitueAskLicense);
		}

		protected virtual ValidationResult ProcessLicence(OfflineFlowData context, string licensePath)
		{
			return ProcessLicence(context, licensePath, LicenseProcessType.Activation);
		}

		protected virtual ValidationResult ProcessLicence(OfflineFlowData context, string licensePath, LicenseProcessType processType)
		{
			ValidationResult result = null;

			try
			{
				ValidationResult processResult = new ValidationResult {
					ProcessType	= processType
				};

				// Reads the chosen file straight from disk; ParseToValidXmlLicense throws on bad
				// XML, signature or cmid, and the catch below logs that and returns null.
				XmlDocument license = context.LicenseHelper.ParseToValidXmlLicense(File.ReadAllText(licensePath));
				int installationId = context.LicenseHelper.GetInstallationId(license);

				processResult.InstallationID = installationId;
				context.ProcessHelper.SaveOrUpdateLicenseAndRegisterInstallation(license, installationId);

				processResult.Licenses = context.LicenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
				result = processResult;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(Resources.ErrorSaveLicense, ex);
			}

			return result;
		}

		protected string AskLicenseFile(OfflineFlowData data)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.RestoreDirectory = true;
				if (dialog.ShowDialog(data.UiOwner) == DialogResult.OK)
				{
					return dialog.FileName;
				}
			}
			return null;
		}
	}
}
