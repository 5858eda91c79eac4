/*
 * Numbers its members from 1 to 4, so 0 names no member.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum SubConnType
{
	conn_realTimePlay = 1,
	conn_talk,
	conn_playback,
	conn_push
}
