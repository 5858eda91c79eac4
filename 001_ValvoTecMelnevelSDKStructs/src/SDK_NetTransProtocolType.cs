/*
 * Two-member enum whose values 0 and 1 select TCP or UDP transport.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_NetTransProtocolType
	{
		SDK_NET_TRANS_PRO_TCP,
		SDK_NET_TRANS_PRO_UDP
	}
}
