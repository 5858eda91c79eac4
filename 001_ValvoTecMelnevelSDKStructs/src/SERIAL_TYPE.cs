/*
 * Has two members with implicit values, RS232 as 0 and RS485 as 1.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum SERIAL_TYPE
{
	RS232,
	RS485
}
