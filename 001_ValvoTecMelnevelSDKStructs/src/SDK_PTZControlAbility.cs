/*
 * Wraps a single unsigned integer value, nPTZPosition.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PTZControlAbility
	{
		public uint nPTZPosition;
	}
}
