using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Pridelio.ActivationTool.Properties;

namespace Pridelio.ActivationTool.Core
{
    /// <summary>
    /// Checks the XML signature of licences and encrypts offline requests, both with the licence
    /// issuer's RSA public key (RSA key XML under the resource name "PublicKey").
    /// </summary>
    internal class XmlRsaManager
    {
        private const string publicKeyResourceName = "PublicKey";

        private readonly RSA publicKey;

        internal XmlRsaManager()
        {
            string publicKeyXml = Resources.ResourceManager.GetString(publicKeyResourceName, CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(publicKeyXml))
            {
                publicKey = new RSACryptoServiceProvider();
                publicKey.FromXmlString(publicKeyXml);
            }
        }

        internal virtual bool VerifyXmlSignature(XmlDocument document)
        {
            if (publicKey == null)
            {
                LoggerHelper.LogError("The licence issuer's public key is missing: no signature can be verified.");
                return false;
            }

            XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }

            SignedXml signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            return signedXml.CheckSignature(publicKey);
        }

        /// <summary>
        /// Encrypts the document element with a new AES session key, which is itself encrypted with
        /// the public key, and writes the document to the stream.
        /// </summary>
        internal virtual void Encrypt(XmlDocument document, Stream output)
        {
            if (publicKey == null)
            {
                throw new CryptographicException("The licence issuer's public key is missing: the request cannot be encrypted.");
            }

            using (RijndaelManaged sessionKey = new RijndaelManaged())
            {
                sessionKey.KeySize = 256;
                XmlElement element = document.DocumentElement;

                EncryptedData encryptedData = new EncryptedData();
                encryptedData.Type = EncryptedXml.XmlEncElementUrl;
                encryptedData.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);

                EncryptedKey encryptedKey = new EncryptedKey();
                encryptedKey.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl);
                encryptedKey.CipherData = new CipherData(EncryptedXml.EncryptKey(sessionKey.Key, publicKey, true));
                encryptedData.KeyInfo.AddClause(new KeyInfoEncryptedKey(encryptedKey));

                encryptedData.CipherData.CipherValue = new EncryptedXml().EncryptData(element, sessionKey, false);
                EncryptedXml.ReplaceElement(element, encryptedData, false);
            }

            document.Save(output);
        }
    }
}
