namespace ValvoTec.Model.Settings
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Holds per-period connection counters that are serialized into ReportData as
    /// "connection_stats". Equality, copying and reset each cover a different subset of fields, so
    /// a new counter has to be added to each one that should see it.
    /// </summary>
    public class ConnectionStats : IEquatable<ConnectionStats>
    {
        /// <summary>
        /// Number of connections with relay servers at the moment.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_relay")]
        public int ConnectionCountRelay { get; set; }
        /// <summary>
        /// Number of P2P connections at the moment
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_p2p")]
        public int ConnectionCountP2P { get; set; }
        /// <summary>
        /// Number of connections via IP (or DDNS) at the moment.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_ip")]
        public int ConnectionCountIP { get; set; }

        /// <summary>
        /// JsonIgnore takes precedence over the JsonProperty name here, so this counter is never
        /// serialized; the name only matters if the ignore is removed.
        /// </summary>
        [JsonIgnore]
        [JsonProperty(PropertyName = "num_conn_ipv4")]
        public int ConnectionCountIPV4 { get; set; }

        [JsonIgnore]
        [JsonProperty(PropertyName = "num_conn_ipv6")]
        public int ConnectionCountIPV6 { get; set; }

        [JsonIgnore]
        [JsonProperty(PropertyName = "num_conn_ddns")]
        public int ConnectionCountDDNS { get; set; }

        /// <summary>
        /// Number of connections with relay servers that are currently online.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_relay_active")]
        public int ConnectionCountRelayActive { get; set; }
        /// <summary>
        /// Number of P2P connections that are currently online
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_p2p_active")]
        public int ConnectionCountP2PActive { get; set; }
        /// <summary>
        /// Number of connections via IP (or DDNS) that are currently online
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_ip_active")]
        public int ConnectionCountIPActive { get; set; }

        [JsonIgnore]
        [JsonProperty(PropertyName = "num_conn_ipv4_active")]
        public int ConnectionCountIPV4Active { get; set; }

        /// <summary>
        /// Unlike the IPv4 active counter above, this one has no JsonIgnore and is sent with the
        /// report.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_ipv6_active")]
        public int ConnectionCountIPV6Active { get; set; }

        [JsonProperty(PropertyName = "num_conn_ddns_active")]
        public int ConnectionCountDDNSActive { get; set; }

        /// <summary>
        /// Number of P2P devices that failed to connect (to the device) since last reporting
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_p2p_failed")]
        public int NumberConnectionLostP2PFailed { get; set; }
        /// <summary>
        /// Number of P2P devices that got interrupted during connection since last reporting.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_p2p_interrupted")]
        public int NumberConnectionLostP2PInterrupted { get; set; }
        /// <summary>
        /// Number of P2P devices that are not found on the register server when queried.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_p2p_offline")]
        public int NumberConnectionLostP2POffline { get; set; }
        /// <summary>
        /// Number of P2P devices that failed to authenticate with the register server for encryption key exchange.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_p2p_auth_failed")]
        public int NumberConnectionLostP2PAuthFailed { get; set; }
        /// <summary>
        /// Number of IP devices that got interrupted during connection since last reporting. (a.k.a device was directly online, but lost connection to it)
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_ip_interrupted")]
        public int NumberConnectionLostIPInterrupted { get; set; }

        [JsonProperty(PropertyName = "num_conn_lost_ip_offline")]
        public int NumberConnectionLostIPOffline { get; set; }
        /// <summary>
        /// Number of IP devices that failed to authenticate with the register server for encryption key exchange.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_ip_auth_failed")]
        public int NumberConnectionLostIPAuthFailed { get; set; }
        /// <summary>
        /// Only the three current connection counts are checked; lost-connection counters or status
        /// strings alone do not count as new data.
        /// </summary>
        [JsonIgnore]
        public bool HasNewData => ConnectionCountRelay > 0 || ConnectionCountP2P > 0 || ConnectionCountIP > 0;

        /// <summary>
        /// The IPv6 and DDNS lost counters are serialized and copied by the copy constructor, but
        /// are not compared in Equals.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_ipv6_interrupted")]
        public int NumberConnectionLostIPV6Interrupted { get; set; }

        [JsonProperty(PropertyName = "num_conn_lost_ipv6_auth_failed")]
        public int NumberConnectionLostIPV6AuthFailed { get; set; }

        [JsonIgnore]
        [JsonProperty(PropertyName = "num_conn_lost_ipv4_offline")]
        public int NumberConnectionLostIPV4Offline { get; set; }

        [JsonIgnore]
        [JsonProperty(PropertyName = "num_conn_lost_ipv4_interrupted")]
        public int NumberConnectionLostIPV4Interrupted { get; set; }

        [JsonIgnore]
        [JsonProperty(PropertyName = "num_conn_lost_ipv4_auth_failed")]
        public int NumberConnectionLostIPV4AuthFailed { get; set; }

        [JsonProperty(PropertyName = "num_conn_lost_ddns_interrupted")]
        public int NumberConnectionLostDDNSInterrupted { get; set; }

        [JsonProperty(PropertyName = "num_conn_lost_ddns_auth_failed")]
        public int NumberConnectionLostDDNSAuthFailed { get; set; }

        /// <summary>
        /// The JSON key contains "auth_offline" while the property is the DDNS offline counter;
        /// consumers read the key as written.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_ddns_auth_offline")]
        public int NumberConnectionLostDDNSOffline { get; set; }

        [JsonProperty(PropertyName = "num_conn_lost_ipv6_offline")]
        public int NumberConnectionLostIPV6Offline { get; set; }

        /// <summary>
        /// Number of connections with IP devices on register server care.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_register")]
        public int ConnectionCountRegister { get; set; }

        /// <summary>
        /// Number of connections with register server that are currently online.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_register_active")]
        public int ConnectionCountRegisterActive { get; set; }

        /// <summary>
        /// Number of register devices that failed to connect (to the device) since last reporting
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_register_failed")]
        public int NumberConnectionLostRegisterFailed { get; set; }
        /// <summary>
        /// Number of register devices that got interrupted during connection since last reporting.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_register_interrupted")]
        public int NumberConnectionLostRegisterInterrupted { get; set; }
        /// <summary>
        /// Number of register devices that are not found on the register server when queried.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_register_offline")]
        public int NumberConnectionLostRegisterOffline { get; set; }
        /// <summary>
        /// Number of register devices that failed to authenticate with the register server for encryption key exchange.
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_lost_register_auth_failed")]
        public int NumberConnectionLostRegisterAuthFailed { get; set; }
        /// <summary>
        /// Number of total devices connected with this SIM
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_total")]
        public int NumberTotalConnectedDevices { get; set; }
        /// <summary>
        /// Number of nonIB device connected with this SIM
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_non_ib")]
        public int NumberNonIbDevices { get; set; }
        /// <summary>
        /// Number of Mvd device attempts connected with this SIM
        /// </summary>
        [JsonProperty(PropertyName = "num_conn_mvd_attempts")]
        public int NumberMvdDevicesAttempts { get; set; }
        /// <summary>
        /// Status da validação do usuário do SIM para a conta Callazo (Validado pelo IbCloud)
        /// </summary>
        [JsonProperty(PropertyName = "callazo_account_status")]
        public string CallazoAccountStatus { get; set; }
        /// <summary>
        /// Indicates if token is invalidated, one for every 24 hour of not being validated (Second)
        /// </summary>
        [JsonProperty(PropertyName = "invalid_token_period")]
        public int InvalidTokenPeriod { get; set; }
        /// <summary>
        /// Indicates if Register server status:
        /// </summary>
        [JsonProperty(PropertyName = "register_server_status")]
        public string RegisterServerStatus { get; set; }
        /// <summary>
        /// ok = OK agent active
        /// offline = OK agent offline
        /// cerror = Agent error
        /// </summary>
        [JsonProperty(PropertyName = "incontrol_status")]
        public string InControlStatus { get; set; }


        public ConnectionStats()
        {

        }
        /// <summary>
        /// Copies the reported counters and status strings. The IPv4 fields and the IPv6 and DDNS
        /// connection counts, which are not serialized, are not copied and keep their defaults of
        /// zero. Original must not be null, because it is dereferenced without a check.
        /// </summary>
        public ConnectionStats(ConnectionStats Original)
        {
            this.ConnectionCountRelay = Original.ConnectionCountRelay;
            this.ConnectionCountP2P = Original.ConnectionCountP2P;
            this.ConnectionCountIP = Original.ConnectionCountIP;
            this.ConnectionCountRelayActive = Original.ConnectionCountRelayActive;
            this.ConnectionCountP2PActive = Original.ConnectionCountP2PActive;
            this.ConnectionCountIPActive = Original.ConnectionCountIPActive;

            this.NumberConnectionLostP2PFailed = Original.NumberConnectionLostP2PFailed;
            this.NumberConnectionLostP2PInterrupted = Original.NumberConnectionLostP2PInterrupted;
            this.NumberConnectionLostP2POffline = Original.NumberConnectionLostP2POffline;
            this.NumberConnectionLostP2PAuthFailed = Original.NumberConnectionLostP2PAuthFailed;
            this.NumberConnectionLostIPInterrupted = Original.NumberConnectionLostIPInterrupted;
            this.NumberConnectionLostIPAuthFailed = Original.NumberConnectionLostIPAuthFailed;
            this.NumberConnectionLostIPOffline = Original.NumberConnectionLostIPOffline;

            this.ConnectionCountIPV6Active = Original.ConnectionCountIPV6Active;
            this.ConnectionCountDDNSActive = Original.ConnectionCountDDNSActive;
            this.NumberConnectionLostIPV6Interrupted = Original.NumberConnectionLostIPV6Interrupted;
            this.NumberConnectionLostIPV6AuthFailed = Original.NumberConnectionLostIPV6AuthFailed;
            this.NumberConnectionLostIPV6Offline = Original.NumberConnectionLostIPV6Offline;
            this.NumberConnectionLostDDNSInterrupted = Original.NumberConnectionLostDDNSInterrupted;
            this.NumberConnectionLostDDNSAuthFailed = Original.NumberConnectionLostDDNSAuthFailed;
            this.NumberConnectionLostDDNSOffline = Original.NumberConnectionLostDDNSOffline;

            this.ConnectionCountRegister = Original.ConnectionCountRegister;
            this.ConnectionCountRegisterActive = Original.ConnectionCountRegisterActive;
            this.NumberConnectionLostRegisterFailed = Original.NumberConnectionLostRegisterFailed;
            this.NumberConnectionLostRegisterInterrupted = Original.NumberConnectionLostRegisterInterrupted;
            this.NumberConnectionLostRegisterOffline = Original.NumberConnectionLostRegisterOffline;
            this.NumberConnectionLostRegisterAuthFailed = Original.NumberConnectionLostRegisterAuthFailed;

            this.NumberTotalConnectedDevices = Original.NumberTotalConnectedDevices;
            this.NumberNonIbDevices = Original.NumberNonIbDevices;
            this.NumberMvdDevicesAttempts = Original.NumberMvdDevicesAttempts;

            this.RegisterServerStatus = Original.RegisterServerStatus;
            this.InvalidTokenPeriod = Original.InvalidTokenPeriod;
            this.InControlStatus = Original.InControlStatus;
            this.CallazoAccountStatus = Original.CallazoAccountStatus;
        }

        /// <summary>
        /// Zeroes the counters at the start of a new reporting period. The status strings become
        /// empty rather than null. CallazoAccountStatus, the IPv4 counters and the IPv6 and DDNS
        /// connection counts, which are not serialized, are left unchanged.
        /// </summary>
        public void ResetIndicators()
        {
            this.ConnectionCountRelay = 0;
            this.ConnectionCountP2P = 0;
            this.ConnectionCountIP = 0;
            this.ConnectionCountRelayActive = 0;
            this.ConnectionCountP2PActive = 0;
            this.ConnectionCountIPActive = 0;

            this.NumberConnectionLostP2PFailed = 0;
            this.NumberConnectionLostP2PInterrupted = 0;
            this.NumberConnectionLostP2POffline = 0;
            this.NumberConnectionLostP2PAuthFailed = 0;
            this.NumberConnectionLostIPInterrupted = 0;
            this.NumberConnectionLostIPAuthFailed = 0;
            this.NumberConnectionLostIPOffline = 0;

            this.ConnectionCountRegister = 0;
            this.ConnectionCountRegisterActive = 0;
            this.NumberConnectionLostRegisterFailed = 0;
            this.NumberConnectionLostRegisterInterrupted = 0;
            this.NumberConnectionLostRegisterOffline = 0;
            this.NumberConnectionLostRegisterAuthFailed = 0;

            this.NumberNonIbDevices = 0;
            this.NumberMvdDevicesAttempts = 0;
            this.NumberTotalConnectedDevices = 0;

            this.NumberConnectionLostDDNSInterrupted = 0;
            this.NumberConnectionLostDDNSAuthFailed = 0;
            this.NumberConnectionLostDDNSOffline = 0;

            this.ConnectionCountIPV6Active = 0;
            this.ConnectionCountDDNSActive = 0;
            this.NumberConnectionLostIPV6Interrupted = 0;
            this.NumberConnectionLostIPV6AuthFailed = 0;
            this.NumberConnectionLostIPV6Offline = 0;

            this.InvalidTokenPeriod = 0;
            this.RegisterServerStatus = string.Empty;
            this.InControlStatus = string.Empty;
        }

        /// <summary>
        /// Compares only the relay, P2P, IP and register counters and the totals. Status strings,
        /// InvalidTokenPeriod and the IPv4, IPv6 and DDNS fields do not affect equality.
        /// </summary>
        public bool Equals(ConnectionStats otherStat)
        {
            if (otherStat is null)
            {
                return false;
            }
            else
            {
                if (ConnectionCountRelay == otherStat.ConnectionCountRelay
                    && ConnectionCountP2P == otherStat.ConnectionCountP2P
                    && ConnectionCountIP == otherStat.ConnectionCountIP
                    && ConnectionCountRelayActive == otherStat.ConnectionCountRelayActive
                    && ConnectionCountP2PActive == otherStat.ConnectionCountP2PActive
                    && ConnectionCountIPActive == otherStat.ConnectionCountIPActive

                    && NumberConnectionLostP2PFailed == otherStat.NumberConnectionLostP2PFailed
                    && NumberConnectionLostP2PInterrupted == otherStat.NumberConnectionLostP2PInterrupted
                    && NumberConnectionLostP2POffline == otherStat.NumberConnectionLostP2POffline
                    && NumberConnectionLostP2PAuthFailed == otherStat.NumberConnectionLostP2PAuthFailed
                    && NumberConnectionLostIPInterrupted == otherStat.NumberConnectionLostIPInterrupted
                    && NumberConnectionLostIPAuthFailed == otherStat.NumberConnectionLostIPAuthFailed
                    && NumberConnectionLostIPOffline == otherStat.NumberConnectionLostIPOffline

                    && ConnectionCountRegister == otherStat.ConnectionCountRegister
                    && ConnectionCountRegisterActive == otherStat.ConnectionCountRegisterActive
                    && NumberConnectionLostRegisterFailed == otherStat.NumberConnectionLostRegisterFailed
                    && NumberConnectionLostRegisterInterrupted == otherStat.NumberConnectionLostRegisterInterrupted
                    && NumberConnectionLostRegisterOffline == otherStat.NumberConnectionLostRegisterOffline
                    && NumberConnectionLostRegisterAuthFailed == otherStat.NumberConnectionLostRegisterAuthFailed

                    && NumberTotalConnectedDevices == otherStat.NumberTotalConnectedDevices
                    && NumberNonIbDevices == otherStat.NumberNonIbDevices
                    && NumberMvdDevicesAttempts == otherStat.NumberMvdDevicesAttempts
                    )
                    return true;
                else return false;
            }
        }

        /// <summary>
        /// GetHashCode is not overridden, so hash-based collections do not follow this equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                ConnectionStats stats = obj as ConnectionStats;
                if (stats != null)
                {
                    return Equals(stats);
                }
                return false;
            }
        }
    }
}
