/*
 * File operation codes 0 to 3 stored as 32-bit ints; SDK_FILE_NR follows at 4.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 文件控制类型
    /// </summary>
    public enum SDK_FileControlType : int
    {
        SDK_FILE_DEL = 0,
        SDK_FILE_DIR_DEL = 1,
        SDK_FILE_DIR_CLEAR = 2,
        SDK_RUNTIME_CLEAR = 3,
        SDK_FILE_NR
    }
}
