/*
 * Snapshot kinds: Regular 0, Alarm 1, Other 2.
 */
namespace ValvoTec.Model.Devices

{
    public enum SnapshotType
    {
        Regular = 0,
        Alarm = 1,
        Other = 2
    }
}
