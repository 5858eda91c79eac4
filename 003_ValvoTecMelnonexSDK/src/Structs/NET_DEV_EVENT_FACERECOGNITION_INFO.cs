/*
 * Describes one face-recognition event with its face data and scene picture. bGlobalScenePic is a
 * bool, which marshals by default as a four-byte BOOL.
 */
using System.Runtime.InteropServices;
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_DEV_EVENT_FACERECOGNITION_INFO
    {
        public int nChannelID;
        public int nEventID;
        public bool bGlobalScenePic;
        public int nCandidateNum;
        public NET_TIME_EX UTC;
        public NET_MSG_OBJECT stuObject;
        public NET_FACE_DATA stuFaceData;
        public NET_PIC_INFO stuGlobalScenePicInfo;
        /// <summary>
        /// A fixed inline array that must hold exactly 50 candidates when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public NET_CANDIDATE_INFO[] stuCandidates;
    }
}
