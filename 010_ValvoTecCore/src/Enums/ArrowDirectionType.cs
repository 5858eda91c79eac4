namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// Zero is None, so an uninitialised field of this type means disabled.
    /// </summary>
    public enum ArrowDirectionType
    {
        None,
        Left,
        Right,
        Both
    }
}
