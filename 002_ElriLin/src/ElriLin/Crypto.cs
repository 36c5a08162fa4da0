/*
 * Stores settings as registry values under the current user, and encrypts strings with AES using a
 * key derived from fixed inputs. Every run therefore derives the same key, so text encrypted
 * earlier can still be decrypted.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace ElriLin
{
    /// <summary>
    /// Reads and writes the add-in's settings under HKCU\Software\Draberia\&lt;key&gt;, and encrypts the secrets
    /// (passwords, tokens) it keeps there, so that the report service can decrypt them.
    /// </summary>
    public class Crypto
    {
        /// <summary>
        /// PBKDF2 with 1000 iterations, giving 32 bytes, so AES runs with a 256-bit key; it is
        /// computed once per process.
        /// </summary>
        private static readonly byte[] Key = new Rfc2898DeriveBytes("Draberia Excel Addin", Encoding.UTF8.GetBytes("ElriLin.Crypto"), 1000).GetBytes(32);

        public string GetSettings(string key, string name)
        {
            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey("Software\\Draberia\\" + key))
            {
                // Returns null both when the key is missing and when the value is missing; a DWORD
                // value comes back as its decimal text.
                object value = regKey == null ? null : regKey.GetValue(name);
                return value == null ? null : value.ToString();
            }
        }

        public void SetSettings(string key, string name, string value)
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey("Software\\Draberia\\" + key))
            {
                // A null value is written as "", so a later GetSettings returns "" rather than
                // null, and a caller's null fallback no longer applies.
                regKey.SetValue(name, value ?? "");
            }
        }

        public string Encrypt(string plainText)
        {
            if (plainText == null) return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // A fresh random IV for each call means the same text encrypts to different output
                // every time.
                aes.GenerateIV();
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                using (MemoryStream output = new MemoryStream())
                {
                    // The IV goes in front of the ciphertext so Decrypt can read it back: with
                    // AES's 16-byte block, "abc" gives 16 IV bytes plus one padded 16-byte block,
                    // 32 bytes, which is 44 base64 characters.
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        cs.Write(data, 0, data.Length);
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public string Decrypt(string cipherText)
        {
            // Null and "" come back unchanged, with no decryption attempted.
            if (string.IsNullOrEmpty(cipherText)) return cipherText;
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // BlockSize is 128 bits, so the first 16 bytes are taken as the IV, matching what
                // Encrypt wrote.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Decrypts everything after the IV in one call, which also strips the padding.
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
