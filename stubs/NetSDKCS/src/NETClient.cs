// Stand-in for the Melnonex vendor's managed wrapper NetSDKCS, over the simulated device (stubs/SimDevice).
using System;
using System.Runtime.InteropServices;

namespace NetSDKCS
{
    /// <summary>
    /// The managed face of dhnetsdk: static methods over its CLIENT_* entry points. Handles are
    /// the native ones, so a login handle from here means the same device to NetSDKClass.
    /// Methods that take an object and a Type marshal the object to native memory and back.
    /// </summary>
    public static class NETClient
    {
        private const string LIBRARYNETSDK = "dhnetsdk";

        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_Init(fDisConnect cbDisConnect, IntPtr dwUser);
        [DllImport(LIBRARYNETSDK)] private static extern void CLIENT_Cleanup();
        [DllImport(LIBRARYNETSDK)] private static extern void CLIENT_SetAutoReconnect(fHaveReConnect cbAutoConnect, IntPtr dwUser);
        [DllImport(LIBRARYNETSDK)] private static extern void CLIENT_SetDVRMessCallBack(fMessCallBackEx cbMessage, IntPtr dwUser);
        [DllImport(LIBRARYNETSDK)] private static extern void CLIENT_SetNetworkParam(ref NET_PARAM pNetParam);
        [DllImport(LIBRARYNETSDK)] private static extern int CLIENT_GetLastError();
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_Logout(IntPtr lLoginID);
        [DllImport(LIBRARYNETSDK)] private static extern IntPtr CLIENT_ListenServer(string pIp, ushort wPort, int nTimeout, fServiceCallBack cbListen, IntPtr dwUserData);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopListenServer(IntPtr lServerHandle);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StartListenEx(IntPtr lLoginID);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopListen(IntPtr lLoginID);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_GetNewDevConfig(IntPtr lLoginID, string szCommand, int nChannelID, IntPtr szOutBuffer, uint dwOutBufferSize, out int error, int waittime);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_SetNewDevConfig(IntPtr lLoginID, string szCommand, int nChannelID, IntPtr szInBuffer, uint dwInBufferSize, out int error, out int restart, int waittime);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_QueryNewSystemInfo(IntPtr lLoginID, string szCommand, int nChannelID, IntPtr szOutBuffer, uint dwOutBufferSize, out int error, int waittime);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_ParseData(string szCommand, IntPtr szInBuffer, IntPtr lpOutBuffer, uint dwOutBufferSize, IntPtr pReserved);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_PacketData(string szCommand, IntPtr lpInBuffer, uint dwInBufferSize, IntPtr szOutBuffer, uint dwOutBufferSize);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_QueryDevState(IntPtr lLoginID, int nType, IntPtr pBuf, int nBufLen, ref int pRetLen, int waittime);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_DHPTZControlEx2(IntPtr lLoginID, int nChannelID, uint dwPTZCommand, int lParam1, int lParam2, int lParam3, bool dwStop, IntPtr param4);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_ControlDevice(IntPtr lLoginID, int type, IntPtr param, int waittime);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_SetDeviceMode(IntPtr lLoginID, int emType, IntPtr pValue);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_QueryRecordFile(IntPtr lLoginID, int nChannelId, int nRecordFileType, ref NET_TIME tmStart, ref NET_TIME tmEnd, string pchCardid, IntPtr nriFileinfo, int maxlen, out int filecount, int waittime, bool bTime);
        [DllImport(LIBRARYNETSDK)] private static extern IntPtr CLIENT_RealPlayEx(IntPtr lLoginID, int nChannelID, IntPtr hWnd, EM_RealPlayType rType);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopRealPlayEx(IntPtr lRealHandle);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_SetRealDataCallBackEx2(IntPtr lRealHandle, fRealDataCallBackEx2 cbRealData, IntPtr dwUser, uint dwFlag);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_SaveRealData(IntPtr lRealHandle, string pchFileName);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopSaveRealData(IntPtr lRealHandle);
        [DllImport(LIBRARYNETSDK)] private static extern IntPtr CLIENT_PlayBackByTimeEx2(IntPtr lLoginID, int nChannelID, ref NET_IN_PLAY_BACK_BY_TIME_INFO pstNetIn, ref NET_OUT_PLAY_BACK_BY_TIME_INFO pstNetOut);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_PausePlayBack(IntPtr lPlayHandle, bool bPause);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopPlayBack(IntPtr lPlayHandle);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_FastPlayBack(IntPtr lPlayHandle);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_SlowPlayBack(IntPtr lPlayHandle);
        [DllImport(LIBRARYNETSDK)] private static extern IntPtr CLIENT_DownloadByTimeEx(IntPtr lLoginID, int nChannelId, int nRecordFileType, ref NET_TIME tmStart, ref NET_TIME tmEnd, string sSavedFileName, fTimeDownLoadPosCallBack cbTimeDownLoadPos, IntPtr dwUserData, fDataCallBack fDownLoadDataCallBack, IntPtr dwDataUser, IntPtr pReserved);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopDownload(IntPtr lFileHandle);
        [DllImport(LIBRARYNETSDK)] private static extern void CLIENT_SetSnapRevCallBack(fSnapRevCallBack OnSnapRevMessage, IntPtr dwUser);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_SnapPictureEx(IntPtr lLoginID, ref NET_SNAP_PARAMS par, IntPtr reserved);
        [DllImport(LIBRARYNETSDK)] private static extern IntPtr CLIENT_StartTalkEx(IntPtr lLoginID, fAudioDataCallBack pfcb, IntPtr dwUser);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopTalkEx(IntPtr lTalkHandle);
        [DllImport(LIBRARYNETSDK)] private static extern int CLIENT_TalkSendData(IntPtr lTalkHandle, IntPtr pSendBuf, uint dwBufSize);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_RecordStartEx(IntPtr lLoginID);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_RecordStopEx(IntPtr lLoginID);
        [DllImport(LIBRARYNETSDK)] private static extern void CLIENT_AudioDec(IntPtr pAudioDataBuf, uint dwBufSize);
        [DllImport(LIBRARYNETSDK)] private static extern IntPtr CLIENT_RealLoadPictureEx(IntPtr lLoginID, int nChannelID, uint dwAlarmType, bool bNeedPicFile, fAnalyzerDataCallBack cbAnalyzerData, IntPtr dwUser, IntPtr Reserved);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopLoadPic(IntPtr lAnalyzerHandle);
        [DllImport(LIBRARYNETSDK)] private static extern IntPtr CLIENT_StartSearchDevicesEx(ref NET_IN_STARTSERACH_DEVICE pInBuf, ref NET_OUT_STARTSERACH_DEVICE pOutBuf);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_StopSearchDevices(IntPtr lSearchHandle);
        [DllImport(LIBRARYNETSDK)] private static extern IntPtr CLIENT_AttachFaceFindState(IntPtr lLoginID, ref NET_IN_FACE_FIND_STATE pstInParam, ref NET_OUT_FACE_FIND_STATE pstOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_DetachFaceFindState(IntPtr lAttachHandle);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_DoFindFaceRecognition(ref NET_IN_DOFIND_FACERECONGNITION pstInParam, ref NET_OUT_DOFIND_FACERECONGNITION pstOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] private static extern bool CLIENT_DownloadRemoteFile(IntPtr lLoginID, ref NET_IN_DOWNLOAD_REMOTE_FILE pInParam, IntPtr pOutParam, int nWaitTime);

        private const int ConfigBufferSize = 1024 * 1024;

        /// <summary>
        /// This stub ignores stuInitParam and always calls the plain native init. The library's
        /// Init passes a non-null parameter on to its extended init entry point.
        /// </summary>
        public static bool Init(fDisConnect cbDisConnect, IntPtr dwUser, NETSDK_INIT_PARAM? stuInitParam) => CLIENT_Init(cbDisConnect, dwUser);
        public static void Cleanup() => CLIENT_Cleanup();
        public static void SetAutoReconnect(fHaveReConnect cbAutoConnect, IntPtr dwUser) => CLIENT_SetAutoReconnect(cbAutoConnect, dwUser);
        public static void SetDVRMessCallBack(fMessCallBackEx cbMessage, IntPtr dwUser) => CLIENT_SetDVRMessCallBack(cbMessage, dwUser);
        public static void SetNetworkParam(NET_PARAM netParam) => CLIENT_SetNetworkParam(ref netParam);

        /// <summary>The last error of the calling thread as text: its name and code.</summary>
        public static string GetLastError()
        {
            // This stub returns only the code as eight hex digits, so code 7 reads "NET_ERROR
            // 0x00000007". The library's method maps the code to a readable message instead.
            int code = CLIENT_GetLastError();
            return string.Format("NET_ERROR 0x{0:X8}", code);
        }

        public static bool Logout(IntPtr lLoginID) => CLIENT_Logout(lLoginID);
        public static IntPtr ListenServer(string ip, ushort port, int nTimeout, fServiceCallBack cbListen, IntPtr dwUserData) => CLIENT_ListenServer(ip, port, nTimeout, cbListen, dwUserData);
        public static bool StopListenServer(IntPtr lServerHandle) => CLIENT_StopListenServer(lServerHandle);
        public static bool StartListen(IntPtr lLoginID) => CLIENT_StartListenEx(lLoginID);
        public static bool StopListen(IntPtr lLoginID) => CLIENT_StopListen(lLoginID);

        /// <summary>Reads configuration strCommand and parses it into an instance of typeName.</summary>
        public static bool GetNewDevConfig(IntPtr lLoginID, int nChannelID, string strCommand, ref object obj, Type typeName, int waittime)
        {
            return ReadAndParse(strCommand, ref obj, typeName, buffer => CLIENT_GetNewDevConfig(lLoginID, strCommand, nChannelID, buffer, ConfigBufferSize, out int _, waittime));
        }

        /// <summary>Packs obj, an instance of typeName, and writes it as configuration strCommand.</summary>
        public static bool SetNewDevConfig(IntPtr lLoginID, int nChannelID, string strCommand, object obj, Type typeName, int waittime)
        {
            IntPtr buffer = Marshal.AllocHGlobal(ConfigBufferSize);
            IntPtr input = Marshal.AllocHGlobal(Marshal.SizeOf(typeName));
            try
            {
                Marshal.StructureToPtr(obj, input, false);
                return CLIENT_PacketData(strCommand, input, (uint)Marshal.SizeOf(typeName), buffer, ConfigBufferSize)
                    && CLIENT_SetNewDevConfig(lLoginID, strCommand, nChannelID, buffer, ConfigBufferSize, out int _, out int _, waittime);
            }
            finally
            {
                Marshal.FreeHGlobal(input);
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>Queries system information strCommand and parses it into an instance of typeName.</summary>
        public static bool QueryNewSystemInfo(IntPtr lLoginID, int nChannelID, string strCommand, ref object obj, Type typeName, int waittime)
        {
            return ReadAndParse(strCommand, ref obj, typeName, buffer => CLIENT_QueryNewSystemInfo(lLoginID, strCommand, nChannelID, buffer, ConfigBufferSize, out int _, waittime));
        }

        /// <summary>Fills a buffer through read and parses it as strCommand into an instance of typeName.</summary>
        private static bool ReadAndParse(string strCommand, ref object obj, Type typeName, Func<IntPtr, bool> read)
        {
            IntPtr buffer = Marshal.AllocHGlobal(ConfigBufferSize);
            IntPtr result = Marshal.AllocHGlobal(Marshal.SizeOf(typeName));
            try
            {
                Marshal.StructureToPtr(obj, result, false);
                if (!read(buffer) || !CLIENT_ParseData(strCommand, buffer, result, (uint)Marshal.SizeOf(typeName), IntPtr.Zero))
                {
                    return false;
                }
                obj = Marshal.PtrToStructure(result, typeName);
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(result);
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>Queries device state nType into an instance of typeName.</summary>
        public static bool QueryDevState(IntPtr lLoginID, int nType, ref object obj, Type typeName, int nWaitTime)
        {
            int size = Marshal.SizeOf(typeName);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, buffer, false);
                int retLen = 0;
                if (!CLIENT_QueryDevState(lLoginID, nType, buffer, size, ref retLen, nWaitTime))
                {
                    return false;
                }
                obj = Marshal.PtrToStructure(buffer, typeName);
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static bool PTZControl(IntPtr lLoginID, int nChannelID, EM_EXTPTZ_ControlType type, int param1, int param2, int param3, bool dwStop, IntPtr param4)
            => CLIENT_DHPTZControlEx2(lLoginID, nChannelID, (uint)type, param1, param2, param3, dwStop, param4);

        public static bool ControlDevice(IntPtr lLoginID, EM_CtrlType type, IntPtr param, int waittime) => CLIENT_ControlDevice(lLoginID, (int)type, param, waittime);
        public static bool SetDeviceMode(IntPtr lLoginID, EM_USEDEV_MODE emType, IntPtr pValue) => CLIENT_SetDeviceMode(lLoginID, (int)emType, pValue);

        /// <summary>Lists the recordings of a channel between two times; fileCount tells how many of infos were filled.</summary>
        public static bool QueryRecordFile(IntPtr lLoginID, int nChannelId, EM_QUERY_RECORD_TYPE type, DateTime tmStart, DateTime tmEnd, string pchCardid, ref NET_RECORDFILE_INFO[] infos, ref int fileCount, int waittime, bool bTime)
        {
            int size = Marshal.SizeOf(typeof(NET_RECORDFILE_INFO));
            IntPtr buffer = Marshal.AllocHGlobal(size * infos.Length);
            try
            {
                NET_TIME start = NET_TIME.FromDateTime(tmStart);
                NET_TIME end = NET_TIME.FromDateTime(tmEnd);
                if (!CLIENT_QueryRecordFile(lLoginID, nChannelId, (int)type, ref start, ref end, pchCardid, buffer, size * infos.Length, out fileCount, waittime, bTime))
                {
                    return false;
                }
                for (int i = 0; i < fileCount; i++)
                {
                    infos[i] = Marshal.PtrToStructure<NET_RECORDFILE_INFO>(IntPtr.Add(buffer, i * size));
                }
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static IntPtr RealPlay(IntPtr lLoginID, int nChannelID, IntPtr hWnd, EM_RealPlayType rType = EM_RealPlayType.Realplay) => CLIENT_RealPlayEx(lLoginID, nChannelID, hWnd, rType);
        public static bool StopRealPlay(IntPtr lRealHandle) => CLIENT_StopRealPlayEx(lRealHandle);
        public static bool SetRealDataCallBack(IntPtr lRealHandle, fRealDataCallBackEx2 cbRealData, IntPtr dwUser, EM_REALDATA_FLAG dwFlag) => CLIENT_SetRealDataCallBackEx2(lRealHandle, cbRealData, dwUser, (uint)dwFlag);
        public static bool SaveRealData(IntPtr lRealHandle, string pchFileName) => CLIENT_SaveRealData(lRealHandle, pchFileName);
        public static bool StopSaveRealData(IntPtr lRealHandle) => CLIENT_StopSaveRealData(lRealHandle);

        public static IntPtr PlayBackByTime(IntPtr lLoginID, int nChannelID, NET_IN_PLAY_BACK_BY_TIME_INFO pstNetIn, ref NET_OUT_PLAY_BACK_BY_TIME_INFO pstNetOut) => CLIENT_PlayBackByTimeEx2(lLoginID, nChannelID, ref pstNetIn, ref pstNetOut);

        public static bool PlayBackControl(IntPtr lPlayHandle, PlayBackType type)
        {
            switch (type)
            {
                case PlayBackType.Play:
                    return CLIENT_PausePlayBack(lPlayHandle, false);
                case PlayBackType.Pause:
                    return CLIENT_PausePlayBack(lPlayHandle, true);
                case PlayBackType.Stop:
                    return CLIENT_StopPlayBack(lPlayHandle);
                case PlayBackType.Fast:
                    return CLIENT_FastPlayBack(lPlayHandle);
                case PlayBackType.Slow:
                    return CLIENT_SlowPlayBack(lPlayHandle);
                default:
                    return false;
            }
        }

        public static IntPtr DownloadByTime(IntPtr lLoginID, int nChannelId, EM_QUERY_RECORD_TYPE type, DateTime tmStart, DateTime tmEnd, string sSavedFileName, fTimeDownLoadPosCallBack cbTimeDownLoadPos, IntPtr dwUserData)
        {
            NET_TIME start = NET_TIME.FromDateTime(tmStart);
            NET_TIME end = NET_TIME.FromDateTime(tmEnd);
            return CLIENT_DownloadByTimeEx(lLoginID, nChannelId, (int)type, ref start, ref end, sSavedFileName, cbTimeDownLoadPos, dwUserData, null, IntPtr.Zero, IntPtr.Zero);
        }

        public static bool StopDownload(IntPtr lFileHandle) => CLIENT_StopDownload(lFileHandle);
        public static void SetSnapRevCallBack(fSnapRevCallBack OnSnapRevMessage, IntPtr dwUser) => CLIENT_SetSnapRevCallBack(OnSnapRevMessage, dwUser);
        public static bool SnapPictureEx(IntPtr lLoginID, NET_SNAP_PARAMS par, IntPtr reserved) => CLIENT_SnapPictureEx(lLoginID, ref par, reserved);
        public static IntPtr StartTalk(IntPtr lLoginID, fAudioDataCallBack pfcb, IntPtr dwUser) => CLIENT_StartTalkEx(lLoginID, pfcb, dwUser);
        public static bool StopTalk(IntPtr lTalkHandle) => CLIENT_StopTalkEx(lTalkHandle);
        public static int TalkSendData(IntPtr lTalkHandle, IntPtr pSendBuf, uint dwBufSize) => CLIENT_TalkSendData(lTalkHandle, pSendBuf, dwBufSize);
        public static bool RecordStart(IntPtr lLoginID) => CLIENT_RecordStartEx(lLoginID);
        public static bool RecordStop(IntPtr lLoginID) => CLIENT_RecordStopEx(lLoginID);
        public static void AudioDec(IntPtr pAudioDataBuf, uint dwBufSize) => CLIENT_AudioDec(pAudioDataBuf, dwBufSize);
        public static IntPtr RealLoadPicture(IntPtr lLoginID, int nChannelID, uint dwAlarmType, bool bNeedPicFile, fAnalyzerDataCallBack cbAnalyzerData, IntPtr dwUser, IntPtr reserved) => CLIENT_RealLoadPictureEx(lLoginID, nChannelID, dwAlarmType, bNeedPicFile, cbAnalyzerData, dwUser, reserved);
        public static bool StopLoadPic(IntPtr lAnalyzerHandle) => CLIENT_StopLoadPic(lAnalyzerHandle);
        public static IntPtr StartSearchDevicesEx(ref NET_IN_STARTSERACH_DEVICE pInBuf, ref NET_OUT_STARTSERACH_DEVICE pOutBuf) => CLIENT_StartSearchDevicesEx(ref pInBuf, ref pOutBuf);
        public static bool StopSearchDevice(IntPtr lSearchHandle) => CLIENT_StopSearchDevices(lSearchHandle);
        public static IntPtr AttachFaceFindState(IntPtr lLoginID, ref NET_IN_FACE_FIND_STATE pstInParam, ref NET_OUT_FACE_FIND_STATE pstOutParam, int nWaitTime) => CLIENT_AttachFaceFindState(lLoginID, ref pstInParam, ref pstOutParam, nWaitTime);
        public static bool DetachFaceFindState(IntPtr lAttachHandle) => CLIENT_DetachFaceFindState(lAttachHandle);
        public static bool DoFindFaceRecognition(ref NET_IN_DOFIND_FACERECONGNITION pstInParam, ref NET_OUT_DOFIND_FACERECONGNITION pstOutParam, int nWaitTime) => CLIENT_DoFindFaceRecognition(ref pstInParam, ref pstOutParam, nWaitTime);
        public static bool DownloadRemoteFile(IntPtr lLoginID, NET_IN_DOWNLOAD_REMOTE_FILE pInParam, int nWaitTime) => CLIENT_DownloadRemoteFile(lLoginID, ref pInParam, IntPtr.Zero, nWaitTime);
    }
}
