/*
 * IPCTYPE_ names count from 0 to 4, and the rest restart at 100, so HSPCTYPE_D65A2030E is 102.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum CAM_TYPE
    {
        IPCTYPE_200WN = 0,
        IPCTYPE_130WN,
        IPCTYPE_D1WN,
        IPCTYPE_100WN,
        IPCTYPE_FE,
        SPCTYPE_D6501 = 100,
        HSPCTYPE_D6A2030E,
        HSPCTYPE_D65A2030E
    }
}
