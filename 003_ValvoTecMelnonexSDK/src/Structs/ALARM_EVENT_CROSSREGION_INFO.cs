/*
 * Cross-region event record laid out in sequence: event header, direction and action values, then
 * occurrence count and level.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_EVENT_CROSSREGION_INFO
	{
		public uint dwSize;

		public int nChannelID;

		public double PTS;

		public NetSDKCS.NET_TIME_EX UTC;

		public int nEventID;

		public int nEventAction;

		public NET_CROSSREGION_DIRECTION_INFO emDirection;

		public NET_CROSSREGION_ACTION_INFO emActionType;

		public int nOccurrenceCount;

		public int nLevel;
	}
}
