/*
 * Mirrors a native alarm-handling configuration block. Most settings have a bool flag named with
 * an ab prefix after them, such as abRecordMask for dwRecordMask. The block opens with 42 such
 * flags before any value. Further flag and value groups follow near the end. Field order and every
 * SizeConst fix the native offsets, so nothing may be regrouped, even where a flag sits far from
 * its value.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_ALARM_MSG_HANDLE
	{
		/// <summary>
		/// Marshals as a 4-byte BOOL by default, so each ab flag takes the same space as the
		/// int-typed b fields below.
		/// </summary>
		public bool abRecordMask;

		public bool abRecordEnable;

		public bool abRecordLatch;

		public bool abAlarmOutMask;

		public bool abAlarmOutEn;

		public bool abAlarmOutLatch;

		public bool abExAlarmOutMask;

		public bool abExAlarmOutEn;

		public bool abPtzLinkEn;

		public bool abTourMask;

		public bool abTourEnable;

		public bool abSnapshot;

		public bool abSnapshotEn;

		public bool abSnapshotPeriod;

		public bool abSnapshotTimes;

		public bool abTipEnable;

		public bool abMailEnable;

		public bool abMessageEnable;

		public bool abBeepEnable;

		public bool abVoiceEnable;

		public bool abMatrixMask;

		public bool abMatrixEnable;

		public bool abEventLatch;

		public bool abLogEnable;

		public bool abDelay;

		public bool abVideoMessageEn;

		public bool abMMSEnable;

		public bool abMessageToNetEn;

		public bool abTourSplit;

		public bool abSnapshotTitleEn;

		public bool abChannelCount;

		public bool abAlarmOutCount;

		public bool abPtzLinkEx;

		public bool abSnapshotTitle;

		public bool abMailDetail;

		public bool abVideoTitleEn;

		public bool abVideoTitle;

		public bool abTour;

		public bool abDBKeys;

		public bool abJpegSummary;

		public bool abFlashEn;

		public bool abFlashLatch;

		public int nChannelCount;

		public int nAlarmOutCount;

		/// <summary>
		/// Sixteen uints, 64 bytes inline; dwAlarmOutMask, dwExAlarmOutMask, dwTourMask, dwSnapshot
		/// and dwMatrixMask have the same size.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] dwRecordMask;

		public int bRecordEnable;

		public int nRecordLatch;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] dwAlarmOutMask;

		public int bAlarmOutEn;

		public int nAlarmOutLatch;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] dwExAlarmOutMask;

		public int bExAlarmOutEn;

		/// <summary>
		/// 256 entries marshalled in full every time, as are stuPtzLinkEx, both title arrays and
		/// stuTour.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public global::ValvoTec.MelnonexSDK.Structs.CFG_PTZ_LINK[] stuPtzLink;

		public int bPtzLinkEn;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] dwTourMask;

		public int bTourEnable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] dwSnapshot;

		public int bSnapshotEn;

		public int nSnapshotPeriod;

		public int nSnapshotTimes;

		public int bTipEnable;

		public int bMailEnable;

		public int bMessageEnable;

		public int bBeepEnable;

		public int bVoiceEnable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] dwMatrixMask;

		public int bMatrixEnable;

		public int nEventLatch;

		public int bLogEnable;

		public int nDelay;

		public int bVideoMessageEn;

		public int bMMSEnable;

		public int bMessageToNetEn;

		public int nTourSplit;

		public int bSnapshotTitleEn;

		/// <summary>
		/// This field, nSnapTitleNum, nVideoTitleNum, nTourNum and nDBKeysNum each sit directly
		/// before an array, and that array still marshals at its full fixed length whatever the
		/// number holds.
		/// </summary>
		public int nPtzLinkExNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public global::ValvoTec.MelnonexSDK.Structs.CFG_PTZ_LINK_EX[] stuPtzLinkEx;

		public int nSnapTitleNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public global::ValvoTec.MelnonexSDK.Structs.CFG_EVENT_TITLE[] stuSnapshotTitle;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_MAIL_DETAIL stuMailDetail;

		public int bVideoTitleEn;

		public int nVideoTitleNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public global::ValvoTec.MelnonexSDK.Structs.CFG_EVENT_TITLE[] stuVideoTitle;

		public int nTourNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public global::ValvoTec.MelnonexSDK.Structs.CFG_TOURLINK[] stuTour;

		public int nDBKeysNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
		public char[] szDBKeys;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public byte[] byJpegSummary;

		public int bFlashEnable;

		public int nFlashLatch;

		/// <summary>
		/// A second run of flags starts here, after values: abAudioFileName through abAccessControl
		/// precede szAudioFileName, bAlarmBellEn, bAccessControlEn and dwAccessControl, in that
		/// order.
		/// </summary>
		public bool abAudioFileName;

		public bool abAlarmBellEn;

		public bool abAccessControlEn;

		public bool abAccessControl;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public char[] szAudioFileName;

		public int bAlarmBellEn;

		public int bAccessControlEn;

		public uint dwAccessControl;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public global::ValvoTec.MelnonexSDK.Structs.EM_CFG_ACCESSCONTROLTYPE[] emAccessControlType;

		/// <summary>
		/// From here each flag directly precedes its value: abTalkBack, abPSTNAlarmServer and
		/// abAlarmBellLatch.
		/// </summary>
		public bool abTalkBack;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_TALKBACK_INFO stuTalkback;

		public bool abPSTNAlarmServer;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_PSTN_ALARM_SERVER stuPSTNAlarmServer;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_TIME_SCHEDULE stuTimeSection;

		public bool abAlarmBellLatch;

		public int nAlarmBellLatch;
	}
}
