/*
 * Runs each license operation (activate, reactivate, update, bind, cancel, uninstall, validate)
 * and reports its outcome in a ValidationResult; most handlers catch ErrorCodeException rather
 * than let it escape. Online operations first make sure the installation and license directories
 * exist and are accessible. They then take the machine id from ClientMachineIdHelper, call the
 * service through ServiceHelper, store the returned license XML through LicenseHelper and record
 * it in InstallationHelper's list. Cancel and uninstall keep the license bytes before deleting and
 * restore them if a later step, the service call included, fails. Each handler's successful path
 * ends with a rescan of valid licenses, which also drops installations whose license is no longer
 * valid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Pridelio.ActivationTool.Exceptions;
using Pridelio.ActivationTool.Extensions;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core
{
	class ProcessesHelper
	{
		readonly ServiceHelper serviceHelper;
		readonly ConfigurationHelper configurationHelper;
		readonly InstallationHelper installationHelper;
		readonly LicenseHelper licenseHelper;
		readonly ClientMachineIdHelper clientMachineIdHelper;

		internal ProcessesHelper(ServiceHelper serviceHelper, ClientMachineIdHelper clientMachineIdHelper, InstallationHelper installationHelper, LicenseHelper licenseHelper, ConfigurationHelper configurationHelper)
		{
			this.serviceHelper = serviceHelper;
			this.configurationHelper = configurationHelper;
			this.installationHelper = installationHelper;
			this.licenseHelper = licenseHelper;
			this.clientMachineIdHelper = clientMachineIdHelper;
		}

		/// <summary>
		/// Fetches every license the service holds for this machine and these product ids, stores
		/// each one and registers its installation, then saves that set of installations as
		/// belonging to the products.
		/// </summary>
		internal virtual ValidationResult HandleUpdateLicenses(string[] swids)
		{
			var validationResult = CreateValidationResult(LicenseProcessType.UpdateLicenses);
			try
			{
				CreateDirectoriesAndCheckAccessRights();
				var allInstallationIds = new List<int>();
				foreach (var serviceLicenseInfo in serviceHelper.GetAllLicenses(clientMachineIdHelper.GetCMID(), swids))
				{
					// Set before parsing and storing, so after a failure InstallationID names the
					// license being handled at that moment.
					validationResult.InstallationID = serviceLicenseInfo.InstallationId;
					var licenseDocument = licenseHelper.ParseToValidXmlLicense(serviceLicenseInfo.LicenseContent);
					SaveOrUpdateLicenseAndRegisterInstallation(licenseDocument, serviceLicenseInfo.InstallationId);
					allInstallationIds.Add(serviceLicenseInfo.InstallationId);
				}
				// Runs only after every license was stored. A failure part way leaves the earlier
				// licenses saved but skips this product association.
				installationHelper.SaveAllForProducts(installationHelper.GetAllByIds(allInstallationIds),swids);
				InitDefaultValidationResult(validationResult);
				validationResult.Licenses = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			// When Result is true, the id is reset to 0; otherwise it keeps the id of the license
			// that was being handled when the failure happened.
			if (validationResult.Result)
			{
				validationResult.InstallationID = 0;
			}
			return validationResult;
		}

		internal virtual ValidationResult HandleActivation(string tokenKey)
		{
			return this.HandleActivation(tokenKey, LicenseProcessType.Activation);
		}

		/// <summary>
		/// Shared by activation and reactivation. Any other process type is refused before any work
		/// is done.
		/// </summary>
		ValidationResult HandleActivation(string tokenKey, LicenseProcessType processType)
		{
			if (processType != LicenseProcessType.Activation && processType != LicenseProcessType.ReActivation)
			{
				throw new ArgumentNullException("processType", "processType argument should be Activation or ReActivation.");
			}
			var validationResult = CreateValidationResult(processType);
			try
			{
				CreateDirectoriesAndCheckAccessRights();
				var cmid = clientMachineIdHelper.GetCMID();
				// The single license returned is validated as XML before anything is written to
				// disk.
				var activationResult = processType == LicenseProcessType.Activation ? serviceHelper.ActivateLicense(tokenKey, cmid) : serviceHelper.ReactivateLicense(tokenKey, cmid);
				validationResult.InstallationID = activationResult.InstallationId;
				var license = licenseHelper.ParseToValidXmlLicense(activationResult.LicenseContent);
				SaveOrUpdateLicenseAndRegisterInstallation(license, activationResult.InstallationId);
				// Defaults are applied only when every step above succeeded, since a thrown error
				// skips this line.
				InitDefaultValidationResult(validationResult);
				validationResult.Licenses = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			return validationResult;
		}

		internal virtual ValidationResult HandleOfflineActivation()
		{
			return this.HandleOfflineActivation(LicenseProcessType.Activation);
		}

		/// <summary>
		/// Writes the license first and registers the installation with the path the save returned,
		/// so the record points at the file actually written.
		/// </summary>
		internal virtual void SaveOrUpdateLicenseAndRegisterInstallation(XmlDocument license, int installationId)
		{
			var savedLicensePath = licenseHelper.SaveOrUpdateLicense(license, installationId);
			installationHelper.AddOrUpdate(new Installation(installationId, savedLicensePath));
		}

		/// <summary>
		/// Makes no service call: it reports error 5/509 together with whatever licenses are
		/// already valid on disk. There is no catch here, so an ErrorCodeException from the scan
		/// reaches the caller, unlike in HandleOfflineReactivation.
		/// </summary>
		ValidationResult HandleOfflineActivation(LicenseProcessType processType)
		{
			var validationResult = CreateValidationResult(processType);
			var validLicensePathes = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			validationResult.ErrorCode = 5;
			validationResult.ErrorSubCode = 509;
			validationResult.Licenses = validLicensePathes;
			return validationResult;
		}

		internal virtual ValidationResult HandleReactivation(string tokenKey)
		{
			return this.HandleActivation(tokenKey, LicenseProcessType.ReActivation);
		}

		internal virtual ValidationResult HandleOfflineReactivation()
		{
			var validationResult = CreateValidationResult(LicenseProcessType.ReActivation);
			try
			{
				var validLicensePathes = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
				validationResult.ErrorCode = 5;
				validationResult.ErrorSubCode = 509;
				validationResult.Licenses = validLicensePathes;
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			return validationResult;
		}

		/// <summary>
		/// Binds each stored installation of these products whose license is valid and not yet
		/// bound to the given user account, and saves the license that each bind returns.
		/// </summary>
		internal virtual ValidationResult HandleBinding(string userEmail, string userPassword, string[] swids)
		{
			var validationResult = CreateValidationResult(LicenseProcessType.Binding);
			try
			{
				CreateDirectoriesAndCheckAccessRights();
				var allForProducts = installationHelper.GetAllForProduct(swids);
				var allValidAndUnboundInstallations = licenseHelper.GetAllValidAndUnboundInstallations(allForProducts);
				foreach (var installation in allValidAndUnboundInstallations)
				{
					var bindInfo = serviceHelper.BindLicense(userEmail, userPassword, installation.InstallationId, swids);
					var licenseDocument = licenseHelper.ParseToValidXmlLicense(bindInfo.LicenseContent);
					SaveOrUpdateLicenseAndRegisterInstallation(licenseDocument, bindInfo.InstallationId);
					// A bind can succeed and still carry codes from the service. They are kept
					// only when both code and subcode are nonzero, and a later installation's
					// codes overwrite an earlier one's.
					if (bindInfo.ErrorCode != 0 && bindInfo.ErrorSubCode != 0)
					{
						validationResult.ErrorCode = bindInfo.ErrorCode;
						validationResult.ErrorSubCode = bindInfo.ErrorSubCode;
					}
				}
				validationResult.Licenses = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			// Applied after the catch, so when defaults are enabled they replace codes that came
			// from a failure or from a bind.
			InitDefaultValidationResult(validationResult);
			return validationResult;
		}

		internal virtual ValidationResult HandleCancellation(string tokenKey)
		{
			var validationResult = CreateValidationResult(LicenseProcessType.Cancellation);
			try
			{
				CreateDirectoriesAndCheckAccessRights();
				var machineId = clientMachineIdHelper.GetCMID();
				// The service resolves which installation the token belongs to on this machine.
				// Error 5/505 below means the server named an installation that is absent from the
				// local list.
				var currentInstallationId = serviceHelper.GetInstallationId(tokenKey, machineId);
				var installations = installationHelper.GetAll();
				var installation = installationHelper.GetOneById(installations, currentInstallationId);
				if (installation == null)
				{
					throw new ErrorCodeException(5, 505);
				}
				validationResult.InstallationID = installation.InstallationId;
				// The license bytes are read before deletion so the file can be rewritten if a
				// later step fails.
				var fileBytes = licenseHelper.FileToBytes(installation.Path);
				try
				{
					licenseHelper.DeleteXmlLicense(installation.Path);
					RemoveInstallationIfExist(installations, installation.InstallationId);
					// The server cancel comes last, so if it is refused, the file and record
					// deleted just above are put back. GetCMID returns its cached value here, the
					// same id as machineId.
					serviceHelper.CancelLicense(tokenKey, clientMachineIdHelper.GetCMID());
				}
				catch (ErrorCodeException currentEx)
				{
					try
					{
						installationHelper.AddOrUpdate(installation);
						licenseHelper.SaveOrUpdateLicense(installation.Path, fileBytes);
					}
					catch (ErrorCodeException restoreEx)
					{
						// If restoring also fails, both messages are joined under the original
						// codes; otherwise the original exception is rethrown unchanged.
						throw new ErrorCodeException(currentEx.ErrorCode, currentEx.ErrorSubCode, string.Format(CultureInfo.InvariantCulture, "{0} {1}", currentEx.Message, restoreEx.Message));
					}
					throw;
				}
				validationResult.Licenses = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			InitDefaultValidationResult(validationResult);
			return validationResult;
		}

		/// <summary>
		/// Removes one installation and its license file locally by id, without contacting the
		/// service.
		/// </summary>
		internal virtual ValidationResult HandleOfflineCancellation(int installationId)
		{
			var validationResult = CreateValidationResult(LicenseProcessType.Cancellation);
			try
			{
				CreateDirectoriesAndCheckAccessRights();
				var installations = installationHelper.GetAll();
				var installation = installationHelper.GetOneById(installations, installationId);
				if (installation == null)
				{
					throw new ErrorCodeException(5, 505);
				}
				validationResult.InstallationID = installation.InstallationId;
				licenseHelper.DeleteXmlLicense(installation.Path);
				RemoveInstallationIfExist(installations, installation.InstallationId);
				InitDefaultValidationResult(validationResult);
				validationResult.Licenses = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			return validationResult;
		}

		internal virtual ValidationResult HandleUnistallation(string[] swids)
		{
			var validationResult = CreateValidationResult(LicenseProcessType.Uninstallation);
			try
			{
				CreateDirectoriesAndCheckAccessRights();
				var machineId = clientMachineIdHelper.GetCMID();
				var installationsForCurrentProduct = installationHelper.GetAllForProduct(swids);
				// When no installation belongs to these products, nothing is deleted and no
				// service call is made; the result then reflects only the rescan.
				if (installationsForCurrentProduct.Count > 0)
				{

					// The keys are the installation objects themselves, so clearing the list below
					// does not lose what the restore needs.
					var backupData = new Dictionary<Installation, byte[]>();
					foreach (var installation in installationsForCurrentProduct)
					{
						backupData.Add(installation, licenseHelper.FileToBytes(installation.Path));
					}
					try
					{
						foreach (var installation in installationsForCurrentProduct)
						{
							licenseHelper.DeleteXmlLicense(installation.Path);
						}
						installationHelper.RemoveAll(installationsForCurrentProduct);
						installationsForCurrentProduct.Clear();
						installationHelper.ClearIfEmpty();
						// Runs after the local removal, so a service failure triggers the restore
						// from backupData.
						serviceHelper.CancelAllLicenses(machineId, swids);
					}
					catch (ErrorCodeException currentEx)
					{
						try
						{
							RestoreFromBackupData(backupData,swids);
						}
						catch (ErrorCodeException restoreEx)
						{
							throw new ErrorCodeException(currentEx.ErrorCode, currentEx.ErrorSubCode, string.Format(CultureInfo.InvariantCulture, "{0} {1}", currentEx.Message, restoreEx.Message));
						}
						throw;
					}
				}
				InitDefaultValidationResult(validationResult);
				validationResult.Licenses = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			return validationResult;
		}

		/// <summary>
		/// Rewrites each backed-up license file, then saves the installations as belonging to the
		/// products again.
		/// </summary>
		void RestoreFromBackupData(Dictionary<Installation, byte[]> backupData, IEnumerable<string> swids)
		{
			var installations = new List<Installation>();
			foreach (var installation in backupData.Keys)
			{
				installations.Add(installation);
				licenseHelper.SaveOrUpdateLicense(installation.Path, backupData[installation]);
			}
			installationHelper.SaveAllForProducts(installations, swids);
		}

		/// <summary>
		/// Local counterpart of HandleUnistallation, used by the offline flow. It deletes the
		/// products' license files and records with no backup and no service call.
		/// </summary>
		internal virtual ValidationResult HandleOfflineUninstallation(string[] swids)
		{
			var validationResult = CreateValidationResult(LicenseProcessType.Uninstallation);
			try
			{
				CreateDirectoriesAndCheckAccessRights();
				var installationsForCurrentProduct = installationHelper.GetAllForProduct(swids);
				var installationIds = installationHelper.GetAllIds(installationsForCurrentProduct);
				foreach (var id in installationIds)
				{
					// A missing lookup aborts with 5/505 before the records are removed, while
					// files deleted earlier in this loop stay deleted.
					var installation = installationHelper.GetOneById(installationsForCurrentProduct, id);
					if (installation == null)
					{
						throw new ErrorCodeException(5, 505);
					}
					licenseHelper.DeleteXmlLicense(installation.Path);
				}
				installationHelper.RemoveAll(installationsForCurrentProduct);
				installationsForCurrentProduct.Clear();
				installationHelper.ClearIfEmpty();
				validationResult.Licenses = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			// Applied after the catch, as in HandleBinding.
			InitDefaultValidationResult(validationResult);
			return validationResult;
		}

		/// <summary>
		/// Only checks the directories and returns the currently valid licenses. Nothing is fetched
		/// or changed apart from the cleanup the rescan does.
		/// </summary>
		internal virtual ValidationResult HandleGenericValidation()
		{
			var validationResult = CreateValidationResult(LicenseProcessType.GenericValidation);
			try
			{
				CreateDirectoriesAndCheckAccessRights();
				validationResult.Licenses = licenseHelper.GetValidXmlLicensePathesAndRemoveInvalidInstallations();
			}
			catch (ErrorCodeException ex)
			{
				validationResult.InitValidationResultFromException(ex);
			}
			return validationResult;
		}

		void CreateDirectoriesAndCheckAccessRights()
		{
			installationHelper.CreateDirectoryAndCheckAccessRights();
			licenseHelper.CreateDirectoryAndCheckAccessRights();
		}

		/// <summary>
		/// Does nothing unless the configuration enables it; when enabled, it overwrites Result and
		/// both codes with the configured values.
		/// </summary>
		void InitDefaultValidationResult(ValidationResult validationResult)
		{
			if (configurationHelper.EnableDefaultResult)
			{
				validationResult.Result = configurationHelper.DefaultResult;
				validationResult.ErrorCode = configurationHelper.DefaultErrorCode;
				validationResult.ErrorSubCode = configurationHelper.DefaultErrorSubCode;
			}
		}

		ValidationResult CreateValidationResult(LicenseProcessType processType)
		{
			return new ValidationResult
			{
				ProcessType = processType
			};
		}

		/// <summary>
		/// The list is saved only when it held the id, so a missing installation causes no write.
		/// </summary>
		void RemoveInstallationIfExist(List<Installation> installations, int installationId)
		{
			if (installationHelper.Contains(installations, installationId))
			{
				installationHelper.RemoveIfContains(installations, installationId);
				installationHelper.SaveAll(installations);
			}
		}
	}
}
