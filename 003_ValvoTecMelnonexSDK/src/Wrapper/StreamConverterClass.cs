/*
 * Declares entry points into StreamConvertor.dll. SC_OpenFile returns, through its out parameter,
 * the handle that SC_InputData, SC_EndInput and SC_Close each take.
 */
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Wrapper
{
    public class StreamConverterClass
    {
        [DllImport("StreamConvertor.dll")]
        public static extern int SC_OpenFile(Structs.SC_TYPE eSCType, string szFileName, int nlen, out Structs.SCHANDLE pSCHandle);
        [DllImport("StreamConvertor.dll")]
        public static extern int SC_InputData(Structs.SCHANDLE hSCHandle, byte[] pData, int iLen);
        [DllImport("StreamConvertor.dll")]
        public static extern int SC_EndInput(Structs.SCHANDLE hSCHandle);
        [DllImport("StreamConvertor.dll")]
        public static extern int SC_Close(Structs.SCHANDLE hSCHandle);
        /// <summary>
        /// Callback shape: a byte buffer, its length and a user pointer.
        /// </summary>
        public delegate void pfSCPacketsCallback(byte[] pData, int iLen, IntPtr lUser);
    }
}
