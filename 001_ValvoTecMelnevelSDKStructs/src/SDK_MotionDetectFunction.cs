namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// Grid size in macroblocks; 8 by 6 is sent as iGridRow 8, iGridColumn 6.
    /// </summary>
    public struct SDK_MotionDetectFunction
    {
        public int iGridRow;    // 宏块行数, 用 iGridRow.iGridColumns 格式表示成几乘几的宏块, 如8x6的宏块, 可表示成 { 8, 6 }, 6x4 -> { 6, 4 }
        public int iGridColumn;
    }
}
