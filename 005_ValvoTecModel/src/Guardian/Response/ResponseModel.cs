using System;
using System.Collections.Generic;

namespace ValvoTec.Model.Guardian.Response
{
    public class RefreshTokenResponse
    {
        /// <summary>
        /// Required field otherwise the access and refresh token hs not been refreshed, and its required to login again
        /// </summary>
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
        public string id_token { get; set; }
        public string token_type { get; set; }
        /// <summary>
        /// Lifetime of access_token as returned by the server. It is kept as a plain number, with
        /// no conversion to a date.
        /// </summary>
        public int expires_in { get; set; }
    }

    /// <summary>
    /// Response class for token login and refresh login.
    /// Its not possible to correctly read the token login Response 
    /// due to the tokentype conversion setting of the RestSharp deserializer. so it could not be parse directly
    /// as a RefreshTokenResponse object 
    /// </summary>
    public class TokenResponse
    {
        public DateTime date_joined { get; set; }
        public string username { get; set; }
        public string user_id { get; set; }
        public bool is_active { get; set; }
    }

    /// <summary>
    /// Error body for token calls: a numeric code plus a message.
    /// </summary>
    public class TokenResponseError
    {
        public int code { get; set; }
        public string msg { get; set; }
    }
    
    /// <summary>
    /// Lowercase names mirror the JSON keys. index is an int here, while the request model of the
    /// same name uses long.
    /// </summary>
    public class Channel
    {
        public string name { get; set; }
        public int index { get; set; }
        public int order { get; set; }
        public string group_name { get; set; }
    }

    public class Input
    {
        public string name { get; set; }
        public int index { get; set; }
    }

    public class Output
    {
        public string name { get; set; }
        public int index { get; set; }
        public int timer { get; set; }
    }

    /// <summary>
    /// name is typed object, so any JSON value, including null, deserializes into it.
    /// </summary>
    public class Multibox
    {
        public object name { get; set; }
        public int index { get; set; }
        public List<Input> inputs { get; set; }
        public List<Output> outputs { get; set; }
    }

    public class LocalAlarm
    {
        public List<Input> inputs { get; set; }
        public List<Output> outputs { get; set; }
    }

    public class Data
    {
        /// <summary>
        /// Defaulting to true means a payload that omits automatic_connection leaves it on; only an
        /// explicit false turns it off.
        /// </summary>
        public Data()
        {
            automatic_connection = true;
        }

        public string ddns { get; set; }
        public string ipv4 { get; set; }
        public string main_ip { get; set; }
        public List<string> extra_ip { get; set; }
        public string name { get; set; }
        public bool automatic_connection { get; set; }
        public Connections connections { get; set; }
        public string browser_type { get; set; }
        public string connection_method { get; set; }
        public string ipv6 { get; set; }

        /// <summary>
        /// connection_method as the enum, whatever the case of the name sent.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Connection connection_methodx => Enum.TryParse(connection_method, true, out Connection c) ? c : Connection.Automatic;
        public string model { get; set; }
        public List<Channel> channels { get; set; }
        public string password { get; set; }
        public string username { get; set; }
        public int web_port { get; set; }
        public int http_port { get; set; }
        public List<Multibox> multiboxes { get; set; }
        public LocalAlarm local_alarm { get; set; }
        public string manufacturer { get; set; }
        public int service_port { get; set; }
        public bool compatibility_mode { get; set; }
    }

    /// <summary>
    /// Which address kinds are enabled for connecting. The request model carries the same four
    /// flags.
    /// </summary>
    public class Connections
    {
        public bool is_main_ip_enabled { get; set; }
        public bool is_ddns_enabled { get; set; }
        public bool is_cloud_enabled { get; set; }
        public bool is_extra_ip_enabled { get; set; }
    }
}
