/*
 * Declares a face-detection tab that also acts as a camera display parent, pairing a channel
 * device tree with one replaceable camera display.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using System.ComponentModel;

namespace ValvoTec.Core.ViewModel
{
    public interface IFaceDetectionViewModel : ITabViewModel, ICameraDisplayParent, INotifyPropertyChanged
    {
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        ICameraBaseViewModel CameraDisplay { get; set; }
    }
}
