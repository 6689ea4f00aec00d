/*
 * Validates license XML files, stores and deletes them, and keeps the installation list in step
 * with which licenses still pass validation. ParseToValidXmlLicense is the gate used for both
 * uses: it parses the text, checks the signature through XmlRsaManager and compares the license's
 * cmid with this machine's id, each failure having its own error code. GetAllValidInstallations
 * runs that gate over each installation's Path.
 * GetValidXmlLicensePathesAndRemoveInvalidInstallations uses its result to drop failing
 * installations from the installation file. License files are named by installation id inside the
 * configured license folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Pridelio.ActivationTool.Exceptions;

namespace Pridelio.ActivationTool.Core
{
    /// <summary>
    /// License helper
    /// </summary>
    public class LicenseHelper
    {
        /// <summary>
        /// {0} is the configured license folder and {1} the installation id, so folder "C:/lic" and
        /// id 42 give "C:/lic/42.xml".
        /// </summary>
        private const string licensePathFormat = "{0}/{1}.xml";

        private readonly LicenseStorage licenseStorage;

        private readonly ConfigurationHelper configurationHelper;

        private readonly XmlRsaManager xmlRsaManager;

        private readonly ClientMachineIdHelper clientMachineIdHelper;

        private readonly InstallationHelper installationsHelper;

        #region Constructors

        internal LicenseHelper(LicenseStorage licenseStorage, ConfigurationHelper configurationHelper, XmlRsaManager xmlRsaManager, ClientMachineIdHelper clientMachineIdHelper, InstallationHelper installationsHelper)
        {
            this.licenseStorage = licenseStorage;
            this.configurationHelper = configurationHelper;
            this.xmlRsaManager = xmlRsaManager;
            this.clientMachineIdHelper = clientMachineIdHelper;
            this.installationsHelper = installationsHelper;
        }

        #endregion

        /// <summary>
        /// Gets all valid xml license pathes 
        /// </summary>
        /// <returns>Returns valid xml licenses pathes</returns>
        internal virtual List<string> GetValidXmlLicensePathesAndRemoveInvalidInstallations()
        {
            // An installation counts as invalid when its license file can't be read or fails
            // ParseToValidXmlLicense.
            List<Installation> installations = this.installationsHelper.GetAll();

            List<Installation> validInstallations = this.GetAllValidInstallations(installations);

            // RemoveAll reads the installation file again and saves it even when every
            // installation is valid.
            this.installationsHelper.RemoveAll(this.installationsHelper.GetAllFromListExcept(
                                    installations,
                                    validInstallations
                                    ));

            return validInstallations != null && validInstallations.Count > 0 ? this.installationsHelper.GetPathes(validInstallations) : new List<string>();
        }

        /// <summary>
        /// Reads license file and parses it to binary array
        /// </summary>
        /// <param name="path">Path to license</param>
        /// <returns>File binary representation</returns>
        internal virtual byte[] FileToBytes(string path)
        {
            try
            {
                return this.licenseStorage.ReadAllBytes(path);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(ex.Message, ex);
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.CantReadLicense, "Can not read license.", ex);
            }
        }

        internal virtual string SaveOrUpdateLicense(XmlDocument license, int instalationId)
        {
            string licensePath;
            try
            {
                licensePath = this.BuildLicensePath(instalationId);
                this.licenseStorage.WriteAllText(licensePath, license.OuterXml);
            }
            catch (ErrorCodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(ex.Message, ex);
                throw new ErrorCodeException(EServerResponseType.ValidationResult, 
                    EProcessesValidationResult.CantSaveLicense, 
                    "Can not save license.", 
                    ex);
            }

            return licensePath;
        }

        internal virtual void SaveOrUpdateLicense(string path, byte[] licenseBytes)
        {
            try
            {
                this.licenseStorage.WriteAllBytes(path, licenseBytes);
            }
            catch (ErrorCodeException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(ex.Message, ex);
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.CantSaveLicense, "Can not save license.", ex);
            }
        }

        internal virtual void DeleteXmlLicense(string path)
        {
            try
            {
                // A missing file counts as a failure: the exception thrown below is caught here
                // and reported as CantDeleteLicense, like a failed delete.
                if (licenseStorage.Exists(path))
                {
                    licenseStorage.Delete(path);
                }
                else
                {
                    throw new Exception(path + " not exists.");
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(ex.Message, ex);
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.CantDeleteLicense, "Can not delete license.", ex);
            }
        }

        internal virtual XmlDocument ParseToValidXmlLicense(string licenseContent)
        {
            XmlDocument licenseXmlDocument = new XmlDocument();
            // Without a resolver, the parser does not load external DTDs or entities named in the
            // license text.
            licenseXmlDocument.XmlResolver = null;
            try
            {
                licenseXmlDocument.LoadXml(licenseContent);
            }
            catch (Exception ex)
            {
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.InvalidLicenseXml, "license has invalid xml", ex);
            }

            // Because of this order, text that is not XML reports InvalidLicenseXml and a bad
            // signature reports InvalidLicenseSignature. Only a correctly signed license for
            // another machine reports InvalidLicenseCmId.
            if (!this.xmlRsaManager.VerifyXmlSignature(licenseXmlDocument))
            {
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.InvalidLicenseSignature);
            }

            if (!this.VerifyCMID(licenseXmlDocument))
            {
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.InvalidLicenseCmId);
            }

            return licenseXmlDocument;
        }

        internal virtual bool VerifyCMID(XmlDocument xmlLicense)
        {
            // A license with no cmid text yields null and fails the check.
            string cmId = this.GetXmlLicenseElementValue(xmlLicense, "cmid");
            return (cmId != null && cmId == this.clientMachineIdHelper.GetCMID());
        }

        /// <summary>
        /// Passes bound = false, which keeps valid licenses whose user element is missing or empty.
        /// </summary>
        internal List<Installation> GetAllValidAndUnboundInstallations(List<Installation> installations)
        {
            return this.GetAllValidInstallations((IEnumerable<Installation>)installations, false);
        }

        internal int GetInstallationId(XmlDocument xmlLicense)
        {
            try
            {
                // A missing installationid element gives null, which int.Parse rejects; like
                // non-numeric text, it becomes CantParseInstallationId. The invariant culture
                // makes "42" read as 42 under any system locale.
                return int.Parse(this.GetXmlLicenseElementValue(xmlLicense, "installationid"), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.CantParseInstallationId, "Can not parse installation id.", ex);
            }
        }

        internal virtual void CreateDirectoryAndCheckAccessRights()
        {
            if (!this.licenseStorage.CreateDirectoryAndCheckAccessRights(this.configurationHelper.LicenseFolder))
            {
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.LicenseFolderAccessDenied);
            }
        }

        private string BuildLicensePath(int installationId)
        {
            return String.Format(LicenseHelper.licensePathFormat, this.configurationHelper.LicenseFolder, installationId);
        }

        private string GetUserName(XmlDocument xmlLicense)
        {
            return this.GetXmlLicenseElementValue(xmlLicense, "user");
        }

        /// <summary>
        /// Selects license/elementName relative to the document, meaning a direct child of a root
        /// element named license, and returns the value of that child's first node. For
        /// &lt;cmid&gt;abc&lt;/cmid&gt; this is "abc". A missing element, one without children or
        /// one whose first child is an element gives null.
        /// </summary>
        private string GetXmlLicenseElementValue(XmlDocument xmlLicense, string elementName)
        {
            string productVersion = null;

            XmlNodeList productVersionNodes = xmlLicense.SelectNodes(
                string.Format(CultureInfo.InvariantCulture, "license/{0}", elementName));

            if (productVersionNodes != null && productVersionNodes.Count > 0 && productVersionNodes[0].FirstChild != null)
            {
                productVersion = productVersionNodes[0].FirstChild.Value;
            }

            return productVersion;
        }

        private List<Installation> GetAllValidInstallations(IEnumerable<Installation> installations)
        {
            return GetAllValidInstallations(installations, null);
        }

        /// <summary>
        /// With bound null, every installation whose license is readable and passes
        /// ParseToValidXmlLicense is kept. Otherwise the user name decides: with bound false, a
        /// missing or empty user makes IsNullOrEmpty true, true differs from false, and the
        /// installation is kept. With bound true, only licenses with a non-empty user are kept.
        /// </summary>
        private List<Installation> GetAllValidInstallations(IEnumerable<Installation> installations, bool? bound)
        {
            List<Installation> validInstallations = new List<Installation>();

            string xmlLicense;
            XmlDocument xmlLicenseDocument;
            foreach (Installation installationItem in installations)
            {
                try
                {
                    // Any failure, from reading the file to a failed check, drops this
                    // installation and the loop goes on to the next.
                    xmlLicense = this.licenseStorage.ReadAllText(installationItem.Path);

                    xmlLicenseDocument = this.ParseToValidXmlLicense(xmlLicense);

                    if (!bound.HasValue || bound.Value != String.IsNullOrEmpty(this.GetUserName(xmlLicenseDocument)))
                    {
                        validInstallations.Add(installationItem);
                    }
                }
                catch (Exception)
                {
                }
            }

            return validInstallations;
        }
    }

    /// <summary>
    /// License storage
    /// </summary>
    public class LicenseStorage : AccessibleFileStorage
    {
        /// <summary>
        /// Folder-creation failures from the base storage are logged and replaced by
        /// CantCreateLicenseFolder, without the original as inner exception.
        /// </summary>
        protected override void EnsureDirectoryExistence(string path, bool isFile)
        {
            try
            {
                base.EnsureDirectoryExistence(path, isFile);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(ex.Message, ex);
                throw new ErrorCodeException(EServerResponseType.ValidationResult, EProcessesValidationResult.CantCreateLicenseFolder);
            }
        }
    }
}
