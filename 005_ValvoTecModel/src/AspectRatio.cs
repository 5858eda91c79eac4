namespace ValvoTec.Model
{
    /// <summary>
    /// Display aspect ratios; names like a16by9 mean width by height.
    /// </summary>
    public enum AspectRatio
    {
        Original = 0,
        Fullscreen = 1,
        a1by1 = 2,
        a4by3 = 3,
        a3by4 = 4,
        a5by4 = 5,
        a4by5 = 6,
        a16by9 = 7,
        a9by16 = 8,
        a64by9 = 9,
        a9by64 = 10
    }
}
