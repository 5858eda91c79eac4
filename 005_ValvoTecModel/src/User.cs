using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ValvoTec.Model.Permissions;

namespace ValvoTec.Model
{
    /// <summary>
    /// A user of the client; user names are unique in the database.
    /// </summary>
    public class User : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [Index(IsUnique = true)]
        [Required]
        public string UserName { get; set; }

        [Required]
        public byte[] Password { get; set; }

        [Required]
        public byte[] Salt { get; set; }

        public virtual UserGroup UserGroup { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<UserChannelPermission> ChannelRestrictions { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<UserChannelPermissionTemplate> ChannelRestrictionsTemplate { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<WindowSetup> WindowSetups { get; set; }
    }
}
