using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Newtonsoft.Json;
using ValvoTec.Model.IVS;

namespace ValvoTec.Model.FaceRecognition
{
    /// <summary>
    /// Attribute values for the face in one recognition event. The setters do not enforce the
    /// stated nAttractive range.
    /// </summary>
    public class FaceRecognitionFaceData : IPersistenceModel
    {
        /// <summary>
        ///   The unique identifier for the entity
        /// </summary>
        [Key]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }

        /// <summary>
        ///   The foreign relationship with the face recognition event 
        /// </summary>
        public virtual FaceRecognitionEvent FaceRecognitionEvent { get; set; }

        /// <summary>
        ///   If the face image sex type as per API specs
        /// </summary>
        public SexType emSex { get; set; }

        /// <summary>
        ///   If the face age
        /// </summary>
        public int nAge { get; set; }

        /// <summary>
        ///   Face feature list as per API specs
        /// </summary>
        public List<FeatureType> emFeature { get; set; }

        /// <summary>
        ///   If the face image race type as per API specs
        /// </summary>
        public RaceType emRace { get; set; }

        /// <summary>
        ///   If the face image eye type as per API specs
        /// </summary>
        public EyeType emEye { get; set; }

        /// <summary>
        ///   If the face image mouth type as per API specs
        /// </summary>
        public MouthType emMouth { get; set; }

        /// <summary>
        ///   If the face image mask type as per API specs
        /// </summary>
        public MaskType emMask { get; set; }

        /// <summary>
        ///   If the face image beard type as per API specs
        /// </summary>
        public BeardType emBeard { get; set; }

        /// <summary>
        ///   The attraction degree, the valid range is [0,100], the higher the score, the more attractive the face
        /// </summary>
        public int nAttractive { get; set; }

        /// <summary>
        /// emFeature starts as an empty list, so callers can add features to a new instance without
        /// a null check.
        /// </summary>
        public FaceRecognitionFaceData()
        {
            emFeature = new List<FeatureType>();
        }
    }
}
