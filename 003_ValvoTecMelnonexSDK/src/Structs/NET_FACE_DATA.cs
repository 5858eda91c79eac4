/*
 * Describes a detected face's attributes using the model's own enum types, so no mapping step is
 * needed; each enum marshals as its underlying integer.
 */
using System.Runtime.InteropServices;
using NetSDKCS;
using ValvoTec.Model.IVS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_FACE_DATA
    {
        public ValvoTec.Model.IVS.SexType emSex;
        public int nAge;
        public ValvoTec.Model.IVS.RaceType emRace;
        public ValvoTec.Model.IVS.EyeType emEye;
        public ValvoTec.Model.IVS.MouthType emMouth;
        public ValvoTec.Model.IVS.MaskType emMask;
        public ValvoTec.Model.IVS.BeardType emBeard;
        public int nAttractive;
        /// <summary>
        /// Inline array of exactly 32 feature values when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public EM_DEV_EVENT_FACEDETECT_FEATURE_TYPE[] emFeature;
    }
}
