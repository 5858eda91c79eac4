/*
 * Gives each direction an explicit integer value rather than a sequential ordinal.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_POSITIONING_DIRECTION
	{
		SDK_POS_DIRECTION_EAST = 69,
		SDK_POS_DIRECTION_WEST = 87,
		SDK_POS_DIRECTION_SOUTH = 83,
		SDK_POS_DIRECTION_NORTH = 78
	}
}
