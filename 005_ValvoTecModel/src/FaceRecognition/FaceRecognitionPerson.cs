using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using ValvoTec.Model.IVS;

namespace ValvoTec.Model.FaceRecognition
{
    /// <summary>
    ///   This class encapsulates all the information available about a person that is either stored in the device and has
    ///   known identity or that is returning as part of an event as an unknown individual or that has been matched against an
    ///   entity in the local database
    /// </summary>
    public class FaceRecognitionPerson : IPersistenceModel
    {
        /// <summary>
        ///   The internal ID of the candidate in the database. This value has no use in the device and is just used here for
        ///   tracking
        /// </summary>
        [Key]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }

        /// <summary>
        ///   The person name with a maximum length of 128 characters as defined by the SDK
        /// </summary>
        public string PersonName { get; set; }

        /// <summary>
        /// Sex is a raw byte here, while face data uses the SexType enum.
        /// </summary>
        public byte Sex { get; set; }

        /// <summary>
        ///   The person identification with a maximum length of 32 characters as defined by the SDK
        /// </summary>
        public string szID { get; set; }

        /// <summary>
        /// PictureFilePath uses this value unchanged; unlike EventPicture, no extension is
        /// appended.
        /// </summary>
        private string _guidFileName;

        /// <summary>
        ///   A unique identifier for the file that corresponds to the candidate picture
        /// </summary>
        public string GuidFileName
        {
            get => _guidFileName;
            set => _guidFileName = value;
        }

        /// <summary>
        /// Not stored. It must be set after loading, before PicturePath or PictureFilePath is read.
        /// </summary>
        private string _picturePath;

        /// <summary>
        ///   Path to the picture folder
        /// </summary>
        [NotMapped]
        public string PicturePath
        {
            // Pictures sit in a DB subfolder: a path set to Pics reads back as Pics\DB.
            // Path.Combine throws if the folder was never set, because the field is then null.
            get => Path.Combine(_picturePath, "DB");
            // The setter stores the value unchanged while the getter adds DB. Copying PicturePath
            // from one person to another therefore yields Pics\DB\DB.
            set => _picturePath = value;
        }

        /// <summary>
        ///   Full path to the picture including file name
        /// </summary>
        [NotMapped]
        public string PictureFilePath => Path.Combine(PicturePath, GuidFileName);

        /// <summary>
        ///   Indicates if the candidate is wearing glasses
        /// </summary>
        public byte Glasses { get; set; }

        /// <summary>
        ///   The indivuals age
        /// </summary>
        public byte Age { get; set; }

        /// <summary>
        ///   The settlement state longest
        /// </summary>
        public string szProvince { get; set; }

        /// <summary>
        ///   The cities where individuals live
        /// </summary>
        public string szCity { get; set; }

        /// <summary>
        ///   The individual characteristic number, according to the person to generate the characteristic value, in order to
        ///   facilitate the UI data connection(Total Length GUID_LENGTH = 64U)
        ///   By default, the character of the first 17 as UI(Identifies the length GUID_LENGTH = 64U）
        /// </summary>
        public string szUID { get; set; }

        /// <summary>
        ///   Nationality or region
        /// </summary>
        public string szCountry { get; set; }

        /// <summary>
        ///   The human group name
        /// </summary>
        public string szGroupName { get; set; }

        /// <summary>
        ///   The ID of the group to which the
        /// </summary>
        public string szGroupId { get; set; }

        /// <summary>
        ///   Emotional value of the person
        /// </summary>
        public FeatureType emEmotion { get; set; }

        /// <summary>
        ///   The type of glasses
        /// </summary>
        public FaceRecognitionGlassesType emGlassesType { get; set; }

        /// <summary>
        ///   Race type
        /// </summary>
        public RaceType emRace { get; set; }

        /// <summary>
        ///   Eye status
        /// </summary>
        public EyeType emEye { get; set; }

        /// <summary>
        ///   Mouth status
        /// </summary>
        public MouthType emMouth { get; set; }

        /// <summary>
        ///   Mask wearing situation
        /// </summary>
        public MaskType emMask { get; set; }

        /// <summary>
        ///   Beard situation
        /// </summary>
        public BeardType emBeard { get; set; }

        /// <summary>
        ///   The overall perception of people of agreeableness determined by the confidence score is in the range of 0 to 100,
        ///   where a higher confidence score
        ///   Indicates that people are more attractive to people
        /// </summary>
        public int nAttractive { get; set; }
    }
}
