/*
 * Repair operation modes, with Default as 0, Manual as 1 and Repaired as 2.
 */
namespace ValvoTec.Model.Enums
{
    public enum OperationModeRepair
    {
        Default = 0,
        Manual = 1,
        Repaired = 2
    }
}
