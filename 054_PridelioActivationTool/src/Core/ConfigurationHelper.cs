/*
 * Reads all settings once, in the constructor, from a name-value collection, and exposes them as
 * read-only virtual properties. Any key that is missing, empty or unparsable falls back to a
 * built-in default. A null collection is accepted and yields every default. The two path settings
 * also get environment variables such as %APPDATA% expanded, and this applies to their defaults
 * too.
 */
using System;
using System.Collections.Specialized;

namespace Pridelio.ActivationTool.Core
{
    internal class ConfigurationHelper
    {
        private readonly NameValueCollection appSettings;        
        private readonly int defaultErrorCode;
        private readonly int defaultErrorSubCode;
        private readonly bool defaultResult;
        private readonly string installationsFilePath;
        private readonly string licenseFolder;
        private readonly string dataExchangeServiceUrl;
        private readonly string registrationUrlTemplate;        
        private readonly string connectionId;
        private readonly string defaultCulture;
        private readonly bool enableDefaultResult;

        internal ConfigurationHelper(NameValueCollection appSettings)
        {
            this.appSettings = appSettings;            

            installationsFilePath = GetValueWithEnvironmentVariable("InstallationsFilePath", "installations.bin");
            licenseFolder = GetValueWithEnvironmentVariable("LicensesFolder", "Licenses");
            registrationUrlTemplate = GetValue("RegistrationURL", "http://pridelio.com/Account/Logon");
            defaultResult = GetValue("DefaultResult", true);
            defaultErrorCode = GetValue("DefaultErrorCode", 0);
            defaultErrorSubCode = GetValue("DefaultErrorSubCode", 0);
            // The default here is null, so ConnectionID is null whenever the key is absent or
            // empty.
            connectionId = GetValue("ConnectionID", null);
            dataExchangeServiceUrl = GetValue("DataExchangeServiceUrl", "https://sanakows/DataExchangeService.svc");
            defaultCulture = GetValue("DefaultCulture", "en-US");
            enableDefaultResult = GetValue("EnableDefaultResult", false);
        }

        internal virtual bool EnableDefaultResult
        {
            get { return enableDefaultResult; }
        }

        internal virtual string ConnectionID
        {
            get { return connectionId; }
        }

        internal virtual string DataExchangeServiceUrl
        {
            get { return dataExchangeServiceUrl; }
        }

        internal virtual string DefaultCulture
        {
            get { return defaultCulture; }
        }

        internal virtual int DefaultErrorCode
        {
            get { return defaultErrorCode; }
        }

        internal virtual int DefaultErrorSubCode
        {
            get { return defaultErrorSubCode; }
        }

        internal virtual bool DefaultResult
        {
            get { return defaultResult; }
        }

        internal virtual string InstallationsFilePath
        {
            get { return installationsFilePath; }
        }

        internal virtual string LicenseFolder
        {
            get { return licenseFolder; }
        }

        internal virtual string RegistrationUrlTemplate
        {
            get { return registrationUrlTemplate; }
        }

        /// <summary>
        /// An empty string counts as missing, so a key set to "" still yields the default.
        /// </summary>
        private string GetValue(string appSettingKey, string defaultValue)
        {
            var val = appSettings != null ? appSettings[appSettingKey] : null;

            if (!string.IsNullOrEmpty(val))
            {
                return val;
            }

            return defaultValue;
        }

        private string GetValueWithEnvironmentVariable(string appSettingKey, string defaultValue)
        {
            // Unresolved %NAME% tokens are left unchanged by the expansion rather than causing an
            // error.
            return Environment.ExpandEnvironmentVariables(GetValue(appSettingKey, defaultValue));
        }

        /// <summary>
        /// Only int and bool are parsed; for any other T the method returns defaultValue.
        /// </summary>
        private T GetValue<T>(string appSettingKey, T defaultValue)
        {
            T result = default(T);
            if (typeof(T) == typeof(int))
            {
                int value;
                if (appSettings != null && Int32.TryParse(appSettings[appSettingKey], out value))
                {
                    result = (T)(object)value;
                }
            }

            if (typeof(T) == typeof(bool))
            {
                bool value;
                if (appSettings != null && Boolean.TryParse(appSettings[appSettingKey], out value))
                {
                    // Returning here skips the default(T) check below, so an explicit false
                    // overrides a true default: DefaultResult=false yields false, not true.
                    return (T)(object)value;
                }
            }

            // For ints a parsed 0 equals default(T) and is treated like a failed parse. For
            // example, DefaultErrorCode=0 falls through to the given default, which is also 0
            // here.
            if (!result.Equals(default(T)))
            {
                return result;
            }
            return defaultValue;
        }
    }
}
