using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ValvoTec.Model.FaceRecognition
{
    /// <summary>
    /// One matched candidate for an event. It links the event to a copied person record, with
    /// similarity and rank.
    /// </summary>
    public class FaceRecognitionCandidate:IPersistenceModel
    {
        [Key]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }

        /// <summary>
        /// Navigation back to the owning event, made virtual so Entity Framework can load it
        /// lazily.
        /// </summary>
        public virtual FaceRecognitionEvent FaceRecognitionEvent { get; set; }

        /// <summary>
        ///   All the relevant data about the person that this candidate was matched with. The data is copied from the person
        ///   currently available on the database to the RelatedPerson table at the time the event is received. This avoid
        ///   loosing the relationship between events and  individuals and groups that only exist on the device for memory
        ///   sizing reasons.
        /// </summary>
        public virtual FaceRecognitionPerson FaceRecognitionPerson { get; set; }

        
        /// <summary>
        ///   The similarity to the candidate face as indicated on the SDK documentation
        /// </summary>
        public byte  Similarity { get; set; }

        /// <summary>
        ///   The rank of similarity value to the current group in which the candidate face is compared as indicated on the SDK
        ///   documentation
        /// </summary>
        public byte Range { get; set; }

        /// <summary>
        ///   If the similarity value greater than threshold value it is considered candidate as per SDK documentation
        /// </summary>
        public bool isHit { get; set; }

        /// <summary>
        /// channelId is an int, while events hold ChannelId as a long; nothing here ties the two
        /// together.
        /// </summary>
        public int channelId { get; set; }
    }
}
