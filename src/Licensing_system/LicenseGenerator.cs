/*
 * Turns license keys into License objects and keeps accepted keys in a per-user registry subkey,
 * under a value name the caller picks. CreateLicense decrypts the key, rejects an expired one, and
 * only then stores it. CreateTrialLicense encrypts a fixed trial template and sends the result
 * through that same path under the value name TrialLicenseKey. Every registry write or delete goes
 * through one helper that logs and swallows failures.
 */
using Microsoft.Win32;
using DorvaTra.AppLog;
using DorvaTra.Common;
using System;
using System.IO;
using System.Net.Http;

namespace DorvaTra.Licensing_system
{
    class LicenseGenerator
    {
        private static readonly License trialLicense;
        static LicenseGenerator()
        {
            // Built once when the type is first used, so the trial expires 15 days after that
            // moment and every trial key made in the same process carries the same date.
            trialLicense = new License()
            {
                Name = "",
                Email = "",
                DateOfExpiration = DateTime.Now.AddDays(15),
                Features = Features.DysLex |
                            Features.MedXpand |
                            Features.VoiceReader |
                            Features.Report |
                            Features.ZoomRuler,
                Type = TypeOfLicense.Trial
            };
        }

        public static void SaveSerialCode(string serialCode, string licenseKeyName)
        {
            SaveLicenseKeyToRegister(serialCode, licenseKeyName);
        }

        public static void DeletelLicenseKey(string licenseKeyName)
        {
            ManupulationOfRegister(string.Empty, licenseKeyName, true);
        }

        public static License CreateLicense(string key, string licenseKeyName)
        {
            try
            {
                // A LicenseException raised in this block keeps its own message, while any other
                // failure to decrypt becomes the generic invalid-key LicenseException.
                License license = LicenseEncryption.DecryptLicense(key);
                if (license.IsOutOfDate())
                {
                    throw new LicenseException("This license is out of date");
                }
                // Saving comes after the expiry check, so an expired key is never stored; a failed
                // registry write is only logged and the license is still returned.
                SaveLicenseKeyToRegister(key, licenseKeyName);
                return license;
            }
            catch (LicenseException ex)
            {
                throw ex;
            }
            catch (Exception)
            {
                throw new LicenseException("Invalid license key");
            }
        }

        public static License CreateTrialLicense()
        {
            return CreateLicense(LicenseEncryption.EncryptLicense(trialLicense), "TrialLicenseKey");
        }

        private static void SaveLicenseKeyToRegister(string serialCode, string licenseKeyName)
        {
            ManupulationOfRegister(serialCode, licenseKeyName);
        }

        private static void ManupulationOfRegister(string serialCode, string licenseKeyName, bool isDelete = false)
        {
            try
            {
                // CreateSubKey opens the subkey under the current user and creates it if absent,
                // so writes and deletes also work on a fresh profile.
                RegistryKey _registry = Registry.CurrentUser.CreateSubKey("TorrivioLicence");
                if (isDelete)
                {
                    // Deleting a value that does not exist throws, which ends in the catch below
                    // and is only logged.
                    _registry.DeleteValue(licenseKeyName);
                }
                else
                {
                    _registry.SetValue(licenseKeyName, serialCode);
                }
            }
            catch (Exception)
            {
                Logger.Error("Unable to manupulate registery entry");
            }
        }

        private static void SaveLicenseKeyToFile(string key)
        {
            Directory.CreateDirectory("C:\\ProgramData\\Torrivio");
            // Uses BinaryWriter's length-prefixed string format, which
            // LicenseLoader.GetLicenseKeyFromFile reads back with ReadString.
            using (BinaryWriter BW = new BinaryWriter(File.Open("C:\\ProgramData\\Torrivio\\license.dat", FileMode.OpenOrCreate)))
            {
                BW.Write(key);
            }

        }
    }
}
