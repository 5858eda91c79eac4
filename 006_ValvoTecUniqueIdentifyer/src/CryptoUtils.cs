/*
 * Hashes a byte array with SHA-256 and can build a random string of lowercase letters.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace ValvoTec.UniqueIdentifyer
{
	public static class CryptoUtils
	{
		public static byte[] GetHashFromSerial(byte[] seriaNumberlBytes)
		{
			SHA256 Sha256Hash = new SHA256CryptoServiceProvider();
			// The digest is always 32 bytes, whatever the input length.
			byte[] hashBytes = Sha256Hash.ComputeHash(seriaNumberlBytes);

			Sha256Hash.Dispose();
			return hashBytes;
		}

		static string GetRandomString(int stringLength)
		{
			Random random = new Random();
			// Each of the stringLength characters is drawn independently from the 26 letters.
			return new string(Enumerable.Repeat("abcdefghijklmnopqrstuvwxyz", stringLength)
			  .Select(s => s[random.Next(s.Length)])
			  .ToArray());
		}

	}

}
