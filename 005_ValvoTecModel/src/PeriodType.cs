using System;

namespace ValvoTec.Model
{
    /// <summary>
    /// Flag values combine with | ; 8 is unused, so Motion_Alarm (16) is its own bit,
    /// not 2 | 4.
    /// </summary>
    [Flags]
    public enum PeriodType
    {
        Normal = 1,
        Motion = 2,
        Alarm = 4,
        Motion_Alarm = 16,
        Intelligent = 32
    }
}
