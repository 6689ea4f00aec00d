/*
 * Turns an event-driven licence validation from the external licensing library into blocking
 * calls. UpdateMyLicenses starts a validation and waits up to five seconds for the completion
 * callback to store the licence list in static fields. The other members filter that shared list
 * by product code. Because this state is static and reset on each update, a call made while
 * another is running overwrites that call's results.
 */
using System;
using System.Collections.Generic;
using Pridelio.Licensing;
using Pridelio.Shared;
using System.Threading;

namespace DRM
{
	public class LicenseHelper
	{
		/// <summary>
		/// Set by the callback when validation finishes, and polled by WaitFinished.
		/// </summary>
		private static bool _finished = false;
		/// <summary>
		/// Holds the latest licence list from the callback. It stays null until a list arrives, and
		/// is null again after a timed-out update.
		/// </summary>
		private static List<License> _licenses = null;

		/// <summary>
		/// True when any cached licence has a null or empty LicenseUser. It reads the cache from
		/// the last update without refreshing it, and returns false when nothing is cached.
		/// </summary>
		public static bool IsUnboundTokensPresent
		{
			get
			{
				if ((_licenses == null) || (_licenses.Count == 0))
					return false;

				foreach (License lic in _licenses)
				{
					if ((lic.LicenseUser == null) || (lic.LicenseUser == ""))
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Clears the cache first, so a timed-out run leaves _licenses null instead of stale data.
		/// The library helper is disposed after the wait whether or not the callback arrived.
		/// </summary>
		public static void UpdateMyLicenses(string[] ProductCodes)
		{
			_licenses = null;
			_finished = false;
			Pridelio.Licensing.LicenseHelper licHelper =
				new Pridelio.Licensing.LicenseHelper(ProductCodes);
			licHelper.eOnLicensesAvailable += new Pridelio.Licensing.LicenseHelper.LicensesAvailableHandler(OnGenericValidationCompleted);
			licHelper.StartGenericValidationProcess();
			// Returns after about 5000 ms at most. If the callback has not arrived by then, the
			// method goes on with no licences.
			WaitFinished(5000);
			licHelper.Dispose();
		}

		/// <summary>
		/// Refreshes the licences, then collects the distinct hashes of licences whose ProductId is
		/// in ProductCodes, skipping licences without a hash list. Returns null, not an empty
		/// array, when nothing is found.
		/// </summary>
		public static string[] GetContentKeys(string[] ProductCodes)
		{
			UpdateMyLicenses(ProductCodes);
			List<string> retVal = new List<string>();

			List<string> codes = new List<string>(ProductCodes);

			if (_licenses != null)
			{
				foreach (License l in _licenses)
				{
					if (l.hashList == null)
						continue;

					if (!codes.Contains(l.ProductId))
						continue;

					foreach (string h in l.hashList)
					{
						if (!retVal.Contains(h))
							retVal.Add(h);
					}
				}
			}
			if (retVal.Count == 0)
				return null;

			return retVal.ToArray();
		}

		/// <summary>
		/// Accepts only a finished generic validation. Any other result leaves the fields
		/// untouched, so WaitFinished keeps polling until it times out.
		/// </summary>
		private static void OnGenericValidationCompleted(
			ValidationResult result,
			List<License> availableLicenses)
		{
			if ((result.ProcessType == LicenseProcessType.GenericValidation) &&
				(result.ProcessStatus == ProcessStatus.Finished))
			{
				_finished = true;
				_licenses = availableLicenses;
			}
		}

		/// <summary>
		/// Runs the same refresh as GetContentKeys but returns the matching licence objects, or
		/// null when none match.
		/// </summary>
		public static License[] GetLicenses(string[] ProductCodes)
		{
			UpdateMyLicenses(ProductCodes);
			List<string> codes = new List<string>(ProductCodes);
			if ((_licenses == null) || (_licenses.Count == 0))
				return null;

			List<License> retVal = new List<License>();
			foreach (License l in _licenses)
			{
				if (codes.Contains(l.ProductId))
					retVal.Add(l);
			}
			if (retVal.Count == 0)
				return null;

			return retVal.ToArray();
		}

		/// <summary>
		/// Polls every 50 ms and counts the timeout down in 50 ms steps, so 5000 allows at most 100
		/// sleeps.
		/// </summary>
		private static void WaitFinished(int timeOutMs)
		{
			while (!_finished && (timeOutMs > 0))
			{
				Thread.Sleep(50);
				timeOutMs = timeOutMs - 50;
			}
		}
	}
}
