/*
 * Builds a session report for Newtonsoft.Json. The raw machine ID bytes are kept out of the JSON
 * and sent instead as client_id in Base64. The video statistics go under video_stats, and both
 * stats methods pass straight through to SessionVideoStats.
 */
using Newtonsoft.Json;

namespace ValvoTec.Model.Devices
{
    public class SessionReportData
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
     
        [JsonIgnore]
        public byte[] MachineIDbytes { get; set; }
     
        [JsonProperty(PropertyName = "client_id")]
        public string MachineID
        {
            // MachineIDbytes must be set before this is read or serialized, because
            // Convert.ToBase64String throws on a null array and the parameterless constructor
            // leaves it null.
            get { return System.Convert.ToBase64String(MachineIDbytes); }
        }

        [JsonProperty(PropertyName = "installation_id")]
        public string InstallationId { get; set; }

        [JsonProperty(PropertyName = "sn_version")]
        public string SIMVersion { get; set; }

        [JsonProperty(PropertyName = "video_stats")]
        public SessionVideoStats SessionVideoStats { get; set; }
        public SessionReportData(SessionReportData original)
        {
            Type = original.Type;
            // The byte array reference is shared, not cloned, so changing its bytes in place shows
            // in both reports.
            MachineIDbytes = original.MachineIDbytes;
            InstallationId = original.InstallationId;
            SIMVersion = original.SIMVersion;

            // The copy passes the original's stats to the SessionVideoStats constructor instead of
            // sharing the reference. A null original throws here and on the lines above.
            SessionVideoStats = new SessionVideoStats(original.SessionVideoStats);
        }

        public SessionReportData()
        {
            SessionVideoStats = new SessionVideoStats();
        }

        /// <summary>
        /// Indicates if the video stats is not restarted to 0 for all levels of reconnect attempts
        /// </summary>
        /// <returns></returns>
        public bool HasActiveVideoSessions()
        {
            return SessionVideoStats.HasAnySessionAboveZero();
        }

        /// <summary>
        /// Resets the video stats to 0 for all levels
        /// </summary>
        public void ResetIndicators()
        {
            SessionVideoStats.ResetCounters();
        }
    }
}
