/*
 * Offline step that builds RequestFileData from the flow context, lets the user pick a folder,
 * serializes the data to XML and encrypts it into a new file there. A saved file moves the flow on
 * through Complete, which subclasses override to finish the flow. Cancelling ends the flow with
 * UserCancel.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Pridelio.ActivationTool.Properties;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
	internal class RequestProcess : BaseOfflineProcess
	{
		public RequestProcess() { }

		public RequestProcess(IOfflineProcess next)
			: base(next)
		{
		}

		public override void Execute(OfflineFlowData context)
		{
			bool canContinue;
			RequestFileData requestData = GenerateRequest(context);

			// The dialog is shown again when a callback has set canContinue to false by the time
			// Show returns. This happens when the folder browser closes without OK, or when saving
			// fails and the user does not cancel.
			do
			{
				canContinue = true;
				SaveRequestDialog.Show(context.UiOwner, Resources.SaveRequestMessageText,
				delegate
				{
					using (FolderBrowserDialog dialog = new FolderBrowserDialog())
					{
						if (dialog.ShowDialog(context.UiOwner) == DialogResult.OK)
						{
							if (SaveRequest(context.XmlRsaManager, GetFullPath(dialog.SelectedPath, requestData.ProcessType), requestData))
							{
								Complete(context);
							}
							else if (CancelMessage(context, Resources.RequestNotSavedMessageText))
							{
								Cancel(context);
							}
							else
							{
								canContinue = false;
							}
						}
						else
						{
							canContinue = false;
						}
					}
				}, 
				delegate
				{
					Cancel(context);
				});
			}
			while (!canContinue);
		}

		protected virtual RequestFileData GenerateRequest(OfflineFlowData context)
		{
			return new RequestFileData {
				ClientMachineId = context.ClientMachineId,
				ProcessType = context.ProcessType,
				Token = context.Token, 
				SWIDs = context.SWIDs
			};
		}

		protected bool SaveRequest(XmlRsaManager xmlRsaManager, string fileName, RequestFileData request)
		{
			bool result = false;

			try
			{
				XmlDocument reqXmlDoc = SerializationHelper.SerializeToXML<RequestFileData>(request);
				// CreateNew fails if the file already exists; that and any other failure here is
				// logged and gives false.
				using (FileStream stream = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write))
				{
					xmlRsaManager.Encrypt(reqXmlDoc, stream);
				}

				result = true;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(Resources.ErrorSaveRequest, ex);
			}

			return result;
		}

		protected string GetFullPath(string path, LicenseProcessType processType)
		{
			// The name joins the local time as day-month-year_hour-minute, the machine name and
			// the process type with underscores, and ends in .req.
			return Path.Combine(path, string.Format("{0}_{1}_{2}.req", DateTime.Now.ToString("dd-MM-yyyy_HH-mm"), Environment.MachineName, processType));
		}
	}
}
