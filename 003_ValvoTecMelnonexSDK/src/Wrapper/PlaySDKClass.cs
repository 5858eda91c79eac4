/*
 * Gives callers the dhplay player entry points and a few typed helpers over them. A port number is
 * the unit of state: GetFreePort hands one out, and the helpers map onto its life, from
 * SetStreamOpenMode and PlayControl with OpenStream, through Start and InputData, to Stop,
 * CloseStream and ReleasePort. The PlayControl overloads are picked by argument shape. Each runs
 * only the commands that fit its arguments and returns false for any other command without calling
 * the library.
 */
using NetSDKCS;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.Model.Settings;
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Wrapper
{
    /// <summary>
    /// Static Platform Invoke bindings to dhplay.dll. Almost every call takes a port number from
    /// GetFreePort, and the port stays in use until PlayControl(ReleasePort) releases it.
    /// </summary>
    public class PlaySDKClass
    {
        /// <summary>
        /// Native library name; DllImport probing adds the platform's file extension.
        /// </summary>
        private const string LIBRARYPLAY = "dhplay";

        /// <summary>
        /// Callback signatures the player calls from native code. Any delegate registered with a
        /// Set...CallBack call or PLAY_RigisterDrawFunEx must stay referenced by the caller while
        /// the port can call it, or the garbage collector may reclaim it.
        /// </summary>
        public delegate void fDrawCBFunEx(int nPort, int nReginNum, IntPtr hDc, int nUser);
        public delegate void CbFishEyeInfoFun(int nPort, byte byCorrectMode, ushort wRadius, ushort wCircleX, ushort wCircleY,
            uint widthRatio, uint heightRatio, byte gain, byte denoiseLevel, byte installStyle, int pUserData);
        public delegate void FileEndCBFun(int nPort, int nUser);
        public delegate void DisplayCBFun(int nPort, string pBuf, int nSize, int nWidth, int nHeight, int nStamp, int nType, int nReserved);
        public delegate void fAVIConvertCallback(int nPort, int lMediaChangeType, IntPtr pUserData, ref int pIsNewFile, IntPtr sNewFileName);

        /// <summary>
        /// plPort is passed by ref, so if the library leaves it unwritten the caller sees the value
        /// set before the call.
        /// </summary>
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_GetFreePort(ref int plPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_ReleasePort(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetStreamOpenMode(int nPort, uint nMode);
        /// <summary>
        /// PLAY_OpenStream and PLAY_InputData take raw pointers plus byte counts; the memory must
        /// hold at least that many bytes while the call runs.
        /// </summary>
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_OpenStream(int nPort, IntPtr pFileHeadBuf, uint nSize, uint nBufPoolSize);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_CloseStream(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_InputData(int nPort, IntPtr pBuf, uint nSize);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_Play(int nPort, IntPtr hWnd);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_Stop(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_Pause(int nPort, uint nPause);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_OpenFile(int nPort, string sFileName);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_CloseFile(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_GetColor(int nPort, uint nRegionNum, ref int pBrightness, ref int pContrast, ref int pSaturation, ref int pHue);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetColor(int nPort, uint nRegionNum, int nBrightness, int nContrast, int nSaturation, int nHue);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetDisplayRegion(int nPort, uint nRegionNum, ref NET_RECT pSrcRect, IntPtr hDestWnd, bool bEnable);
        [DllImport(LIBRARYPLAY)] public static extern uint PLAY_GetLastError(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern uint PLAY_GetLastErrorEx();
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_GetPictureSize(int nPort, ref int pWidth, ref int pHeight);
        [DllImport(LIBRARYPLAY)] public static extern uint PLAY_GetPlayedTime(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetPlayPos(int nPort, float fRelativePos);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetPlaySpeed(int nPort, float fCoff);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetPlayDirection(int nPort, uint emDirection);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_OneByOne(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_OneByOneBack(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_QueryInfo(int nPort, int cmdType, IntPtr buf, int buflen, ref int returnlen);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_CatchPic(int nPort, string sFileName);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_CatchPicEx(int nPort, string sFileName, int ePicfomat);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_PlaySound(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_StopSound();
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetVolume(int nPort, uint nVolume);
        [DllImport(LIBRARYPLAY)] public static extern ushort PLAY_GetVolume(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetCacheMode(int nPort, CACHE_MODE nMode);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetEngine(int nPort, DecodeType decodeType, RenderType renderType);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_RenderPrivateData(int nPort, bool bTrue, uint nReserve);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetIvsEnable(int nPort, IVSDRAWER_TYPE nIvsType, bool bEnable);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_RigisterDrawFunEx(int nPort, int nReginNum, fDrawCBFunEx DrawFunEx, int nUser);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetDisplayCallBack(int nPort, DisplayCBFun DisplayCBFun, int pUserData);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetFileEndCallBack(int nPort, FileEndCBFun pFileEndCBFun, int pUserData);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetFishEyeInfoCallBack(int nPort, CbFishEyeInfoFun pFishEyeInfoFun, int pUserData);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_StartFisheye(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_StopFisheye(int nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_OptFisheyeParams(int nPort, FISHEYE_OPERATETYPE operatetype, ref FISHEYE_OPTPARAM pOptParam);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_FisheyeEptzUpdate(int nPort, ref FISHEYE_EPTZPARAM pEptzParam, bool bSecondRegion);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_StopAVIConvert(int nPort);
        /// <summary>
        /// PLAY_OpenPlayGroup returns a group handle that every group call takes until
        /// PLAY_ClosePlayGroup. Ports join and leave the group through PLAY_AddToPlayGroup and
        /// PLAY_DelFromPlayGroup.
        /// </summary>
        [DllImport(LIBRARYPLAY)] public static extern IntPtr PLAY_OpenPlayGroup();
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_AddToPlayGroup(IntPtr hPlayGroup, long nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_DelFromPlayGroup(IntPtr hPlayGroup, long nPort);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_PausePlayGroup(IntPtr hPlayGroup, bool bPause);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_StepPlayGroup(IntPtr hPlayGroup);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetPlayGroupSpeed(IntPtr hPlayGroup, float fSpeed);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetPlayGroupDirection(IntPtr hPlayGroup, int nDirection);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_ClosePlayGroup(IntPtr hPlayGroup);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetPrintLogLevel(LOG_LEVEL logLevel);
        [DllImport(LIBRARYPLAY)] public static extern bool PLAY_SetTranslateString(byte[] pString);

        public static bool GetFreePort(out int port)
        {
            // Preset to -1, so a call that does not write the port leaves -1 rather than 0, which
            // looks like a usable port number.
            port = -1;
            return PLAY_GetFreePort(ref port);
        }

        /// <summary>
        /// The cast passes the enum's underlying number as is: STREAME_FILE as 0 and
        /// STREAME_REALTIME as 1.
        /// </summary>
        public static bool SetStreamOpenMode(int port, PLAY_MODE mode) => PLAY_SetStreamOpenMode(port, (uint)mode);

        public static bool SetDisplayRegion(int port, uint regionNum, ref NET_RECT rect, IntPtr hDestWnd, bool enable) => PLAY_SetDisplayRegion(port, regionNum, ref rect, hDestWnd, enable);

        /// <summary>Runs a port command that takes nothing but the port: Stop, CloseStream or ReleasePort.</summary>
        public static bool PlayControl(PLAY_COMMAND command, int port)
        {
            // Start, InputData, OpenStream, GetColor and SetColor need more than a port. Here they
            // fall to default and return false without calling the library; their own overloads
            // take the extra arguments.
            switch (command)
            {
                case PLAY_COMMAND.Stop:
                    return PLAY_Stop(port);
                case PLAY_COMMAND.CloseStream:
                    return PLAY_CloseStream(port);
                case PLAY_COMMAND.ReleasePort:
                    return PLAY_ReleasePort(port);
                default:
                    return false;
            }
        }

        /// <summary>Start: plays the port into the window hWnd.</summary>
        public static bool PlayControl(PLAY_COMMAND command, int port, IntPtr hWnd)
        {
            // && short-circuits, so any command other than Start returns false and PLAY_Play is
            // never reached.
            return command == PLAY_COMMAND.Start && PLAY_Play(port, hWnd);
        }

        /// <summary>InputData: feeds size bytes at buffer to the port's stream.</summary>
        public static bool PlayControl(PLAY_COMMAND command, int port, IntPtr buffer, uint size)
        {
            return command == PLAY_COMMAND.InputData && PLAY_InputData(port, buffer, size);
        }

        /// <summary>OpenStream: opens the port's stream with a file head and a buffer pool size.</summary>
        public static bool PlayControl(PLAY_COMMAND command, int port, IntPtr fileHead, uint headSize, uint bufferPoolSize)
        {
            // The same guard applies here: any command other than OpenStream returns false, and
            // bufferPoolSize is passed on unchanged.
            return command == PLAY_COMMAND.OpenStream && PLAY_OpenStream(port, fileHead, headSize, bufferPoolSize);
        }

        /// <summary>GetColor or SetColor: the picture colours of a region of the port.</summary>
        public static bool PlayControl(PLAY_COMMAND command, int port, uint regionNum, ref COLOR_STRUCT color)
        {
            // One overload covers both directions through the ref struct: GetColor writes the four
            // values into the caller's COLOR_STRUCT, and SetColor sends them.
            switch (command)
            {
                case PLAY_COMMAND.GetColor:
                    // Passing ref to fields of a ref parameter gives the native call addresses
                    // inside the caller's own struct, so no copy-back step is needed.
                    return PLAY_GetColor(port, regionNum, ref color.pBrightness, ref color.pContrast, ref color.pSaturation, ref color.pHue);
                case PLAY_COMMAND.SetColor:
                    return PLAY_SetColor(port, regionNum, color.pBrightness, color.pContrast, color.pSaturation, color.pHue);
                default:
                    return false;
            }
        }
    }
}
