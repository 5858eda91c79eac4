using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// The remote storage fields only apply while RemoteStorageActive is true. User and Password
    /// are unused while IsAnonymousLogin is set.
    /// </summary>
    public class DiskManagementSettings : BaseDeviceSettings
    {
        /// <summary>
        /// List of Hds managed by the device
        /// </summary>
        public List<DiskInfo> DiskInfoList { get; set; }


        /// <summary>
        /// Defines if it's active the remote Hd service
        /// </summary>
        public bool RemoteStorageActive { get; set; }

        /// <summary>
        /// IP in xxx.xxx.xxx.xxx format or DNS
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Port in number format
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// User for the remote storage service
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Password for the remote storage service
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Defines if the login is anon or not
        /// </summary>
        public bool IsAnonymousLogin { get; set; }

        /// <summary>
        /// Remote path where the remote Hd service will save files
        /// </summary>
        public string RemotePath { get; set; }

        /// <summary>
        /// File size on the remote Hd service
        /// </summary>
        public int FileSize { get; set; }

        /// <summary>
        /// Interval for each request in the remote Hd service
        /// </summary>
        public int UploadInterval { get; set; }

        /// <summary>
        /// Recording schedules for each day of the week based on every Disk
        /// </summary>
        public List<List<Schedule>> RecordingSchedules { get; set; }
    }
}
