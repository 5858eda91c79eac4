using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Cryptography;
using System.Xml.Serialization;
using ValvoTec.Model.Permissions;

namespace ValvoTec.Model
{
    /// <summary>
    /// A user of the client; user names are unique in the database.
    /// </summary>
    public class User : NotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        /// A loaded user keeps its stored Salt, because Entity Framework overwrites the new one;
        /// the stored password can only be read with the salt it was encrypted with.
        /// </summary>
        public User()
        {
            Salt = new byte[10];
            new RNGCryptoServiceProvider().GetBytes(Salt);
            ChannelRestrictions = new List<UserChannelPermission>();
            ChannelRestrictionsTemplate = new List<UserChannelPermissionTemplate>();
            WindowSetups = new List<WindowSetup>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [Index(IsUnique = true)]
        [Required]
        public string UserName { get; set; }

        public string FullName { get; set; }

        public int UserStatus { get; set; }

        /// <summary>
        /// The user's own flags; the group's flags are checked separately by the callers.
        /// </summary>
        public SystemPermission SystemPermissions { get; set; }

        /// <summary>
        /// The Password column: the password encrypted with Salt.
        /// </summary>
        [Required]
        [Column("Password")]
        [XmlIgnore]
        [JsonIgnore]
        public byte[] EncryptedPassword { get; set; }

        [Required]
        [XmlIgnore]
        [JsonIgnore]
        public byte[] Salt { get; set; }

        /// <summary>
        /// Reads and writes EncryptedPassword. Null and the empty string both clear it.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string Password
        {
            get { return PasswordUtils.DecryptPassword(EncryptedPassword, Salt); }
            set { EncryptedPassword = value == null ? null : PasswordUtils.EncryptPassword(value, Salt); }
        }

        [Required]
        public virtual UserGroup UserGroup { get; set; }

        /// <summary>
        /// A user is an administrator when its group is; a user without a group is not.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsNotAdmin => UserGroup == null || UserGroup.IsNotAdmin;

        [XmlIgnore, JsonIgnore]
        public virtual List<UserChannelPermission> ChannelRestrictions { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<UserChannelPermissionTemplate> ChannelRestrictionsTemplate { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<WindowSetup> WindowSetups { get; set; }

        /// <summary>
        /// True when every bit of permission is set in the user's own SystemPermissions.
        /// </summary>
        public bool HasSystemPermission(SystemPermission permission)
        {
            return (SystemPermissions & permission) == permission;
        }
    }
}
