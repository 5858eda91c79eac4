/*
 * Device kinds; None 0 and Unknown 1 are distinct values, and Channel is 10.
 */
namespace ValvoTec.Model.Devices
{
    public enum DeviceType
    {
        None = 0,
        Unknown = 1,
        DVR = 2,
        IPC = 3,
        NVR = 4,
        iMHDX = 5,
        iNVD = 6,
        MVD = 7,
        NVD = 8,
        IMDX = 9,
        Channel = 10
    }
}
