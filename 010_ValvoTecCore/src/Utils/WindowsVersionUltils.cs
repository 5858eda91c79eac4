/*
 * Reads the operating system's caption and version through a WMI query.
 */
using System;
using System.Management;

namespace ValvoTec.Core.Utils
{
    public class WindowsVersionUltils
    {
        /// <summary>
        /// Returns the first Win32_OperatingSystem result as its caption and version joined by a
        /// space, or "N/A" when the query yields no result.
        /// </summary>
        public static string GetWindowsVersion()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, Version FROM Win32_OperatingSystem");

            foreach (ManagementObject os in searcher.Get())
            {
                string windowsVersion = os["Caption"].ToString();
                string versionNumber = os["Version"].ToString();

                return $"{windowsVersion} {versionNumber}";
            }

            return "N/A";
        }
    }
}
