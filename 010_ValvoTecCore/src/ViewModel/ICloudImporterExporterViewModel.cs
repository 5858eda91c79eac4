/*
 * Contract for a modal view model that takes login credentials and an option to remember the
 * password, exposing import, export, registration, password recovery and password change as
 * commands, with login-error and loading flags.
 */
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface ICloudImporterExporterViewModel : IModalViewModel
    {
        string Username { get; set; }
        string Password { get; set; }
        bool RememberPassword { get; set; }
        bool HasLoginError { get; set; }
        bool IsLoading { get; set; }

        ICommand ImportCommand { get; }
        ICommand ExportCommand { get; }
        ICommand RegisterAccountCommand { get; }
        ICommand RecoverPasswordCommand { get; }
        ICommand ModifyPasswordCommand { get; }
    }
}
