/*
 * Persists a permission Type that a user group holds on one channel, with a database-generated Id.
 * The class has ChannelId but no group id property, and UserGroup, Channel and Id are excluded
 * from XML and JSON, so serialization writes only Type and ChannelId.
 */
namespace ValvoTec.Model.Permissions
{
    using Devices;
    using Newtonsoft.Json;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;

    public class UserGroupChannelPermission : IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }
        public ChannelPermissionType Type { get; set; }
        [Column("Channel_Id")]
        public long ChannelId { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public Channel Channel { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public UserGroup UserGroup { get; set; }

        public UserGroupChannelPermission()
        {

        }
        /// <summary>
        /// Sets the navigation objects only; ChannelId stays 0 unless assigned.
        /// </summary>
        public UserGroupChannelPermission(UserGroup userGroup, ChannelPermissionType type, Channel channel)
        {
            this.UserGroup = userGroup;
            this.Type = type;
            this.Channel = channel;
        }
    }
}
