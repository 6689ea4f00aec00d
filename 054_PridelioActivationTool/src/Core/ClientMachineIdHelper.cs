/*
 * Builds a machine identifier by hashing hardware values. On Windows it queries WMI for the base
 * board serial, every processor id and the system product UUID, joins them, and hashes their
 * UTF-16 bytes with MD5 into lowercase hex. On Unix the trimmed contents of /etc/machine-id take
 * the place of the WMI values. GetCMID computes this once per instance, caches it, and turns any
 * failure into ErrorCodeException 5/506.
 */
using System;
using System.Globalization;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Pridelio.ActivationTool.Exceptions;

namespace Pridelio.ActivationTool.Core
{
	class ClientMachineIdHelper
	{
		static readonly string wmiNamespace = "root\\CIMV2";
		static readonly string baseBoardQueryFormat = "SELECT {0} FROM Win32_BaseBoard";
		static readonly string baseBoardParameter = "SerialNumber";
		static readonly string processorQueryFormat = "SELECT {0} FROM Win32_Processor";
		static readonly string processorParameter = "ProcessorId";
		static readonly string uuidQueryFormat = "SELECT {0} FROM Win32_ComputerSystemProduct";
		static readonly string uuidParameter = "UUID";
		/// <summary>
		/// Cached result. It stays null until the first successful GetCMID, so a failed attempt is
		/// retried on the next call.
		/// </summary>
		string cmidMD5;

		internal virtual string GetCMID()
		{
			try
			{
				if (string.IsNullOrEmpty(cmidMD5))
				{
					cmidMD5 = GetCMIDString(new MD5CryptoServiceProvider());
				}
				return cmidMD5;
			}
			catch (Exception ex)
			{
				throw new ErrorCodeException(5, 506, "Can not read Client Machine Id.", ex);
			}
		}

		static string GetCMIDString(HashAlgorithm hashAlgorithm)
		{
			var hash = hashAlgorithm.ComputeHash(Encoding.Unicode.GetBytes(GetParametersString()));
			var sb = new StringBuilder();
			foreach (var b in hash)
			{
				// Each byte becomes two lowercase hex digits, so the 16-byte MD5 gives 32
				// characters; for example, byte 0x0A becomes "0a".
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:x2}", b));
			}
			return sb.ToString();
		}

		static string GetParametersString()
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix) return System.IO.File.ReadAllText("/etc/machine-id").Trim(); // Mono has no WMI: the system's machine id stands for board, processors and UUID
			return GetMotherboardId() + GetProcessorsIDs() + GetUUID();
		}

		static string GetMotherboardId()
		{
			var motherboardId = GetParameter(baseBoardQueryFormat, baseBoardParameter);
			return string.IsNullOrEmpty(motherboardId) ? "" : motherboardId;
		}

		static string GetProcessorsIDs()
		{
			return GetParameter(processorQueryFormat, processorParameter);
		}

		static string GetUUID()
		{
			var uuid = GetParameter(uuidQueryFormat, uuidParameter);
			if (string.IsNullOrEmpty(uuid))
			{
				// An empty UUID aborts the whole id, while an empty board serial just contributes
				// nothing. GetCMID reports this exception as 5/506.
				throw new Exception("UUID can't be obtained.");
			}
			return uuid;
		}

		static string GetParameter(string query, string parameterName)
		{
			var mos = new ManagementObjectSearcher(wmiNamespace, string.Format(CultureInfo.InvariantCulture, query, parameterName));
			var parameterKeys = new System.Collections.Generic.List<string>();
			// Values are appended in WMI enumeration order with no separator, so two processors
			// with ids A and B give "AB".
			foreach (var mo in mos.Get())
			{
				parameterKeys.Add(mo[parameterName].ToString());
			}
			var parameterKeysLength = parameterKeys.Count;
			var result = new string[parameterKeysLength];
			for (var i = 0; i < parameterKeysLength; i++)
			{
				result[i] = parameterKeys[i];
			}
			return string.Concat(result);
		}
	}
}
