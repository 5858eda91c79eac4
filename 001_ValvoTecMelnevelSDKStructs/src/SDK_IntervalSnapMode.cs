/*
 * Three int intervals for snapshots sent to FTP, email and storage.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 定间隔抓图模式
    /// </summary>
    public struct SDK_IntervalSnapMode
    {
        public int iFTPTime;
        public int iEmailTime;
        public int iStorageTime;
    }
}
