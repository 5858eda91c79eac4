namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// Four 8-byte longs make 32 bytes, in left, top, right, bottom order.
    /// </summary>
    public struct RECT
    {
        public long left;
        public long top;
        public long right;
        public long bottom;
    }
}
