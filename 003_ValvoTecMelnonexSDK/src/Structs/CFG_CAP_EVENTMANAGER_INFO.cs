/*
 * Capability record: eighteen int flags, followed by three nested records for record latch,
 * alarm-out latch and dejitter limits, in that order.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_CAP_EVENTMANAGER_INFO
	{
		public int bTimeSectionEnable;

		public int bRecordEnable;

		public int bAlarmOutEnable;

		public int bPtzLinkEnable;

		public int bSnapshotEnable;

		public int bMailEnable;

		public int bBeepEnable;

		public int bDejitterEnable;

		public int bTipEnable;

		public int bMonitorTourEnable;

		public int bMMSEnable;

		public int bSupportAlarmBell;

		public int bSupportAccessControl;

		public int bSupportAlarmServer;

		public int bSupportPtzLinkDelay;

		public int bSupportPSTNAlarmServer;

		public int bVoiceEnable;

		public int bLogEnable;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_RECORD_LATCH stuRecordLatch;

		/// <summary>
		/// CFG_ALARMOUT_LATCH here and CFG_DEJITTER_RANGE next each hold a bool plus minimum and
		/// maximum ints, inline.
		/// </summary>
		public global::ValvoTec.MelnonexSDK.Structs.CFG_ALARMOUT_LATCH stuAlarmOutLatch;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_DEJITTER_RANGE stuDejitterRange;
	}
}
