/*
 * Carries a cloud account analytics event for JSON reporting, with type preset to
 * "callazo-cloud-analytics" by the constructor.
 */
namespace ValvoTec.Model.Settings
{
    using System;
    using Newtonsoft.Json;

    public class ReportCloudData
    {
        [JsonProperty( PropertyName = "type" )]
        public string type { get; set; }

        /// <summary>
        /// account_login and event_type carry no JsonProperty, so they are written under their own
        /// property names.
        /// </summary>
        public string account_login { get; set; }

        public string event_type { get; set; }

        [JsonIgnore]
        public byte[] MachineIDbytes { get; set; }

        [JsonProperty( PropertyName = "client_id" )]
        public string MachineID { get => Convert.ToBase64String( MachineIDbytes ); }

        [JsonProperty( PropertyName = "installation_id" )]
        public string InstallationId { get; set; }

        public ReportCloudData()
        {
            type = "callazo-cloud-analytics";
        }
    }
}
