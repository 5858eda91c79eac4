using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// The device's active registration: the id it registers with and the register server it
    /// connects to (E_SDK_CONFIG_NET_ACTIVEREG).
    /// </summary>
    public struct SDK_NetActiveRegConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szDeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szServerAddress;
        public int nServerPort;
        public int nRegistersNum;
        public int nServersNum;
    }
}
