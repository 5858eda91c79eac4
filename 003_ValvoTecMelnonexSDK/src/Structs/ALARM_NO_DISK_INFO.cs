/*
 * No-disk alarm: size field, NET_TIME stamp, then the action as a uint.
 */
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_NO_DISK_INFO
	{
		public uint dwSize;

		public NET_TIME stuTime;

		public uint dwAction;
	}
}
