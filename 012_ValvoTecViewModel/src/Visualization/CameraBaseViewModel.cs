using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// Base of a camera view shown in a cell of the camera grid.
    /// </summary>
    public abstract class CameraBaseViewModel : ViewModelBase, ICameraBaseViewModel
    {
        protected IDeviceService _deviceService;

        protected CameraBaseViewModel(IDeviceService deviceService)
        {
            _deviceService = deviceService;
        }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }
    }
}
