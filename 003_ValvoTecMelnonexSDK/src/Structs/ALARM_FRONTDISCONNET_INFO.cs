/*
 * Front-end disconnect alarm: size, channel, action, a NET_TIME stamp and a 260-char address
 * buffer.
 */
using System.Runtime.InteropServices;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_FRONTDISCONNET_INFO
	{
		public uint dwSize;

		public int nChannelID;

		public int nAction;

		public NET_TIME stuTime;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public char[] szIpAddress;
	}
}
