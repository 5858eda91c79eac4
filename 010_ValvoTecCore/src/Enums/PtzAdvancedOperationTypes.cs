/*
 * Preset is zero, so it is the default PTZ operation.
 */
namespace ValvoTec.Core.Enums
{
    public enum PtzAdvancedOperationTypes
    {
        Preset,
        Tour,
        Pan,
        Scan,
        Pattern
    }
}
