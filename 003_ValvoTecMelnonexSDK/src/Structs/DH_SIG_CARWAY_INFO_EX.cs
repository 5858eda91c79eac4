using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 信号机报警原始数据(仅交通事件使用)
    /// </summary>
    public struct DH_SIG_CARWAY_INFO_EX
    {
        /// <summary>
        /// 描述 地磁报警时：byRedundance[0]=0-表示一位一位组合判断，1-表示字节方式判断； byRedundance[1]=1-表示单个8位组合判断，2-表示16位组合判断
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] byRedundance;
        /// <summary>
        /// 该字节参数比较复杂，详见以下说明：
        /// 信号机报警：byReserved[0]：一个信号机支持的车道数量 byReserved[1-7]：保留
        /// 地磁报警： byReserved[0]：描述byRedundance[0] byReserved[1]：描述byRedundance[1] byReserved[2]：描述byRedundance[2] byReserved[3]：描述byRedundance[3] byReserved[4]：描述byRedundance[4] byReserved[5]：描述byRedundance[5] byReserved[6]：描述byRedundance[6] byReserved[7]：描述byRedundance[7] byReserved[8]：描述车道的数量byWayNum的索引
        /// 注意：byWayNum 的车道数量和 byCarwayState 的字节数总和不能超过120字节。另外，所有数字的顺序是正序的，例如两个地磁检测器被同时触发，必须满足byCarwayState[0]==0x02并且byCarwayState[1]==0x01,不能反过来，写成byCarwayState[0]==0x01并且byCarwayState[1]==0x02
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
        public byte[] bReserved;
    }
}
