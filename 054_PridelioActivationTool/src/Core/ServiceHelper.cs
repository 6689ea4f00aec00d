/*
 * Wraps the DataExchangeService web client so each license call returns plain values or throws
 * ErrorCodeException. Every call sends the same service user name and password along with the
 * operation's arguments, and checks the reply the same way. A null reply, or a missing or wrongly
 * sized Licenses array, becomes 5/511. A reply with ResultValue false carries the server's own
 * codes and message, and any other exception is logged and wrapped as 5/500. CheckConnection alone
 * turns every failure into false instead.
 */
using System;
using System.Net;
using Pridelio.ActivationTool.Exceptions;
using Pridelio.ActivationTool.Web.Service;

namespace Pridelio.ActivationTool.Core
{
	class ServiceHelper
	{
		readonly DataExchangeService dataExchangeService;
		readonly string wsUserName;
		readonly string wsPassword;

		internal ServiceHelper(ConfigurationHelper settings)
		{
			// The client is built from the configured URL and sends through the system default
			// proxy with the current user's credentials.
			dataExchangeService = new DataExchangeService(settings.DataExchangeServiceUrl);

			dataExchangeService.Proxy = WebRequest.DefaultWebProxy;
			dataExchangeService.Proxy.Credentials = CredentialCache.DefaultCredentials;

			wsUserName = "<ws-user-name>";
			wsPassword = "<ws-password>";
		}

		/// <summary>
		/// Expects exactly one license back. For example, a reply with two licenses or an empty
		/// array is reported as 5/511 even when ResultValue is true.
		/// </summary>
		internal virtual LicenseInfo ActivateLicense(string tokenKey, string machineId)
		{
			LicensesResult result;
			try
			{
				result = dataExchangeService.Activate(wsUserName, wsPassword, tokenKey, machineId);
				if (result == null)
				{
					throw new ErrorCodeException(5, 511);
				}
				// Checked after the null test and before the license count, so a refused request
				// reports the server's codes even when it carries no licenses.
				if (!result.ResultValue)
				{
					throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
				}
				if (result.Licenses == null || result.Licenses.Length != 1)
				{
					throw new ErrorCodeException(5, 511);
				}
			}
			catch (ErrorCodeException)
			{
				// Needed because the general catch below would otherwise wrap these codes into
				// 5/500.
				throw;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("'Activate' web service method error.", ex);
				throw new ErrorCodeException(5, 500, "'Activate' web service method error.", ex);
			}
			// The count check above guarantees exactly one entry at index 0.
			return new LicenseInfo(result.Licenses[0].License, result.Licenses[0].InstallationID);
		}

		/// <summary>
		/// Same checks as ActivateLicense, against the service's Reactivate call.
		/// </summary>
		internal virtual LicenseInfo ReactivateLicense(string tokenKey, string machineId)
		{
			LicensesResult result;
			try
			{
				result = dataExchangeService.Reactivate(wsUserName, wsPassword, tokenKey, machineId);
				if (result == null)
				{
					throw new ErrorCodeException(5, 511);
				}
				if (!result.ResultValue)
				{
					throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
				}
				if (result.Licenses == null || result.Licenses.Length != 1)
				{
					throw new ErrorCodeException(5, 511);
				}
			}
			catch (ErrorCodeException)
			{
				throw;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("'Reactivate' web service method error.", ex);
				throw new ErrorCodeException(5, 500, "'Reactivate' web service method error.", ex);
			}
			return new LicenseInfo(result.Licenses[0].License, result.Licenses[0].InstallationID);
		}

		/// <summary>
		/// Unlike the single-license calls, any number of licenses is accepted, zero included; zero
		/// yields an empty array.
		/// </summary>
		internal virtual LicenseInfo[] GetAllLicenses(string machineId, string[] swids)
		{
			LicensesResult result;
			try
			{
				result = dataExchangeService.GetAll(wsUserName, wsPassword, machineId, swids);
				if (result == null)
				{
					throw new ErrorCodeException(5, 511);
				}
				if (!result.ResultValue)
				{
					throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
				}
				if (result.Licenses == null)
				{
					throw new ErrorCodeException(5, 511);
				}
			}
			catch (ErrorCodeException)
			{
				throw;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("'GetAll' web service method error.", ex);
				throw new ErrorCodeException(5, 500, "'GetAll' web service method error.", ex);
			}
			// Copies each service entry into a LicenseInfo, in the order the service returned
			// them.
			var licenseInfos = new LicenseInfo[result.Licenses.Length];
			for (var i = 0; i < result.Licenses.Length; i++)
			{
				licenseInfos[i] = new LicenseInfo(result.Licenses[i].License, result.Licenses[i].InstallationID);
			}
			return licenseInfos;
		}

		/// <summary>
		/// Returns only the installation id of the single entry; its license content is ignored.
		/// </summary>
		internal virtual int GetInstallationId(string tokenKey, string machineId)
		{
			LicensesResult result;
			try
			{
				result = dataExchangeService.GetInstallationId(wsUserName, wsPassword, tokenKey, machineId);
				if (result == null)
				{
					throw new ErrorCodeException(5, 511);
				}
				if (!result.ResultValue)
				{
					throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
				}
				if (result.Licenses == null || result.Licenses.Length != 1)
				{
					throw new ErrorCodeException(5, 511);
				}
			}
			catch (ErrorCodeException)
			{
				throw;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("'GetInstallationId' web service method error.", ex);
				throw new ErrorCodeException(5, 500, "'GetInstallationId' web service method error.", ex);
			}
			return result.Licenses[0].InstallationID;
		}

		/// <summary>
		/// Returns the server's ErrorCode and ErrorSubCode alongside the license even though
		/// ResultValue was true, so callers can see codes attached to a successful bind.
		/// </summary>
		internal virtual LicenseOperationInfo BindLicense(string userEmail, string userPassword, int installationId, string[] swids)
		{
			LicensesResult result;
			try
			{
				result = dataExchangeService.Bind(wsUserName, wsPassword, userEmail, userPassword, installationId, swids);
				if (result == null)
				{
					throw new ErrorCodeException(5, 511);
				}
				if (!result.ResultValue)
				{
					throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
				}
				if (result.Licenses == null || result.Licenses.Length != 1)
				{
					throw new ErrorCodeException(5, 511);
				}
			}
			catch (ErrorCodeException)
			{
				throw;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("'Bind' web service method error.", ex);
				throw new ErrorCodeException(5, 500, "'Bind' web service method error.", ex);
			}
			return new LicenseOperationInfo(result.Licenses[0].License, result.Licenses[0].InstallationID, result.ErrorCode, result.ErrorSubCode);
		}

		/// <summary>
		/// Returns the id of the cancelled installation; HandleCancellation does not use it.
		/// </summary>
		internal virtual int CancelLicense(string tokenKey, string machineId)
		{
			LicensesResult result;
			try
			{
				result = dataExchangeService.Cancel(wsUserName, wsPassword, tokenKey, machineId);
				if (result == null)
				{
					throw new ErrorCodeException(5, 511);
				}
				if (!result.ResultValue)
				{
					throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
				}
				if (result.Licenses == null || result.Licenses.Length != 1)
				{
					throw new ErrorCodeException(5, 511);
				}
			}
			catch (ErrorCodeException)
			{
				throw;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("'Cancel' web service method error.", ex);
				throw new ErrorCodeException(5, 500, "'Cancel' web service method error.", ex);
			}
			return result.Licenses[0].InstallationID;
		}

		/// <summary>
		/// Accepts any number of entries and returns their installation ids in service order.
		/// </summary>
		internal virtual int[] CancelAllLicenses(string machineId, string[] swids)
		{
			LicensesResult result;
			try
			{
				result = dataExchangeService.CancelAll(wsUserName, wsPassword, machineId, swids);
				if (result == null)
				{
					throw new ErrorCodeException(5, 511);
				}
				if (!result.ResultValue)
				{
					throw new ErrorCodeException(result.ErrorCode, result.ErrorSubCode, result.ErrorMessage);
				}
				if (result.Licenses == null)
				{
					throw new ErrorCodeException(5, 511);
				}
			}
			catch (ErrorCodeException)
			{
				throw;
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError("'CancelAll' web service method error.", ex);
				throw new ErrorCodeException(5, 500, "'CancelAll' web service method error.", ex);
			}
			var installationIds = new int[result.Licenses.Length];
			for (var i = 0; i < result.Licenses.Length; i++)
			{
				installationIds[i] = result.Licenses[i].InstallationID;
			}
			return installationIds;
		}

		/// <summary>
		/// Reports only whether the service answered with ResultValue true. A thrown call,
		/// including the dereference of a null reply, gives false, and nothing is logged.
		/// </summary>
		internal bool CheckConnection()
		{
			try
			{
				var licensesResult = dataExchangeService.CheckConnection(wsUserName, wsPassword);
				return licensesResult.ResultValue;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Immutable pair of license XML text and installation id, as the service returned them.
		/// </summary>
		public class LicenseInfo
		{
			readonly string licenseContent;
			readonly int installationId;

			public LicenseInfo(string licenseContent, int installationId)
			{
				this.licenseContent = licenseContent;
				this.installationId = installationId;
			}

			public string LicenseContent
			{
				get { return licenseContent; }
			}

			public int InstallationId
			{
				get { return installationId; }
			}
		}

		/// <summary>
		/// Adds the error codes that a successful bind may carry.
		/// </summary>
		public class LicenseOperationInfo : LicenseInfo
		{
			readonly int errorCode;
			readonly int errorSubCode;

			public LicenseOperationInfo(string licenseContent, int installationId, int errorCode, int errorSubCode)
				: base(licenseContent, installationId)
			{
				this.errorCode = errorCode;
				this.errorSubCode = errorSubCode;
			}

			public int ErrorCode
			{
				get { return errorCode; }
			}

			public int ErrorSubCode
			{
				get { return errorSubCode; }
			}
		}
	}
}
