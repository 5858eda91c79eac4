namespace ValvoTec.Model.Guardian.Request
{
    /// <summary>
    /// Lower-case names are what Enum.ToString and name-based parsing produce, so renaming changes
    /// that text.
    /// </summary>
    public enum Connection
    {
        automatic,
        p2p,
        ddns,
        ipv4,
        ipv6,
        // the names the view models use, each the same value as the wire name it stands for
        P2P = p2p,
        Local = ipv4,
        Gateway = automatic,
        Ddns = ddns
    }
}
