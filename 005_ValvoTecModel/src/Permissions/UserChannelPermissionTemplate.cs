/*
 * Persists a permission Type for a user at device level rather than on a single channel, with a
 * database-generated Id. Id and the Device and User objects are excluded from XML and JSON, so
 * serialization writes only Type, DeviceId and UserId.
 */
namespace ValvoTec.Model.Permissions
{
    using Devices;
    using Newtonsoft.Json;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;

    public class UserChannelPermissionTemplate : IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }
        public ChannelPermissionType Type { get; set; }
        [Column("Device_Id")]
        public long DeviceId { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public Device Device { get; set; }
        [Column("User_Id")]
        public long UserId { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public User User { get; set; }

        public UserChannelPermissionTemplate()
        {

        }
        /// <summary>
        /// Sets only the navigation objects; DeviceId and UserId keep 0 unless assigned separately.
        /// </summary>
        public UserChannelPermissionTemplate(User user, ChannelPermissionType type, Device device)
        {
            this.User = user;
            this.Type = type;
            this.Device = device;
        }
    }
}
