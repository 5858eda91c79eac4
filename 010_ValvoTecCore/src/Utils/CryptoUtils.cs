/*
 * Wraps a short secret with RSA, derives AES key material from it and decrypts Base64 data with
 * that material, and also provides AES encryption and MD5 hex hashing. A random 32-letter
 * passphrase is created once per process. EncryptKeyRsa wraps it with the public key in the PEM
 * file. DecodeParamAes and DecodeAes turn the same passphrase into a key and IV through
 * EvpBytesToKeys, which stores them in static fields. DecryptAes then reads those fields, so the
 * derivation must always run first. EncryptAes is separate: it uses its own fixed key and a fresh
 * random IV that it hands back through the caller's buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Schema;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;

namespace ValvoTec.Core.Utils
{
    public static class CryptoUtils
    {
        /// <summary>
        /// Relative name, so it resolves against the process's current directory. When no file is
        /// found there, EncryptKeyRsa returns an empty string.
        /// </summary>
        private static string _publicKeyFileName = "public_key.pem";
        /// <summary>
        /// Built once when the type initializes, as 32 letters from a to z. It is both the default
        /// RSA plaintext and the AES passphrase, so it differs on every process start, and data
        /// decoded here must come from the same process lifetime.
        /// </summary>
        private static readonly string PlainKeyPass = GetRandomString(32);
        private static readonly string _keyAesEncrypt = "PLACEHOLDER_AES_KEY_32_CHARS_XXX";
        /// <summary>
        /// Shared state between the two private methods: only EvpBytesToKeys writes these, and only
        /// DecryptAes reads them.
        /// </summary>
        private static byte[] _keyAes;
        private static byte[] _initializationVector;

        /// <summary>
        /// Hashes the UTF-8 bytes and writes each of the 16 hash bytes as two hex digits, giving a
        /// 32-character lowercase string. A null input throws from Encoding.GetBytes.
        /// </summary>
        public static string GetMd5Key(string input)
        {
            var md5 = MD5.Create();
            
            var inputBytes = Encoding.UTF8.GetBytes(input);
            var hash = md5.ComputeHash(inputBytes);

            var sb = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString().ToLower();
        }

        /// <summary>
        /// With no argument, encrypts PlainKeyPass. The result is PKCS#1 v1.5 ciphertext in Base64,
        /// whose length depends only on the key size (a 2048-bit key gives 256 bytes, or 344 Base64
        /// characters).
        /// </summary>
        public static string EncryptKeyRsa(string key = null)
        {
            byte[] plainBytes;
            if (key == null)
            {
                plainBytes = Encoding.UTF8.GetBytes(PlainKeyPass);
            }
            else
            {
                plainBytes = Encoding.UTF8.GetBytes(key);
            }
            var engine = new Pkcs1Encoding(new RsaEngine());
            var returnstring = "";

            if (File.Exists(_publicKeyFileName))
            {
                using (var reader = File.OpenText(_publicKeyFileName))
                {
                    // The PEM must hold a public key that casts to AsymmetricKeyParameter. Errors
                    // from reading or casting happen outside the try below, so they reach the
                    // caller.
                    var key1 = (AsymmetricKeyParameter)new PemReader(reader).ReadObject();
                    engine.Init(true, key1);
                }

                try
                {
                    // PKCS#1 v1.5 accepts at most the key length minus 11 bytes, for example 245
                    // bytes with a 2048-bit key, so a long custom key can throw here.
                    returnstring = Convert.ToBase64String(engine.ProcessBlock(plainBytes, 0, plainBytes.Length));
                }
                catch (Exception)
                {
                    // If the real plaintext can't be encrypted, the one-character string "0" is
                    // encrypted instead. Callers therefore get a non-empty result whenever the key
                    // file exists.
                    plainBytes = Encoding.UTF8.GetBytes("0");
                    returnstring = Convert.ToBase64String(engine.ProcessBlock(plainBytes, 0, plainBytes.Length));
                }
            }

            return returnstring;
        }

        /// <summary>
        /// Repeats the 26-letter alphabet once per wanted character and takes one uniformly chosen
        /// letter from each copy.
        /// </summary>
        private static string GetRandomString(int stringLength)
        {
            using (var random = RandomNumberGenerator.Create())
            {
                var resultToken = new string(
                    Enumerable.Repeat("abcdefghijklmnopqrstuvwxyz", stringLength)
                              .Select(s => s[GetRandomIndex(random, s.Length)])
                              .ToArray());
                return resultToken;
            }
        }

        /// <summary>
        /// Rejection sampling, so every index is equally likely. length must be between 1 and 256.
        /// </summary>
        private static int GetRandomIndex(RandomNumberGenerator random, int length)
        {
            // For length 26: 256 % 26 = 22, so limit = 234. Bytes 234–255 are redrawn, and each
            // index 0–25 is then hit by exactly 9 byte values.
            var limit = 256 - (256 % length);
            var buffer = new byte[1];
            do
            {
                random.GetBytes(buffer);
            } while (buffer[0] >= limit);

            return buffer[0] % length;
        }

        /// <summary>
        /// Decodes Base64 and decrypts it with the key derived from PlainKeyPass, then reads the
        /// bytes as UTF-8. Any padding bytes in the plaintext stay in the string. Null, empty,
        /// whitespace or bad Base64 gives null; decryption errors are not caught.
        /// </summary>
        public static string DecodeParamAes(string param)
        {
            if (!string.IsNullOrWhiteSpace(param))
            {
                try
                {
                    // Must run before DecryptAes, because it fills the static key and IV that
                    // DecryptAes reads.
                    EvpBytesToKeys(Encoding.UTF8.GetBytes(PlainKeyPass), null, 1);
                    var cryptData = Convert.FromBase64String(param);
                    var outputString = Encoding.UTF8.GetString(DecryptAes(cryptData));
                    return outputString;
                }
                catch (FormatException)
                {
                    return null;
                }
            }

            return null;
        }
        /// <summary>
        /// Same steps as DecodeParamAes, but returns the raw decrypted bytes without UTF-8
        /// decoding.
        /// </summary>
        public static byte[] DecodeAes(string param)
        {
            if (!string.IsNullOrWhiteSpace(param))
            {
                try
                {
                    EvpBytesToKeys(Encoding.UTF8.GetBytes(PlainKeyPass), null, 1);
                    var cryptData = Convert.FromBase64String(param);
                    var outputByte = DecryptAes(cryptData);
                    return outputByte;
                }
                catch (FormatException)
                {
                    return null;
                }
            }

            return null;
        }
        
        
        /// <summary>
        /// AES-256-CBC with the default PKCS7 padding, so output is rounded up to whole 16-byte
        /// blocks: a 20-byte message gives 32 bytes. The UTF-8 bytes of _keyAesEncrypt must be
        /// exactly 32 long.
        /// </summary>
        public static byte[] EncryptAes(byte[] message, byte[] initializationVector)
        {
            try
            {
                using (var rijAlg = new AesManaged())
                {
                    rijAlg.BlockSize = 128;
                    rijAlg.KeySize = 256;
                    rijAlg.Mode = CipherMode.CBC;
                    // AesManaged creates a random IV for each instance. It is copied into the
                    // caller's array, which must hold at least 16 bytes, so the caller can store
                    // the IV next to the ciphertext.
                    var iv = rijAlg.IV;
                    // Copy IV to initializationVector
                    Buffer.BlockCopy(iv, 0, initializationVector, 0, iv.Length);
                    var encryptor =
                        rijAlg.CreateEncryptor(Encoding.UTF8.GetBytes(_keyAesEncrypt), iv);
                    using (var encryptBytes = new MemoryStream())
                    {
                        using (var encryptStream = new CryptoStream(encryptBytes, encryptor, CryptoStreamMode.Write))
                        {
                            encryptStream.Write(message, 0, message.Length);
                            encryptStream.FlushFinalBlock();
                            return encryptBytes.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including an IV buffer that is too short or a null message, gives
                // an empty array instead of an exception.
                return new byte[0];
            }
        }

        public static byte[] GetHashFromSerial(byte[] seriaNumberlBytes)
        {
            return UniqueIdentifyer.CryptoUtils.GetHashFromSerial(seriaNumberlBytes);
        }

        #region Private Method

        /// <summary>
        /// Follows OpenSSL's EVP_BytesToKey with MD5. D1 = MD5^count(data‖salt), and each next Di =
        /// MD5^count(Di-1‖data‖salt), until 48 bytes exist. With 16-byte MD5 output that takes
        /// three blocks: bytes 0–31 become the key and bytes 32–47 the IV.
        /// </summary>
        private static void EvpBytesToKeys(byte[] data, byte[] salt, int count)
        {
            var concatenatedHashes = new List<byte>();
            var currentHash = new byte[0];
            var preHashLength = data.Length + (salt != null ? salt.Length : 0);
            var preHash = new byte[preHashLength];

            Buffer.BlockCopy(data, 0, preHash, 0, data.Length);

            if (salt != null)
            {
                Buffer.BlockCopy(salt, 0, preHash, data.Length, salt.Length);
            }

            var md5 = MD5.Create();
            currentHash = md5.ComputeHash(preHash);
            for (var i = 1; i < count; i++)
            {
                currentHash = md5.ComputeHash(currentHash);
            }

            concatenatedHashes.AddRange(currentHash);

            _keyAes = new byte[32];
            _initializationVector = new byte[16];
            // Runs twice for the 48-byte target: 16 → 32 → 48.
            while (concatenatedHashes.Count < _keyAes.Length + _initializationVector.Length)
            {
                preHashLength = currentHash.Length + data.Length + (salt != null ? salt.Length : 0);
                preHash = new byte[preHashLength];
                Buffer.BlockCopy(currentHash, 0, preHash, 0, currentHash.Length);
                Buffer.BlockCopy(data, 0, preHash, currentHash.Length, data.Length);

                if (salt != null)
                {
                    Buffer.BlockCopy(salt, 0, preHash, currentHash.Length + data.Length, salt.Length);
                }

                currentHash = md5.ComputeHash(preHash);

                for (var i = 1; i < count; i++)
                {
                    currentHash = md5.ComputeHash(currentHash);
                }

                concatenatedHashes.AddRange(currentHash);
            }

            md5.Clear();

            concatenatedHashes.CopyTo(0, _keyAes, 0, 32);
            concatenatedHashes.CopyTo(32, _initializationVector, 0, 16);
        }

        /// <summary>
        /// Decrypts in ECB with no padding. Each 16-byte block is handled on its own and the output
        /// is exactly as long as the input, so cipherData must be a whole number of blocks or the
        /// stream throws on close.
        /// </summary>
        private static byte[] DecryptAes(byte[] cipherData)
        {
            var memoryStream = new MemoryStream();

            var rijndael = Rijndael.Create();
            rijndael.Key = _keyAes;
            rijndael.IV = _initializationVector;
            rijndael.Padding = PaddingMode.None;
            rijndael.Mode = CipherMode.ECB;

            var cs = new CryptoStream(memoryStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            // Closing flushes the final block into memoryStream; without it the last block would
            // be missing from ToArray.
            cs.Close();

            return memoryStream.ToArray();
        }
        #endregion
    }
}
