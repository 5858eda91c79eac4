/*
 * Three 4-byte fields in fixed order: uint size, alarm number, action.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARMCTRL_PARAM
	{
		public uint dwSize;

		public int nAlarmNo;

		public int nAction;
	}
}
