/*
 * Backs the first import step. It reports whether the account is signed in, based on whether the
 * service holds a token, and offers the sign-in and the window opened by IsicLiteCommand.
 * IsAuthorized, IsValid and LogoSrc are computed on every read, so raising their change
 * notifications is what refreshes them.
 */
using System;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.ImportDevice
{
    /// <summary>
    /// The first step of the import: the account import needs the ValvoTec account signed in;
    /// ISIC Lite's devices have a window of their own.
    /// </summary>
    public class ImportDeviceSelectOriginViewModel : ViewModelBase, IImportDeviceSelectOriginViewModel
    {
        private readonly IViewManager _viewManager;
        private readonly IGuardianService _guardianService;
        private bool _isLoading;

        public ImportDeviceSelectOriginViewModel(IViewManager viewManager, IGuardianService guardianService)
        {
            _viewManager = viewManager;
            _guardianService = guardianService;
        }

        public IDeviceWindowViewModel DeviceModel { get; set; }
        public bool IsAuthorized => !string.IsNullOrEmpty(_guardianService.Token);
        public bool IsValid => IsAuthorized && !IsLoading;
        public string LogoSrc => IsAuthorized ? "ValvoTec_Logo" : "ValvoTec_LogoDisabled";
        /// <summary>
        /// IsValid depends on IsLoading, so it is notified together with it.
        /// </summary>
        public bool IsLoading { get => _isLoading; set { _isLoading = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsValid)); } }
        /// <summary>
        /// True only on Windows NT version 6.1.
        /// </summary>
        public bool IsWin7 => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1;

        public ICommand Login => new DelegateCommand(async o =>
        {
            IsLoading = true;
            await _viewManager.ShowLoginUniqueAccountIntegration();
            // Clearing IsLoading also raises IsValid, which now sees any token the sign-in stored.
            // The other two derived values are raised just after.
            IsLoading = false;
            OnPropertyChanged(nameof(IsAuthorized));
            OnPropertyChanged(nameof(LogoSrc));
        });

        public ICommand IsicLiteCommand => new DelegateCommand(o => _viewManager.ShowImportIsicDevicesWindow(DeviceModel));
    }
}
