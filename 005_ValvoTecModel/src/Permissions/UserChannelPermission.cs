/*
 * Persists a permission Type that a user holds on one channel, with a database-generated Id. Id
 * and the Channel and User objects are excluded from XML and JSON, so serialization writes only
 * Type, ChannelId and UserId.
 */
namespace ValvoTec.Model.Permissions
{
    using Devices;
    using Newtonsoft.Json;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;

    public class UserChannelPermission : IPersistenceModel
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
        [Column("User_Id")]
        public long UserId { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public User User { get; set; }

        public UserChannelPermission()
        {

        }
        /// <summary>
        /// Sets only the navigation objects; ChannelId and UserId keep 0 unless assigned
        /// separately.
        /// </summary>
        public UserChannelPermission(User user, ChannelPermissionType type, Channel channel)
        {
            this.User = user;
            this.Type = type;
            this.Channel = channel;
        }
    }
}
