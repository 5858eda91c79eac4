/*
 * Enumerates on as 0, off as 1 and EXTPTZ_AUX_NR as 2.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_PtzAuxStatus
	{
		EXTPTZ_AUX_ON,
		EXTPTZ_AUX_OFF,
		EXTPTZ_AUX_NR
	}
}
