/*
 * Persisted face recognition event that ties a channel, an event picture, picture types, a
 * detected object, face data and a matched candidate to an event ID and a UTC time. It derives
 * from NotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Newtonsoft.Json;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS;

namespace ValvoTec.Model.FaceRecognition
{
    public class FaceRecognitionEvent:NotifyPropertyChanged, IPersistenceModel
    {
        public FaceRecognitionEvent()
        {
            PictureTypes = new List<PictureType>();
            EventPicture = new EventPicture();
            DetectedObject = new FaceRecognitionDetectedObject();
            FaceData = new FaceRecognitionFaceData();
            Candidate = new FaceRecognitionCandidate();
            Channel = new Channel();
        }
        /// <summary>
        /// The database key is left out of XML and JSON, so an event read back from either format
        /// comes with Id 0.
        /// </summary>
        [Key]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }

        public string SzEventId { get; set; }

        public DateTime UTC { get; set; }

        /// <summary>
      ///   The related channel entity ID
      /// </summary>
        public long ChannelId { get; set; }

        /// <summary>
        ///   The related channel object
        /// </summary>
        public virtual Channel Channel { get; set; }

        /// <summary>
        ///   Property that identifies the picture object
        /// </summary>
        public virtual EventPicture EventPicture { get; set; }

        /// <summary>
        ///   List of ways to save picture data
        /// </summary>
        public List<PictureType> PictureTypes { get; set; }

        public virtual FaceRecognitionDetectedObject DetectedObject { get; set; }

        public virtual FaceRecognitionFaceData FaceData { get; set; }

        public virtual FaceRecognitionCandidate Candidate { get; set; }
    }
}
