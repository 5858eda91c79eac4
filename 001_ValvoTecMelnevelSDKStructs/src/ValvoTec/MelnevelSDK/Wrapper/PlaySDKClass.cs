/*
 * Declares the managed side of the H264Play.dll playback library: numeric codes for its options,
 * flags and errors, static P/Invoke entry points, and the delegate types that native code calls
 * back through. A caller first obtains a port number from H264_PLAY_GetPort, then passes that port
 * to the open, play, stream-input, query and callback-registration functions, and afterwards
 * releases it with H264_PLAY_FreePort. The class holds no state of its own, so the port number is
 * what links the calls together. Error codes read from H264_PLAY_GetLastError share their
 * numbering with the table in PlaySDKErrorClass, which turns them into text.
 */
using ValvoTec.MelnevelSDK.Structs;
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Wrapper
{
    /// <summary>
    /// Holds only constants, static methods and nested delegate types. Every DllImport binds to
    /// H264Play.dll under the EntryPoint shown. That entry point matches the managed name except
    /// for the two private ...Native helpers, which bind to H264_PLAY_Play and H264_PLAY_GetPort.
    /// </summary>
    public class PlaySDKClass
    {
        /// <summary>
        /// Port numbering limits: TALK_PORT is 499, one below FUNC_MAX_PORT, and TALK_PCM_PORT is
        /// equal to FUNC_MAX_PORT at 500.
        /// </summary>
        public const int FUNC_MAX_PORT = 500;
        public const int TALK_PORT = 499;
        public const int TALK_PCM_PORT = 500;
        public const int MIN_WAVE_COEF = 100;
        public const int MAX_WAVE_COEF = 100;
        //------------------------------------------------
        // 定时器类型

        public const int TIMER_1 = 1;      //传统c语言定时器
        /// <summary>
        /// Timer type codes, matching the nTimerType argument of H264_PLAY_SetTimerType and the
        /// value H264_PLAY_GetTimerType writes back through its ref parameter.
        /// </summary>
        public const int TIMER_2 = 2;      //使用MMTimer多媒体定时器
        //------------------------------------------------
        // 获得缓冲编号

        public const int BUF_VIDEO_SRC = 1;   //视频源
        /// <summary>
        /// Buffer selector codes 1 to 4, matching the nBufType argument of H264_PLAY_ResetBuffer
        /// and H264_PLAY_GetBufferValue.
        /// </summary>
        public const int BUF_AUDIO_SRC = 2;   //音频源
        public const int BUF_VIDEO_RENDER = 3;   //视频渲染
        public const int BUF_AUDIO_RENDER = 4;   //音频渲染
        //------------------------------------------------
        // 错误类型

        public const int H264_PLAY_NOERROR = 0;   //没有错误
        /// <summary>
        /// H264_PLAY_GetLastError reports these codes for a port, where 0 means success. Codes 0 to
        /// 23 carry the same numbers as keys in PlaySDKErrorClass.ErrorCodeMap, so the int from
        /// GetLastError can be passed straight to PlaySDKErrorClass.GetErrorMessage for text.
        /// </summary>
        public const int H264_PLAY_PARA_OVER = 1;   //输入参数非法
        public const int H264_PLAY_ORDER_ERROR = 2;   //调用顺序不对
        public const int H264_PLAY_TIMER_ERROR = 3;   //多媒体时钟设备启动失败
        public const int H264_PLAY_DEC_VIDEO_ERROR = 4;   //视频解码失败
        public const int H264_PLAY_DEC_AUDIO_ERROR = 5;   //音频解码失败
        public const int H264_PLAY_ALLOC_MEMORY_ERROR = 6;   //分配内存失败
        public const int H264_PLAY_OPEN_FILE_ERROR = 7;   //文件操作失败
        public const int H264_PLAY_CREATE_OBJ_ERROR = 8;   //创建线程或事件失败
        public const int H264_PLAY_CREATE_DDRAW_ERROR = 9;   //创建DIRECTDRAW对象失败
        public const int H264_PLAY_CREATE_OFFSCREEN_ERROR = 10;   //创建DIRECTDRAW OFFSCREEN失败
        public const int H264_PLAY_BUF_OVER = 11;   //缓冲区满,输入流失败（这种情况极少可能出现，主要是由于输入的码流有错误造成的）
        public const int H264_PLAY_CREATE_SOUND_ERROR = 12;   //创建音频设备失败
        public const int H264_PLAY_SET_VOLUME_ERROR = 13;   //设置音量失败
        public const int H264_PLAY_SUPPORT_FILE_ONLY = 14;   //只支持文件回放的功能
        public const int H264_PLAY_SUPPORT_STREAM_ONLY = 15;   //只支持流播放的功能
        public const int H264_PLAY_SYS_NOT_SUPPORT = 16;   //系统不支持，解码器只能工作在Pentium 3以上
        public const int H264_PLAY_FILEHEADER_UNKNOWN = 17;   //没有文件头
        public const int H264_PLAY_VERSION_INCORRECT = 18;   //解码器和编码器版本不对应
        public const int H264_PLAY_INIT_DECODER_ERROR = 19;   //初始化解码库失败
        public const int H264_PLAY_CHECK_FILE_ERROR = 20;   //文件太短或码流无法识别
        public const int H264_PLAY_INIT_TIMER_ERROR = 21;   //初始化多媒体时钟失败
        public const int H264_PLAY_BLT_ERROR = 22;   //位拷贝失败
        public const int H264_PLAY_UPDATE_ERROR = 23;   //显示停止后可能会出现的错误
        //------------------------------------------------
        //显示窗口个数

        public const int MAX_DISPLAY_WND = 4;
        /// <summary>
        /// The DISPLAY_ values are separate bits, 0x1 and 0x2, so each can be tested on its own
        /// with a bitwise AND.
        /// </summary>
        public const int DISPLAY_NORMAL = 0x00000001;   //正常分辨率显示
        public const int DISPLAY_QUARTER = 0x00000002;   //1/4解码
        //------------------------------------------------
        // 显示帧数

        public const int MAX_DIS_FRAMES = 50;
        /// <summary>
        /// Bounds on the displayed frame count: any value from 6 to 50 inclusive lies inside the
        /// range these two constants define.
        /// </summary>
        public const int MIN_DIS_FRAMES = 6;
        //------------------------------------------------
        // 移动参考量

        public const int BY_FRAMENUM = 0x00000001;   //按帧号移动
        /// <summary>
        /// Position reference kinds: 1 measures by frame number and 2 by time. Like the display
        /// flags, they are distinct single bits.
        /// </summary>
        public const int BY_FRAMETIME = 0x00000002;   //按时间移动
        //------------------------------------------------
        // 数据缓冲区大小

        public const int SOURCE_BUF_MAX = 1024000 * 100;
        /// <summary>
        /// Both constants are evaluated at compile time: SOURCE_BUF_MAX is 1024000 * 100 =
        /// 102,400,000 and SOURCE_BUF_MIN is 1024 * 50 = 51,200. Both fit in int, so neither
        /// constant expression overflows.
        /// </summary>
        public const int SOURCE_BUF_MIN = 1024 * 50;
        //-------------------------------------------------
        //显示模式

        public const int STREAME_REALTIME = 0;
        /// <summary>
        /// Stream open mode values, 0 for real-time and 1 for file, matching the nMode argument of
        /// H264_PLAY_SetStreamOpenMode. H264_PLAY_GetStreamOpenMode returns the mode as a long.
        /// </summary>
        public const int STREAME_FILE = 1;
        //--------------------------------------------------
        //声音类型

        public const int T_AUDIO16 = 101;
        /// <summary>
        /// The audio type codes are 100 and 101 and sit apart from the other code groups here, so
        /// they cannot be confused with the 1 to 23 error codes.
        /// </summary>
        public const int T_AUDIO8 = 100;
        //--------------------------------------------------
        //解码类型

        public const int T_UYVY = 1;
        /// <summary>
        /// The decode format codes are 1, 3 and 7, which are not contiguous. Any loop or range
        /// check over them must list the three values rather than iterate from 1 to 7.
        /// </summary>
        public const int T_YV12 = 3;
        public const int T_RGB32 = 7;
        //--------------------------------------------------
        //系统能力级和机器类型

        public const int SUPPORT_DDRAW = 0x00000001;   //支持DIRECTDRAW
        /// <summary>
        /// H264_PLAY_GetCaps returns these capability bits. Each SUPPORT_ constant is a distinct
        /// power of two from 0x1 to 0x100, so a result is tested with a bitwise AND. For example,
        /// caps 0x181 has SUPPORT_DDRAW (0x1), SUPPORT_SSE (0x80) and SUPPORT_MMX (0x100) set,
        /// while caps &amp; SUPPORT_BLT gives 0.
        /// </summary>
        public const int SUPPORT_BLT = 0x00000002;   //支持BLT
        public const int SUPPORT_BLTFOURCC = 0x00000004;   //支持色彩转换
        public const int SUPPORT_BLTSHRINKX = 0x00000008;   //支持X轴缩小
        public const int SUPPORT_BLTSHRINKY = 0x00000010;   //支持Y轴缩小
        public const int SUPPORT_BLTSTRETCHX = 0x00000020;   //支持X轴放大
        public const int SUPPORT_BLTSTRETCHY = 0x00000040;   //支持Y轴放大
        public const int SUPPORT_SSE = 0x00000080;   //支持SSE指令，Pentium3以上支持SSE指令
        public const int SUPPORT_MMX = 0x00000100;   //支持MMX指令，MMX指令Pentium系列就支持
        //-------------------------------------------------

        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_OpenFile")] public static extern bool H264_PLAY_OpenFile(long nPort, string sFileName);
        /// <summary>
        /// Most port-based externs declare nPort as a C# long. String arguments use the default
        /// ANSI marshaling of DllImport. A bool return is marshaled as a 4-byte Win32 BOOL, so any
        /// nonzero native result reads as true.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_CloseFile")] public static extern bool H264_PLAY_CloseFile(long nPort);
        /// <summary>
        /// H264_PLAY_Play keeps the long port signature of its siblings but converts the port to
        /// int before the native call. An explicit cast in the default unchecked context keeps the
        /// low 32 bits, so ports from H264_PLAY_GetPort, which start as a native int, pass through
        /// unchanged.
        /// </summary>
        public static bool H264_PLAY_Play(long nPort, IntPtr hWnd) { return H264_PLAY_PlayNative((int)nPort, hWnd); }
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_Play")] private static extern bool H264_PLAY_PlayNative(int nPort, IntPtr hWnd);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_Stop")] public static extern bool H264_PLAY_Stop(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_Pause")] public static extern bool H264_PLAY_Pause(long nPort, int nPause);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_Fast")] public static extern bool H264_PLAY_Fast(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_Slow")] public static extern bool H264_PLAY_Slow(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_NextFrame")] public static extern bool H264_PLAY_NextFrame(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_PrevFrame")] public static extern bool H264_PLAY_PrevFrame(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetPlayPos")] public static extern bool H264_PLAY_SetPlayPos(long nPort, System.Single fRelativePos);
        /// <summary>
        /// H264_PLAY_GetPlayPos returns the position as a float, the same relative unit that
        /// H264_PLAY_SetPlayPos takes in fRelativePos, so a value read here can be written back
        /// there.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetPlayPos")] public static extern float H264_PLAY_GetPlayPos(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetFileEndMsg")] public static extern bool H264_PLAY_SetFileEndMsg(long nPort, IntPtr hWnd, UInt32 nMsg);
        /// <summary>
        /// A delegate passed here becomes a native function pointer that native code can call after
        /// this method returns. The caller must keep a reference to the delegate instance for as
        /// long as the port may invoke it, or the garbage collector can reclaim it. The same rule
        /// holds for every other Set...CallBack method, H264_PLAY_RigisterDrawFun and
        /// H264_PLAY_StartAudioCapture.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetFileEndCallBack")] public static extern bool H264_PLAY_SetFileEndCallBack(long nPort, FileCallBack pProc, long nUser);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetVolume")] public static extern bool H264_PLAY_SetVolume(long nPort, short nVolume);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_StopSound")] public static extern bool H264_PLAY_StopSound();
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_PlaySound")] public static extern bool H264_PLAY_PlaySound(long nPort);
        /// <summary>
        /// H264_PLAY_OpenStream takes the stream header as an unmanaged pointer with its size, and
        /// H264_PLAY_InputData likewise takes an IntPtr and a length. The caller owns that memory
        /// and must keep it valid for the duration of each call.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_OpenStream")] public static extern bool H264_PLAY_OpenStream(long nPort, IntPtr pFileHeadBuf, int nSize, int nBufPoolSize);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_InputData")] public static extern bool H264_PLAY_InputData(long nPort, IntPtr pBuf, int nSize);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_CloseStream")] public static extern bool H264_PLAY_CloseStream(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetCaps")] public static extern long H264_PLAY_GetCaps();
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetFileTime")] public static extern int H264_PLAY_GetFileTime(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetPlayedTime")] public static extern int H264_PLAY_GetPlayedTime(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetPlayedFrames")] public static extern int H264_PLAY_GetPlayedFrames(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_Back")] public static extern bool H264_PLAY_Back(long nPort);
        /// <summary>
        /// Unlike most callback setters, SetDecCallBack takes no nUser value, so a DecodeCallBack
        /// gets no user context from native code. Its handler must reach its own state through the
        /// delegate's target object.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetDecCallBack")] public static extern bool H264_PLAY_SetDecCallBack(long nPort, DecodeCallBack pProc);
        /// <summary>
        /// DisplayCallBack declares every parameter as int, nPort and nUser included, whereas most
        /// other delegates here use long for those two.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetDisplayCallBack")] public static extern bool H264_PLAY_SetDisplayCallBack(long nPort, DisplayCallBack pProc, long nUser);
        //sFileName是完整的文件名，包括路径和文件名，和扩展名，比如c:\\temp\\1.bmp
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_ConvertToBmpFile")] public static extern bool H264_PLAY_ConvertToBmpFile(String pBuf, long nSize, long nWidth, long nHeight, String sFileName, String pDstBuf);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetFileTotalFrames")] public static extern int H264_PLAY_GetFileTotalFrames(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetPlayedTimeEx")] public static extern int H264_PLAY_GetPlayedTimeEx(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetPlayedTimeEx")] public static extern bool H264_PLAY_SetPlayedTimeEx(long nPort, int nTime);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetCurrentFrameNum")] public static extern int H264_PLAY_GetCurrentFrameNum(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetStreamOpenMode")] public static extern bool H264_PLAY_SetStreamOpenMode(long nPort, int nMode);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetSdkVersion")] public static extern int H264_PLAY_GetSdkVersion();
        /// <summary>
        /// Returns the last error code for a port as an int. PlaySDKErrorClass.GetErrorMessage maps
        /// it to text, and any code outside 0 to 24 becomes "Unknown Error".
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetLastError")] public static extern int H264_PLAY_GetLastError(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_RefreshPlay")] public static extern bool H264_PLAY_RefreshPlay(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetOverlayMode")] public static extern bool H264_PLAY_SetOverlayMode(long nPort, bool bOverlay, int colorKey);
        /// <summary>
        /// Width and height come back through ref long parameters. C# requires ref arguments to be
        /// definitely assigned, so both variables must be initialized before the call.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetPictureSize")] public static extern bool H264_PLAY_GetPictureSize(long nPort, ref long pWidth, ref long pHeight);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetPicQuality")] public static extern bool H264_PLAY_SetPicQuality(long nPort, bool bHighQuality);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_PlaySoundShare")] public static extern bool H264_PLAY_PlaySoundShare(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_StopSoundShare")] public static extern bool H264_PLAY_StopSoundShare(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetStreamOpenMode")] public static extern long H264_PLAY_GetStreamOpenMode(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetOverlayMode")] public static extern long H264_PLAY_GetOverlayMode(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetVolume")] public static extern short H264_PLAY_GetVolume(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetPictureQuality")] public static extern bool H264_PLAY_GetPictureQuality(long nPort, ref bool bHighQuality);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetSourceBufferRemain")] public static extern int H264_PLAY_GetSourceBufferRemain(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_ResetSourceBuffer")] public static extern bool H264_PLAY_ResetSourceBuffer(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetSourceBufCallBack")] public static extern bool H264_PLAY_SetSourceBufCallBack(long nPort, int nThreShold, SourceBufCallBack pProc, long nUser);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_ResetSourceBufFlag")] public static extern bool H264_PLAY_ResetSourceBufFlag(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetDisplayBuf")] public static extern bool H264_PLAY_SetDisplayBuf(long nPort, int nNum);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetDisplayBuf")] public static extern int H264_PLAY_GetDisplayBuf(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetFileRefCallBack")] public static extern bool H264_PLAY_SetFileRefCallBack(long nPort, FileCallBack pProc, long nUser);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetCurrentFrameNum")] public static extern bool H264_PLAY_SetCurrentFrameNum(long nPort, int nFrameNum);
        /// <summary>
        /// GetKeyFramePos and GetNextKeyFramePos pass FRAME_POS by reference, so the native side
        /// writes its result into the caller's variable. That variable must be declared and
        /// assigned before the call.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetKeyFramePos")] public static extern bool H264_PLAY_GetKeyFramePos(long nPort, int nValue, int nType, ref FRAME_POS pFramePos);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetNextKeyFramePos")] public static extern bool H264_PLAY_GetNextKeyFramePos(long nPort, int nValue, int nType, ref FRAME_POS pFramePos);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_InitDDrawDevice")] public static extern bool H264_PLAY_InitDDrawDevice();
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_ReleaseDDrawDevice")] public static extern bool H264_PLAY_ReleaseDDrawDevice();
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetDDrawDeviceTotalNums")] public static extern int H264_PLAY_GetDDrawDeviceTotalNums();
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetDisplayType")] public static extern bool H264_PLAY_SetDisplayType(long nPort, long nType);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetDisplayType")] public static extern long H264_PLAY_GetDisplayType(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetDecCBStream")] public static extern bool H264_PLAY_SetDecCBStream(long nPort, int nStream);
        /// <summary>
        /// pSrcRect is passed by ref, so the native side receives a pointer to the caller's RECT.
        /// nRegionNum selects the display region, and H264_PLAY_RefreshPlayEx takes the same region
        /// number.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetDisplayRegion")] public static extern bool H264_PLAY_SetDisplayRegion(long nPort, int nRegionNum, ref RECT pSrcRect, IntPtr hDestWnd, bool bEnable);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_RefreshPlayEx")] public static extern bool H264_PLAY_RefreshPlayEx(long nPort, int nRegionNum);
        /// <summary>
        /// GetRefValue and SetRefValue take ref byte, so a caller passes the first element of an
        /// array, as in ref buf[0]. The native side then sees a pointer into that array for the
        /// call. An empty array cannot be passed this way, because buf[0] throws
        /// IndexOutOfRangeException. GetRefValue also passes pSize by reference.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetRefValue")] public static extern bool H264_PLAY_GetRefValue(long nPort, ref byte pBuffer, ref int pSize);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetRefValue")] public static extern bool H264_PLAY_SetRefValue(long nPort, ref byte pBuffer, int nSize);
        /// <summary>
        /// pBuf is a byte[] marshaled as a pointer to its first element for the duration of the
        /// call. nSize is passed separately and is not checked against pBuf.Length here.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_InputVideoData")] public static extern bool H264_PLAY_InputVideoData(long nPort, byte[] pBuf, int nSize);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_RigisterDrawFun")] public static extern bool H264_PLAY_RigisterDrawFun(long nPort, DrawCallBack pProc, long nUser);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetTimerType")] public static extern bool H264_PLAY_SetTimerType(long nPort, int nTimerType);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetTimerType")] public static extern bool H264_PLAY_GetTimerType(long nPort, ref int pTimerType);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_ResetBuffer")] public static extern bool H264_PLAY_ResetBuffer(long nPort, int nBufType);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetBufferValue")] public static extern int H264_PLAY_GetBufferValue(long nPort, int nBufType);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_AdjustWaveAudio")] public static extern bool H264_PLAY_AdjustWaveAudio(long nPort, long nCoefficient);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetVerifyCallBack")] public static extern bool H264_PLAY_SetVerifyCallBack(long nPort, int nBeginTime, int nEndTime, VerifyCallBack pProc, long nUser);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetAudioCallBack")] public static extern bool H264_PLAY_SetAudioCallBack(long nPort, AudioCallBack pProc, long nUser);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetImageSizeChangeCallBack")] public static extern bool H264_PLAY_SetImageSizeChangeCallBack(long nPort, ImageSizeChangeCallBack pProc, long nUser);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetImageSizeChangeMsg")] public static extern bool H264_PLAY_SetImageSizeChangeMsg(long nPort, IntPtr hWnd, UInt32 nMsg);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetColor")] public static extern bool H264_PLAY_SetColor(long nPort, int nRegionNum, long nBrightness, long nContrast, long nSaturation, long nHue);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetColor")] public static extern bool H264_PLAY_GetColor(long nPort, int nRegionNum, ref long pBrightness, ref long pContrast, ref long pSaturation, ref long pHue);
        /// <summary>
        /// ntype defaults to 1 for CatchPic and to 0 for CatchPicBuf. C# optional parameter
        /// defaults are compiled into each call site, so omitting the argument sends those values.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_CatchPic")] public static extern bool H264_PLAY_CatchPic(long nPort, String sFileName, long ntype = 1);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_CatchPicBuf")] public static extern long H264_PLAY_CatchPicBuf(long nPort, String pBuf, long len, ref long width, ref long height, long ntype = 0);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_StartDataRecord")] public static extern bool H264_PLAY_StartDataRecord(long nPort, String sFileName, long nType);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_StopDataRecord")] public static extern bool H264_PLAY_StopDataRecord(long nPort);
        //调整码流大小，级数不小于0,
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_AdjustFluency")] public static extern bool H264_PLAY_AdjustFluency(long nPort, int level);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_AdjustFluencyEx")] public static extern bool H264_PLAY_AdjustFluencyEx(long nPort, int time);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetPlayFPS")] public static extern bool H264_PLAY_SetPlayFPS(long nPort, long nFPS);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetPlayFPS")] public static extern long H264_PLAY_GetPlayFPS(long nPort);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetDemuxCallBack")] public static extern bool H264_PLAY_SetDemuxCallBack(long nPort, DemuxCallBack pProc, long nUser);
        /// <summary>
        /// Audio capture is not tied to a port. StartAudioCapture takes only the callback, bits per
        /// sample, sample rate, a length and nUser, and StopAudioCapture takes no arguments at all.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_StartAudioCapture")] public static extern bool H264_PLAY_StartAudioCapture(AudioCaptureCallBack pProc, long nBitsPerSample, long nSamplesPerSec, long nLength, long nUser);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_StopAudioCapture")] public static extern bool H264_PLAY_StopAudioCapture();

        // 端口分配，取得端口以后可以进行其他操作, nPort = -1表示已经没有空余端口
        public static bool H264_PLAY_GetPort(out long nPort) { int port; bool ok = H264_PLAY_GetPortNative(out port); nPort = port; return ok; }
        /// <summary>
        /// The native side writes a 32-bit int, which the public H264_PLAY_GetPort wrapper copies
        /// into its long out parameter. Widening keeps the sign, so the -1 that signals no free
        /// port arrives as -1. Check both the bool result and the port value before using the port.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetPort")] private static extern bool H264_PLAY_GetPortNative(out int nPort);

        // 释放端口
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_FreePort")] public static extern bool H264_PLAY_FreePort(long nPort);
        // 获取当前关键色值
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetColorKey")] public static extern int H264_PLAY_GetColorKey(long nPort);
        //取文件头的长度
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetFileHeadLength")] public static extern long H264_PLAY_GetFileHeadLength();
        //获得当前播放的时间点
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_GetCurTimeStamp")] public static extern int H264_PLAY_GetCurTimeStamp(long nPort);
        /// <summary>
        /// SetOsdTex passes OSD_INFO_TXT by reference and returns an int rather than a bool.
        /// DeleteOsdTex does the same and addresses an entry by nIndex.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetOsdTex")] public static extern int H264_PLAY_SetOsdTex(long nPort, ref OSD_INFO_TXT txt);
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_DeleteOsdTex")] public static extern int H264_PLAY_DeleteOsdTex(long nPort, int nIndex);

        //视频格式转换
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_ConvertFile")] public static extern int H264_PLAY_ConvertFile(String pSourceFile, String pDestFile, long nType, CoverFileCallBack coverPosCallback, int dwUser);

        //注册信息帧回调函数（有位置信息，告警信息，GPS信息，合并）
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetInfoFrameCallBack")]
        public static extern bool H264_PLAY_SetInfoFrameCallBack(long nPort, InfoFramCallBack pProc, long nUser);

        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_OnlyIFrame")]
        public static extern bool H264_PLAY_OnlyIFrame(long nPort, bool bPlayOnlyIFrame);

        /// <summary>
        /// The packet descriptor is passed by reference as a single structure, unlike InputData and
        /// InputVideoData, which take a buffer and a length.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_InputStdH264Data")]
        public static extern bool H264_PLAY_InputStdH264Data(long nPort, ref STDH264_PACKET_INFO infor);

        /// <summary>
        /// The _V2 setter pairs with InfoFramCallBack_V2, which adds an nSubType argument after
        /// nType. The delegate lifetime rule applies here as it does for the first version.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetInfoFrameCallBack_V2")]
        public static extern bool H264_PLAY_SetInfoFrameCallBack_V2(long nPort, InfoFramCallBack_V2 pProc, long nUser);

        /// <summary>
        /// pParam is an untyped pointer whose expected contents depend on iType. The caller
        /// allocates that memory and keeps it valid for the call.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_SetParam")]
        public static extern bool H264_PLAY_SetParam(long nPort, PLAY_PARAM_TYPE iType, System.IntPtr pParam);


        /// <summary>
        /// A 4:2:0 frame at 8 bits per sample occupies width * height * 3 / 2 bytes; for example,
        /// 1920 x 1080 gives 3,110,400 bytes. The array length is not checked against width and
        /// height here.
        /// </summary>
        [DllImport("H264Play.dll", EntryPoint = "H264_PLAY_RenderYUV420")]
        public static extern bool H264_PLAY_RenderYUV420(long nPort, byte[] pData, Int32 width, Int32 height);


        //------------------------------------------------
        //回调函数申明

        public delegate void SourceBufCallBack(long nPort, int nBufSize, long nUser);
        /// <summary>
        /// Serves both H264_PLAY_SetFileEndCallBack and H264_PLAY_SetFileRefCallBack.
        /// </summary>
        public delegate void FileCallBack(long nPort, long nUser);
        public delegate void VerifyCallBack(long nPort, ref FRAME_POS pFilePos, int bIsVideo, long nUser);
        public delegate void DisplayCallBack(int nPort, IntPtr pBuf, int nSize, int nWidth, int nHeight, int nStamp, int nType, int nUser);
        public delegate void AudioCallBack(long nPort, String pAudioBuf, long nSize, long nStamp, long nType, long nUser);
        public delegate void DrawCallBack(long nPort, IntPtr hDc, long nUser);
        /// <summary>
        /// The frame description arrives by reference, so the handler reads the structure the
        /// native side supplies for that call.
        /// </summary>
        public delegate void DemuxCallBack(long nPort, ref VIDEO_FRAME_INFO pFrameInfo, long nUser);
        public delegate void InfoFramCallBack(long nPort, long nType, String pBuf, long nSize, long nUser);
        public delegate void ImageSizeChangeCallBack(long nPort, long nUser);
        public delegate void DecodeCallBack(long nPort, IntPtr pBuf, long nSize, ref FRAME_INFO pFrameInfo, long nPlayedFrames);
        public delegate void AudioCaptureCallBack(String pDataBuffer, int DataLength, long nUser);
        /// <summary>
        /// 视频片段合并或者裁剪的回调
        /// </summary>
        /// <param name="CurrentPos">开始位置</param>
        /// <param name="TotoalPos">结束位置</param>
        /// <param name="dwUser">用户数据</param>
        public delegate void CoverFileCallBack(int CurrentPos, int TotoalPos, int dwUser);

        public delegate void InfoFramCallBack_V2(long nPort, long nType, long nSubType, String pBuf, long nSize, long nUser);
    }
}
