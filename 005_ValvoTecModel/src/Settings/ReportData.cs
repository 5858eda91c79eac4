/*
 * Wraps connection statistics with installation identity for a usage report. The copy constructor
 * gives the copy its own ConnectionStats, so calling ResetIndicators on one instance leaves the
 * other's counters intact. Platform and the client id are computed when read.
 */
namespace ValvoTec.Model.Settings
{
    using Newtonsoft.Json;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reports data that will be sent to the backend for Usage Analysis
    /// </summary>
    public class ReportData
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonIgnore]
        public byte[] MachineIDbytes { get; set; }

        [JsonProperty(PropertyName = "client_id")]
        public string MachineID
        {
            get
            {
                // MachineIDbytes must be set before serialization; Convert.ToBase64String throws
                // on a null array.
                return Convert.ToBase64String(MachineIDbytes);
            }
        }

        [JsonProperty(PropertyName = "installation_id")]
        public string InstallationId { get; set; }

        [JsonProperty(PropertyName = "sn_version")]
        public string SIMVersion { get; set; }

        [JsonProperty(PropertyName = "linked_incontrol")]
        public bool LinkedInControl { get; set; }

        [JsonProperty(PropertyName = "platform")]
        public string Platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return Environment.Is64BitOperatingSystem ? "Windows x64" : "Windows x86";
                }

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    return Environment.Is64BitOperatingSystem ? "Linux x64" : "Linux x86";
                }

                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return Environment.Is64BitOperatingSystem ? "OSX x64" : "OSX x86";
                }

                return "Unknown";
            }
        }

        [JsonProperty(PropertyName = "connection_stats")]

        public ConnectionStats ConnectionStatistics { get; set; }

        /// <summary>
        /// Starts with an empty ConnectionStats, so ConnectionStatistics is non-null unless
        /// replaced.
        /// </summary>
        public ReportData()
        {
            ConnectionStatistics = new ConnectionStats();
        }
        /// <summary>
        /// Copies Type, the machine id, InstallationId and SIMVersion; LinkedInControl is not
        /// copied and stays false. The MachineIDbytes array is shared by reference with the
        /// original, and original and its ConnectionStatistics must be non-null.
        /// </summary>
        public ReportData(ReportData original)
        {
            this.Type = original.Type;
            this.MachineIDbytes = original.MachineIDbytes;
            this.InstallationId = original.InstallationId;
            this.SIMVersion = original.SIMVersion;

            this.ConnectionStatistics = new ConnectionStats(original.ConnectionStatistics);
        }

        /// <summary>
        /// Delegates to ConnectionStats.ResetIndicators; the identity fields and LinkedInControl
        /// are untouched.
        /// </summary>
        public void ResetIndicators()
        {
            this.ConnectionStatistics.ResetIndicators();
        }
    }
}
