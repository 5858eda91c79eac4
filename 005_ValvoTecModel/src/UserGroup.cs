/*
 * Persists a user group with a required name, its system permissions, its users, and its
 * per-channel restrictions and their templates. Administrator is stored as an int, and IsNotAdmin
 * derives from it without being mapped to a column or serialized. The constructor starts the three
 * lists empty, and all three are left out of XML and JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ValvoTec.Model.Permissions;

namespace ValvoTec.Model
{
    /// <summary>
    /// A group of users; group names are unique in the database.
    /// </summary>
    public class UserGroup : NotifyPropertyChanged, IPersistenceModel
    {
        public UserGroup()
        {
            ChannelRestrictions = new List<UserGroupChannelPermission>();
            ChannelRestrictionsTemplate = new List<UserGroupChannelPermissionTemplate>();
            Users = new List<User>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// The unique index makes the database reject a second group with an existing name when it
        /// is saved, and Required refuses a null name.
        /// </summary>
        [Index(IsUnique = true)]
        [Required]
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Zero for an ordinary group; any other value marks the administrators' group.
        /// </summary>
        public int Administrator { get; set; }

        public SystemPermission SystemPermissions { get; set; }

        /// <summary>
        /// Computed on every read, so Administrator 0 gives true, while 1 or -1 gives false.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsNotAdmin => Administrator == 0;

        [XmlIgnore, JsonIgnore]
        public virtual List<User> Users { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<UserGroupChannelPermission> ChannelRestrictions { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<UserGroupChannelPermissionTemplate> ChannelRestrictionsTemplate { get; set; }
    }
}
