using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprLedShow
    {
        /// <summary>
        /// Three single bytes, followed by an int that is aligned to a 4-byte boundary.
        /// </summary>
        public char chShowType; //显示类型 0 固定字符串 1 右对齐数值
        public char chLineNo; // 对应第几行 0-3
        public char chInterval; //(动作结束后)延时几秒再显示欢迎字典(单位秒)
        /// <summary>
        /// Used only when chShowType is 1.
        /// </summary>
        public int iValue; // 如果显示类型为1 则填对应的数值
    }
}
