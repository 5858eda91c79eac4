/*
 * Two adorner placements, inside or outside, valued 0 and 1.
 */
namespace ValvoTec.View.Controls
{
    public enum AdornerPlacement
    {
        Inside = 0,
        Outside = 1
    }
}
