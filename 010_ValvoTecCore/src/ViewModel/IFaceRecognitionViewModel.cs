/*
 * Declares a face-recognition tab with the same device tree and camera display shape as the
 * face-detection contract, plus a method that signals recognition logs were cleaned.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using System.ComponentModel;

namespace ValvoTec.Core.ViewModel
{
    public interface IFaceRecognitionViewModel : ITabViewModel, ICameraDisplayParent, INotifyPropertyChanged
    {
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        ICameraBaseViewModel CameraDisplay { get; set; }
        void OnFaceRecognitionLogsCleaned();
    }
}
