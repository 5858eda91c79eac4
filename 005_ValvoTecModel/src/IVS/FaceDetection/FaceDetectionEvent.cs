using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using Channel = ValvoTec.Model.Devices.Channel;

namespace ValvoTec.Model.IVS.FaceDetection
{
    /// <summary>
    /// Face detection event stored per channel. Channel, ImagePath and DownloadStatus raise change
    /// notifications so bound views refresh; the dates and ChannelId do not.
    /// </summary>
    public class FaceDetectionEvent:NotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        /// Identity key: the database assigns the value on insert, so an Id set before saving is
        /// not kept.
        /// </summary>
        [Key]
        [XmlIgnore]
        [JsonIgnore]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
      ///   The related channel entity ID
      /// </summary>
        public long ChannelId { get; set; }

        /// <summary>
        /// Only assigning a new channel raises PropertyChanged; changes made inside the channel
        /// object do not notify through this property.
        /// </summary>
        private Channel _channel;
        /// <summary>
        ///   The related channel object
        /// </summary>
        [XmlIgnore]//This attribute indicates that the property will not be serialized whenever this object is serialized to Xml
        [JsonIgnore]//This attribute indicates that the property will not be serialized whenever this object is serialized to Json
        [ForeignKey("ChannelId")]
        public Channel Channel 
        {
            get => _channel;
            set
            {
                _channel = value;
                OnPropertyChanged(nameof(Channel));
            }
        }

        //The following fields follow the SIMS_API_FACE_DETECT_ITEM structure as closely as possible
        /// <summary>
        ///   The start date of the event as described in the API
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        ///   The end date of the event as described in the API
        /// </summary>
        public DateTime EndDate { get; set; }

        private string _imagePath;
        /// <summary>
        ///   The local image server path as described in the API
        /// </summary>
        public string ImagePath
        {
            get => _imagePath;
            set
            {
                _imagePath = value;
                OnPropertyChanged(nameof(ImagePath));
            }
        }

        private DownloadStatus _downloadStatus;
        /// <summary>
        /// Raising PropertyChanged on each status assignment lets a bound view follow the download
        /// as it moves on.
        /// </summary>
        public DownloadStatus DownloadStatus
        {
            get => _downloadStatus;
            set
            {
                _downloadStatus = value;
                OnPropertyChanged(nameof(DownloadStatus));
            }
        }
    }
}
