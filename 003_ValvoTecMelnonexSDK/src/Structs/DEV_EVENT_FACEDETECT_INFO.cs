/*
 * Carries one face-detection event in sequential layout, where field order fixes the native
 * offsets; stuFaces must hold exactly ten entries when marshalled.
 */
using NetSDKCS;
using System.Runtime.InteropServices;
using System;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct DEV_EVENT_FACEDETECT_INFO
    {
        public int nChannelID;
        public double PTS;
        public NET_TIME_EX UTC;
        public DH_MSG_OBJECT stuObject;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public NET_FACE_INFO[] stuFaces;
    }
}
