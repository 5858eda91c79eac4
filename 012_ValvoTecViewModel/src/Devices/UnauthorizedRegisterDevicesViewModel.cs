/*
 * Lists the devices that tried to register without authorization, reading them from the device
 * service. It reloads whenever the auto-register service raises its change event. Load replaces
 * the collection and recounts, the event handler runs it on the UI thread, and OnClosed removes
 * the handler added in the constructor. Adding an attempt hands it to the validate-connection
 * modal; clearing goes to the auto-register service without reloading here.
 */
using System;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Devices
{
    /// <summary>
    /// The devices that tried to register without being allowed; adding one validates its login.
    /// </summary>
    public class UnauthorizedRegisterDevicesViewModel : ModalViewModelBase, IUnauthorizedRegisterDevicesViewModel
    {
        private readonly IDeviceService _deviceService;
        private readonly IAutoRegisterService _autoRegisterService;
        private RangeObservableCollection<UnauthorizedRegisterAttempt> _attempts = new RangeObservableCollection<UnauthorizedRegisterAttempt>();
        private int _total;

        public UnauthorizedRegisterDevicesViewModel(IViewManager viewManager, IDeviceService deviceService, IAutoRegisterService autoRegisterService) : base(viewManager)
        {
            _deviceService = deviceService;
            _autoRegisterService = autoRegisterService;
            // Subscribed before the first Load, so a change raised during loading still leads to
            // another reload.
            _autoRegisterService.UnauthorizedRegisterAttemptsChanged += OnAttemptsChanged;
            Load();
        }

        public override string TitleKey => "UnauthorizedRegisterDevices";

        public RangeObservableCollection<UnauthorizedRegisterAttempt> UnauthorizedRegisterAttempts { get => _attempts; set { _attempts = value; OnPropertyChanged(); } }
        public int TotalUnauthorizedRegisterAttempts { get => _total; set { _total = value; OnPropertyChanged(); } }

        public ICommand AddUnauthorizedCommand => new DelegateCommand(o =>
        {
            // Any parameter that is not an attempt is ignored.
            if (o is UnauthorizedRegisterAttempt attempt)
                _viewManager.ShowModalValidateConnection(attempt);
        });

        /// <summary>
        /// The list is not reloaded here; it changes only through Load.
        /// </summary>
        public ICommand ClearCommand => new DelegateCommand(o => _autoRegisterService.ClearUnauthorizedRegisterAttempts());

        public override void Load()
        {
            var attempts = _deviceService.GetUnauthorizedRegisterAttempts();
            // A new collection is built on each load so the view rebinds, and the total comes from
            // the same list that was read.
            UnauthorizedRegisterAttempts = new RangeObservableCollection<UnauthorizedRegisterAttempt>();
            UnauthorizedRegisterAttempts.AddRange(attempts);
            TotalUnauthorizedRegisterAttempts = attempts.Count;
        }

        private void OnAttemptsChanged(object sender, EventArgs e)
        {
            // Load changes bound properties, so it runs through the view manager's Invoke whatever
            // thread raised the event.
            _viewManager.Invoke(Load);
        }

        public override void OnClosed()
        {
            // Unhooking stops the service from reloading a closed modal.
            _autoRegisterService.UnauthorizedRegisterAttemptsChanged -= OnAttemptsChanged;
            base.OnClosed();
        }
    }
}
