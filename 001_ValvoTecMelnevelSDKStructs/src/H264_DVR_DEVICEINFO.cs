/*
 * Device description filled in by native code: fixed text buffers, a build time, channel and port
 * counts, a device type and a 32-int status array, all inline in declaration order. Adding,
 * removing or reordering any field shifts every offset after it.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_DVR_DEVICEINFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] sSoftWareVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] sHardWareVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] sEncryptVersion;
        public SDK_SYSTEM_TIME tmBuildTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] sSerialNumber;
        /// <summary>
        /// byChanNum and the alarm port counts are declared int, so each takes four bytes.
        /// </summary>
        public int byChanNum;
        public int iVideoOutChannel;
        public int byAlarmInPortNum;
        public int byAlarmOutPortNum;
        public int iTalkInChannel;
        public int iTalkOutChannel;
        public int iExtraChannel;
        public int iAudioInChannel;
        public int iCombineSwitch;
        public int iDigChannel;
        public uint uiDeviceRunTime;
        public SDK_DeviceType deviceTye;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] sHardWare;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] uUpdataTime;
        public uint uUpdataType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] sDeviceModel;
        public int nLanguage;
        /// <summary>
        /// At 260 chars, this is the largest text buffer in the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public char[] sCloudErrCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public int[] status;
    }
}
