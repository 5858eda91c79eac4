/*
 * Download states, with FailedDownloading as 0 and therefore the unset value.
 */
namespace ValvoTec.Model.LicensePlate
{
    public enum DownloadStatus
    {
        FailedDownloading,
        Downloading,
        Completed
    }
}
