using Newtonsoft.Json.Linq;
using NLog.Targets;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Broadcast;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.View
{
    public partial class ViewManager
    {
        public void ShowDeleteValvoTecDeviceView()
        {
            throw new NotSupportedException(nameof(ShowDeleteValvoTecDeviceView));
        }

        public void ShowEditingMultipleDevicesModalView(List<Device>devicesChecked)
        {
            throw new NotSupportedException(nameof(ShowEditingMultipleDevicesModalView));
        }

        public void AddDeviceTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddDeviceTab));
        }

        public void OnCloseImportExportWindow(Core.ViewModel.IViewModelBase viewModel, WindowType windowType)
        {
            throw new NotSupportedException(nameof(OnCloseImportExportWindow));
        }

        public void ShowImportExportSourceWindow(Core.ViewModel.IDeviceWindowViewModel deviceWindowViewModel, WindowType windowType)
        {
            throw new NotSupportedException(nameof(ShowImportExportSourceWindow));
        }

        public void CloseImportExportWindow()
        {
            throw new NotSupportedException(nameof(CloseImportExportWindow));
        }

        public void ShowNewDeviceModal(Action<List<Device>> newDeviceCallback, Device selectedDevice)
        {
            throw new NotSupportedException(nameof(ShowNewDeviceModal));
        }

        public void ShowInitialLoginImportDevice()
        {
            throw new NotSupportedException(nameof(ShowInitialLoginImportDevice));
        }

        public void ShowXmlImporterWindow(Action<bool, string> xmlImporterCallback)
        {
            throw new NotSupportedException(nameof(ShowXmlImporterWindow));
        }

        public bool ConfigureRegisterServer()
        {
            throw new NotSupportedException(nameof(ConfigureRegisterServer));
        }

        public void ShowDeviceRegisterConnectionModal(Device device)
        {
            throw new NotSupportedException(nameof(ShowDeviceRegisterConnectionModal));
        }

        public void ShowRegisterServerConfiguredModal()
        {
            throw new NotSupportedException(nameof(ShowRegisterServerConfiguredModal));
        }

        public void OpenWebInterface(Device device)
        {
            throw new NotSupportedException(nameof(OpenWebInterface));
        }

        public void ShowFirmwareUpdateModal(Device device)
        {
            throw new NotSupportedException(nameof(ShowFirmwareUpdateModal));
        }

        public Core.ViewModel.IImportDeviceValvoTecViewModel GetImportDeviceValvoTecViewModel()
        {
            throw new NotSupportedException(nameof(GetImportDeviceValvoTecViewModel));
        }

        public void ShowImportIsicDevicesWindow(Core.ViewModel.IDeviceWindowViewModel deviceVM)
        {
            throw new NotSupportedException(nameof(ShowImportIsicDevicesWindow));
        }

        public void ShowModalValidateConnection( UnauthorizedRegisterAttempt unauthorizedRegister)
        {
            throw new NotSupportedException(nameof(ShowModalValidateConnection));
        }

        public void ShowUnauthorizedRegisterDevicesModal()
        {
            throw new NotSupportedException(nameof(ShowUnauthorizedRegisterDevicesModal));
        }

        public void OpenRegisterTutorial()
        {
            throw new NotSupportedException(nameof(OpenRegisterTutorial));
        }
    }
}
