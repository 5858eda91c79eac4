/*
 * Holds the details of one firmware update offer, all as strings: the old and new versions, a
 * notice, the package location and id, a checksum and the build time.
 */
namespace ValvoTec.Model
{
    public class FirmwareUpdateInfo
    {
        public string OldVersion { get; set; }

        public string NewVersion { get; set; }

        public string Attention { get; set; }

        public string PackageURL { get; set; }

        public string PackageID { get; set; }

        public string CheckSum { get; set; }

        public string BuildTime { get; set; }

        /// <summary>
        /// Stores the arguments as given with no checks, so null arguments stay null.
        /// </summary>
        public FirmwareUpdateInfo(string oldVersion, string newVersion, string attention, string packageURL, string packageID, string checkSum, string buildTime)
        {
            this.OldVersion = oldVersion;
            this.NewVersion = newVersion;
            this.Attention = attention;
            this.PackageURL = packageURL;
            this.PackageID = packageID;
            this.CheckSum = checkSum;
            this.BuildTime = buildTime;
        }

        /// <summary>
        /// Sets every field to an empty string, so none of them is null until it is assigned.
        /// </summary>
        public FirmwareUpdateInfo()
        {
            this.OldVersion = "";
            this.NewVersion = "";
            this.Attention = "";
            this.PackageURL = "";
            this.PackageID = "";
            this.CheckSum = "";
            this.BuildTime = "";
        }
    }
}
