/*
 * Holds a register ID, a server address, a connection port, an enabled flag and two counts as
 * plain get/set properties over private fields, with no validation or change notification. Any int
 * is accepted for the port and the counts, including negatives.
 */
namespace ValvoTec.Model.Devices
{
    public class AutoRegisterDeviceModel
    {
        private int _registersNumber;

        private string _registerID;

        private string _serverAddress;

        private int _connectionPort;
        
        private bool _isEnabled;

        private int _serversNumber;

        public int RegistersNumber
        {
            get => _registersNumber;
            set => _registersNumber = value;
        }

        public string RegisterID
        {
            get => _registerID;
            set => _registerID = value;
        }

        public string ServerAddress
        {
            get => _serverAddress;
            set => _serverAddress = value;
        }

        public int ConnectionPort
        {
            get => _connectionPort; 
            set => _connectionPort = value;
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => _isEnabled = value;
        }

        public int ServersNumber
        {
            get => _serversNumber;
            set => _serversNumber = value;
        }

        public AutoRegisterDeviceModel()
        {
            // The constructor sets the counts and port to 0 and the flag to false. The strings are
            // set to empty rather than left null, so a new instance can have string methods called
            // on its ID and address before anything is assigned.
            RegistersNumber = 0;
            RegisterID = "";
            ServerAddress = "";
            ConnectionPort = 0;
            ServersNumber = 0;
            IsEnabled = false;
        }
    }
}
