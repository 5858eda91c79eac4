/*
 * ZoomIn is zero, so a default zoom command is ZoomIn.
 */
namespace ValvoTec.Core.Enums
{
    public enum ZoomCommandType
    {
        ZoomIn,
        ZoomOut,
        AreaSelection,
        Pan
    }
}
