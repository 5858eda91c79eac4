/*
 * Describes one face-detection media file: drive, cluster, file path, channel and start and end
 * times, laid out sequentially.
 */
using NetSDKCS;
using System.Runtime.InteropServices;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct MEDIAFILE_FACE_DETECTION_INFO
    {
        public uint dwSize;
        public uint bDriveNo;
        public int nCluster;
        public byte bHint;
        /// <summary>
        /// Marshalled as a 128-character inline buffer; longer paths are truncated to leave room
        /// for the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szFilePath;
        public uint ch;
        public NET_TIME starttime;
        public NET_TIME endtime;
    }
}
