using System;
using System.Xml.Serialization;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
    /// <summary>
    /// Class that describes request pack
    /// </summary>
    [Serializable]
    public class RequestFileData
    {
        /// <summary>
        /// Gets or sets type of process (new/reactivation)
        /// </summary>
        [XmlElement(ElementName="Process")]
        public LicenseProcessType ProcessType { get; set; }

        /// <summary>
        /// Gets or sets token
        /// </summary>
        [XmlElement(ElementName = "Token")]
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets installation ids
        /// </summary>
        [XmlElement(ElementName="InstallationIds")]
        public int[] InstallationIds { get; set; }

        /// <summary>
        /// Gets or sets client machine id
        /// </summary>
        [XmlElement(ElementName="ClientMachineId")]
        public string ClientMachineId { get; set; }

        /// <summary>
        /// Gets or sets swids
        /// </summary>
        [XmlArray(ElementName = "SWIDs")]
        [XmlArrayItem(ElementName = "SWID")]
        public string[] SWIDs { get; set; }
    }
}
