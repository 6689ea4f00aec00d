/*
 * Enumerates the license processes, with XmlEnum names fixing each value's XML text, and whether a
 * process is running or finished.
 */
using System.Xml.Serialization;

namespace Pridelio.Shared
{
    public enum LicenseProcessType
    {
        [XmlEnum("Activation")]
        Activation,
        /// <summary>
        /// The XML text is spelled Cancelation, unlike the member name, so XML must use that
        /// spelling to map to Cancellation.
        /// </summary>
        [XmlEnum("Cancelation")]
        Cancellation,
        [XmlEnum("ReActivation")]
        ReActivation,
        [XmlEnum("GenericValidation")]
        GenericValidation,
        [XmlEnum("Uninstallation")]
        Uninstallation,
        [XmlEnum("Binding")]
        Binding,
        [XmlEnum("UpdateLicenses")]
        UpdateLicenses
    }

    public enum ProcessStatus
    {
        /// <summary>
        /// Finished is the first member, so it is the default value, as in a new ValidationResult.
        /// </summary>
        Finished,
        Running
    }
}  
