namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// Four 4-byte ints make 16 bytes, in left, top, right, bottom order.
    /// </summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
