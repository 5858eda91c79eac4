// Stand-in for the Melnonex vendor's managed wrapper NetSDKCS, over the simulated device (stubs/SimDevice).
using System;
using System.Runtime.InteropServices;

namespace NetSDKCS
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate bool fMessCallBackEx(int lCommand, IntPtr lLoginID, IntPtr pBuf, uint dwBufLen, IntPtr pchDVRIP, int nDVRPort, bool bAlarmAckFlag, int nEventID, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int fAnalyzerDataCallBack(IntPtr lAnalyzerHandle, uint dwEventType, IntPtr pEventInfo, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser, int nSequence, IntPtr reserved);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fDisConnect(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fHaveReConnect(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int fServiceCallBack(IntPtr lHandle, IntPtr pIp, ushort wPort, int lCommand, IntPtr pParam, uint dwParamLen, IntPtr dwUserData);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fDownLoadPosCallBack(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fTimeDownLoadPosCallBack(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, int index, NET_RECORDFILE_INFO recordfileinfo, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int fDataCallBack(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fRealDataCallBackEx2(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr param, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fAudioDataCallBack(IntPtr lTalkHandle, IntPtr pDataBuf, uint dwBufSize, byte byAudioFlag, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fSnapRevCallBack(IntPtr lLoginID, IntPtr pBuf, uint RevLen, uint EncodeType, uint CmdSerial, IntPtr dwUser);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fSearchDevicesCBEx(IntPtr lSearchHandle, IntPtr pDevNetInfo, IntPtr pUserData);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void fFaceFindState(IntPtr lLoginID, IntPtr lAttachHandle, IntPtr pstStates, int nStateNum, uint dwUser);
}
