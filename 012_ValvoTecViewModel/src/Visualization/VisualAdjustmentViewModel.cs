using System;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// Brightness, contrast, hue and saturation of a channel's picture as the display draws it;
    /// each change goes to the player at once.
    /// </summary>
    public class VisualAdjustmentViewModel : ModalViewModelBase, IVisualAdjustmentViewModel
    {
        private readonly IDeviceService _deviceService;
        private VisualEffect _effect = new VisualEffect(0, 0, 0, 0);

        public VisualAdjustmentViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
        }

        public Channel Channel { get; set; }
        public IntPtr Handle { get; set; }
        public int Brightness { get => _effect.Brightness; set { _effect.Brightness = value; Apply(); } }
        public int Contrast { get => _effect.Contrast; set { _effect.Contrast = value; Apply(); } }
        public int Hue { get => _effect.Hue; set { _effect.Hue = value; Apply(); } }
        public int Saturation { get => _effect.Saturation; set { _effect.Saturation = value; Apply(); } }

        public ICommand ResetCommand => new DelegateCommand(o =>
        {
            _deviceService.ResetVideoEffect(Channel, Handle);
            Load();
        });

        public override void Load()
        {
            _effect = _deviceService.GetVideoEffect(Channel, Handle) ?? _effect;
            OnPropertyChanged(null);
        }

        private void Apply()
        {
            _deviceService.SetVideoEffect(Channel, Handle, _effect);
            OnPropertyChanged(null);
        }
    }
}
