/*
 * Pairs a key code and a press state as two ints, 8 bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetKeyBoardData
    {
        public int iValue;    // 键值。
        public int iState;    // 按动状态。
    }

}
