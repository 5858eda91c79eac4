/*
 * Persists a permission Type that a user group holds at device level, with a database-generated
 * Id. There is DeviceId but no group id property, and UserGroup, Device and Id are excluded from
 * XML and JSON, so serialization writes only Type and DeviceId.
 */
namespace ValvoTec.Model.Permissions
{
    using Devices;
    using Newtonsoft.Json;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;

    public class UserGroupChannelPermissionTemplate : IPersistenceModel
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
        [XmlIgnore]
        [JsonIgnore]
        public UserGroup UserGroup { get; set; }

        public UserGroupChannelPermissionTemplate()
        {

        }
        /// <summary>
        /// Sets the navigation objects only; DeviceId stays 0 unless assigned.
        /// </summary>
        public UserGroupChannelPermissionTemplate(UserGroup userGroup, ChannelPermissionType type, Device device)
        {
            this.UserGroup = userGroup;
            this.Type = type;
            this.Device = device;
        }
    }
}
