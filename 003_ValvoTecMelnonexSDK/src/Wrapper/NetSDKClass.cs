/*
 * Gives the adapter raw dhnetsdk entry points plus a few managed helpers that build parameter
 * structs and move data through unmanaged memory. A login call returns the handle that nearly
 * every later call takes first, and file and frame finds return their own handles, which the
 * next-record and close calls consume. GetNewDevConfig works in two stages: the device writes raw
 * configuration into a 1 MiB buffer, then CLIENT_ParseData turns that text into the caller's
 * structs. The helpers allocate their HGlobal blocks themselves and free them in finally blocks,
 * whatever the native result.
 */
using NetSDKCS;
using ValvoTec.MelnonexSDK.Structs;
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Wrapper
{
    /// <summary>
    /// Static Platform Invoke bindings to dhnetsdk.dll that NetSDKCS does not offer, and the few
    /// helpers the adapter calls around them. Every call takes the login handle of a device, the
    /// same handle NETClient uses.
    /// </summary>
    public class NetSDKClass
    {
        /// <summary>
        /// Library name without an extension; DllImport probing adds the platform's file extension,
        /// such as .dll on Windows.
        /// </summary>
        private const string LIBRARYNETSDK = "dhnetsdk";
        /// <summary>
        /// Raw reply buffer for GetNewDevConfig: 1024 * 1024 = 1,048,576 bytes. A device
        /// configuration must fit in it to be read through that helper.
        /// </summary>
        private const int ConfigBufferSize = 1024 * 1024;

        /// <summary>
        /// Progress callback for CLIENT_StartUpgradeEx: nTotalSize and nSendSize give the progress,
        /// so 512 sent of 2048 is 25 percent. A delegate handed to native code must stay referenced
        /// by the caller for as long as it may be called, or the garbage collector can reclaim it.
        /// </summary>
        public delegate void fUpgradeCallBack(IntPtr lLoginID, IntPtr lUpgradechannel, int nTotalSize, int nSendSize, long dwUser);

        /// <summary>
        /// cbDisConnect follows the same rule as fUpgradeCallBack: keep the delegate referenced
        /// while the library may call it. lpInitParam is a raw pointer, so IntPtr.Zero sends no
        /// init parameters.
        /// </summary>
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_InitEx(fDisConnect cbDisConnect, IntPtr dwUser, IntPtr lpInitParam);
        [DllImport(LIBRARYNETSDK)] public static extern int CLIENT_GetLastError();
        [DllImport(LIBRARYNETSDK)] public static extern int CLIENT_GetSDKVersion();
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_LogOpen(ref LOG_SET_PRINT_INFO pstLogPrintInfo);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_LogClose();
        [DllImport(LIBRARYNETSDK)] public static extern IntPtr CLIENT_LoginWithHighLevelSecurity(ref NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY pstInParam, ref NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY pstOutParam);
        /// <summary>
        /// No CharSet is given, so the strings are marshalled as ANSI, the DllImport default.
        /// Characters outside the system code page in a user name or password may not arrive
        /// intact. The native call fills lpDeviceInfo and error through ref.
        /// </summary>
        [DllImport(LIBRARYNETSDK)] public static extern IntPtr CLIENT_LoginEx2(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword, EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex lpDeviceInfo, ref int error);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_QueryDeviceTime(IntPtr lLoginID, out NET_TIME pDeviceTime, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_SetupDeviceTime(IntPtr lLoginID, ref NET_TIME pDeviceTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_QueryChannelName(IntPtr lLoginID, IntPtr pChannelName, int maxlen, ref int nChannelCount, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_SetupChannelName(IntPtr lLoginID, IntPtr pbuf, int nbuflen);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_GetDevConfig(IntPtr lLoginID, uint dwCommand, int lChannel, IntPtr lpOutBuffer, uint dwOutBufferSize, ref uint lpBytesReturned, int waittime);
        /// <summary>
        /// Reads a configuration named by a string command as raw text into szOutBuffer;
        /// GetNewDevConfig below hands that text to CLIENT_ParseData to get structs.
        /// </summary>
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_GetNewDevConfig(IntPtr lLoginID, string szCommand, int nChannelID, IntPtr szOutBuffer, uint dwOutBufferSize, out int error, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_SetNewDevConfig(IntPtr lLoginID, string szCommand, int nChannelID, IntPtr szInBuffer, uint dwInBufferSize, ref uint error, ref uint restart, int waittime);
        /// <summary>
        /// Turns the raw text in szInBuffer into structs at lpOutBuffer, whose capacity is
        /// dwOutBufferSize. The helper sizes that capacity as one struct's size times the number of
        /// structs.
        /// </summary>
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_ParseData(string szCommand, IntPtr szInBuffer, IntPtr lpOutBuffer, uint dwOutBufferSize, IntPtr pReserved);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_PacketData(string szCommand, IntPtr lpInBuffer, uint dwInBufferSize, IntPtr szOutBuffer, uint dwOutBufferSize);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_TransmitInfoForWeb(IntPtr lLoginID, IntPtr szInBuffer, uint dwInBufferSize, IntPtr szOutBuffer, uint dwOutBufferSize, IntPtr pExtData, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_GetDevCaps(IntPtr lLoginID, int nType, IntPtr pInBuf, IntPtr pOutBuf, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_QueryDevState(IntPtr lLoginID, int nType, IntPtr pBuf, int nBufLen, ref int pRetLen, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_QueryRecordStatus(IntPtr lLoginID, int nChannelId, int nRecordFileType, NET_TIME tmMonth, IntPtr pchCardid, ref NET_RECORD_STATUS pRecordStatus, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_ControlDeviceEx(IntPtr lLoginID, EM_CtrlType emType, IntPtr pInBuf, IntPtr pOutBuf, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_OperateUserInfoNew(IntPtr lLoginID, int nOperateType, IntPtr opParam, IntPtr subParam, IntPtr pRetParam, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_QueryUserInfoNew(IntPtr lLoginID, IntPtr info, IntPtr pReserved, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_MatrixGetCameras(IntPtr lLoginID, IntPtr pInParam, IntPtr pOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_MatrixSetCameras(IntPtr lLoginID, IntPtr pInParam, IntPtr pOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern long CLIENT_GetStatiscFlux(IntPtr lLoginID, IntPtr lPlayHandle);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_FastPlayBack(IntPtr lPlayHandle);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_SlowPlayBack(IntPtr lPlayHandle);
        /// <summary>
        /// Finds follow one pattern: CLIENT_FindFileEx opens a find handle, CLIENT_FindNextFileEx
        /// reads records from it and returns their count, and CLIENT_FindCloseEx is the matching
        /// close for that handle.
        /// </summary>
        [DllImport(LIBRARYNETSDK)] public static extern IntPtr CLIENT_FindFileEx(IntPtr lLoginID, EM_FILE_QUERY_TYPE emType, IntPtr pQueryCondition, IntPtr reserved, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern int CLIENT_FindNextFileEx(IntPtr lFindHandle, int nFilecount, IntPtr pMediaFileInfo, int maxlen, IntPtr reserved, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_FindCloseEx(IntPtr lFindHandle);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_GetTotalFileCount(IntPtr lFindHandle, out int pTotalCount, IntPtr reserved, int waittime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_FindFrameInfo(IntPtr lLoginID, ref NET_IN_FIND_FRAMEINFO_PRAM pInParam, ref NET_OUT_FIND_FRAMEINFO_PRAM pOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_FindNextFrameInfo(IntPtr lFindHandle, ref NET_IN_FINDNEXT_FRAMEINFO_PRAM pInParam, ref NET_OUT_FINDNEXT_FRAMEINFO_PRAM pOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_FindFrameInfoClose(IntPtr lFindHandle);
        /// <summary>
        /// CLIENT_StopDownloadMediaFile takes the handle returned here. cbDownLoadPos must stay
        /// referenced by the caller for as long as the download may report progress.
        /// </summary>
        [DllImport(LIBRARYNETSDK)] public static extern IntPtr CLIENT_DownloadMediaFile(IntPtr lLoginID, EM_FILE_QUERY_TYPE emType, IntPtr lpMediaFileInfo, IntPtr sSavedFileName, fDownLoadPosCallBack cbDownLoadPos, IntPtr dwUserData, IntPtr reserved);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_StopDownloadMediaFile(IntPtr lFileHandle);
        [DllImport(LIBRARYNETSDK)] public static extern IntPtr CLIENT_DownloadByRecordFile(IntPtr lLoginID, IntPtr lpRecordFile, string sSavedFileName, fDownLoadPosCallBack cbDownLoadPos, IntPtr dwUserData);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_CheckCloudUpgrader(IntPtr lLoginID, ref NET_IN_CHECK_CLOUD_UPGRADER pInParam, ref NET_OUT_CHECK_CLOUD_UPGRADER pOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_SetDeviceSearchParam(IntPtr pstParam);
        /// <summary>
        /// nint is the pointer-sized integer, the same width as IntPtr, so the upgrade handle keeps
        /// its full native width. CLIENT_SendUpgrade and CLIENT_StopUpgrade take it back.
        /// </summary>
        [DllImport(LIBRARYNETSDK)] public static extern nint CLIENT_StartUpgradeEx(IntPtr lLoginID, EM_UPGRADE_TYPE emType, string pchFileName, fUpgradeCallBack cbUpgrade, IntPtr dwUser);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_SendUpgrade(nint lUpgradeID);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_StopUpgrade(nint lUpgradeID);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_OperateFaceRecognitionGroup(IntPtr lLoginID, ref NET_IN_OPERATE_FACERECONGNITION_GROUP pstInParam, ref NET_OUT_OPERATE_FACERECONGNITION_GROUP pstOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_FindGroupInfo(IntPtr lLoginID, ref NET_IN_FIND_GROUP_INFO pstInParam, ref NET_OUT_FIND_GROUP_INFO pstOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_StartFindFaceRecognition(IntPtr lLoginID, ref NET_IN_STARTFIND_FACERECONGNITION pstInParam, ref NET_OUT_STARTFIND_FACERECONGNITION pstOutParam, int nWaitTime);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_StopFindFaceInfo(IntPtr lLoginID);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_CapturePictureEx(IntPtr hPlayHandle, string pchPicFileName, int eFormat);
        [DllImport(LIBRARYNETSDK)] public static extern bool CLIENT_QueryDeviceLog(IntPtr lLoginID, ref QUERY_DEVICE_LOG_PARAM pQueryParam, IntPtr pLogBuffer, int nLogBufferSize, ref int recLogNum, int waittime);

        /// <summary>Initializes the SDK without the data protection prompt.</summary>
        public static bool InitNNOGDPRE(fDisConnect cbDisConnect, IntPtr dwUser, NETSDK_INIT_PARAM? stuInitParam)
        {
            return CLIENT_InitEx(cbDisConnect, dwUser, IntPtr.Zero);
        }

        /// <summary>Logs in to ip:port; pCapParam is the register id when emSpecCap is a server connection.</summary>
        public static IntPtr Login(string ip, ushort port, string userName, string password, EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex deviceInfo, ref int error)
        {
            return CLIENT_LoginEx2(ip, port, userName, password, emSpecCap, pCapParam, ref deviceInfo, ref error);
        }

        /// <summary>Logs in like Login, through the high level security exchange.</summary>
        public static IntPtr LoginWithHighLevelSecurity(string ip, ushort port, string userName, string password, EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex deviceInfo, ref int error)
        {
            // Marshal.SizeOf measures the native layout, not the managed object, so dwSize on both
            // structs states the byte count the native side receives.
            var inParam = new NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY)),
                szIP = ip,
                nPort = port,
                szUserName = userName,
                szPassword = password,
                emSpecCap = emSpecCap,
                pCapParam = pCapParam
            };
            var outParam = new NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY { dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY)) };
            IntPtr loginId = CLIENT_LoginWithHighLevelSecurity(ref inParam, ref outParam);
            // These are copied whatever the call returned, so after a failure deviceInfo and error
            // hold whatever outParam held at that point.
            deviceInfo = outParam.stuDeviceInfo;
            error = outParam.nError;
            return loginId;
        }

        public static bool StartFindFaceRecognition(IntPtr lLoginID, ref NET_IN_STARTFIND_FACERECONGNITION pstInParam, ref NET_OUT_STARTFIND_FACERECONGNITION pstOutParam, int nWaitTime)
        {
            return CLIENT_StartFindFaceRecognition(lLoginID, ref pstInParam, ref pstOutParam, nWaitTime);
        }

        public static bool SetupDeviceTime(IntPtr lLoginID, DateTime dateTime)
        {
            // This method does not look at DateTime.Kind. Any shift to the device's time zone is
            // left to the caller or to FromDateTime.
            NET_TIME time = NET_TIME.FromDateTime(dateTime);
            return CLIENT_SetupDeviceTime(lLoginID, ref time);
        }

        /// <summary>Reads configuration strCommand of one channel and parses it into an instance of typeName.</summary>
        public static bool GetNewDevConfig(IntPtr lLoginID, int nChannelID, string strCommand, ref object obj, Type typeName, int waittime)
        {
            // Wraps obj in a one-element array so the array overload does all the marshalling; obj
            // is replaced only when that overload returns true.
            object[] objs = { obj };
            if (!GetNewDevConfig(lLoginID, nChannelID, strCommand, ref objs, typeName, waittime))
            {
                return false;
            }
            obj = objs[0];
            return true;
        }

        /// <summary>Reads configuration strCommand and parses it into objs, one instance of typeName each.</summary>
        public static bool GetNewDevConfig(IntPtr lLoginID, int nChannelID, string strCommand, ref object[] objs, Type typeName, int waittime)
        {
            // Native size of one typeName struct. A type with no marshallable layout makes SizeOf
            // throw before any memory is allocated.
            int size = Marshal.SizeOf(typeName);
            IntPtr buffer = Marshal.AllocHGlobal(ConfigBufferSize);
            // The structs lie back to back: three structs of 200 bytes sit at offsets 0, 200 and
            // 400 in a 600-byte block.
            IntPtr result = Marshal.AllocHGlobal(size * objs.Length);
            try
            {
                for (int i = 0; i < objs.Length; i++)
                {
                    // Each caller value is copied in first, so fields set beforehand, such as a
                    // size field, reach CLIENT_ParseData. fDeleteOld is false because the fresh
                    // block holds nothing to free.
                    Marshal.StructureToPtr(objs[i], IntPtr.Add(result, i * size), false);
                }
                // The native error code goes to a discard, so the caller learns only false.
                // Because of ||, a failed read stops here and parsing never runs.
                if (!CLIENT_GetNewDevConfig(lLoginID, strCommand, nChannelID, buffer, ConfigBufferSize, out int _, waittime)
                    || !CLIENT_ParseData(strCommand, buffer, result, (uint)(size * objs.Length), IntPtr.Zero))
                {
                    return false;
                }
                for (int i = 0; i < objs.Length; i++)
                {
                    // Structs are read back only after both calls succeed, so on failure objs
                    // keeps the caller's own values.
                    objs[i] = Marshal.PtrToStructure(IntPtr.Add(result, i * size), typeName);
                }
                return true;
            }
            finally
            {
                // Runs on every exit path, including the early return and any exception thrown
                // while marshalling.
                Marshal.FreeHGlobal(result);
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>Reads the next file of a find into info; false when there is none.</summary>
        public static bool FindNextFile<T>(IntPtr lFindHandle, int nFilecount, ref T info, IntPtr reserved, int waittime) where T : struct
        {
            // The buffer holds exactly one T, sized by its native layout.
            int size = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // info goes in first so fields the caller set, such as a size field, reach the
                // native call.
                Marshal.StructureToPtr(info, buffer, false);
                // Asks for one record, matching the one-struct buffer. A result of zero or below,
                // meaning no record or an error, returns false and leaves info as it was.
                if (CLIENT_FindNextFileEx(lFindHandle, 1, buffer, size, reserved, waittime) <= 0)
                {
                    return false;
                }
                info = Marshal.PtrToStructure<T>(buffer);
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
