/*
 * Wraps an activation tool form, which the constructor creates once from the application settings,
 * and forwards activation, reactivation, cancellation, binding, uninstallation and license-query
 * requests to it along with the stored SWIDs. Validation outcomes arrive at
 * LicenseValidationResult. On success, each license file path in the result is loaded as XML into
 * a License object, and the list is raised through eOnLicensesAvailable. License and SwidResult
 * are serializable data holders whose constructors set defaults that stand for no license or
 * unknown counts.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using System.Xml;

using Pridelio.Shared;
using Pridelio.ActivationTool;


namespace Pridelio.Licensing
{
	/// <summary>
	/// Filled by ExtractLicenseInfo from one license XML file, whose name without extension gives
	/// InstallationId.
	/// </summary>
	[Serializable] 
	public class License
	{
		// The SWID
		public string ProductId;
		
		// The workstation identifier
		public int InstallationId;
		
		public bool IsTimeLimited;
		public DateTime ExpirationDate;
		
		public bool IsUserLimited;
		public int AllowedUsers;
		
		// The License code
		public string ProductCode;
		
		// License User and License Name
		public string LicenseUser;
		public string LicenseName;
		
		// Is this a trial or demo license
		public bool IsTrial;
		
		// Hash list of configuration fields
		public string[] hashList;
		
		/// <summary>
		/// MaxValue for the expiration date and the user count means an unfilled license reads as
		/// never expiring and not user-capped.
		/// </summary>
		public License()
		{
			// Invalid license case.
			ProductId = null;
			InstallationId = -1;
			
			IsTimeLimited = false;
			ExpirationDate = DateTime.MaxValue;
			
			IsUserLimited = false;
			AllowedUsers = int.MaxValue;
			
			IsTrial = false;
			hashList = null;
		}
		
		public override string ToString()
		{
			// The hash list is reported only by its entry count, and 0 when it is null.
			return	"SWID: " + ProductId +
						" InstallationId: " + InstallationId +
						" IsTimeLimited:" + IsTimeLimited.ToString() +
						" ExpirationDate:" + ExpirationDate.ToString() +
						" IsUserLimited:" + IsUserLimited.ToString() +
						" AllowedUsers:" + AllowedUsers.ToString() +
						" ProductCode:" + ProductCode +
						" LicenseUser:" + LicenseUser +
						" LicenseName:" + LicenseName +
						"IsTrial: " + IsTrial.ToString() +
						" HashList:" + (hashList != null ? hashList.Length.ToString() : "0");
		}
	}
	
	#region SwidResult class
	
	[Serializable]
	public class SwidResult
	{
		/// <summary>
		/// License SWID
		/// </summary>
		public string SWID;
		
		/// <summary>
		/// Total license count
		/// </summary>
		public int TotalLicenseCount;
		
		/// <summary>
		/// Available license count
		/// </summary>
		public int AvailableLicenseCount;
		
		// Is this trial license
		public bool IsTrial;
		
		// Expiration date (empty if unlimited)
		public string ExpireDate;
		
		/// <summary>
		/// The -1 counts mark values not yet known, so they can be told apart from a real count of
		/// zero.
		/// </summary>
		public SwidResult()
		{
			SWID = "";
			TotalLicenseCount = -1;
			AvailableLicenseCount = -1;
			IsTrial = false;
			ExpireDate = "";
		}
	}
	
	#endregion // SwidResult class
	
	
	#region class LicenseHelper
	
	public class LicenseHelper : IApplicationSharedAction, IDisposable
	{
		public delegate void LicensesAvailableHandler(ValidationResult result, List<License> availableLicenses);
		/// <summary>
		/// Raised by LicenseValidationResult; with no subscriber, license files are not read at
		/// all.
		/// </summary>
		public event LicensesAvailableHandler eOnLicensesAvailable = null;
		
		ActivationToolForm actTool = null;
		
		string[] SWIDs;
		
		public LicenseHelper(string[] swids)
		{
			SWIDs = swids;
			
			// Dispose sets this to null, which is why the methods below first check for null or a
			// disposed form.
			actTool = ActivationToolForm.CreateActivationToolInstance(this, ConfigurationManager.AppSettings);
		}
		
		public void StartGUIGenericValidationProcess()
		{
			if (actTool == null || actTool.IsDisposed)
			{
				return;
			}
			
			// Show followed by Hide makes the form load and create its window handle without
			// leaving it on screen.
			actTool.Show();
			actTool.Hide();
		}
		
		public void StartGenericValidationProcess()
		{
			if (actTool == null || actTool.IsDisposed)
			{
				return;
			}
			
			actTool.PerformGenericValidation();
		}
		
		void ShowActivationToolForm()
		{
			if (actTool == null || actTool.IsDisposed)
			{
				return;
			}
			
			actTool.Show();
			actTool.BringToFront();
		}
		
		public void StartActivationProcess()
		{
			// The parameterless overloads take the language from the LanguageId app setting, which
			// is null when the key is absent.
			StartActivationProcess(ConfigurationManager.AppSettings["LanguageId"]);
		}
		
		public void StartActivationProcess(string LanguageID)
		{
			// The form is shown and brought to front before the process starts, so the user can
			// interact with it.
			ShowActivationToolForm();
			actTool.StartActivationProcess(SWIDs, LanguageID);
		}
		
		public void StartReActivationProcess()
		{
			StartReActivationProcess(ConfigurationManager.AppSettings["LanguageId"]);
		}
		
		public void StartReActivationProcess(string LanguageID)
		{
			ShowActivationToolForm();
			actTool.StartReactivationProcess(SWIDs, LanguageID);
		}
		
		public void StartCancellationProcess()
		{
			StartCancellationProcess(ConfigurationManager.AppSettings["LanguageId"]);
		}
		
		public void StartCancellationProcess(string LanguageID)
		{
			ShowActivationToolForm();
			actTool.StartCancellationProcess(SWIDs, LanguageID);
		}
		
		public void StartBindingProcess()
		{
			StartBindingProcess(ConfigurationManager.AppSettings["LanguageId"]);
		}
		
		public void StartBindingProcess(string LanguageID)
		{
			ShowActivationToolForm();
			actTool.StartBindingProcess(SWIDs, LanguageID);
		}
		
		public void StartUninstallationProcess()
		{
			StartUninstallationProcess(ConfigurationManager.AppSettings["LanguageId"]);
		}
		
		public void StartUninstallationProcess(string LanguageID)
		{
			ShowActivationToolForm();
			actTool.StartUninstallationProcess(SWIDs, LanguageID);
		}
		
		public void QueryLicenses()
		{
			if (actTool == null || actTool.IsDisposed)
			{
				return;
			}

			actTool.StartUpdateLicensesProcess();
		}
		

		
		#region Internal methods/functions (Task)

		/// <summary>
		/// Each file has its own try block, so a file that fails to read is logged and skipped
		/// while the rest are still returned.
		/// </summary>
		List<License> ExtractLicenseInfo(ValidationResult result)
		{
			List<License> availableLicenses = new List<License>();
			
			Logger.LoggerClient.Log.LogInformation("LicHelper", "Today is " + DateTime.Now + ".");
			try {
				CultureInfo ci = Thread.CurrentThread.CurrentCulture;
				
				// Log the current culture information
				Logger.LoggerClient.Log.LogInformation("LicHelper", "Current culture is " + ci + ".");
			} catch(Exception exCulture) {
				// Log the unexpected exception
				Logger.LoggerClient.Log.LogError("LicHelper", "Reading current culture failed.");
				Logger.LoggerClient.Log.LogError("LicHelper", "Exception: " + exCulture.ToString());
			}
			
			// The expiration date is parsed with en-US rules so the result does not depend on the
			// thread's culture, which is only logged above.
			CultureInfo enus = new CultureInfo("en-US");
			foreach (string licenseFile in result.Licenses)
			{
				License l = new License();
				
				try
				{
					// Read license config
					
					XmlDocument doc = new XmlDocument();
					// With no resolver, loading does not fetch external DTDs or entities
					// referenced by the file.
					doc.XmlResolver = null;
					doc.Load(licenseFile);
					
					
					XmlNode config = doc.SelectSingleNode("/license/attributes/content");
					if (config != null && config.InnerText != "")
					{
						// Empty entries are dropped, so "a|b||c" yields three hashes: a, b and c.
						l.hashList = config.InnerText.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
					}
					
					XmlNode timelimitedNode = doc.SelectSingleNode("/license/timelimited");
					// Only the exact text "false" means unlimited; any other value, such as
					// "False", is treated as time-limited.
					if (timelimitedNode.InnerText == "false")
						l.IsTimeLimited = false;
					else
					{
						l.IsTimeLimited = true;
						XmlNode expireDateNode = doc.SelectSingleNode("/license/expires");
						
						string expireDate = expireDateNode.InnerText;
						// Turns an ISO-style date-time separator into a space before parsing.
						expireDate = expireDate.Replace("T", " ");
						
						l.ExpirationDate = DateTime.Parse(expireDate, enus);
						Logger.LoggerClient.Log.LogInformation("LicHelper", "License expiration date: " + l.ExpirationDate + " (" + expireDate + ").");
						
						// Gives one day of grace: a license expiring at 00:00 stays accepted until
						// 00:00 the following day.
						if (l.ExpirationDate.AddDays(1) < DateTime.Now)
						{
							// This license has expired, no point of reading any more details,
							// as this is not valid license (if e.g. Time Limited Demo License).
							Logger.LoggerClient.Log.LogInformation("LicHelper", "License has expired " + l.ExpirationDate + " (" + expireDate + ").");
							// Skipping here bypasses the Add below, so expired licenses are left
							// out of the returned list.
							continue;
						}
					}
					
					XmlNode clientsNode = doc.SelectSingleNode("/license/numberofclients");
					// Non-numeric text throws, which the catch below logs, and the license is
					// dropped.
					l.AllowedUsers = Convert.ToInt32(clientsNode.InnerText, 10);
					
					// The code treats 999 clients as no user limit; every other count makes the
					// license user-limited.
					if (l.AllowedUsers == 999)
						l.IsUserLimited = false;
					else
						l.IsUserLimited = true;
					
					XmlNode swidNode = doc.SelectSingleNode("/license/swid");
					l.ProductId = swidNode.InnerText;
					
					XmlNode codeNode = doc.SelectSingleNode("/license/code");
					l.ProductCode = codeNode.InnerText;
					
					XmlNode nameNode = doc.SelectSingleNode("/license/name");
					l.LicenseName = nameNode.InnerText;
					
					XmlNode userNode = doc.SelectSingleNode("/license/user");
					l.LicenseUser = userNode.InnerText;
					
					FileInfo fileInfo = new FileInfo(licenseFile);
					// The file name minus its extension must be an integer, e.g. "12.xml" gives
					// 12; otherwise parsing throws and the license is dropped.
					l.InstallationId = int.Parse(fileInfo.Name.Replace(fileInfo.Extension, ""));
					
					// Reached only if every node above was present; a missing node causes a null
					// dereference that the catch handles.
					availableLicenses.Add(l);
				}
				catch (Exception exInfoRead)
				{
					Logger.LoggerClient.Log.LogError("LicHelper", "Reading license information failed.");
					Logger.LoggerClient.Log.LogError("LicHelper", "Exception: " + exInfoRead.ToString());
				}
			}
			
			return availableLicenses;
		}
		
		#endregion // Task
		

		
		
		public void LicenseValidationResult(ValidationResult result)
		{
			if (eOnLicensesAvailable == null) return;
			
			// On failure subscribers get null rather than an empty list, so handlers must check
			// for it.
			if (result.Result)
				eOnLicensesAvailable(result, ExtractLicenseInfo(result));
			else
				eOnLicensesAvailable(result, null);
		}
		
		public string[] GetSWIDs()
		{
			return SWIDs;
		}
		
		public void Dispose()
		{
			if (actTool == null || actTool.IsDisposed)
			{
				return;
			}
			
			// The form is closed, disposed and cleared so later calls hit the null guards instead
			// of a dead form.
			actTool.Close();
			actTool.Dispose();
			actTool = null;
		}
	}
	
	#endregion // LicenseHelper class
}
