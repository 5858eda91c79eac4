/*
 * Start and end x/y coordinates stored as four ints.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PositionPoint
	{
		public int iPointStart_x;

		public int iPointStart_y;

		public int iPointEnd_x;

		public int iPointEnd_y;
	}
}
