/*
 * Rule set with three display and level ints, then three pairs of an int enable flag and an
 * SDK_URP_OSC_RULE_PARA_S block. Each enable int sits directly before its parameter block.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_OSC_RULE_S
	{
		public int iShowTrack;

		public int iShowRule;

		public int iLevel;

		public int iAbandumEnable;

		public SDK_URP_OSC_RULE_PARA_S stObjAbandumRulePara;

		public int iStolenEnable;

		public SDK_URP_OSC_RULE_PARA_S stObjStolenRulePara;

		public int iNoParkingEnable;

		public SDK_URP_OSC_RULE_PARA_S stNoParkingRulePara;
	}
}
