/*
 * Declares a modal that validates a device connection, holding the device, an unauthorized
 * register attempt, a loading flag and the validate command.
 */
using System.Windows.Input;
using ValvoTec.Model;
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.ViewModel
{
    public interface IConnectionValidationViewModel : IModalViewModel
    {
        bool IsLoading { get; set; }

        ConnectionValidationDevice ConnectionValidationDevice { get; set; }

        UnauthorizedRegisterAttempt UnauthorizedRegister { get; set; }

        ICommand ValidateDeviceCommand { get; }
    }
}
