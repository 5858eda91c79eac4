/*
 * None is zero, so a default value selects no import/export source.
 */
namespace ValvoTec.Core.Enums
{
    public enum ImportExportType
    {
        None,
        MyComputer,
        CallazoAccount,
        IsicLite,
        CallazoCloud
    }
}
