/*
 * Request model for one video device: VideoDevicesRequest carries a type and serial number at the
 * top and nests everything else under Data. Data holds the address settings, Connections flags,
 * channels, local alarm inputs and outputs, and multiboxes. Data also adds two JSON-ignored enum
 * views over its string fields. Its ipv4 setter sends a hostname to ddns and anything else to
 * main_ip, and ipv4 reads back from main_ip.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ValvoTec.Model.Guardian.Request
{
    public class Channel
    {
        public long index { get; set; }
        public string name { get; set; }
        public int order { get; set; }
        public string group_name { get; set; }
    }

    public class Input
    {
        public int index { get; set; }
        public string name { get; set; }
    }

    public class Output
    {
        public int index { get; set; }
        public string name { get; set; }
        public int timer { get; set; }
        public int type { get; set; }
    }

    public class LocalAlarm
    {
        public List<Input> inputs { get; set; }
        public List<Output> outputs { get; set; }
    }

    public class Multibox
    {
        public int index { get; set; }
        public string name { get; set; }
        public List<Input> inputs { get; set; }
        public List<Output> outputs { get; set; }
    }

    public class Data
    {
        public Data()
        {
            // Trace: ipv4 = "" fails the regex and sets main_ip to "", ddns is then set to "", and
            // main_ip = ipv4 copies that "" back. So a new Data has all three address strings
            // empty and automatic_connection true.
            automatic_connection = true;
            ipv4 = "";
            ddns = "";
            main_ip = ipv4;
        }

        public string name { get; set; }
        public string model { get; set; }
        public string manufacturer { get; set; }
        public string browser_type { get; set; }
        public string connection_method { get; set; }
        public string ipv6 { get; set; }

        /// <summary>
        /// browser_type and connection_method as their enums; the wire keeps the names.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public BrowserType browser_typex { get => (BrowserType)System.Enum.Parse(typeof(BrowserType), browser_type); set => browser_type = value.ToString(); }

        [Newtonsoft.Json.JsonIgnore]
        public Connection connection_methodx
        {
            // Enum.Parse is case-sensitive here and throws on a null or unknown name;
            // browser_typex above reads browser_type the same way.
            get => (Connection)System.Enum.Parse(typeof(Connection), connection_method);
            // The setter stores the first Connection name that starts with a lowercase letter and
            // maps to the value. If no such name exists, Array.Find returns null and
            // connection_method becomes null.
            set => connection_method = System.Array.Find(System.Enum.GetNames(typeof(Connection)), n => char.IsLower(n[0]) && System.Enum.Parse(typeof(Connection), n).Equals(value));
        }
        public string username { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Currently not in use
        /// </summary>
        public string ddns { get; set; }
        public bool automatic_connection { get; set; }

        /// <summary>
        /// ipv4 has no field of its own: it reads main_ip, so after ipv4 = "cam.example.com", ipv4
        /// still returns the earlier IP. When a deserializer sets both ipv4 and main_ip, whichever
        /// is written last wins.
        /// </summary>
        public string ipv4
        {
            get { return main_ip; }
            set
            {
                //If a dns is used
                var regex = new Regex("^([a-z0-9]+(-[a-z0-9]+)*\\.)+[a-z]{2,}$");
                if (regex.Match(value).Success)
                    ddns = value;
                else //If an ip is used
                    main_ip = value;
            }
        }

        /// <summary>
        /// If a ddns is used this value will refer to the ip, consider this before using main_ip
        /// </summary>
        public string main_ip { get; set; }

        public Connections connections { get; set; }
        public List<string> extra_ip { get; set; }
        public int service_port { get; set; }      
        public int http_port { get; set; }
        public int web_port { get; set; }
        public bool compatibility_mode { get; set; }
        public List<Channel> channels { get; set; }
        public LocalAlarm local_alarm { get; set; }
        public List<Multibox> multiboxes { get; set; }
    }

    public class Connections
    {
        public bool is_main_ip_enabled { get; set; }
        public bool is_ddns_enabled { get; set; }
        public bool is_cloud_enabled { get; set; }
        public bool is_extra_ip_enabled { get; set; }
    }

    /// <summary>
    /// The root object: type and serial_number are top-level strings, and the device details sit
    /// under data.
    /// </summary>
    public class VideoDevicesRequest
    {
        public string type { get; set; }
        public string serial_number { get; set; }
        public Data data { get; set; }
    }
}
