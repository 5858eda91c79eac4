/*
 * Smart-motion capabilities: bSupport marshals as a four-byte BOOL by default, followed by a type
 * count.
 */
using System;
using System.Runtime.InteropServices;
using NetSDKCS;
using ValvoTec.Model.DeviceSettings.Enums;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_SMART_MOTION_CAPS
    {
        public bool bSupport;
        public int nSmartTypeNum;
        /// <summary>
        /// Inline array of exactly eight entries when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SmartMotionType[] emSmartMotionType;
    }
}
