/*
 * Nineteen-member enum numbered 0 to 18 in declaration order. F_SUB_NR comes last with value 18,
 * which equals the count of members before it, so inserting a member shifts every later value.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_PLAY_BACK_SETTYPE
	{
		F_SUB_COMMON,
		F_SUB_LOCALALARM,
		F_SUB_NETALARM,
		F_SUB_NETABORT,
		F_SUB_IPCALARM,
		F_SUB_SPEEDALARM,
		F_SUB_GSENSORALARM,
		F_SUB_SERIALALARM,
		F_SUB_MOTIONDETECT,
		F_SUB_LOSSDETECT,
		F_SUB_BLINDDETECT,
		F_SUB_PIRALARM,
		F_SUB_CARDNUMBER,
		F_SUB_PERIMETER,
		F_SUB_TRIPWIRE,
		F_SUB_ABANDUM,
		F_SUB_STOLEN,
		F_SUB_CHANGE,
		F_SUB_NR
	}
}
