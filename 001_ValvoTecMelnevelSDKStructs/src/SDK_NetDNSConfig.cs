// * 网络DNS服务器相关配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// Two address structs laid out back to back, primary first; swapping the fields swaps the
    /// servers' roles.
    /// </summary>
    public struct SDK_NetDNSConfig
    {
        public CONFIG_IPAddress PrimaryDNS;             //首选DNS服务器地址，支持IPV6地址。
        public CONFIG_IPAddress SecondaryDNS;          //备选DNS服务器地址，支持IPV6地址。
    }
}
