/*
 * Contract for a modal that lists unauthorized device registration attempts and has a command to
 * add one.
 */
using System.Windows.Input;
using ValvoTec.Model;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// IUnauthorizedRegisterDevicesViewModel
    /// </summary>
    public interface IUnauthorizedRegisterDevicesViewModel : IModalViewModel,
        IViewModelBase
    {
        RangeObservableCollection<UnauthorizedRegisterAttempt> UnauthorizedRegisterAttempts { get; set; }
        /// <summary>
        /// A separate settable value, so it need not match the collection's count.
        /// </summary>
        int TotalUnauthorizedRegisterAttempts { get; set; }
        ICommand AddUnauthorizedCommand { get; }
    }
}
