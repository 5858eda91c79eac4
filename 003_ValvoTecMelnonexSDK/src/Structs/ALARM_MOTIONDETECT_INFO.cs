/*
 * Motion-detect event header with the same six fields, in the same order, as
 * ALARM_EVENT_FACE_INFO.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_MOTIONDETECT_INFO
	{
		public uint dwSize;

		public int nChannelID;

		public double PTS;

		public NetSDKCS.NET_TIME_EX UTC;

		public int nEventID;

		public int nEventAction;
	}
}
