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
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [Index(IsUnique = true)]
        [Required]
        public string Name { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<UserGroupChannelPermission> ChannelRestrictions { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<UserGroupChannelPermissionTemplate> ChannelRestrictionsTemplate { get; set; }
    }
}
