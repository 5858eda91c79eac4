/*
 * Provider selection codes 0 to 5, with ISP_AUTO as the zero default.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum NET_ISP
    {
        ISP_AUTO = 0,
        ISP_TELCOM = 1,
        ISP_UNIONCOM = 2,
        ISP_CNC = 3,
        ISP_MOBILE = 4,
        ISP_USER = 5,
    }
}
