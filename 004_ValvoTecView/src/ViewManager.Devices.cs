/*
 * Opens the device list tab, the add, edit and register-related modals, and one import, export or
 * delete window at a time. Two fields hold the import/export state. ShowImportExportWindow closes
 * any open window, records which device list opened the new one, and shows ImportDeviceView as a
 * dialog. OnCloseImportExportWindow reloads that device list's grids and clears both fields.
 * Import, export, delete and the Isic import all go through that one path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.View.Controls;
using ValvoTec.View.Devices;
using ValvoTec.View.ImportDevice;
using ValvoTec.ViewModel.Controls;
using ValvoTec.ViewModel.Devices;
using ValvoTec.ViewModel.ImportDevice;

namespace ValvoTec.View
{
    public partial class ViewManager : INewGroupModalHost
    {
        /// <summary>
        /// The single import, export or delete window open at a time. ShowImportExportWindow
        /// replaces it, and OnCloseImportExportWindow clears it.
        /// </summary>
        private Window _importExportWindow;
        /// <summary>
        /// The device list that opened the window, whose grids reload on close. It is null when the
        /// window was opened from login or for the delete view.
        /// </summary>
        private IDeviceWindowViewModel _importExportDeviceWindow;
        /// <summary>
        /// Resolved on the first ConfigureRegisterServer call and reused after that.
        /// </summary>
        private IAutoRegisterService _autoRegisterService;

        public void ShowDeleteValvoTecDeviceView()
        {
            var viewModel = Resolve<DeleteDeviceValvoTecViewModel>();
            // The load is started and its task discarded, so the window opens while the loading
            // runs.
            _ = viewModel.Load();
            ShowImportExportWindow(viewModel, null);
        }

        public void ShowEditingMultipleDevicesModalView(List<Device> devicesChecked)
        {
            var viewModel = Resolve<IEditingMultipleDevicesModalViewModel>();
            viewModel.DevicesChecked = devicesChecked;
            ShowModal(new EditingMultipleDevicesModalView(), viewModel);
        }

        public void AddDeviceTab(IHomeViewModel homeViewModel)
        {
            if (!SelectTab(typeof(IDeviceWindowViewModel)))
            {
                AddTab(new DeviceWindowView(), Resolve<IDeviceWindowViewModel>());
            }
        }

        /// <summary>
        /// The device tab that opened the import shows what was imported.
        /// </summary>
        public void OnCloseImportExportWindow(IViewModelBase viewModel, WindowType windowType)
        {
            // The view model is told first, then the grids reload, then the fields are cleared;
            // clearing first would lose the device list that needs the reload.
            viewModel?.OnClosed();
            _importExportDeviceWindow?.ReloadGrids();
            _importExportWindow = null;
            _importExportDeviceWindow = null;
        }

        /// <summary>
        /// The import, export or cloud-delete window, each over the device list window.
        /// </summary>
        public void ShowImportExportSourceWindow(IDeviceWindowViewModel deviceWindowViewModel, WindowType windowType)
        {
            // Export and Delete are handled by name, and every other value opens the import.
            // Delete passes no device list, so closing it reloads no grids.
            switch (windowType)
            {
                case WindowType.Export:
                    ShowImportExportWindow(Resolve<ExportDeviceViewModel>(), deviceWindowViewModel);
                    break;
                case WindowType.Delete:
                    ShowDeleteValvoTecDeviceView();
                    break;
                default:
                    var viewModel = Resolve<ImportDeviceViewModel>();
                    viewModel.DeviceModel = deviceWindowViewModel;
                    ShowImportExportWindow(viewModel, deviceWindowViewModel);
                    break;
            }
        }

        private void ShowImportExportWindow(IViewModelBase viewModel, IDeviceWindowViewModel deviceWindowViewModel)
        {
            Invoke(() =>
            {
                // Closing the previous window before the fields are overwritten keeps only one
                // window open.
                _importExportWindow?.Close();
                _importExportDeviceWindow = deviceWindowViewModel;
                _importExportWindow = new ImportDeviceView { DataContext = viewModel };
                // ShowDialog blocks inside the Invoke until this window closes.
                _importExportWindow.ShowDialog();
            });
        }

        public void CloseImportExportWindow()
        {
            Invoke(() => _importExportWindow?.Close());
        }

        /// <summary>
        /// The callback gets the devices the modal saved, to connect them.
        /// </summary>
        public void ShowNewDeviceModal(Action<List<Device>> newDeviceCallback, Device selectedDevice)
        {
            var viewModel = Resolve<IDeviceMenuWindowViewModel>();
            viewModel.SelectedDevice = selectedDevice;
            // The saved flag is ignored: the callback always gets DevicesToConnect, on cancel too.
            ShowModal(new DeviceMenuWindowView(), viewModel, saved => newDeviceCallback?.Invoke(viewModel.DevicesToConnect));
        }

        public void ShowNewGroupModal(Action<bool> onClosed)
        {
            ShowModal(new NewGroupView(), Resolve<INewGroupViewModel>(), onClosed);
        }

        public void ShowInitialLoginImportDevice()
        {
            // With no device list, closing this import reloads no grids.
            ShowImportExportSourceWindow(null, WindowType.WindowImportDevice);
        }

        public void ShowXmlImporterWindow(Action<bool, string> xmlImporterCallback)
        {
            var viewModel = Resolve<XmlImporterWindowViewModel>();
            ShowModal(new XmlImporterWindowView(), viewModel, ok => xmlImporterCallback?.Invoke(ok, viewModel.FilePath));
        }

        /// <summary>
        /// Starts (or stops) the register server as the settings say and tells where it listens;
        /// true when it listens.
        /// </summary>
        public bool ConfigureRegisterServer()
        {
            _autoRegisterService = _autoRegisterService ?? Resolve<IAutoRegisterService>();
            // The returned flag both picks which modal follows and becomes the result.
            var listening = _autoRegisterService.UpdateAutoRegisterSettings(Settings);
            if (listening)
            {
                ShowRegisterServerConfiguredModal();
            }
            else
            {
                ShowWarningMessageModal("WARNING", "RegisterServerNotStarted");
            }
            return listening;
        }

        public void ShowDeviceRegisterConnectionModal(Device device)
        {
            var viewModel = Resolve<IDeviceRegisterConnectionModalViewModel>();
            viewModel.LoadDeviceInfo(device);
            ShowModal(new DeviceRegisterConnectionModalView(), viewModel);
        }

        public void ShowRegisterServerConfiguredModal()
        {
            ShowModal(new RegisterServerConfiguredWindow(), Resolve<IRegisterServerConfiguredViewModel>());
        }

        public async void OpenWebInterface(Device device)
        {
            // async void: the caller isn't told when this finishes. A null or empty address opens
            // nothing.
            var address = await Resolve<IDeviceService>().GetAddressWebInterfaceDevice(device);
            if (!string.IsNullOrEmpty(address))
            {
                OpenLink(address);
            }
        }

        public void ShowFirmwareUpdateModal(Device device)
        {
            var viewModel = Resolve<IFirmwareUpdateModalViewModel>();
            viewModel.Device = device;
            ShowModal(new FirmwareUpdateModalView(), viewModel);
        }

        public IImportDeviceValvoTecViewModel GetImportDeviceValvoTecViewModel()
        {
            return Resolve<ImportDeviceValvoTecViewModel>();
        }

        public void ShowImportIsicDevicesWindow(IDeviceWindowViewModel deviceVM)
        {
            var viewModel = Resolve<ImportIsicDevicesViewModel>();
            viewModel.DeviceModel = deviceVM;
            _ = viewModel.Load();
            // As with the cloud delete view, Load runs without being awaited while the window
            // opens.
            ShowImportExportWindow(viewModel, deviceVM);
        }

        public void ShowModalValidateConnection(UnauthorizedRegisterAttempt unauthorizedRegister)
        {
            var viewModel = Resolve<IConnectionValidationViewModel>();
            viewModel.UnauthorizedRegister = unauthorizedRegister;
            ShowModal(new ConnectionValidationView(), viewModel);
        }

        public void ShowUnauthorizedRegisterDevicesModal()
        {
            ShowModal(new UnauthorizedRegisterDevicesView(), Resolve<IUnauthorizedRegisterDevicesViewModel>());
        }

        public void OpenRegisterTutorial()
        {
            // Every call throws NotSupportedException.
            throw new NotSupportedException(nameof(OpenRegisterTutorial));
        }
    }
}
