/*
 * Declares plain containers for device scan data. Root holds a count, a version and a list of
 * Result, and each Result pairs a device id and type with one Data record of connection details.
 * Local and defense variants subclass Data and Result, and Io and Channel describe the entries a
 * local record lists. Only Data and DataLocal set defaults in constructors.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValvoTec.Model.Devices.Dto
{
    public class Io
    {
        public long io_id { get; set; }
        public string sdsad { get; set; }
        public string io_name { get; set; }
        public string io_type { get; set; }
        public string group_name { get; set; }
    }


    public class Data
    {
        public string username { get; set; }
        public string password { get; set; }
        public int web_port { get; set; }
        public int http_port { get; set; }
        public string device_ddns { get; set; }
        public string device_ipv4 { get; set; }
        public string main_ip { get; set; }
        public Connections connections { get; set; }
        public List<string> extra_ip { get; set; }
        public string device_name { get; set; }
        public string device_model { get; set; }
        public string manufacturer { get; set; }
        public int service_port { get; set; }

        public bool automatic_connection { get; set; }
        public string serial_device { get; set; }

        public string mac_address { get; set; }

        public string register_id { get; set; }

        public bool compatibility_mode { get; set; }
        public DeviceConnectionMethod connection_method { get; set; }
        

        /// <summary>
        /// New records default to both connection methods and automatic connection, and get an
        /// empty Connections object so its flags can be read without a null check; extra_ip stays
        /// null.
        /// </summary>
        public Data()
        {
            connection_method = DeviceConnectionMethod.Both;
            automatic_connection = true;
            connections = new Connections();
        }


    }

    public class Result
    {
        public string device_id { get; set; }
        public string type { get; set; }
        public Data data { get; set; }       

    }
    public class DataDefense : Data
    {       
    }
    public class ResultDefense : Result
    {
       
    }

    public class DataLocal : Data
    {
        /// <summary>
        /// The base Data constructor runs first, so a local record also gets the connection
        /// defaults; io and channels are not created and stay null.
        /// </summary>
        public DataLocal()
        {
            browser_type = DeviceBrowserType.InternetExplorer;       
        }

        public List<Io> io { get; set; }
        public List<Channel> channels { get; set; }

        public DeviceBrowserType browser_type { get; set; }

    }
    /// <summary>
    /// Adds version and modification fields but keeps data typed as Data, so a DataLocal stored
    /// there must be cast back to reach io or channels.
    /// </summary>
    public class ResultLocal : Result
    {
        public string version { get; set; }
        public string modified_unix { get; set; }        
    }

    public class Connections
    {
        public bool is_main_ip_enabled { get; set; }
        public bool is_ddns_enabled { get; set; }
        public bool is_cloud_enabled { get; set; }
        public bool is_extra_ip_enabled { get; set; }
        public bool is_register_enabled { get; set; }
    }
    /// <summary>
    /// This Channel is the Dto namespace's own type, and it is the one DataLocal.channels lists.
    /// </summary>
    public class Channel
    {
        public long channel_id { get; set; }
        public string group_name { get; set; }
        public string channel_name { get; set; }
        public int channel_number { get; set; }
    }



    public class Root
    {
        public int count { get; set; }

        public string version { get; set; }
        public List<Result> results { get; set; }
    }

}
