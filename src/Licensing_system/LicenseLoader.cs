/*
 * Reads stored license keys back, either from the per-user registry subkey that LicenseGenerator
 * writes or from a data file, and decodes a key into a License.
 */
using Microsoft.Win32;
using DorvaTra.Common;
using System;
using System.IO;
using System.Net.Http;

namespace DorvaTra.Licensing_system
{
    public class LicenseLoader
    {
        public LicenseLoader()
        {

        }

        public static License LoadLicense(string serialCodeKey)
        {
            License license;
            if (!string.IsNullOrEmpty(serialCodeKey))
            {
                // The key is upper-cased before decryption, so lowercase input decodes the same as
                // uppercase; a null or empty key means nothing was activated and raises
                // LicenseException.
                license = LicenseEncryption.DecryptLicense(serialCodeKey.ToUpper());
            }
            else
            {
                throw new LicenseException("Please activate your license or start your trial period.");
            }
            return license;
        }

        /// <summary>
        /// Looks up the registry value named by the argument and returns an empty string instead of
        /// null when it is absent or empty, which LoadLicense then rejects.
        /// </summary>
        public static string GetLicenseKeyValue(string serialCode)
        {
            string serialCodeKey = string.Empty;
            string registeredSerialCode = GetLicenseKeyFromRegister(serialCode);
            if (!string.IsNullOrEmpty(registeredSerialCode))
            {
                serialCodeKey = registeredSerialCode;
            }
            return serialCodeKey;
        }

        public static string GetLicenseKeyFromFile()
        {
            string pathLicenseFile = "C:\\ProgramData\\Torrivio/license.dat";
            // A missing folder or file returns null instead of throwing.
            if (!Directory.Exists("C:\\ProgramData\\Torrivio"))
            {
                return null;
            }

            if (!File.Exists(pathLicenseFile))
            {
                return null;
            }

            using (BinaryReader BR = new BinaryReader(File.Open(pathLicenseFile, FileMode.Open)))
            {
                return BR.ReadString();
            }
        }

        private static string GetLicenseKeyFromRegister(string licensekeyType)
        {
            // OpenSubKey returns null when the subkey does not exist, and the null-conditional
            // then yields null instead of throwing.
            RegistryKey _registry = Registry.CurrentUser.OpenSubKey("TorrivioLicence");
            return (string)_registry?.GetValue(licensekeyType);
        }
    }
}
