/*
 * Rule set of display and level ints, then perimeter and tripwire enable ints, each placed before
 * its parameter struct.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PEA_RULE_S
	{
		public int iShowTrack;

		public int iShowRule;

		public int iLevel;

		public int iPerimeterEnable;

		public SDK_URP_PERIMETER_RULE_PARA_S stPerimeterRulePara;

		public int iTripWireEnable;

		public SDK_URP_TRIPWIRE_RULE_PARA_S stTripwireRulePara;
	}
}
