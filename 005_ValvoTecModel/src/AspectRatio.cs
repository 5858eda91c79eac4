namespace ValvoTec.Model
{
    /// <summary>
    /// Display aspect ratios; names like a9by16 mean width by height.
    /// </summary>
    public enum AspectRatio
    {
        Default = 0,
        FullScreen = 1,
        Ratio1to1 = 2,
        Ratio4to3 = 3,
        a3by4 = 4,
        Ratio5to4 = 5,
        a4by5 = 6,
        Ratio16to9 = 7,
        a9by16 = 8,
        a64by9 = 9,
        a9by64 = 10,
        Ratio3to2 = 11,
        Ratio16to10 = 12,
        Stretch = 13,
        Ratio21to9 = 14,
        Ratio5to3 = 15
    }
}
