using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.FaceRecognition
{
    /// <summary>
    ///   This class abstracts the information about a person group in a face recognition system.
    /// </summary>
    public class FaceRecognitionGroupInfo:NotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        ///   The internal ID of this person group as returned by SDK GUID_LENGTH = 64
        /// </summary>
        [Key]
        public long Id { get; set; }

        private string _szid;
        /// <summary>
        ///   Current person group ID as set by SDK GUID_LENGTH = 64
        /// </summary>
        public string SzId
        {
            get => _szid;
            set
            {
                _szid = value;
                // The value is cut to 64 characters to fit the device field. A null value throws
                // here, because Length is read before any check.
                if (_szid.Length > 64)
                {
                    _szid = _szid.Substring(0, 64);
                }
                OnPropertyChanged(nameof(SzId));
            }
        }

        private string _name;
        /// <summary>
        ///   Current person group name as set by SDK  NAME_LENGTH = 128
        /// </summary>
        public string Name
        {
            get => _name; set
            {
                _name = value;
                // Names over 128 characters are cut; for example, a 130-character name keeps its
                // first 128. Null is not accepted.
                if (_name.Length > 128)
                {
                    _name = _name.Substring(0, 128);
                }
                OnPropertyChanged(nameof(Name));
            }
        }

        private string _remarks;
        /// <summary>
        ///   Current person group remarks as set by SDK  REMARK_LENGTH = 256
        /// </summary>
        public string Remarks
        {
            get => _remarks; 
            set
            {
                _remarks = value;
                // Remarks are cut to 256 characters. Null is not accepted, for the same reason as
                // SzId.
                if (_remarks.Length > 256)
                {
                    _remarks = _remarks.Substring(0, 256);
                }
                OnPropertyChanged(nameof(Remarks));
            }
        }

        /// <summary>
        ///   The person group size as indicated by the SDK.
        /// </summary>
        public int GroupSize { get; set; }

        /// <summary>
        ///   The similarity threshold to the current group in which the candidate face is compared as indicated on the SDK
        ///   documentation. These value is added a the connection time to a device and corresponds to the channel Id and the
        ///   similarity percentage to match this group.
        /// </summary>
        public Dictionary<int, int> ChannelIdToSimilarityList { get; set; }

        /// <summary>
        ///   The state of every bit of for that represents one entity in the group as indicated by the SDK.
        /// </summary>
        public uint[] FeatureState { get; set; }

        private List<Channel> _channels;
        /// <summary>
        /// Only assigning a new list raises PropertyChanged; adding to or removing from the current
        /// list does not.
        /// </summary>
        public virtual List<Channel> Channels { get => _channels; 
            set
            {
                _channels = value;
                OnPropertyChanged(nameof(Channels));
            }
        }

        public FaceRecognitionGroupInfo()
        {
            ChannelIdToSimilarityList = new Dictionary<int, int>();
            // Four 32-bit words give 128 state bits.
            FeatureState = new uint[4];
            // These assignments go through the length-checked setters with empty strings, so a
            // fresh instance never holds null text and Equals compares empty SzId values.
            SzId = "";
            Name = "";
            Remarks = "";
            Channels = new List<Channel>();
        }

        ///<summary>
        /// This method has been overridden to compare the group based on the system identifier that should be unique among groups
        ///</summary>
        ///<param name="groupObj"></param>
        ///<returns>
        /// True if the ID's match false otherwise
        ///</returns>
        public override bool Equals(object groupObj)
        {
            // Equality is by SzId only. Two groups with different Id, Name or channels but the
            // same SzId compare equal.
            var group = groupObj as FaceRecognitionGroupInfo;
            if (group == null) return false;

            return group.SzId == SzId;
        }

        /// <summary>
        /// The hash is taken from SzId alone, as Equals compares SzId alone, so groups that are
        /// equal hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1525411330;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_szid);
            return hashCode;
        }
    }
}
