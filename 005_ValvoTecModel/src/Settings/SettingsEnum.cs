/*
 * Application setting choices, each enum numbered from 0 in declaration order except
 * StoreLogDaysOptions.
 */
namespace ValvoTec.Model.Settings
{
    public enum NetworkCapacityOptions
    {
        Conservative,
        Awake,
        /// <summary>
        /// The underscore is there because a C# identifier cannot start with a digit.
        /// </summary>
        _100M,
        Fast
    }

    public enum IdiomOptions
    {
        English,
        Portuguese,
        Spanish
    }

    public enum FullDriveOptions
    {
        StopRecording,
        Overwrite
    }

    /// <summary>
    /// Each value equals its day count, so a cast to int gives days; the declaration order is not
    /// numeric.
    /// </summary>
    public enum StoreLogDaysOptions
    {
        _7Days = 7,
        _30Days = 30,
        _15Days = 15,
        _60Days = 60,
        _90Days = 90,
    }

    public enum TimeFormatOptions
    {
        HourSystem12,
        HourSystem24
    }
}
