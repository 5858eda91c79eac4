/*
 * Playback file type codes: recordings run from 0 to 5, and pictures restart at 10.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 录像回放文件类型定义
    /// </summary>
    public enum SDK_File_Type : int
    {
        SDK_RECORD_ALL = 0,
        SDK_RECORD_ALARM,
        SDK_RECORD_DETECT,
        SDK_RECORD_REGULAR,
        SDK_RECORD_MANUAL,
        SDK_RECORD_KEY,

        /// <summary>
        /// Picture types start at 10, which leaves 6 to 9 unused, so SDK_TYPE_NUM is 16: one past
        /// the last code, not the number of types.
        /// </summary>
        SDK_PIC_ALL = 10,
        SDK_PIC_ALARM,
        SDK_PIC_DETECT,
        SDK_PIC_REGULAR,
        SDK_PIC_MANUAL,
        SDK_PIC_IDXIMG,
        SDK_TYPE_NUM
    }
}
