/*
 * No is zero, so an unset or default ModalResponse reads as No.
 */
namespace ValvoTec.Core.Enums
{
    public enum ModalResponse
    {
        No,
        Yes,
        Cancel
    }
}
