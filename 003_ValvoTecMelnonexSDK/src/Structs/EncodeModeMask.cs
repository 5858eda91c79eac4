/*
 * Despite the name, members are consecutive values 0 to 9, not bits: MS_MPEG4 combined bitwise
 * with MPEG2 gives 3, which is MPEG1.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 对讲编码方式定义
    /// </summary>
    public enum EncodeModeMask
    {
        MPEG4 = 0x00000000,
        MS_MPEG4 = 0x00000001,
        MPEG2 = 0x00000002,
        MPEG1 = 0x00000003,
        H_263 = 0x00000004,
        MJPG = 0x00000005,
        FCC_MPEG4 = 0x00000006,
        H_264 = 0x00000007,
        H_265 = 0x00000008,
        SVAC = 0x00000009 //SVAC 编码方式
    };
}
