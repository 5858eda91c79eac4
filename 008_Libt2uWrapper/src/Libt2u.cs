using System;
using System.Runtime.InteropServices;

namespace Libt2uWrapper
{
    public class Libt2u
    {
        /// <summary> 
        /// T2U initialization function
        /// </summary>
        /// <param name="svraddr">Server address, either IP address or domain name</param>
        /// <param name="svrport">Server port</param>
        /// <param name="svrkey">Server key</param>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void t2u_init([In][MarshalAs(UnmanagedType.LPStr)] string svraddr, UInt16 svrport, [In][MarshalAs(UnmanagedType.LPStr)] string svrkey);

        /// <summary> 
        /// T2U initialization function
        /// </summary>
        /// <param name="svraddr">Server address, either IP address or domain name</param>
        /// <param name="svrport">Server port</param>
        /// <param name="svrkey">Server key</param>
        /// <param name="logpath">Log file path</param>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void t2u_init_v2([In][MarshalAs(UnmanagedType.LPStr)] string svraddr, UInt16 svrport, [In][MarshalAs(UnmanagedType.LPStr)] string svrkey, [In][MarshalAs(UnmanagedType.LPStr)] string logpath);

        /// <summary>
        /// Native code reads these two fields as a pair of function pointers in declaration order,
        /// so the sequential layout and field order must match the native callback struct; the
        /// struct holds only IntPtr fields, so the CharSet setting changes nothing here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct T2uCallback
        {
            public IntPtr OnConnect;
            public IntPtr OnDisconnect;

            /// <summary>
            /// A null delegate makes GetFunctionPointerForDelegate throw ArgumentNullException, so
            /// both handlers must be supplied.
            /// </summary>
            public T2uCallback(OnConnect connect, OnDisconnect disconnect)
            {
                // GetFunctionPointerForDelegate does not keep the delegate alive; the caller must
                // hold references to the connect and disconnect delegates for as long as native
                // code may call them, or the garbage collector can reclaim them and a later
                // callback would jump into freed code.
                OnConnect = Marshal.GetFunctionPointerForDelegate(connect);
                OnDisconnect = Marshal.GetFunctionPointerForDelegate(disconnect);
            }
        }

        /// <summary>
        /// The delegate is marked Cdecl to match the DllImport convention used throughout; without
        /// the attribute the marshaller would default to StdCall and the stack would be unbalanced
        /// after each callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnConnect(UInt16 local_port, Int32 usetime);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnDisconnect(UInt16 local_port, Int32 usetime);

        /// <summary> 
        /// Set T2U connection callback function
        /// </summary>
        /// <param name="callback">Callback function structure pointer</param>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void t2u_set_callback(IntPtr callback);

        /// <summary> 
        /// Connect a port
        /// </summary>
        /// <param name="uuid">Device logo code</param>
        /// <param name="remote_port">Remote port</param>
        /// <param name="local_port">Local port</param>
        /// <returns>-1 failed, other value success, 0-10 returned on success. The returned value is the priority of the remote T2U selection, indicating the number of jumps of T2U on the universe. The smaller the value, the higher the speed.</returns>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_add_port([In][MarshalAs(UnmanagedType.LPStr)] string uuid, UInt16 remote_port, UInt16 local_port);

        /// <summary> 
        /// Connect a port
        /// </summary>
        /// <param name="uuid">Device logo code</param>
        /// <param name="remote_ip">Remote IP address</param>
        /// <param name="remote_port">Remote port</param>
        /// <param name="local_port">Local port</param>
        /// <returns>-1 failed, other value success, 0-10 returned on success. The returned value is the priority of the remote T2U selection, indicating the number of jumps of T2U on the universe. The smaller the value, the higher the speed.</returns>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_add_port_ex([In][MarshalAs(UnmanagedType.LPStr)] string uuid, [In][MarshalAs(UnmanagedType.LPStr)] string remote_ip, UInt16 remote_port, UInt16 local_port);

        /// <summary> 
        /// Connect a port
        /// </summary>
        /// <param name="uuid">Device logo code</param>
        /// <param name="passwd">Password, can be empty except when initializing P2P data transmission, P2P channel password is the password when P2P initializes connection</param>
        /// <param name="remote_ip">Remote IP address</param>
        /// <param name="remote_port">Remote port</param>
        /// <param name="local_port">Local port</param>
        /// <returns>-1 failed, other value success</returns>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_add_port_v3([In][MarshalAs(UnmanagedType.LPStr)] string uuid, [In][MarshalAs(UnmanagedType.LPStr)] string passwd, [In][MarshalAs(UnmanagedType.LPStr)] string remote_ip, UInt16 remote_port, UInt16 local_port);

        /// <summary> 
        /// Disconnect a port
        /// </summary>
        /// <param name="port">Local port</param>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void t2u_del_port(UInt16 port);

        /// <summary>
        /// Ansi CharSet with ByValTStr makes the ip field an inline 20-byte char array, so the
        /// managed layout lines up with the native struct before the port field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct T2uNetStat
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string ip;         //P2P对端IP地址
            /// <summary>
            /// The port is held as Int32 to match the native int, although valid values fit in
            /// UInt16.
            /// </summary>
            public Int32 port;        //P2P对端端口
            public Int32 proxy;       //是否代理：0 P2P, 1 SERVER中继
            /// <summary>
            /// The loss rate is a fraction, not a percentage; for example 0.15 means 15 percent.
            /// </summary>
            public float lost_rate;      //丢包率：0.15表示15%
            public Int32 bandwidth;   //带宽kb/s
            /// <summary>
            /// The same code table applies to local_nattype; NatTypeToString turns either field
            /// into text.
            /// </summary>
            public Int32 remote_nattype;  //对端NAT类型{-1:'not detected yet', -2:'failed or only one server', 0:'Public network', 1:'Full Cone NAT', 2:'Restricted Cone NAT', 3:'Port Restricted Cone NAT', 4:'Symmetric NAT'}
            public Int32 local_nattype;   //自身NAT类型
        }

        //returns -1, 0, 1 for connecting, proxy, p2p states respectively
        /// <summary>
        /// Check the status of a connected port
        /// </summary>
        /// <param name="port">Local listening port</param>
        /// <param name="pStat">Stat structure pointer</param>
        /// <returns>Returns -1 to indicate negotiation connection (the port is not connected or there is no data communication stream for more than 60 seconds). Returns 0 to indicate the use of server forwarding. Returns 1 to indicate direct P2P communication</returns>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_port_status(UInt16 port, ref T2uNetStat pStat);

        /// <summary>
        /// No StructLayout attribute is given, but C# structs default to sequential layout, so the
        /// fields are passed in declaration order by ref to t2u_get_rate.
        /// </summary>
        public struct T2uNetRate
        {
            public Int64 total_recv;        //从建立连接开始，总接收字节 
            public Int64 total_send;        //从建立连接开始，总发送字节
            /// <summary>
            /// All rates are in bytes per second, while bandwidth in T2uNetStat is in kb/s; convert
            /// before comparing the two, for example 1250 B/s is 10 kb/s.
            /// </summary>
            public float cur_recv_rate;     //当前接收速率 B/s
            public float cur_send_rate;     //当前发送速率 B/s
            public float cur_rate;          //当前数据总速率 B/s
            public float avg_recv_rate;     //平均接收速率 B/s
            public float avg_send_rate;     //平均发送速率 B/s
            public float avg_rate;          //平均数据总速率 B/s
            public Int32 time_sec;          //持续时间（秒）
        }

        /// <summary> 
        /// Query current lost packets, send/receive rate, bandwidth, connection duration
        /// </summary>
        /// <param name="port">Local port</param>
        /// <param name="pRate">Output rate structure</param>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_get_rate(UInt16 port, ref T2uNetRate pRate);

        /// <summary> 
        /// Query the pool for information on a device
        /// </summary>
        /// <param name="uuid">Device logo code</param>
        /// <returns>1 exists, 0 does not exist, -1 query failed</returns>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_query([In][MarshalAs(UnmanagedType.LPStr)] string uuid);

        /// <summary> 
        /// Query the pool for information on a device
        /// </summary>
        /// <param name="uuid">Device logo code</param>
        /// <param name="buff">Load several remote devices P2P information pointer, returned snprintf(buff, buffsize, "ip=%s,port=%d,nat=%d,speed=%d,cons=%d,lost=%d\r\n")</param>
        /// <param name="buffsize">Buffer buff size</param>
        /// <param name="ipaddr">Remote server IP address</param>
        /// <param name="ipsize">Buffer ipaddr size</param>
        /// <returns>The number of remote device P2P channels, returns 0 when the number is 0, and returns -1 when the request fails</returns>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_query_ex([In][MarshalAs(UnmanagedType.LPStr)] string uuid, System.IntPtr buff, Int32 buffsize, System.IntPtr ipaddr, Int32 ipsize);

        /// <summary>
        /// The function is roughly the same as t2u_query_ex, except for the query device, which is to obtain all P2P information for which the server has recorded that the remote device has been successfully initialized.
        /// </summary>
        /// <param name="buff">Load all P2P information pointer of remote device, returned snprintf(buff, buffsize-len, "ip=%s,port=%d,nat=%d,speed=%d,cons=%d,lost=%d\r\n")</param>
        /// <param name="buffsize">Buffer buff size</param>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_search(System.IntPtr buff, Int32 buffsize);

        /// <param name="uuid">Device logo code, compatible with old devices, query "2035043202"</param>
        /// <param name="outbuff">Memory pointer containing remote search result json string</param>
        /// <param name="buffsize">Buffer outbuff size</param>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_search_dvr([In][MarshalAs(UnmanagedType.LPStr)] string uuid, System.IntPtr outbuff, Int32 buffsize);

        /// <summary>
        /// Maps the NAT codes stored in remote_nattype and local_nattype to readable text; negative
        /// codes mean detection has not produced a result.
        /// </summary>
        public static string NatTypeToString(Int32 NatType)
        {
            switch (NatType)
            {
                case 4:
                    return "Symmetric NAT";
                case 3:
                    return "Port Restricted Cone NAT";
                case 2:
                    return "Restricted Cone NAT";
                case 1:
                    return "Full Cone NAT";
                case 0:
                    return "Public network IP";
                case -1:
                    return "Not detected yet";
                case -2:
                    return "Failed or only one server";
            }

            // Any code outside -2..4 falls through to this string instead of throwing, so callers
            // can pass raw native values unchecked.
            return "Invalid NAT code";
        }

        /// <summary>
        /// Query the current service status
        /// </summary>
        /// <returns>Returns 1 to indicate the connection status. Returns 0 to indicate the connection status. Returns -1 to indicate the connection status.</returns>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 t2u_status();

        /// <summary>
        /// Release T2U resources when exiting the program
        /// </summary>
        [DllImport("libt2u.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void t2u_exit();
    }
}
