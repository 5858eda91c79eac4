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
        ipv6
    }
}
