using System.Windows.Input;
using ValvoTec.Model.Devices;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.Core.ViewModel.Visualization
{
    /// <summary>
    /// IAlarmOutputListViewModel contract
    /// </summary>
    public interface IAlarmOutputListViewModel : IModalViewModel,
        IViewModelBase
    {
        #region Properties
        /// <summary>
        /// Current device
        /// </summary>
        Device Device { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Refresh alarm states command
        /// </summary>
        ICommand RefreshAlarmStatesCommand { get; }
        /// <summary>
        /// Save alarm output name command
        /// </summary>
        ICommand SaveNameCommand { get; }
        /// <summary>
        /// Action command
        /// </summary>
        ICommand ActionCommand { get; }
        #endregion
    }
}
