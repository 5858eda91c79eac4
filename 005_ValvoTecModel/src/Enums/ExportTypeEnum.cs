/*
 * Export kinds, with Local as 0 so an unset value is Local.
 */
namespace ValvoTec.Model.Enums
{
    public enum ExportTypeEnum
    {
        Local = 0,
        Defense = 1
    }
}
