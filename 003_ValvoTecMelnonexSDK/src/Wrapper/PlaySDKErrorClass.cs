/*
 * Turns a numeric playback error code into a readable message through one static table of codes
 * and texts. GetErrorMessage is the only reader shown, and it needs no setup because the table is
 * filled when the class is first used.
 */
using System.Collections.Generic;

namespace ValvoTec.MelnonexSDK.Wrapper
{
    /// <summary>
    /// Playsdk error code 
    /// </summary>
    public class PlaySDKErrorClass
    {
        /// <summary>
        /// Keys run from 0 through 24 with no gaps, and each text puts a symbolic tag before a
        /// colon and a short description. The field is public and not readonly, so other code can
        /// add, replace or swap entries, and lookups see whatever the table holds at call time.
        /// </summary>
        public static Dictionary<uint, string> ErrorCodeMap = new Dictionary<uint, string>
            {
                { 0, "NOERROR: No error"},
                { 1, "PARA_OVER: Illegal input parameter"},
                { 2, "ORDER_ERROR: Callabck sequence is not right"},
                { 3, "TIMER_ERROR: Failed to set multiple-media setup"},
                { 4, "DEC_VIDEO_ERROR: Failed to decode video"},
                { 5, "DEC_AUDIO_ERROR: Failed to decode audio"},
                { 6, "ALLOC_MEMORY_ERROR: Failed to allocate meomory"},
                { 7, "OPEN_FILE_ERROR: file operation failed"},
                { 8, "CREATE_OBJ_ERROR: Failed to create thread events"},
                { 9, "CREATE_DDRAW_ERROR: Failed to create directDraw"},
                { 10, "CREATE_OFFSCREEN_ERROR: Failed to create back-end buffer"},
                { 11, "BUF_OVER: Buffer is full. Input stream failed"},
                { 12, "CREATE_SOUND_ERROR: Failed to create audio device"},
                { 13, "SET_VOLUME_ERROR: Failed to set volume"},
                { 14, "SUPPORT_FILE_ONLY: Become valid when play file"},
                { 15, "SUPPORT_STREAM_ONLY: Become valid when play stream"},
                { 16, "SYS_NOT_SUPPORT: System does not support. Decoder can work in Pentium 3 or higher"},
                { 17, "FILEHEADER_UNKNOWN:No file head"},
                { 18, "VERSION_INCORRECT:Decoder and encoder version are not compatilble"},
                { 19, "INIT_DECODER_ERROR: Failed to initialize decoder"},
                { 20, "CHECK_FILE_ERROR: File is too short or bit stream can not be recognized"},
                { 21, "INIT_TIMER_ERROR: Failed to initialize MMTimer"},
                { 22, "BLT_ERROR: Bit copy failed"},
                { 23, "UPDATE_ERROR: Failed to display overlay"},
                { 24, "MEMORY_TOOSMALL: Memory too small"}
            };
        /// <summary>
        /// Function to get error message based on error code
        /// </summary>
        public static string GetErrorMessage(uint errorCode)
        {
            // A single TryGetValue lookup gives the stored text, so 7 returns "OPEN_FILE_ERROR:
            // file operation failed". A code outside the table, such as 25, returns "Unknown
            // Error" instead of throwing.
            return ErrorCodeMap.TryGetValue(errorCode, out var message)
                ? message
                : "Unknown Error";
        }
    }
}
