using System;
using System.Security.Cryptography;
using Microsoft.Win32;
using DigitalContent;
using System.Management;


namespace CryptoTools
{
	public static class Crypto
	{

		static string m_rgbSalt = "PRIDELIO_ROCKS";
		static string m_registryKey = @"SOFTWARE\PRIDELIO\Shared Components\Server";
		static string m_registryValue = "Torivilurema";
		static int DERIVE_BYTE_ITERATIONS = 20;

        public static void EncryptTrialLicenseAndSaveToRegistry()
        {
            // If a date can already be decrypted from the registry we return, the date is only saved when none is stored yet
            if (DecryptTrialLicenseFromRegistry() != null)
                return;

            // We encrypt the current date
            string dateDataStr = DateTime.Now.ToShortDateString();

            string key = GetHardwareID();
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(System.Text.Encoding.ASCII.GetBytes(key), System.Text.Encoding.ASCII.GetBytes(m_rgbSalt), DERIVE_BYTE_ITERATIONS);
            byte[] keyBytes = pdb.GetBytes(32);
            byte[] cipherBytes = PridelioCrypto.EncryptRIJNDAEL256(dateDataStr, keyBytes, m_rgbSalt, PaddingMode.Zeros, CipherMode.CBC, 256, 256);

            //Open registry and save value
            RegistryKey regKeyCurLM = Registry.LocalMachine.CreateSubKey(m_registryKey, RegistryKeyPermissionCheck.ReadWriteSubTree); //Create a subkey, if it exists it is opened
            regKeyCurLM.SetValue(m_registryValue, cipherBytes, RegistryValueKind.Binary);
            regKeyCurLM.Flush();
            regKeyCurLM.Close();
        }

        public static string DecryptTrialLicenseFromRegistry()
        {
            string dateData = null;
            RegistryKey regKeyCurLM = null;

            try
            {
                regKeyCurLM = Registry.LocalMachine.OpenSubKey(m_registryKey, false); //Open the subkey read-only

                byte[] cipherBytes = (byte[])regKeyCurLM.GetValue(m_registryValue);

                //Check that we found cipher bytes
                if (cipherBytes != null)
                {
                    byte[] ivBytes = System.Text.Encoding.ASCII.GetBytes(m_rgbSalt);
                    
                    string key = GetHardwareID();
                    Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(System.Text.Encoding.ASCII.GetBytes(key), System.Text.Encoding.ASCII.GetBytes(m_rgbSalt), DERIVE_BYTE_ITERATIONS);
                    byte[] keyBytes = pdb.GetBytes(32);

                    dateData = PridelioCrypto.DecryptRIJNDAEL(cipherBytes, keyBytes, ivBytes, PaddingMode.Zeros, CipherMode.CBC, 256, 256);
                    dateData = dateData.Replace("\0", ""); //Remove all null characters left by the zero padding. Trim wont work because the date is not at the end
                }
            }
            catch (Exception)
            {
                // If exception we return null
            }
            finally
            {
                if (regKeyCurLM != null)
                {
                    regKeyCurLM.Flush();
                    regKeyCurLM.Close();
                }
            }
            return dateData;
        }                

        private static string GetHardwareID()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) return Environment.MachineName + ";"; // Mono has no WMI: the machine name stands for maker and model
            WqlObjectQuery WMIqry = new WqlObjectQuery(@"SELECT * FROM Win32_ComputerSystem");            
            ManagementObjectSearcher WMIsearcher = new ManagementObjectSearcher(WMIqry);
            ManagementObjectCollection WMIobjects = WMIsearcher.Get();

            string combinedID = "";
            foreach (ManagementObject WMIobject in WMIobjects)
            {
                string manufacturer = WMIobject.Properties["Manufacturer"].Value as string;
                string model = WMIobject.Properties["Model"].Value as string;

                if ((manufacturer != null)&&(model!=null))
                {
                    combinedID += manufacturer.Trim() + ";" + model.Trim() + ";";
                }
            }
            return combinedID;
        }
	}
}
