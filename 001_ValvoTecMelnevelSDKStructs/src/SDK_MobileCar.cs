/*
 * Numbers five mobile DVR operations from 0; SDK_MOBILEDVR_NR comes out as 5, the count of entries
 * before it.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_MobileCar
    {
        SDK_MOBILEDVR_STATUS_EXCHANGE = 0,
        SDK_MOBILEDVR_DELAY_SET,
        SDK_MOBILEDVR_CARPLATE_SET,
        SDK_MOBILEDVR_GPS_TIMING,
        SDK_MOBILEDVR_DVR_BOOT_TYPE_SET,
        SDK_MOBILEDVR_NR
    }
}
