/*
 * Three-member enum: tripwire is 0, perimeter is 1 and the all value is 2.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_PEA_TYPE
	{
		PEA_TYPE_TRIPWIRE,
		PEA_TYPE_PERIMETER,
		PEA_TYPE_ALL
	}
}
