/*
 * Sunday to Saturday match the System.DayOfWeek values 0 to 6; Never is -1 and Everyday is 7.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum DaysSelectionType
    {
        Never = -1,
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        Everyday = 7
    }
}
