using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.LicensePlate
{
    /// <summary>
    /// License plate reading settings of a channel; keyed by the channel's id.
    /// </summary>
    public class LPRChannel : NotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        /// The dates start at now: the database's datetime cannot hold DateTime.MinValue.
        /// </summary>
        public LPRChannel()
        {
            DateEnabled = DateTime.Now;
            LastProcessedFileDateTime = DateEnabled;
            LastProcessedLPREventTime = DateEnabled;
            AlarmChannels = new List<AlarmChannel>();
            WindowSetups = new List<WindowSetup>();
        }

        [Key, ForeignKey("Channel")]
        public long Id { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual Channel Channel { get; set; }

        /// <summary>
        /// When plate reading was turned on for the channel; events are synchronized from then on.
        /// </summary>
        public DateTime DateEnabled { get; set; }

        public bool IsOnlyMatchingEventsAreRaised { get; set; }

        public DateTime LastProcessedFileDateTime { get; set; }

        public DateTime LastProcessedLPREventTime { get; set; }

        public bool IsLastProcessedFileSyncedToClients { get; set; }

        public long? BlacklistId { get; set; }

        public virtual LPRAccessList Blacklist { get; set; }

        public long? WhitelistId { get; set; }

        public virtual LPRAccessList Whitelist { get; set; }

        public virtual List<AlarmChannel> AlarmChannels { get; set; }

        public long? SecondaryChannelsId { get; set; }

        public virtual SecondaryChannels SecondaryChannels { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<WindowSetup> WindowSetups { get; set; }

        /// <summary>
        /// A plate on the blacklist is blocked. With a whitelist, a plate is permitted only when it
        /// is on it; with a blacklist alone, every other plate is permitted. With neither list,
        /// access is not configured.
        /// </summary>
        public EventAccessStatusType GetAccessFromPlate(string plate)
        {
            if (Blacklist == null && Whitelist == null)
            {
                return EventAccessStatusType.NotConfigured;
            }

            if (Blacklist != null && Blacklist.ContainsPlate(plate))
            {
                return EventAccessStatusType.AccessBlocked;
            }

            if (Whitelist != null && !Whitelist.ContainsPlate(plate))
            {
                return EventAccessStatusType.AccessBlocked;
            }

            return EventAccessStatusType.AccessPermitted;
        }
    }
}
