/*
 * Converts passwords to bytes and back in two separate ways. EncryptPassword and DecryptPassword
 * use Windows DPAPI in machine scope with the salt as extra entropy, so both calls need the same
 * salt and the same machine. EncryptXmlPassword and DecryptXmlPassword use AES keyed from a caller
 * string, placing a random 16-byte IV before the ciphertext. Decryption runs through
 * PasswordDecryption and retries once with a different key layout if the first attempt throws.
 */
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ValvoTec.Model
{
    public static class PasswordUtils
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static byte[] EncryptPassword(string password, byte[] salt)
        {
            // Null and empty passwords both yield null rather than protected bytes, so decrypting
            // that result gives null, not an empty string.
            if (String.IsNullOrEmpty(password))
            {
                return null;
            }
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(password), salt, DataProtectionScope.LocalMachine);
        }
        public static string DecryptPassword(byte[] encryptedBytes, byte[] salt)
        {
            if (encryptedBytes == null)
            {
                return null;
            }

            // A wrong salt or a different machine surfaces as a CryptographicException, which is
            // logged and turned into null; other exceptions propagate to the caller.
            try
            {
                byte[] decryptedBytes = ProtectedData.Unprotect(encryptedBytes, salt, DataProtectionScope.LocalMachine);
                return Encoding.UTF8.GetString(decryptedBytes);
            }
            catch (CryptographicException cex)
            {
                _logger.Error(cex, "Error decrypting device's password");
            }

            return null;
        }

        public static byte[] EncryptXmlPassword(string password, string key)
        {
            byte[] encryptedBytes;

            // Generate a random salt
            byte[] salt = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }

            // Pad the key to 32 bytes using spaces
            key = key.PadRight(32, ' ');
            // Only the first 32 UTF-8 bytes of the padded key form the 256-bit key, so "abc"
            // becomes "abc" plus 29 spaces. PadRight does not trim longer keys, so only their
            // first 32 bytes count, and a null key throws.
            byte[] keyBytes = new byte[32];
            Buffer.BlockCopy(Encoding.UTF8.GetBytes(key), 0, keyBytes, 0, 32);

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = keyBytes;
                // The 16 random bytes match the AES block size and are prepended to the output so
                // decryption can read them back.
                aesAlg.IV = salt;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create a memory stream to hold the encrypted data.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    // Create a CryptoStream to write encrypted data to the memory stream.
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Write the password to the CryptoStream.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(password);
                        }

                        // Read only after the StreamWriter is disposed, which closes the
                        // CryptoStream and writes the final padded block. With the default CBC
                        // mode and PKCS7 padding, a 6-byte password gives 16 bytes here and 32 in
                        // the returned array.
                        encryptedBytes = msEncrypt.ToArray();
                    }
                }
            }

            // Prepend the salt to the encrypted data.
            return salt.Concat(encryptedBytes).ToArray();
        }


        /// <summary>
        /// Expects bytes laid out as EncryptXmlPassword returns them. It tries all 32 key bytes
        /// first and, only after a CryptographicException, a key whose last byte is zero.
        /// </summary>
        public static string DecryptXmlPassword(byte[] encryptedBytes, string key, Version exportFileVersion)
        {
            string decryptedPassword = null;
            bool exceptionOccurred = false;

            // Pad the key to 32 bytes using spaces
            key = key.PadRight(32, ' ');
            byte[] keyBytes = new byte[32];
            int padding = 32;

            try
            {
                PasswordDecryption(key, keyBytes, padding, encryptedBytes, out decryptedPassword);
            }
            catch (CryptographicException)
            {
                exceptionOccurred = true;
            }

            if (exceptionOccurred)
            {
                // The fresh array leaves byte 31 zero; if this attempt also throws, the exception
                // reaches the caller.
                padding = 31;
                keyBytes = new byte[32];
                PasswordDecryption(key, keyBytes, padding, encryptedBytes, out decryptedPassword);
            }

            return decryptedPassword;

        }

        /// <summary>
        /// Copies the first padding bytes of the UTF-8 key into keyBytes, takes the IV from the
        /// first 16 input bytes and decrypts the remaining bytes as text into password.
        /// </summary>
        private static void PasswordDecryption(string key, byte[] keyBytes, int padding,  byte[] encryptedBytes, out string password)
        {
            Buffer.BlockCopy(Encoding.UTF8.GetBytes(key), 0, keyBytes, 0, padding);

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = keyBytes;
                aesAlg.IV = encryptedBytes.Take(16).ToArray();

                byte[] encryptedPasswordBytes = encryptedBytes.Skip(16).ToArray();

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(encryptedPasswordBytes))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted password from the stream.
                            try
                            {
                                password = srDecrypt.ReadToEnd();
                            }
                            catch (CryptographicException cex)
                            {
                                _logger.Error(cex, "Error decrypting password. Exception {0} Message {1}.", cex, cex.Message);
                                // Rethrowing lets DecryptXmlPassword see the failure and try its
                                // other key.
                                throw; // Re-throw the exception to indicate failure
                            }
                        }
                    }
                }
            }
        }
    }
}
