/*
 * Holds one stored camera grid setting for a user: audio state, fish-eye mode and visualization,
 * the current visualization name, and an optional link to a channel. The copy constructor assigns
 * each property from the source in turn and does not deep-copy the Channel object.
 */
using Newtonsoft.Json;
using ValvoTec.Model.Devices;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model
{
    public class CameraGridSetup : NotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        /// Primary key set by the Key attribute; the copy constructor carries it over, so a copy
        /// keeps the same identity as its source.
        /// </summary>
        [Key]
        public long Id { get; set; }  // Id (Primary key)

        [Column("IsAudioOn")]
        public bool IsAudioOn { get; set; } // IsAudioOn

        [Column("User_Id")]
        public long User_Id { get; set; } // User_Id

        [Column("FishEyeType")]
        public string FishEyeType { get; set; } // FishEyeType

        [Column("FishEyeVisualization")]
        public string FishEyeVisualization { get; set; } // FishEyeVisualization

        [Column("IsFishEye")]
        public bool IsFishEye { get; set; } // IsFishEye

        [Column("CurrentVisualizationName")]
        public string CurrentVisualizationName { get; set; } // CurrentVisualizationName

        /// <summary>
        /// Nullable foreign key value, where null means the setup has no channel id.
        /// </summary>
        public Nullable<long> ChannelId { get; set; }

        /// <summary>
        /// Left out of XML and JSON output, so serialized setups carry only ChannelId.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public virtual Channel Channel { get; set; }

        /// <summary>
        /// A null gridSetup throws NullReferenceException on the first read.
        /// </summary>
        public CameraGridSetup(CameraGridSetup gridSetup)
        {
            this.Id = gridSetup.Id;
            this.IsAudioOn = gridSetup.IsAudioOn;
            this.User_Id = gridSetup.User_Id;
            this.FishEyeType = gridSetup.FishEyeType;
            this.FishEyeVisualization = gridSetup.FishEyeVisualization;
            this.IsFishEye = gridSetup.IsFishEye;
            this.CurrentVisualizationName = gridSetup.CurrentVisualizationName;
            this.ChannelId = gridSetup.ChannelId;
            this.Channel = gridSetup.Channel;
        }

        public CameraGridSetup()
        {
        }
    }
}
