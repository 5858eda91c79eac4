/*
 * Uses values 0 and 1, then 4 through 7, so 2 and 3 are unnamed.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum SocketStyle
{
	TCPSOCKET,
	UDPSOCKET,
	PLUGLANSOCKET = 4,
	PLUGOUTERSOCKET,
	P2P_TUTKSOCKET,
	SOCKETNR
}
