using ValvoTec.Model.Devices;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Settings;
using System.IO.Ports;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for the splash screen window viewmodel
    /// </summary>
    public interface ISplashScreenViewModel : 
        IViewModelBase
    {
        /// <summary>
        /// Loading percentage
        /// </summary>
        int LoadingPercentage { get; set; }
    }
}
