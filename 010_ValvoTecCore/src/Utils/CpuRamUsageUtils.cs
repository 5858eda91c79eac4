/*
 * Reports system-wide memory load, system-wide processor load and this process's working set.
 * Memory load comes from a WMI query on Win32_OperatingSystem through a shared static searcher.
 * Processor load comes from one static performance counter, chosen when the class is first used by
 * reading the Windows product name from the registry. Both system readings log the error and
 * return 0 on failure instead of throwing.
 */
using Microsoft.Win32;
using NLog;
using System;
using System.Diagnostics;
using System.Management;
using System.Threading;

namespace ValvoTec.Core.Utils
{
    public class CpuRamUsageUtils
    {
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Set during static setup. It stays null if the registry read or the counter creation
        /// failed, and DisplayTotalCpu then reports zero load.
        /// </summary>
        private static PerformanceCounter cpuUsage = GetPerformanceCounterByOsVersion();
        private const string Query = "SELECT FreePhysicalMemory, TotalVisibleMemorySize FROM Win32_OperatingSystem";
        private static ManagementObjectSearcher searcher = new ManagementObjectSearcher(Query);

        public static double DisplayTotalRam()
        {
            try
            {
                double freeRam = 0;
                double totalRam = 0;

                // Both values arrive in kilobytes and are divided by the same factor, so the ratio
                // below does not depend on the scaling. If several rows come back, only the last
                // one counts. If none do, both stay 0 and the result is NaN rather than an
                // exception.
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    freeRam = double.Parse(queryObj["FreePhysicalMemory"].ToString());
                    freeRam = (freeRam / (1024 * 1024));

                    totalRam = double.Parse(queryObj["TotalVisibleMemorySize"].ToString());
                    totalRam = (totalRam / (1024 * 1024));
                }

                // Gives the percent in use: for example, 4 GB free of 16 GB total gives 100 - 25 =
                // 75.
                return 100 - ((freeRam / totalRam) * 100);
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Failed retrieving RAM usage. Exception {e} Message {e.Message}.");
                return 0;
            }
        }

        public static float DisplayTotalCpu()
        {
            try
            {
                if (cpuUsage == null)
                {
                    return 0;
                }
                // The first read of a rate counter only sets a baseline. The second read, half a
                // second later, returns the load over that interval, so each call blocks the
                // caller for about 500 ms.
                cpuUsage.NextValue();
                Thread.Sleep(500);
                var usage = cpuUsage.NextValue();
                // Readings above 100 are capped at 100.
                if (usage > 100)
                {
                    usage = 100;
                }
                return usage;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Failed retrieving CPU usage. Exception {e} Message {e.Message}.");
                return 0;
            }
        }

        public static long GetCurrentRAMUsage()
        {
            Process current = Process.GetCurrentProcess();
            current.Refresh();

            // Gives the working set in bytes, cut to whole mebibytes by integer division. Refresh
            // runs first so the value is current rather than cached from an earlier read.
            return current.WorkingSet64 / 1024 / 1024;
        }

        private static PerformanceCounter GetPerformanceCounterByOsVersion()
        {
            try
            {
                RegistryKey myKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");

                // A product name containing Windows 7 selects the processor-time counter, and
                // every other version uses the utility counter. The static field is assigned here
                // and also returned to its own initializer.
                if ((myKey.GetValue("ProductName").ToString()).ToUpper().Contains("WINDOWS 7"))
                {
                    //Mandatory to use in Windows 7
                    cpuUsage = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
                }
                else
                {
                    cpuUsage = new PerformanceCounter("Processor Information", "% Processor Utility", "_Total");
                }
                return cpuUsage;
            }
            catch (Exception e)
            {
                _logger.Error(e, $"Failed getting performance counter. Exception {e} Message {e.Message}.");
                return null;
            }
        }
    }
}
