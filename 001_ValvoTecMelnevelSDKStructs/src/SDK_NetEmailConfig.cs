/*
 * Configures email sending: enable flag, SMTP server record, SSL flag, sender, receivers and title
 * text, and two time sections.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetEmailConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;                                                // enable
        public SDK_RemoteServerConfig Server;                                        // smtp config
        [MarshalAs(UnmanagedType.Bool)]
        public bool bUseSSL;                                                // if server use ssl connect
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] SendAddr;                                          // send address
        /// <summary>
        /// Recievers is one 320-byte buffer, five times the 64-byte sender field, holding all
        /// receiver text together.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320, ArraySubType = UnmanagedType.I1)]
        public char[] Recievers;                                         // recievers's address
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] Title;                                                // title of email
        /// <summary>
        /// Schedule should hold exactly two SDK_TIMESECTION entries, both marshaled inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.Struct)]
        public  SDK_TIMESECTION[] Schedule;
    }
}
