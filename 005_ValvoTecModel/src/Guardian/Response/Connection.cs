namespace ValvoTec.Model.Guardian.Response
{
    /// <summary>
    /// Only the first member differs in case from the request type, so name-based text differs for
    /// that member alone.
    /// </summary>
    public enum Connection
    {
        Automatic,
        p2p,
        ddns,
        ipv4,
        ipv6,
        // the names the view models use, each the same value as the wire name it stands for
        P2P = p2p,
        Local = ipv4,
        Gateway = Automatic,
        Ddns = ddns,
        Ipv6 = ipv6
    }
}
