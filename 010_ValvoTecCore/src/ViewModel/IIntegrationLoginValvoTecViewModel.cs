/*
 * Holds login credentials, flags for a valid login and a login error, and two settable strings for
 * export and import screens.
 */
namespace ValvoTec.Core.ViewModel
{
    public interface IIntegrationLoginValvoTecViewModel
    {
        string UserName { get; set; }
        string Password { get; set; }
        bool IsValidLogin { get; set; }
        bool ErrorLogin { get; set; }
        string ExportScreen { get; set; }
        string ImportScreen { get; set; }
    }
}
