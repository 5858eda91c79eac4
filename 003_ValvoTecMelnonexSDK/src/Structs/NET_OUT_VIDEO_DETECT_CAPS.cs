/*
 * Reports motion-detection grid columns and rows, with smart-motion capabilities embedded by value
 * rather than by pointer.
 */
using System;
using System.Runtime.InteropServices;
using NetSDKCS;
using ValvoTec.Model.DeviceSettings.Enums;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_OUT_VIDEO_DETECT_CAPS
    {
        public uint dwSize;
        public int nMotionColumns;
        public int nMotionRows;
        public NET_SMART_MOTION_CAPS stuSmartMotionCaps;
    }
}
