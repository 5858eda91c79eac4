/*
 * Face event header: size, channel, PTS, UTC time, event id, action.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_EVENT_FACE_INFO
	{
		public uint dwSize;

		public int nChannelID;

		public double PTS;

		public NetSDKCS.NET_TIME_EX UTC;

		public int nEventID;

		public int nEventAction;
	}
}
