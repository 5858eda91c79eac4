namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// Date field order; A stands for the year.
    /// </summary>
    public enum DateFormatOptions
    {
        A_M_D = 0,
        M_D_A = 1,
        D_M_A = 2
    }
}
