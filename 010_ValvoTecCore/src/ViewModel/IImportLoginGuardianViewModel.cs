/*
 * Declares a login form used for import and export: credentials, validity and error flags, and two
 * screen strings.
 */
namespace ValvoTec.Core.ViewModel
{
    public interface IImportLoginGuardianViewModel
    {
        string UserName { get; set; }

        string Password { get; set; }

        bool IsValidLogin { get; set; }

        bool ErrorLogin { get; set; }

        string ExportScreen { get; set; }

        string ImportScreen { get; set; }
    }
}
