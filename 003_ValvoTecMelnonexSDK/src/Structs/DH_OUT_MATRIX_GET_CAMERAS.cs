using System;
using System.Runtime.InteropServices;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 获取矩阵通道编号列表输出
    /// 注意:此函数NVR自行创建buffer,故使用不同于常规结构体
    /// NVR自行创建,回调函数释放(回调之前释放,回调之后函数均不能再访问pszCameras内容)
    /// 目的是为了让SDK不用考虑释放，SDK不知道什么时候用户使用完pszCameras
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DH_OUT_MATRIX_GET_CAMERAS
    {
        /// <summary>
        /// 结构体大小
        /// </summary>
        public uint dwSize;
        /// <summary>
        /// 通道信息列表，当数值不为NULL时，实际内存大小为sizeof(DH_MATRIX_CAMERA_INFO) * nMaxCameraCount
        /// </summary>
        public IntPtr pstuCameras;
        /// <summary>
        /// 矩阵通道信息列表中可以申请缓存的最大数量, 目前最大值:128
        /// </summary>
        public int nMaxCameraCount;
        /// <summary>
        /// 返回矩阵通道信息个数，"0"表示失败
        /// </summary>
        public int nRetCameraCount;
    }
}
