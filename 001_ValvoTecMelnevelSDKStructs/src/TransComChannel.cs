/*
 * Holds a SERIAL_TYPE enum, marshaled as its int value, followed by four uint fields.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct TransComChannel
{
	public SERIAL_TYPE TransComType;

	public uint baudrate;

	public uint databits;

	public uint stopbits;

	public uint parity;
}
