/*
 * Blind detection version codes, with 0 as the unknown value a zero-filled struct would read.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_BLIND_DETECT_VERSION_TYPE
    {
        EM_BLIND_DETECT_VERSION_UNKNOW = 0, // 未知的版本
        EM_BLIND_DETECT_VERSION_FULL_SCREEN = 1, // 全画面黑屏检测
        EM_BLIND_DETECT_VERSION_MULTI_WINDOW = 2, // 分块检测
    }
}
