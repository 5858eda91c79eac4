/*
 * Holds counts of extended alarm inputs and outputs, plus raw pointers to their unmanaged arrays
 * rather than managed arrays.
 */
using System.Runtime.InteropServices;
using System;
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_EXALARMCHANNELS
    {
        public uint dwSize;
        public int nExAlarmInCount;
        public int nExAlarmOutCount;
        public IntPtr pstuExAlarmInInfo;
        public IntPtr pstuExAlarmOutInfo;
    }
}
