/*
 * Carries a live feed analytics event for JSON reporting. The constructor presets type to
 * "live-feed-analytics" but it stays settable, and the remaining fields are set by the caller.
 */
namespace ValvoTec.Model.Settings
{
    using System;
    using Newtonsoft.Json;

    public class LiveFeedReportData
    {
        [JsonProperty( PropertyName = "type" )]
        public string type { get; set; }
        [JsonProperty( PropertyName = "live_feed_service" )]
        public string live_feed_service { get; set; }
        [JsonProperty( PropertyName = "event_type" )]
        public string event_type { get; set; }

        [JsonIgnore]
        public byte[] MachineIDbytes { get; set; }

        /// <summary>
        /// MachineIDbytes must be set before serialization, since Convert.ToBase64String throws on
        /// a null array.
        /// </summary>
        [JsonProperty( PropertyName = "client_id" )]
        public string MachineID { get => Convert.ToBase64String( MachineIDbytes ); }

        [JsonProperty( PropertyName = "installation_id" )]
        public string InstallationId { get; set; }


        public LiveFeedReportData()
        {
            type = "live-feed-analytics";
        }
    }
}
