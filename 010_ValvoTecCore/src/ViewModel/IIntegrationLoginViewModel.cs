/*
 * Declares an integration login: credentials with a remember option, validity and error flags,
 * screen strings, a reset method, and an asynchronous Login that returns a boolean task.
 */
using System.Threading.Tasks;

namespace ValvoTec.Core.ViewModel
{
    public interface IIntegrationLoginViewModel : IViewModelBase
    {
        string UserName { get; set; }
        string Password { get; set; }
        bool IsValid { get; set; }
        bool ErrorLogin { get; set; }
        bool RememberPassword { get; set; }
        string ExportScreen { get; set; }
        string ImportScreen { get; set; }
        void clearPasswordAndUser();
        IDeviceWindowViewModel DeviceModel { get; set; }
        Task<bool> Login();
    }
}
