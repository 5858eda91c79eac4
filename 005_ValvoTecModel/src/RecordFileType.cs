/*
 * Record file kinds 0 to 8; All (6) sits between SmartSearch and Manual.
 */
namespace ValvoTec.Model
{
    public enum RecordFileType
    {
        Regular = 0,
        Alarm = 1,
        Detect = 2,
        Event = 3,
        POS = 4,
        SmartSearch = 5,
        All = 6,
        Manual = 7,
        Picture = 8,
    }
}
