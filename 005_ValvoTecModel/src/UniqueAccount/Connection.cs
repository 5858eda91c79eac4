/*
 * Connection kinds numbered 0 to 5; the EnumMember names are written only by a converter that
 * reads them, such as Newtonsoft's StringEnumConverter, and otherwise these serialize as numbers.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace ValvoTec.Model.UniqueAccount
{
    public enum Connection
    {
        [EnumMember(Value = "automatic")]
        Automatic,
        [EnumMember(Value = "p2p")]
        P2P,
        [EnumMember(Value = "ddns")]
        DDNS,
        [EnumMember(Value = "ipv4")]
        Ipv4,
        [EnumMember(Value = "ipv6")]
        Ipv6,
        [EnumMember(Value = "register")]
        Register

    }
}
