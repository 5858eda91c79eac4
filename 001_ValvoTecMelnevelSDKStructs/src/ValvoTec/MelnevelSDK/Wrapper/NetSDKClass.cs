/*
 * Declares the NetSdk.dll functions the Melnevel adapter calls, the delegate types the SDK calls
 * back into, and two managed helpers that carry a config struct through unmanaged memory. With
 * DllImport's defaults, string parameters are passed as char pointers under the default CharSet,
 * and bool as a four-byte BOOL. Handles returned by H264_DVR_RealPlay, H264_DVR_PlayBackByName and
 * H264_DVR_StartVoiceCom_MR are separate from the login id and go to their matching stop and data
 * functions. A delegate passed to any of these functions must stay referenced on the managed side
 * while the SDK can call it, since the marshalled function pointer does not keep it alive.
 */
using ValvoTec.MelnevelSDK.Structs;
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Wrapper
{
    /// <summary>
    /// Static Platform Invoke bindings to NetSdk.dll. Almost every call takes the login id that
    /// H264_DVR_Login returns; 0 means no login.
    /// </summary>
    public class NetSDKClass
    {
        /// <summary>
        /// fDisConnect carries the login id, so the one callback given here can tell which login
        /// dropped.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_Init")] public static extern bool H264_DVR_Init(fDisConnect cbDisConnect, long dwUser);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_Cleanup")] public static extern bool H264_DVR_Cleanup();
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_GetLastError")] public static extern long H264_DVR_GetLastError();
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_SetConnectTime")] public static extern bool H264_DVR_SetConnectTime(long nWaitTime, long nTryTimes);
        /// <summary>
        /// Returns the login id, or 0 with the reason in nError; lpDeviceInfo receives the channel
        /// counts on success.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_Login")] public static extern long H264_DVR_Login(string sDVRIP, ushort wDVRPort, string sUserName, string sPassword, ref H264_DVR_DEVICEINFO lpDeviceInfo, out int nError);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_Logout")] public static extern bool H264_DVR_Logout(long lLoginID);
        /// <summary>
        /// fMessCallBack also carries the login id, so one registered handler serves messages from
        /// every device.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_SetDVRMessCallBack")] public static extern bool H264_DVR_SetDVRMessCallBack(fMessCallBack cbAlarmcallback, long lUser);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_SetupAlarmChan")] public static extern bool H264_DVR_SetupAlarmChan(long lLoginID);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_CloseAlarmChan")] public static extern bool H264_DVR_CloseAlarmChan(long lLoginID);
        /// <summary>
        /// Starts the server that devices register themselves to; returns its handle, or 0.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StartListenServer")] public static extern long H264_DVR_StartListenServer(string sServerIP, ushort wPort);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StopListenServer")] public static extern bool H264_DVR_StopListenServer(long lListenHandle);
        /// <summary>
        /// This is the raw form; GetDevConfig below sizes and frees the buffer for a struct.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_GetDevConfig")] public static extern bool H264_DVR_GetDevConfig(long lLoginID, uint dwCommand, int nChannelNO, IntPtr lpOutBuffer, uint dwOutBufferSize, out uint lpBytesReturned, int waittime);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_SetDevConfig")] public static extern bool H264_DVR_SetDevConfig(long lLoginID, uint dwCommand, int nChannelNO, IntPtr lpInBuffer, uint dwInBufferSize, int waittime);
        /// <summary>
        /// dwStop false starts the move, true stops it; lSpeed is the move speed.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_PTZControl")] public static extern bool H264_DVR_PTZControl(long lLoginID, int nChannelNo, PTZ_ControlType lPTZCommand, bool bStop, long lSpeed);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_PTZControlEx")] public static extern bool H264_DVR_PTZControlEx(long lLoginID, int nChannelNo, PTZ_ControlType lPTZCommand, long lParam1, long lParam2, long lParam3, bool bStop);
        /// <summary>
        /// Returns a real-play handle, not a login id; StopRealPlay, PauseRealPlay, the data
        /// callback calls, the local record calls and CatchPic take it.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_RealPlay")] public static extern long H264_DVR_RealPlay(long lLoginID, ref H264_DVR_CLIENTINFO lpClientInfo);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StopRealPlay")] public static extern bool H264_DVR_StopRealPlay(long lRealHandle, IntPtr hWnd);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_PauseRealPlay")] public static extern bool H264_DVR_PauseRealPlay(long lRealHandle, bool bPause);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_SetRealDataCallBack")] public static extern bool H264_DVR_SetRealDataCallBack(long lRealHandle, fRealDataCallBack cbRealData, long dwUser);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_DelRealDataCallBack")] public static extern bool H264_DVR_DelRealDataCallBack(long lRealHandle, fRealDataCallBack cbRealData, long dwUser);
        /// <summary>
        /// Writes up to lMaxCount H264_DVR_FILE_DATA records into lpFileData and their number into
        /// findcount.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_FindFile")] public static extern long H264_DVR_FindFile(long lLoginID, ref H264_DVR_FINDINFO lpFindInfo, IntPtr lpFileData, int lMaxCount, ref int findcount, int waittime);
        /// <summary>
        /// The returned playback handle is what StopPlayBack takes; cbDownLoadPos reports progress
        /// as total and downloaded sizes.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_PlayBackByName")] public static extern long H264_DVR_PlayBackByName(long lLoginID, ref H264_DVR_FILE_DATA sPlayBackFile, fDownLoadPosCallBack cbDownLoadPos, fRealDataCallBack fDownLoadDataCallBack, long dwDataUser);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StopPlayBack")] public static extern bool H264_DVR_StopPlayBack(long lPlayHandle);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_SetSystemDateTime")] public static extern bool H264_DVR_SetSystemDateTime(long lLoginID, ref SDK_SYSTEM_TIME pSysTime);
        /// <summary>
        /// Saves every byte the real-play stream brings from now on to szSaveFileName, until
        /// H264_DVR_StopLocalRecord.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StartLocalRecord")] public static extern bool H264_DVR_StartLocalRecord(long lRealHandle, string szSaveFileName, long type);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StopLocalRecord")] public static extern bool H264_DVR_StopLocalRecord(long lRealHandle);
        /// <summary>
        /// Saves the picture the real-play stream shows now to a BMP file.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_CatchPic")] public static extern bool H264_DVR_CatchPic(long lRealHandle, string szFileName);
        /// <summary>
        /// Writes a picture of the channel (a BMP) into pBuffer and its length into pPicLen.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_CatchPicInBuffer")] public static extern bool H264_DVR_CatchPicInBuffer(long lLoginID, int nChannel, byte[] pBuffer, int nBufLen, out int pPicLen);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_SetTalkMode")] public static extern bool H264_DVR_SetTalkMode(long lLoginID, ref SDK_AudioInFormatConfig pTalkMode);
        /// <summary>
        /// Returns a voice handle for VoiceComSendData and StopVoiceCom; pVcb receives audio data.
        /// </summary>
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StartVoiceCom_MR")] public static extern long H264_DVR_StartVoiceCom_MR(long lLoginID, pfAudioDataCallBack pVcb, long dwDataUser);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_VoiceComSendData")] public static extern bool H264_DVR_VoiceComSendData(long lVoiceHandle, IntPtr pSendBuf, long lBufSize);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StopVoiceCom")] public static extern bool H264_DVR_StopVoiceCom(long lVoiceHandle);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StartLocalVoiceCom")] public static extern long H264_DVR_StartLocalVoiceCom(long lLoginID);
        [DllImport("NetSdk.dll", EntryPoint = "H264_DVR_StopDevTalk")] public static extern bool H264_DVR_StopDevTalk(long lTalkHandle, int nChannel, int waittime);

        /// <summary>
        /// Reads one config into the boxed struct lpOutBuffer, whose type gives the buffer size.
        /// </summary>
        public static bool GetDevConfig(long lLoginID, SDK_CONFIG_TYPE dwCommand, int nChannelNO, ref object lpOutBuffer)
        {
            // Marshal.SizeOf of a boxed value uses its runtime type, so lpOutBuffer must hold a
            // struct with a marshalable layout. For example, a struct of 100 bytes gets a 100-byte
            // buffer.
            int size = Marshal.SizeOf(lpOutBuffer);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // AllocHGlobal does not clear the memory it returns, so a zero array is copied in
                // first and any field the SDK leaves unwritten reads as zero.
                Marshal.Copy(new byte[size], 0, buffer, size);
                // The wait time is fixed at 5000 in the SDK's unit; on failure the caller's object
                // is left as it was.
                if (!H264_DVR_GetDevConfig(lLoginID, (uint)dwCommand, nChannelNO, buffer, (uint)size, out uint returned, 5000))
                    return false;
                // PtrToStructure creates a new boxed struct, and ref replaces the caller's object
                // with it; the caller unboxes it to read the values.
                lpOutBuffer = Marshal.PtrToStructure(buffer, lpOutBuffer.GetType());
                return true;
            }
            finally
            {
                // The buffer is freed on both returns and when a marshalling call throws.
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static bool SetDevConfig(long lLoginID, SDK_CONFIG_TYPE dwCommand, int nChannelNO, object lpInBuffer)
        {
            // Sized from the runtime type of lpInBuffer, as in GetDevConfig.
            int size = Marshal.SizeOf(lpInBuffer);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Mono's marshalling leaves the bytes after a char array's first NUL as they were.
                Marshal.Copy(new byte[size], 0, buffer, size);
                // fDeleteOld is false since the buffer holds no earlier structure whose contents
                // would need freeing.
                Marshal.StructureToPtr(lpInBuffer, buffer, false);
                // lpInBuffer is only read, so the caller's object is never changed.
                return H264_DVR_SetDevConfig(lLoginID, (uint)dwCommand, nChannelNO, buffer, (uint)size, 5000);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        //------------------------------------------------
        //回调函数申明

        public delegate void fDisConnect(long lLoginID, IntPtr pchDVRIP, long nDVRPort, long dwUser);
        /// <summary>
        /// Registered through H264_DVR_SetDVRMessCallBack; pBuf holds dwBufLen bytes of the
        /// message.
        /// </summary>
        public delegate bool fMessCallBack(long lLoginID, IntPtr pBuf, UInt64 dwBufLen, long dwUser, Int32 nType);
        /// <summary>
        /// Used for real-play and playback data; pBuffer holds dwBufSize bytes of type dwDataType.
        /// </summary>
        public delegate int fRealDataCallBack(long lRealHandle, long dwDataType, IntPtr pBuffer, long dwBufSize, long dwUser);
        /// <summary>
        /// Given to H264_DVR_PlayBackByName to report its progress.
        /// </summary>
        public delegate void fDownLoadPosCallBack(long lPlayHandle, long lTotalSize, long lDownLoadSize, long dwUser);
        /// <summary>
        /// Given to H264_DVR_StartVoiceCom_MR; pDataBuf holds dwBufSize bytes.
        /// </summary>
        public delegate void pfAudioDataCallBack(long lVoiceHandle, IntPtr pDataBuf, long dwBufSize, byte byAudioFlag, long dwUser);
    }
}
