/*
 * Counts video sessions in duration buckets, kept apart for relay and P2P connections, and
 * serializes each counter under the snake_case JSON name in its attribute. AddSessionToCounters
 * raises exactly one bucket per call. ResetCounters, HasAnySessionAboveZero and
 * GetTotalSessionsByType instead find the counters by reflection over public int properties, so
 * every such property, including the two channel totals, takes part in them. The copy constructor
 * lists the fields by hand.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

namespace ValvoTec.Model.Devices
{
    public class SessionVideoStats
    {

        [JsonProperty(PropertyName = "1_min_relay")]
        public int Relay1Min { get; set; } = 0;

        [JsonProperty(PropertyName = "2_min_relay")]
        public int Relay2Min { get; set; } = 0;

        [JsonProperty(PropertyName = "5_min_relay")]
        public int Relay5Min { get; set; } = 0;

        [JsonProperty(PropertyName = "10_min_relay")]
        public int Relay10Min { get; set; } = 0;

        [JsonProperty(PropertyName = "15_min_relay")]
        public int Relay15Min { get; set; } = 0;

        [JsonProperty(PropertyName = "30_min_relay")]
        public int Relay30Min { get; set; } = 0;

        [JsonProperty(PropertyName = "1_hour_relay")]
        public int Relay1Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "2_hour_relay")]
        public int Relay2Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "3_hour_relay")]
        public int Relay3Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "6_hour_relay")]
        public int Relay6Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "more_6_hour_relay")]
        public int RelayMore6Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "1_min_p2p")]
        public int P2P1Min { get; set; } = 0;

        [JsonProperty(PropertyName = "2_min_p2p")]
        public int P2P2Min { get; set; } = 0;

        [JsonProperty(PropertyName = "5_min_p2p")]
        public int P2P5Min { get; set; } = 0;

        [JsonProperty(PropertyName = "10_min_p2p")]
        public int P2P10Min { get; set; } = 0;

        [JsonProperty(PropertyName = "15_min_p2p")]
        public int P2P15Min { get; set; } = 0;

        [JsonProperty(PropertyName = "30_min_p2p")]
        public int P2P30Min { get; set; } = 0;

        [JsonProperty(PropertyName = "1_hour_p2p")]
        public int P2P1Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "2_hour_p2p")]
        public int P2P2Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "3_hour_p2p")]
        public int P2P3Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "6_hour_p2p")]
        public int P2P6Hour { get; set; } = 0;

        [JsonProperty(PropertyName = "more_6_hour_p2p")]
        public int P2PMore6Hour { get; set; } = 0;


        /// <summary>
        /// No method here changes the two channel totals; callers set them, though ResetCounters
        /// still clears them.
        /// </summary>
        [JsonProperty(PropertyName = "total_session_channels_relay")]
        public int TotalSessionChannelsRelay { get; set; }


        [JsonProperty(PropertyName = "total_session_channels_p2p")]
        public int TotalSessionChannelsP2P { get; set; }



        /// <summary>
        /// Adds a session to the appropriate counter based on its duration and type (Relay or P2P).
        /// </summary>
        /// <param name="duration">The duration of the session in minutes.</param>
        /// <param name="isRelay">Indicates whether the session is Relay (true) or P2P (false).</param>
        public void AddSessionToCounters(double duration, bool isRelay)
        {
            // Each bucket includes its upper bound: 1.0 counts in Relay1Min, 1.5 in Relay2Min, 60
            // in Relay1Hour and 361 in RelayMore6Hour. Zero or negative durations land in the
            // first bucket. A NaN duration fails every comparison, including the final > 360, so
            // no counter changes.
            if (isRelay)
            {
                if (duration <= 1) Relay1Min++;
                else if (duration <= 2) Relay2Min++;
                else if (duration <= 5) Relay5Min++;
                else if (duration <= 10) Relay10Min++;
                else if (duration <= 15) Relay15Min++;
                else if (duration <= 30) Relay30Min++;
                else if (duration <= 60) Relay1Hour++;
                else if (duration <= 120) Relay2Hour++;
                else if (duration <= 180) Relay3Hour++;
                else if (duration <= 360) Relay6Hour++;
                else if (duration > 360) RelayMore6Hour++;
            }
            else
            {
                // Uses the same thresholds as the relay branch, so a relay and a P2P session of
                // equal length fill matching buckets.
                if (duration <= 1) P2P1Min++;
                else if (duration <= 2) P2P2Min++;
                else if (duration <= 5) P2P5Min++;
                else if (duration <= 10) P2P10Min++;
                else if (duration <= 15) P2P15Min++;
                else if (duration <= 30) P2P30Min++;
                else if (duration <= 60) P2P1Hour++;
                else if (duration <= 120) P2P2Hour++;
                else if (duration <= 180) P2P3Hour++;
                else if (duration <= 360) P2P6Hour++;
                else if (duration > 360) P2PMore6Hour++;
            }
        }




        /// <summary>
        /// Resets all session counters to zero.
        /// </summary>
        public void ResetCounters()
        {
            // Loop through all properties of the class that are of type int
            foreach (var prop in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                            .Where(p => p.PropertyType == typeof(int) && p.CanWrite))
            {
                // Reset the property value to 0
                prop.SetValue(this, 0);
            }
        }



        // copy constructor
        public SessionVideoStats(SessionVideoStats Original)
        {
            // Every counter is copied by name; a new int property must also be added here, or a
            // copy will leave it at 0 even though the reflection-based methods pick it up.
            Relay1Min = Original.Relay1Min;
            Relay2Min = Original.Relay2Min;
            Relay5Min = Original.Relay5Min;
            Relay10Min = Original.Relay10Min;
            Relay15Min = Original.Relay15Min;
            Relay30Min = Original.Relay30Min;
            Relay1Hour = Original.Relay1Hour;
            Relay2Hour = Original.Relay2Hour;
            Relay3Hour = Original.Relay3Hour;
            Relay6Hour = Original.Relay6Hour;
            RelayMore6Hour = Original.RelayMore6Hour;
            P2P1Min = Original.P2P1Min;
            P2P2Min = Original.P2P2Min;
            P2P5Min = Original.P2P5Min;
            P2P10Min = Original.P2P10Min;
            P2P15Min = Original.P2P15Min;
            P2P30Min = Original.P2P30Min;
            P2P1Hour = Original.P2P1Hour;
            P2P2Hour = Original.P2P2Hour;
            P2P3Hour = Original.P2P3Hour;
            P2P6Hour = Original.P2P6Hour;
            P2PMore6Hour = Original.P2PMore6Hour;

            // The totals are copied as well, so a copy answers HasAnySessionAboveZero the same as
            // the original.
            TotalSessionChannelsRelay = Original.TotalSessionChannelsRelay;
            TotalSessionChannelsP2P = Original.TotalSessionChannelsP2P;

        }

        /// <summary>
        /// All counters start at 0, the buckets through their initializers and the two totals by
        /// default.
        /// </summary>
        public SessionVideoStats()
        {



        }


        /// <summary>
        /// Returns true when any public int property is positive, the channel totals included;
        /// negative values count as nothing.
        /// </summary>
        public bool HasAnySessionAboveZero()
        {
            return GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(int))
                .Any(p => (int)p.GetValue(this) > 0);
        }


        /// <summary>
        /// Sums the int properties whose names begin with type, matched case-sensitively: "Relay"
        /// adds the 11 relay buckets and "P2P" the 11 P2P buckets. Neither includes the totals,
        /// whose names begin with "Total". A prefix that matches nothing returns 0, a null type
        /// throws, and a sum past int.MaxValue throws OverflowException because LINQ Sum is
        /// checked.
        /// </summary>
        public int GetTotalSessionsByType(string type)
        {
            return GetType()
                .GetProperties()
                .Where(p => p.PropertyType == typeof(int) && p.Name.StartsWith(type))
                .Sum(p => (int)p.GetValue(this));
        }


    }
}
