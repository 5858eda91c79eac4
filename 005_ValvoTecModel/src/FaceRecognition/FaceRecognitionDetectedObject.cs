/*
 * Persisted detected-object data for a face recognition event. It holds a bounding box, a
 * picture-enable flag, three sequence numbers, two file offsets and an nAction value, which is
 * declared as a public field rather than a property.
 */
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ValvoTec.Model.FaceRecognition
{
    public class FaceRecognitionDetectedObject:IPersistenceModel
    {
        [Key]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }

        /// <summary>
        /// The event already points back to this object through DetectedObject. Ignoring this back
        /// reference keeps XML and JSON serialization from looping from event to object and back to
        /// the event.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual FaceRecognitionEvent FaceRecognitionEvent { get; set; }

        public Rectangle BoundingBox { get; set; }

        public bool bPicEnable { get; set; }
        public uint dwCurrentSequence { get; set; }
        public uint dwBeginSequence { get; set; }
        public uint dwEndSequence { get; set; }
        public long beginFileOffset { get; set; }
        public long endFileOffset { get; set; }
        public int nAction;
    }
}
