namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// I/O输入类型
    /// </summary>
    public enum SDK_IO_INPUT_TYPE : int
    {
        /// <summary>
        /// The values run 0 through 2, in this order.
        /// </summary>
        SDK_LOCAL_ALARM_INPUT = 0, // 外部开关量输入
        SDK_RS232_INPUT, // RS232输入
        SDK_RS485_INPUT, // RS485输入
    }
}
