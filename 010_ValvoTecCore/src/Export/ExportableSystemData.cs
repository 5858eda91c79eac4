/*
 * Root object of a full system export, holding two version strings, the system settings and one
 * list for each kind of configuration data, from devices and groups to alarms, layouts, maps and
 * media.
 */
using System.Collections.Generic;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LicensePlate;

namespace ValvoTec.Core.Export
{
    public class ExportableSystemData
    {        
        public string Version { get; set; }
        public string SoftwareVersion { get; set; }

        public SystemSettings SystemSettings { get; set; }

        public List<LocalRecordingDrive> LocalRecordingDrives { get; set; }

        public List<DeviceGroup> DeviceGroups { get; set; }

        public List<Device> Devices { get; set; }

        public List<UserGroup> UserGroups { get; set; }        

        public List<LayoutPlaylist> LayoutPlaylists { get; set; }

        public List<LayoutComposition> LayoutCompositions { get; set; }

        public List<Alarm> Alarms { get; set; }

        public List<LocalRecordingConfiguration> LocalRecordingConfigurations { get; set; }
       
        public List<Map> Maps { get; set; }

        public List<LPRChannel> LPRChannels { get; set; }

        public List<LPRAccessList> LPRAccessLists { get; set; }

        public List<Layout> Layouts { get; set; }

        public List<Photo> Photos { get; set; }

        public List<Video> Videos { get; set; }

        /// <summary>
        /// The constructor makes every collection and SystemSettings non-null and empty. An export
        /// with nothing of one kind therefore still has an empty list for it, and code reading a
        /// fresh instance can iterate without null checks. Version stays null, while
        /// SoftwareVersion starts as empty text.
        /// </summary>
        public ExportableSystemData()
        {
            SoftwareVersion = "";
            SystemSettings = new SystemSettings();
            LocalRecordingDrives = new List<LocalRecordingDrive>();
            DeviceGroups = new List<DeviceGroup>();
            Devices = new List<Device>();
            UserGroups = new List<UserGroup>();            
            Alarms = new List<Alarm>();
            LayoutPlaylists = new List<LayoutPlaylist>();
            LayoutCompositions = new List<LayoutComposition>();
            LocalRecordingConfigurations = new List<LocalRecordingConfiguration>();            
            Maps = new List<Map>();
            LPRChannels = new List<LPRChannel>();
            LPRAccessLists = new List<LPRAccessList>();
            Layouts = new List<Layout>();
            Photos = new List<Photo>();
            Videos = new List<Video>();
        }
    }
}
