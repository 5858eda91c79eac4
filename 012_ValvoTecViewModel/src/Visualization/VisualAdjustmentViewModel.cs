/*
 * Tunes the picture effect of a channel drawn into a given window handle. Channel and Handle are
 * set before Load, which reads the current effect from the device service and keeps a first copy
 * in _loaded. Each property setter changes the working effect and sends it at once. Reset asks the
 * service for its defaults and reloads, and Cancel sends the first copy back.
 */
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
        /// <summary>
        /// Zeroed start, so the setters work before Load; it is also the fallback when the service
        /// returns no effect.
        /// </summary>
        private VisualEffect _effect = new VisualEffect(0, 0, 0, 0);
        private VisualEffect _loaded;

        public VisualAdjustmentViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
        }

        public Channel Channel { get; set; }
        public IntPtr Handle { get; set; }
        /// <summary>
        /// Each setter changes the shared effect object and sends it whole, so moving one slider
        /// resends all four values.
        /// </summary>
        public int Brightness { get => _effect.Brightness; set { _effect.Brightness = value; Apply(); } }
        public int Contrast { get => _effect.Contrast; set { _effect.Contrast = value; Apply(); } }
        public int Hue { get => _effect.Hue; set { _effect.Hue = value; Apply(); } }
        public int Saturation { get => _effect.Saturation; set { _effect.Saturation = value; Apply(); } }

        public ICommand ResetCommand => new DelegateCommand(o =>
        {
            // After the service resets the picture, Load reads back the values it now reports.
            _deviceService.ResetVideoEffect(Channel, Handle);
            Load();
        });

        public ICommand ConfirmCommand => new DelegateCommand(o => _viewManager.CloseModal(this, true));

        /// <summary>
        /// The picture goes back to what it was when the modal opened.
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(o =>
        {
            if (_loaded != null)
                _deviceService.SetVideoEffect(Channel, Handle, _loaded);
            _viewManager.CloseModal(this, false, true);
        });

        public override void Load()
        {
            _effect = _deviceService.GetVideoEffect(Channel, Handle) ?? _effect;
            // Only the first Load makes the copy, so Cancel after a Reset still restores the
            // effect from when the modal opened.
            _loaded = _loaded ?? new VisualEffect(_effect.Brightness, _effect.Contrast, _effect.Hue, _effect.Saturation);
            OnPropertyChanged(null);
        }

        private void Apply()
        {
            _deviceService.SetVideoEffect(Channel, Handle, _effect);
            OnPropertyChanged(null);
        }
    }
}
