/*
 * Turns numeric error codes from the playback library into English text through a static lookup
 * table. GetErrorMessage casts the int code to UInt32 and returns "Unknown Error" for any key the
 * table lacks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnevelSDK.Wrapper;
using System.IO;

namespace ValvoTec.MelnevelSDK.Wrapper
{
    public class PlaySDKErrorClass
    {
        /// <summary>
        /// Keys 0 to 23 share their numbers with the H264_PLAY_ error constants in PlaySDKClass.
        /// Key 24 has no matching constant there.
        /// </summary>
        public static Dictionary<UInt32, string> ErrorCodeMap = new Dictionary<UInt32, string>()
{
    { 0, "NOERROR: No error" },
    { 1, "PARA_OVER: Illegal input parameter" },
    { 2, "ORDER_ERROR: Callabck sequence is not right" },
    { 3, "TIMER_ERROR: Failed to set multiple-media setup" },
    { 4, "DEC_VIDEO_ERROR: Failed to decode video" },
    { 5, "DEC_AUDIO_ERROR: Failed to decode audio" },
    { 6, "ALLOC_MEMORY_ERROR: Failed to allocate meomory" },
    { 7, "OPEN_FILE_ERROR: file operation failed" },
    { 8, "CREATE_OBJ_ERROR: Failed to create thread events" },
    { 9, "CREATE_DDRAW_ERROR: Failed to create directDraw" },
    { 10, "CREATE_OFFSCREEN_ERROR: Failed to create back-end buffer" },
    { 11, "BUF_OVER: Buffer is full. Input stream failed" },
    { 12, "CREATE_SOUND_ERROR: Failed to create audio device" },
    { 13, "SET_VOLUME_ERROR: Failed to set volume" },
    { 14, "SUPPORT_FILE_ONLY: Become valid when play file" },
    { 15, "SUPPORT_STREAM_ONLY: Become valid when play stream" },
    { 16, "SYS_NOT_SUPPORT: System does not support. Decoder can work in Pentium 3 or higher" },
    { 17, "FILEHEADER_UNKNOWN:No file head" },
    { 18, "VERSION_INCORRECT:Decoder and encoder version are not compatilble" },
    { 19, "INIT_DECODER_ERROR: Failed to initialize decoder" },
    { 20, "CHECK_FILE_ERROR: File is too short or bit stream can not be recognized" },
    { 21, "INIT_TIMER_ERROR: Failed to initialize MMTimer" },
    { 22, "BLT_ERROR: Bit copy failed" },
    { 23, "UPDATE_ERROR: Failed to display overlay" },
    { 24, "MEMORY_TOOSMALL: Memory too small" }
};

        public static string GetErrorMessage(int errorCode)
        {
            // The cast reinterprets negative codes. For example, -1 becomes 4294967295, which is
            // not a key, so it falls through to "Unknown Error" instead of throwing.
            if (ErrorCodeMap.TryGetValue((UInt32)errorCode, out string errorMessage))
            {
                return errorMessage;
            }
            else
            {
                return "Unknown Error";
            }
        }
    }
}
