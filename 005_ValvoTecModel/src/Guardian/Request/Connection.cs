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
        ipv6
    }
}
