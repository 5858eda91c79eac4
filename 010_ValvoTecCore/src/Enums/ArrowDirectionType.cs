namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// Zero is Disabled, so an uninitialised field of this type means disabled.
    /// </summary>
    public enum ArrowDirectionType
    {
        Disabled,
        LeftToRight,
        RightToLeft,
        Both
    }
}
