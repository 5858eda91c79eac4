/*
 * Reads a binary registry value and returns it as a lowercase hex string, or null when the value
 * is absent.
 */
using System.Linq;
using System.Management;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace ValvoTec.Core.Utils
{
    public static class CPUInfoUtils
    {
        /// <summary>
        /// Reads CPUID from the HKLM SOFTWARE\Callazo\ValvoTec key; a missing key throws, and a
        /// missing value returns null.
        /// </summary>
        public static string GetCPUSerial()
        {
            RegistryKey cpuRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Callazo").OpenSubKey("ValvoTec");
            
            object cpuSerialNumber = cpuRegKey.GetValue("CPUID");

            if(cpuSerialNumber is null)
            {
                return null;
            }

            // The value must be stored as binary, otherwise this cast throws InvalidCastException.
            // Each byte becomes two hex digits, so bytes 0x0A, 0xFF give "0aff".
            byte[] stringBytes = (byte[])cpuSerialNumber;
            StringBuilder hex = new StringBuilder();

            for (int i = 0; i < stringBytes.Length; i++)
            {
                hex.Append(stringBytes[i].ToString("x2"));
            }

            return hex.ToString();
        }
    }
}
