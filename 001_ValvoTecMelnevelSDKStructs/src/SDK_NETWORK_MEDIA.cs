/*
 * Numbers wired, WLAN and 3G media 0 to 2; SDK_NM_NR is 3, their count.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_NETWORK_MEDIA
    {
        SDK_NM_WIRED,
        SDK_NM_WLAN,
        SDK_NM_3G,
        SDK_NM_NR,
    }
}
