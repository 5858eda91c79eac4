/*
 * Describes one installation for a JSON analytics report, tagged with the fixed type
 * "installation-analytics". The caller fills in versions, dates, counts and the device list. The
 * client id and platform are computed in getters each time the object is serialized, from the
 * stored machine id bytes and from the running operating system.
 */
namespace ValvoTec.Model.Settings
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class InstallationReportData
    {
        /// <summary>
        /// Expression-bodied, so the type cannot be changed, including during deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type => "installation-analytics";

        [JsonProperty(PropertyName = "is_elevated")]
        public bool IsElevated { get; set; }

        [JsonIgnore]
        public byte[] MachineIDbytes { get; set; }

        /// <summary>
        /// Base64 of MachineIDbytes with null treated as an empty array, so an unset id serializes
        /// as an empty string instead of throwing.
        /// </summary>
        [JsonProperty(PropertyName = "client_id")]
        public string MachineID { get => Convert.ToBase64String(MachineIDbytes == null ? new byte[] { } : MachineIDbytes); }

        [JsonProperty(PropertyName = "installation_id")]
        public string InstallationId { get; set; }

        [JsonProperty(PropertyName = "sn_version")]
        public string SIMVersion { get; set; }

        [JsonProperty(PropertyName = "platform")]
        public string Platform
        {
            // Checks Windows, then Linux, then OSX, and returns "Unknown" otherwise. The suffix
            // follows the operating system's bitness, not the process's, so a 32-bit process on
            // 64-bit Windows still yields "Windows x64".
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

        /// <summary>
        /// Both dates are plain strings, so their format is whatever the caller writes.
        /// </summary>
        [JsonProperty(PropertyName = "install_date")]
        public string InstallationDate { get; set; }

        [JsonProperty(PropertyName = "update_date")]
        public string UpdateDate { get; set; }

        [JsonProperty(PropertyName = "channel_count")]
        public int ChannelCount { get; set; }

        [JsonProperty(PropertyName = "device_list")]
        public List<InstallationReportDevice> Devices { get; set; }

        [JsonProperty(PropertyName = "unique_account_login")]
        public string UniqueAccountLogin { get; set; }

        [JsonProperty(PropertyName = "callazo_cloud_account_login")]
        public string IBCloudAccountLogin { get; set; }

        [JsonProperty(PropertyName = "lrs_enabled")]
        public bool LRSEnabled { get; set; }

        [JsonProperty(PropertyName = "lrs_channel_enabled")]
        public int LRSChannelEnabledCount { get; set; }

        [JsonProperty(PropertyName = "total_devices")]
        public int TotalDevices { get; set; }

        [JsonProperty(PropertyName = "os_version")]
        public string OsVersion { get; set; }

        [JsonProperty(PropertyName = "callazo_account_linked")]
        public bool IsCallazoAccountLinked { get; set; }

        public InstallationReportData()
        {

        }
    }
}
