/*
 * WindowImportDevice is zero, so a default window type means import.
 */
namespace ValvoTec.Core.Enums
{
    public enum WindowType
    {
        WindowImportDevice,
        Export,
        Delete
    }
}
