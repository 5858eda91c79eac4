/*
 * Face attributes from native code: two single-character codes followed by 26 reserved characters,
 * 28 characters in all.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 人脸信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_FACE_DETECT
    {
        public char sex;    /*<性别. 0:默认值，1:女，2:男 */
        public char age;    /*<年龄，默认为0*/
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public char[] resv; /*<保留*/
    }
}
