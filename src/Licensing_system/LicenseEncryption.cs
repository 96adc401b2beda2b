using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DorvaTra.Licensing_system
{
    /// <summary>
    /// The licence key format: the licence's JSON, encrypted with AES and written as upper-case
    /// hex, so that a key survives LicenseLoader's ToUpper. A key that does not decrypt throws.
    /// </summary>
    public static class LicenseEncryption
    {
        static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("DorvaTra.Licensing_system.License"));

        public static string EncryptLicense(License license)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(license));
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                return string.Concat(aes.IV.Concat(cipher).Select(b => b.ToString("X2")));
            }
        }

        public static License DecryptLicense(string key)
        {
            byte[] bytes = Enumerable.Range(0, key.Length / 2).Select(i => Convert.ToByte(key.Substring(i * 2, 2), 16)).ToArray();
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = bytes.Take(16).ToArray();
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(bytes, 16, bytes.Length - 16);
                return JsonConvert.DeserializeObject<License>(Encoding.UTF8.GetString(plain)) ?? throw new InvalidDataException("Empty license");
            }
        }
    }
}
