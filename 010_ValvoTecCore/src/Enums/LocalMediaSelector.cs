/*
 * Photos is zero, so a default selector picks photos.
 */
namespace ValvoTec.Core.Enums
{
    public enum LocalMediaSelector
    {
        Photos,
        Videos,
        Plates
    }
}
