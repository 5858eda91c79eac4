/*
 * Has two members with implicit values 0 and 1 in declared order.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum SearchModeType
{
	DDNS_SERIAL,
	DDNS_USERNAME
}
