/*
 * Builds a machine fingerprint by reading processor, baseboard and disk identifiers through WMI
 * queries, joining their UTF-8 bytes and hashing them with SHA-256 via CryptoUtils. The 32-byte
 * digest is copied into unmanaged memory the caller passes as an IntPtr, and the byte count comes
 * back through an out parameter. getui falls back to hashing the supplied WGUID string when no
 * hardware value can be read. getcpuid hashes only the processor ID and reports failure as a size
 * of -1. Each WMI helper returns an empty string when no matching property is found.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace ValvoTec.UniqueIdentifyer
{
	public class UniqueIdentifyer
	{
		/// <summary>
		/// hashPt must point to at least 32 writable bytes, because the whole digest is copied
		/// there with no length check.
		/// </summary>
		public static void getui(string WGUID, IntPtr hashPt, out int size)
		{
			byte[] serial = new byte[WGUID.Length];
			// If this stays at -1, an exception interrupted collection. That case, like a zero
			// total, selects the WGUID fallback below.
			int totalLen = -1;

            try
            {
                string processorId = GetCPUId();
                string processorSerial = GetCPUSerial();
                string motherBoardSerial = GetMBSerial();
                string hardDiskSerial = GetHDDSerial();

                byte[] cpuIdBytes = null;
                byte[] cpuSerialBytes = null;
                byte[] mbSerialBytes = null;
                byte[] hardDiskSerialBytes = null;

                if (!string.IsNullOrWhiteSpace(processorId))
                {
                    cpuIdBytes = Encoding.UTF8.GetBytes(processorId);
                }

                if (!string.IsNullOrWhiteSpace(processorSerial))
                {
                    cpuSerialBytes = Encoding.UTF8.GetBytes(processorSerial);
                }

                if (!string.IsNullOrWhiteSpace(motherBoardSerial))
                {
                    mbSerialBytes = Encoding.UTF8.GetBytes(motherBoardSerial);
                }

                if (!string.IsNullOrWhiteSpace(hardDiskSerial))
                {
                    hardDiskSerialBytes = Encoding.UTF8.GetBytes(hardDiskSerial);
                }

                // Blank or missing values count as zero length. For example, a 16-character
                // processor ID plus a 10-character disk serial, with no other values, gives a
                // totalLen of 26.
                var cpuIdLen = cpuIdBytes == null ? 0 : cpuIdBytes.Length;
                var cpuSerialLen = (cpuSerialBytes == null ? 0 : cpuSerialBytes.Length);
                var mbSerialLen = (mbSerialBytes == null ? 0 : mbSerialBytes.Length);
                var hardDiskLen = (hardDiskSerialBytes == null ? 0 : hardDiskSerialBytes.Length);

                totalLen = cpuIdLen + cpuSerialLen + mbSerialLen + hardDiskLen;

                if (totalLen > 0)
                {
                    serial = new byte[totalLen];
                    // Concatenate passes over null arrays, so the order processor ID, processor
                    // serial, baseboard serial, disk serial is kept even when some values are
                    // absent.
                    serial = (cpuIdBytes).Concatenate(cpuSerialBytes).Concatenate(mbSerialBytes).Concatenate(hardDiskSerialBytes);
                }
			}
			catch
			{
			}

			// Exceptions from WMI are swallowed above. After any failure, or when every value is
			// blank, the hash depends only on WGUID.
			if (totalLen <= 0)
			{
				serial = Encoding.UTF8.GetBytes(WGUID);
			}

			byte[] hashValue = CryptoUtils.GetHashFromSerial(serial);
			Marshal.Copy(hashValue, 0, hashPt, hashValue.Length);
			size = hashValue.Length;
		}

        public static string GetHDDSerial()
        {
            string hddSerial = string.Empty;
            ManagementObjectSearcher oManagementObjectSearcher = new ManagementObjectSearcher("Select SerialNumber From Win32_DiskDrive");

            ManagementObjectCollection oCollection = oManagementObjectSearcher.Get();

            // With several disks, each non-null serial overwrites the previous one, so the last
            // disk enumerated wins.
            foreach (ManagementObject oManagementObject in oCollection)
            {
                if (oManagementObject != null && oManagementObject["SerialNumber"] != null)
                {
					hddSerial = oManagementObject["SerialNumber"].ToString();
                }
            }

            return hddSerial;
        }

        public static string GetCPUId()
		{
			string cpuId = string.Empty;

			ManagementObjectSearcher oManagementObjectSearcher = new ManagementObjectSearcher("Select ProcessorID From Win32_processor");

			ManagementObjectCollection oCollection = oManagementObjectSearcher.Get();

			// On machines reporting more than one processor, the last enumerated ID is the one
			// returned.
			foreach (ManagementObject oManagementObject in oCollection)
			{
				if (oManagementObject["ProcessorID"] != null && oManagementObject["ProcessorID"] != null)
				{
					cpuId = oManagementObject["ProcessorID"].ToString();
				}
			}

			return cpuId;
		}

        public static string GetCPUSerial()
        {
            string cpuSerial = string.Empty;
            ManagementObjectSearcher oManagementObjectSearcher = new ManagementObjectSearcher("Select SerialNumber From Win32_processor");

            ManagementObjectCollection oCollection = oManagementObjectSearcher.Get();

            foreach (ManagementObject oManagementObject in oCollection)
            {
                if (oManagementObject != null && oManagementObject["SerialNumber"] != null)
                {
					cpuSerial = oManagementObject["SerialNumber"].ToString();
                }
            }

			return cpuSerial;
        }
        public static string GetMBSerial()
        {
            string mbSerial = string.Empty;
            ManagementObjectSearcher oManagementObjectSearcher = new ManagementObjectSearcher("Select SerialNumber From Win32_BaseBoard");

            ManagementObjectCollection oCollection = oManagementObjectSearcher.Get();

            foreach (ManagementObject oManagementObject in oCollection)
            {
                if (oManagementObject != null && oManagementObject["SerialNumber"] != null)
                {
					mbSerial = oManagementObject["SerialNumber"].ToString();
                }
            }

            return mbSerial;
        }

        /// <summary>
        /// Unlike getui, this method has no fallback. A blank processor ID leaves cpuIdBytes null,
        /// ComputeHash then throws, and the catch reports a size of -1.
        /// </summary>
        public static void getcpuid(IntPtr hashPt, out int size)
        {
            try
            {
                string cpuId = GetCPUId();
                byte[] cpuIdBytes = null;

                if (!string.IsNullOrWhiteSpace(cpuId))
                {
                    cpuIdBytes = Encoding.UTF8.GetBytes(cpuId);
                }

                byte[] hashValue = CryptoUtils.GetHashFromSerial(cpuIdBytes);
                Marshal.Copy(hashValue, 0, hashPt, hashValue.Length);
                size = hashValue.Length;
            }
            catch
            {
                // A negative size is the only failure signal, so callers must check it before
                // reading from hashPt.
                size = -1;
            }
        }
    }

}
