/*
 * Compares imported devices with registered ones, maps each conflict label to an icon resource
 * key, and sends the devices the user selected to the export service. Import drops rows marked
 * "Same" from the bound DTO list and picks the matching devices. It starts the import through the
 * view manager, waits for it and shows failures in an error modal. It then clears the DTO list and
 * its device list and asks the device window model to remove duplicate found devices, so each
 * completed call uses up the current list.
 */
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace ValvoTec.ViewModel.ImportDevice
{
    public class ImportGuardianViewModel : ViewModelBase, IImportGuardianViewModel
    {
        #region Private Property

        private readonly IGuardianService _service;
        private List<Device> _originalDevices = new List<Device>();
        /// <summary>
        /// Public field backing ListDeviceDto; assigning it directly skips the change notification
        /// the property raises.
        /// </summary>
        public ObservableCollection<DeviceDto> _listDto = new ObservableCollection<DeviceDto>();
        private string _selectedItens;
        private string _all;
        private readonly IExportService _exportService;
        /// <summary>
        /// Source that Import filters by the selected rows; it is emptied by every Import that runs
        /// to the end.
        /// </summary>
        private List<Device> _devicesToGuardian = new List<Device>();
        private string _UserName;
        private string _Password;
        private readonly IDeviceWindowViewModel _model;
        private readonly IViewManager _viewManager;
        #endregion

        #region Public Property

        private string UserName
        {
            get => _UserName;
            set { _UserName = value; }
        }

        private string Password
        {
            get => _Password;
            set { _Password = value; }
        }

        public string All
        {
            get { return _all; }
            set
            {
                _all = value;
                OnPropertyChanged("All");
            }
        }
        public string SelectedItens
        {
            get { return _selectedItens; }
            set
            {
                _selectedItens = value;
                OnPropertyChanged("SelectedItens");
            }
        }

        public ObservableCollection<DeviceDto> ListDeviceDto
        {
            get => _listDto;
            set
            {
                _listDto = value;
                OnPropertyChanged(nameof(ListDeviceDto));
            }
        }

        #endregion Public Property

        #region Constructor

        public ImportGuardianViewModel(IGuardianService service, IExportService export, IDeviceWindowViewModel model, IViewManager viewManager)
        {
            _service = service;
            _exportService = export;
            _model = model;
            _viewManager = viewManager;
        }

        #endregion


        #region Public Methods
        /// <summary>
        /// Returns true at the first field that differs, and false if either argument is null.
        /// Ports are always compared, but a string field counts only when x's value is non-empty.
        /// So x.Name "" against y.Name "Gate" is not divergent, while "Gate" against "" is. String
        /// comparisons are ordinal and case-sensitive.
        /// </summary>
        public bool IsDivergent(Device x, Device y)
        {
            if ((x == null) || (y == null))
            {
                return false;
            }

            if (x.Port != y.Port)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(x.Address) && x.Address != y.Address)
            {
                return true;
            }

            if (x.HttpPort != y.HttpPort)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(x.Name) && x.Name != y.Name)
            {
                return true;
            }

            if (x.P2pHttpPort != y.P2pHttpPort)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(x.AddressPortOrSerialNumber) && x.AddressPortOrSerialNumber != y.AddressPortOrSerialNumber)
            {
                return true;
            }

            // A set password counts as divergent when either the password or the user name differs.
            if (!string.IsNullOrEmpty(x.Password) && (!x.Password.Equals(y.Password) || !string.Equals(x.UserName, y.UserName)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matching is exact and case-sensitive; any other label, null included, gives an empty
        /// string.
        /// </summary>
        public string Icons(string alert)
        {
            if (alert == "New")
            {
                return "ValvoTec_NewDevice";
            }
            else if (alert == "Duplicated")
            {
                return "ValvoTec_WarningNegativeCircle24";
            }
            else if (alert == "Divergent")
            {
                return "ValvoTec_EditDeviceRegistry";
            }

            return string.Empty;
        }
        public void Import()
        {
            // ListDeviceDto itself loses its "Same" entries. Conflict must be non-null on every item
            // or Equals throws.
            ListDeviceDto.Where(x => x.Conflict.Equals("Same")).ToList().ForEach(x => ListDeviceDto.Remove(x));
            // Keeps the devices whose AddressPortOrSerialNumber equals the Address of a row with
            // IsSelectedItem set.
            var DevicesToGuardian = _devicesToGuardian.Where(x => ListDeviceDto.Where(v => v.IsSelectedItem).Select(c => c.Address).Contains(x.AddressPortOrSerialNumber)).ToList();
            UserName = _exportService.ExportSystemSettings().ValvoTecUserName;

            if (DevicesToGuardian != null)
            {
                Task<List<Device>> returnCall = null;
                // The busy state and the import call run inside the view manager's Invoke at
                // normal priority; returnCall is read right after Invoke returns.
                _viewManager.Invoke(new Action(() =>
                {
                    _viewManager.SetBusy();
                    returnCall = _exportService.ImportDevices(
                        DevicesToGuardian.ToList(), Password, new Version(1, 2)
                    );
                }), System.Windows.Threading.DispatcherPriority.Normal);
                // Returning here skips the clearing at the end, so both lists keep their contents.
                if (returnCall is null)
                {
                    return;
                }

                // The task is waited for, so a failure is reported here.
                returnCall.ContinueWith(t => { }).Wait();
                // Waiting on the empty continuation does not rethrow, so the fault is read here.
                // Only the first inner exception is checked: an ExportException shows its own
                // message, and any other fault shows the FailAddDeviceGuardian key.
                if (returnCall.IsFaulted)
                {
                    if (returnCall.Exception != null && returnCall.Exception.InnerExceptions.FirstOrDefault() is ExportException)
                    {
                        _viewManager.ShowErrorModal("Error", returnCall.Exception.InnerExceptions.FirstOrDefault().Message);
                    }
                    else
                    {
                        _viewManager.ShowErrorModal("Error", "FailAddDeviceGuardian");
                    }
                }
            }
            else
            {
                _viewManager.ShowErrorModal("ImportDevicesStatus", "FailListEmptyGuardian");
            }
            // Runs after success and after a reported failure alike.
            ListDeviceDto.Clear();
            _devicesToGuardian.Clear();
            _model.RemoveDuplicatesFoundDevices();
        }
        #endregion
    }
}
