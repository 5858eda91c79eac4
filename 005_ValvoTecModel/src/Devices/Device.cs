/*
 * Holds one device's connection settings, login, hardware counts, channel list and UI/session
 * state, and is stored, exported and data-bound as a single object. Most setters store the value
 * and call OnPropertyChanged, and some also notify the computed properties built from that value.
 * The attributes decide where each property goes: [NotMapped] keeps it out of the database, and
 * [XmlIgnore]/[JsonIgnore] keep it out of XML and JSON. The password is never kept as text. It is
 * encrypted into StoredEncryptedPassword with a random per-instance Salt, so Salt must be set
 * before Password is assigned. Instances are built fresh, copied from another device, refreshed
 * from a connection result with UpdateFromConnect, and matched with IsSame.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValvoTec.Model.DeviceSettings;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace ValvoTec.Model.Devices
{
    public class Device : NotifyPropertyChanged, IPersistenceModel
    {
        private string _device_id;
        private long _id;
        private string _name;
        private string _productName;
        private string _model;
        private string _address;
        private string _mainIPAddress;
        private string _registerId;
        private string _domainAddress;
        private string _serialNumber;
        private bool _isMainIPEnabled;
        private bool _isRegisterIdEnabled;
        private string _registerIP;
        private int _registerPort;
        private bool _isDomainEnabled;
        private bool _isAlternativeIPEnabled;
        private bool _isCallazoCloudEnabled;
        private bool _hasInternalStorage;
        private int _port;
        private int _webport;
        private int _httpPort;
        private int _p2pHttpPort;
        private int _rtspPort;
        private string _macAddress;
        private string _userName;
        /// <summary>
        /// Only the encrypted password bytes are kept in a field; the Password property decrypts
        /// them on each read.
        /// </summary>
        private byte[] _storedEncryptedPassword;

        private DeviceGroup _deviceGroup;
        private DeviceType _type;
        private ConnectionType _currentConnectionType;
        private DeviceBrowserType _deviceBrowserType;
        private DeviceConnectionMethod _connectionMethod;
        private DeviceConnectionStatus _connectionStatus;
        private bool _autoLogin;
        private bool _compatibilityMode;

        private int? _videoInputs;
        private int? _videoOutputs;
        private int? _alarmInputs;
        private int? _alarmOutputs;
        private List<Channel> _channels;
        private List<AlarmChannel> _listAlarmInputs;
        private List<AlarmChannel> _listAlarmOutputs;
        private List<Photo> _photos;
        private List<Video> _videos;
        private List<ExtraIp> _extraIp;

        private bool _isSelected;
        private bool _isShowing;
        private bool _canMultiplePlayback;
        private bool _isDeleted;
        private bool _isDeviceConfigEnabled;
        private List<PermissionType> _loggedUserPermissions;
        private DateTime? _currentVersion;
        private DateTime? _latestVersion;
        private DateTime? _latestVersionCheckDate;
        private bool isFishEyeUnsupported;
        private ManufacturerType _manufacturer;
        private string _timeZone;
        private bool _isCallazoDevice;
        private TimeSpan _differenceBetweenMachineAndDevice;

        /// <summary>
        /// Primary key, filled in by the database identity column, so it stays 0 until the device
        /// has been saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id
        {
            get => _id;
            set { _id = value; OnPropertyChanged(nameof(Id)); }
        }

        /// <summary>
        /// Validation rejects a missing name with the message "Empty device name."; IsSame also
        /// treats equal names as the same device.
        /// </summary>
        [Required(ErrorMessage = "Empty device name.")]
        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        public string ProductName
        {
            get => _productName;
            set { _productName = value; OnPropertyChanged(nameof(ProductName)); }
        }

         public string Model
        {
            get => _model;
            set { _model = value; OnPropertyChanged(nameof(Model)); }
        }

        /// <summary>
        /// The setter also notifies AddressPortOrSerialNumber, because that unique key is built
        /// from Address whenever Address is not blank.
        /// </summary>
        public string Address
        {
            get => _address;
            set { _address = value; OnPropertyChanged(nameof(Address)); OnPropertyChanged(nameof(AddressPortOrSerialNumber)); }
        }

        public string MainIPAddress
        {
            get => _mainIPAddress;
            set { _mainIPAddress = value; OnPropertyChanged(nameof(MainIPAddress)); }
        }

        public string RegisterID
        {
            get => _registerId;
            set { _registerId = value; OnPropertyChanged(nameof(RegisterID)); }
        }

        /// <summary>
        /// Session-only value: it is not stored in the database or written to XML or JSON, so it
        /// starts empty each time the device is loaded.
        /// </summary>
        [JsonIgnore, XmlIgnore, NotMapped]
        public string RegisterIP
        {
            get => _registerIP;
            set { _registerIP = value; OnPropertyChanged(nameof(RegisterIP)); }
        }

        /// <summary>
        /// Runtime offset between this machine's clock and the device's clock; it is never
        /// persisted.
        /// </summary>
        [JsonIgnore, XmlIgnore, NotMapped]
        public TimeSpan DifferenceBetweenMachineAndDevice
        {
            get => _differenceBetweenMachineAndDevice;
            set { _differenceBetweenMachineAndDevice = value; OnPropertyChanged(nameof(DifferenceBetweenMachineAndDevice)); }
        }
        
        [JsonIgnore, XmlIgnore, NotMapped]
        public int RegisterPort
        {
            get => _registerPort;
            set { _registerPort = value; OnPropertyChanged(nameof(RegisterPort)); }
        }

        public string DomainAddress
        {
            get => _domainAddress;
            set { _domainAddress = value; OnPropertyChanged(nameof(DomainAddress)); }
        }

        /// <summary>
        /// The setter upper-cases the serial ("ab12c" becomes "AB12C") and keeps null as null, so
        /// the serial comparison in IsSame and the unique key do not depend on the input's case.
        /// </summary>
        public string SerialNumber
        {
            get => _serialNumber;
            set { _serialNumber = value?.ToUpper(); OnPropertyChanged(nameof(SerialNumber)); OnPropertyChanged(nameof(AddressPortOrSerialNumber)); }
        }

        public bool IsMainIPEnabled
        {
            get => _isMainIPEnabled;
            set { _isMainIPEnabled = value; OnPropertyChanged(nameof(IsMainIPEnabled)); }
        }

        public bool IsRegisterEnabled
        {
            get => _isRegisterIdEnabled;
            set { _isRegisterIdEnabled = value; OnPropertyChanged(nameof(IsRegisterEnabled)); }
        }

        public bool IsDomainEnabled
        {
            get => _isDomainEnabled;
            set { _isDomainEnabled = value; OnPropertyChanged(nameof(IsDomainEnabled)); }
        }

        public bool IsAlternativeIPEnabled
        {
            get => _isAlternativeIPEnabled;
            set { _isAlternativeIPEnabled = value; OnPropertyChanged(nameof(IsAlternativeIPEnabled)); }
        }

        public bool IsCallazoCloudEnabled
        {
            get => _isCallazoCloudEnabled;
            set { _isCallazoCloudEnabled = value; OnPropertyChanged(nameof(IsCallazoCloudEnabled)); }
        }

        /// <summary>
        /// Port is part of the AddressPortOrSerialNumber key, so the setter raises a change for
        /// that key as well.
        /// </summary>
        public int Port
        {
            get => _port;
            set { _port = value; OnPropertyChanged(nameof(Port)); OnPropertyChanged(nameof(AddressPortOrSerialNumber));  }
        }

        [JsonIgnore, XmlIgnore, NotMapped]
        public bool HasInternalStorage
        {
            get => _hasInternalStorage;
            set { _hasInternalStorage = value; OnPropertyChanged(nameof(HasInternalStorage)); }
        }         

        /// <summary>
        /// Plain auto-property with no change notification; bound views are not told when it
        /// changes.
        /// </summary>
        [JsonIgnore, XmlIgnore, NotMapped]
        public bool WebPortCheck
        {
            get; set;
        }

        /// <summary>
        /// Like Address and Port, this setter also raises a change for AddressPortOrSerialNumber.
        /// </summary>
        public int WebPort
        {
            get => _webport;
            set { _webport = value; OnPropertyChanged(nameof(WebPort)); OnPropertyChanged(nameof(AddressPortOrSerialNumber)); }
        }

        public int HttpPort
        {
            get => _httpPort;
            set { _httpPort = value; OnPropertyChanged(nameof(HttpPort)); }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string Device_id
        {
            get => _device_id;
            set { _device_id = value; OnPropertyChanged(nameof(Device_id)); }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int P2pHttpPort
        {
            get => _p2pHttpPort;
            set { _p2pHttpPort = value; OnPropertyChanged(nameof(P2pHttpPort)); }
        } 

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int RtspPort
        {
            get => _rtspPort;
            set { _rtspPort = value; OnPropertyChanged(nameof(RtspPort)); }
        }


        public string MacAddress
        {
            get => _macAddress;
            set { _macAddress = value; OnPropertyChanged(nameof(MacAddress));}
        }

        public string UserName
        {
            get => _userName;
            set { _userName = value; OnPropertyChanged(nameof(UserName));}
        }

        /// <summary>
        /// Not stored, serialized or held anywhere as text: it is computed from
        /// StoredEncryptedPassword and Salt on each read, and encrypted into them on each write.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string Password
        {
            // Returns null unless both the encrypted bytes and the salt exist; otherwise it
            // decrypts with the current Salt.
            get => (StoredEncryptedPassword != null && Salt != null)? PasswordUtils.DecryptPassword(StoredEncryptedPassword, Salt) : null;
            set
            {
                // Encrypts with the current Salt, so Salt must already be set; if Salt changes
                // later, the stored bytes no longer pair with it.
                StoredEncryptedPassword = PasswordUtils.EncryptPassword(value, Salt);
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// This column holds the password in the database, but it is left out of XML and JSON.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte[] StoredEncryptedPassword
        {
            get => _storedEncryptedPassword;
            set
            {
                _storedEncryptedPassword = value;
                OnPropertyChanged(nameof(StoredEncryptedPassword));
            }
        }

        /// <summary>
        /// Not a database column; XML serialization writes it under the element name
        /// "EncryptedPassword".
        /// </summary>
        [NotMapped]
        [XmlElement(ElementName = "EncryptedPassword")]
        public string ExportEncryptedPassword
        {
            get; set;
        }

        /// <summary>
        /// Required per-device salt, stored in the database but not exported; both constructors
        /// fill it with 10 random bytes before setting any password.
        /// </summary>
        [Required]
        [XmlIgnore]
        [JsonIgnore]
        public byte[] Salt { get; set; }

        public virtual DeviceGroup DeviceGroup
        {
            get => _deviceGroup;
            set { _deviceGroup = value; OnPropertyChanged(nameof(DeviceGroup));}
        }

        public DeviceType Type
        {
            get => _type;
            set { _type = value; OnPropertyChanged(nameof(Type));}
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public ConnectionType CurrentConnectionType
        {
            get => _currentConnectionType;
            set { _currentConnectionType = value; OnPropertyChanged(nameof(CurrentConnectionType));}
        }

        public DeviceBrowserType BrowserType
        {
            get => _deviceBrowserType;
            set { _deviceBrowserType = value; OnPropertyChanged(nameof(BrowserType)); }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public DeviceConnectionStatus ConnectionStatus
        {
            get => _connectionStatus;
            set { _connectionStatus = value; OnPropertyChanged(nameof(ConnectionStatus)); OnPropertyChanged(nameof(IsOnline));}
        }

        public DeviceConnectionMethod ConnectionMethod
        {
            get => _connectionMethod;
            set { _connectionMethod = value; OnPropertyChanged(nameof(ConnectionMethod)); }
        }

        /// <summary>
        /// Computed from the status field; the ConnectionStatus setter raises this change, because
        /// IsOnline has no setter of its own.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsOnline => _connectionStatus == DeviceConnectionStatus.Connected;

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsDeleted
        {
            get => _isDeleted;
            set { _isDeleted = value; OnPropertyChanged(nameof(IsDeleted)); }
        }

        /// <summary>
        /// Set-only signal: the assigned value is thrown away, and the only effect is a change
        /// notification that tells listeners to refresh channel data.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool TriggerUpdateChannel
        {
            set { OnPropertyChanged(nameof(TriggerUpdateChannel)); }
        }

        public bool AutoLogin
        {
            get => _autoLogin;
            set { _autoLogin = value; OnPropertyChanged(nameof(AutoLogin));}
        }

        public bool CompatibilityMode
        {
            get => _compatibilityMode;
            set { _compatibilityMode = value; OnPropertyChanged(nameof(CompatibilityMode));}
        }
        public int? VideoInputs
        {
            get => _videoInputs;
            set { _videoInputs = value; OnPropertyChanged(nameof(VideoInputs)); }
        }

        public int? VideoOutputs
        {
            get => _videoOutputs;
            set { _videoOutputs = value; OnPropertyChanged(nameof(VideoOutputs)); }
        }

        /// <summary>
        /// Setting this also notifies HasAlarms, which is derived from it.
        /// </summary>
        public int? AlarmInputs
        {
            get => _alarmInputs;
            set { _alarmInputs = value; OnPropertyChanged(nameof(AlarmInputs)); OnPropertyChanged(nameof(HasAlarms));}
        }

        /// <summary>
        /// Setting this also raises a change for ListAlarmOutputs, so bindings re-read that list.
        /// </summary>
        public int? AlarmOutputs
        {
            get => _alarmOutputs;
            set { _alarmOutputs = value; OnPropertyChanged(nameof(AlarmOutputs)); OnPropertyChanged(nameof(ListAlarmOutputs)); }
        }  

        /// <summary>
        /// The comparison is lifted over int?, so null gives false: null means no alarms, 0 gives
        /// false, and 4 gives true.
        /// </summary>
        public bool HasAlarms => AlarmInputs > 0;
        public bool CanMultiplePlayback
        {
            get => _canMultiplePlayback;
            set { _canMultiplePlayback = value; OnPropertyChanged(nameof(CanMultiplePlayback));}
        }
        public virtual List<Channel> Channels
        {
            get => _channels;
            set { _channels = value; OnPropertyChanged(nameof(Channels));}
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public virtual List<AlarmChannel> ListAlarmOutputs
        {
            get => _listAlarmOutputs;
            set { _listAlarmOutputs = value; OnPropertyChanged(nameof(ListAlarmOutputs)); }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public virtual List<AlarmChannel> ListAlarmInputs
        {
            get => _listAlarmInputs;
            set { _listAlarmInputs = value; OnPropertyChanged(nameof(ListAlarmInputs)); }
        }

        [XmlIgnore]
        [JsonIgnore]
        public virtual List<Photo> Photos
        {
            get => _photos;
            set { _photos = value; OnPropertyChanged(nameof(Photos));}
        }

        public virtual List<ExtraIp> ExtraIp
        {
            get => _extraIp;
            set { _extraIp = value; OnPropertyChanged(nameof(ExtraIp));}
        }

        [XmlIgnore]
        [JsonIgnore]
        public virtual List<Video> Videos
        {
            get => _videos;
            set { _videos = value; OnPropertyChanged(nameof(Videos));}
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected));}
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsShowing
        {
            get => _isShowing;
            set { _isShowing = value; OnPropertyChanged(nameof(IsShowing));}
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public DateTime? CurrentVersion
        {
            get => _currentVersion;
            set { _currentVersion = value; OnPropertyChanged(nameof(CurrentVersion));}
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public DateTime? LatestVersion
        {
            get => _latestVersion;
            set { _latestVersion = value; OnPropertyChanged(nameof(LatestVersion));}
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public DateTime? LatestVersionCheckDate
        {
            get => _latestVersionCheckDate;
            set { _latestVersionCheckDate = value; OnPropertyChanged(nameof(LatestVersionCheckDate));}
        }

        [XmlIgnore]
        [JsonIgnore]
        [Index(IsUnique = true)]
        public string AddressPortOrSerialNumber => (!string.IsNullOrWhiteSpace(Address))? Address + ":" + Port.ToString() : SerialNumber;

        /// <summary>
        /// Plain runtime flag with no change notification.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool NeedToSave
        {
            get; set;
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsDeviceConfigEnabled
        {
            get => _isDeviceConfigEnabled;
            set { _isDeviceConfigEnabled = value; OnPropertyChanged(nameof(IsDeviceConfigEnabled)); }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public List<PermissionType> LoggedUserPermissions
        {
            get => _loggedUserPermissions;
            set { _loggedUserPermissions = value; OnPropertyChanged(nameof(LoggedUserPermissions)); }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsFisheyeUnsupported
        {
            get => isFishEyeUnsupported;
            set { isFishEyeUnsupported = value; OnPropertyChanged(nameof(IsFisheyeUnsupported));}
        }

        public ManufacturerType Manufacturer
        {
            get => _manufacturer;
            set { _manufacturer = value; OnPropertyChanged(nameof(Manufacturer));}
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string TimeZone
        {
            get => _timeZone;
            set { _timeZone = value; OnPropertyChanged(nameof(TimeZone)); }
        }
        
        [JsonIgnore, XmlIgnore, NotMapped]
        public bool IsCallazoDevice
        {
            get => _isCallazoDevice;
            set { _isCallazoDevice = value; OnPropertyChanged(nameof(IsCallazoDevice)); }
        }

        /// <summary>
        /// The defaults for a new device are the login admin/admin, port 37777, HTTP port 80,
        /// status offline, connection method Both, and empty Channels and ExtraIp lists.
        /// </summary>
        public Device()
        {
            UserName = "admin";
            // The salt is created and filled before the Password assignment below, because the
            // Password setter encrypts with Salt.
            Salt = new byte[10];
            new RNGCryptoServiceProvider().GetBytes(Salt);

            Password = "admin";
            Port = 37777;
            HttpPort = 80;
            AutoLogin = true;
            CompatibilityMode = false;
            // Setting the status through its property also raises the IsOnline change.
            ConnectionStatus = DeviceConnectionStatus.Offline;
            ConnectionMethod = DeviceConnectionMethod.Both;
            Type = DeviceType.Unknown;
            BrowserType = DeviceBrowserType.InternetExplorer;
            Model = "Unknown";
            Channels = new List<Channel>();
            CanMultiplePlayback = false;
            LatestVersion = null;
            CurrentVersion = null;
            LatestVersionCheckDate = null;
            ExtraIp = new List<ExtraIp>();
            HasInternalStorage = false;
        }

        /// <summary>
        /// Copy constructor. It gives the copy a new random salt and re-encrypts the plain password
        /// under it, so the copy's StoredEncryptedPassword bytes differ from the source's.
        /// Session-only values such as photos, videos, selection and version dates are not copied.
        /// </summary>
        public Device(Device device)
        {
            // Same order as the default constructor: the salt must exist before Password is
            // assigned further down.
            Salt = new byte[10];
            new RNGCryptoServiceProvider().GetBytes(Salt);
            Id = device.Id;
            Name = device.Name;
            ProductName = device.ProductName;
            Model = device.Model;
            Address = device.Address;
            MainIPAddress = device.MainIPAddress;
            DomainAddress = device.DomainAddress;
            SerialNumber = device.SerialNumber;
            IsMainIPEnabled = device.IsMainIPEnabled;
            IsDomainEnabled = device.IsDomainEnabled;
            IsAlternativeIPEnabled = device.IsAlternativeIPEnabled;
            IsCallazoCloudEnabled = device.IsCallazoCloudEnabled;
            IsRegisterEnabled = device.IsRegisterEnabled;
            Port = device.Port;
            WebPort = device.WebPort;
            HttpPort = device.HttpPort;
            MacAddress = device.MacAddress;
            UserName = device.UserName;
            // Reading device.Password decrypts with the source's salt, and assigning it here
            // encrypts again with this instance's new salt.
            Password = device.Password;
            ConnectionMethod = device.ConnectionMethod;
            CurrentConnectionType = device.CurrentConnectionType;
            Type = device.Type;
            BrowserType = device.BrowserType;
            AutoLogin = device.AutoLogin;
            CompatibilityMode = device.CompatibilityMode;

            VideoInputs = device.VideoInputs;
            VideoOutputs = device.VideoOutputs;
            AlarmInputs = device.AlarmInputs;
            AlarmOutputs = device.AlarmOutputs;
            // Each channel goes through Channel's copy constructor into a new list; this line
            // throws if the source's Channels is null.
            Channels = device.Channels.Select(c => new Channel(c)).ToList();
            // Only the reference is copied, so the copy and the source share the same ExtraIp list
            // and a change through one shows in the other.
            ExtraIp = device.ExtraIp;
        }

        /// <summary>
        /// Overwrites the address, port, connection-method, type, model and hardware-count values
        /// with those from a freshly connected device. Id, Name, the login, Channels and ExtraIp
        /// are left as they are. Returns this so the call can be chained.
        /// </summary>
        public Device UpdateFromConnect(Device device)
        {
            Address = device.Address;
            MainIPAddress = device.MainIPAddress;
            DomainAddress = device.DomainAddress;
            SerialNumber = device.SerialNumber;
            IsMainIPEnabled = device.IsMainIPEnabled;
            IsDomainEnabled = device.IsDomainEnabled;
            IsAlternativeIPEnabled = device.IsAlternativeIPEnabled;
            IsCallazoCloudEnabled = device.IsCallazoCloudEnabled;
            IsRegisterEnabled = device.IsRegisterEnabled;
            Port = device.Port;
            HttpPort = device.HttpPort;
            ConnectionMethod = device.ConnectionMethod;
            Type = device.Type;
            BrowserType = device.BrowserType;
            Model = device.Model;
            AlarmInputs = device.AlarmInputs;
            AlarmOutputs = device.AlarmOutputs;
            VideoInputs = device.VideoInputs;
            VideoOutputs = device.VideoOutputs;
            Model = device.Model;
            CompatibilityMode = device.CompatibilityMode;
            return this;
        }

        /// <summary>
        /// Returns the first channel whose Number equals n, or null if there is none; it throws if
        /// Channels is null.
        /// </summary>
        public Channel GetChannelByNumber(int n)
        {
            return Channels.FirstOrDefault(c => c.Number == n); 
        }

        /// <summary>
        /// A loose match that is true if any one of three tests passes: equal Name, equal non-blank
        /// Address with equal Port, or equal non-blank SerialNumber.
        /// </summary>
        public bool IsSame(Device device)
        {
            return Name == device.Name ||
                (!string.IsNullOrWhiteSpace(device.Address) && Address == device.Address && Port == device.Port) ||
                (!string.IsNullOrWhiteSpace(device.SerialNumber) && SerialNumber == device.SerialNumber);
        }

    }
}
