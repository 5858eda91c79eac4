/*
 * Carries a unique-account analytics event for JSON reporting, with type preset to
 * "callazo-UniqueAccount-analytics" and browser, Windows and version details set by the caller.
 */
namespace ValvoTec.Model.Settings
{
    using System;
    using Newtonsoft.Json;

    public class ReportUniqueAccountData
    {
        [JsonProperty( PropertyName = "type" )]
        public string type { get; set; }

        /// <summary>
        /// account_login and event_type carry no JsonProperty, so they serialize under their own
        /// names.
        /// </summary>
        public string account_login { get; set; }

        public string event_type { get; set; }

        [JsonIgnore]
        public byte[] MachineIDbytes { get; set; }

        /// <summary>
        /// A null MachineIDbytes is treated as an empty array, giving an empty client id.
        /// </summary>
        [JsonProperty( PropertyName = "client_id" )]
        public string MachineID { get => Convert.ToBase64String( MachineIDbytes == null ? new byte[] { } : MachineIDbytes ); }

        [JsonProperty( PropertyName = "installation_id" )]
        public string InstallationId { get; set; }

        [JsonProperty( PropertyName = "browser_type" )]
        public string BrowserType { get; set; }

        [JsonProperty( PropertyName = "win_version" )]
        public string WinVersion { get; set; }

        [JsonProperty( PropertyName = "sn_version" )]
        public string SimVersion { get; set; }

        public ReportUniqueAccountData()
        {
            type = "callazo-UniqueAccount-analytics";
        }
    }
}
