/*
 * Tree-view node for a DeviceGroup whose children are DeviceWrapper nodes. Setting a definite
 * IsChecked pushes it to every enabled device. Each device's IsChecked or IsEnabled change
 * triggers ReloadChecked, which derives this node's state as true, false or null from its enabled
 * devices. A disabled group reports IsChecked as false regardless of the stored value, and
 * IsEnabled itself is recomputed from the devices whenever one of them changes its enabled state.
 */
using ValvoTec.Core.Utils;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

namespace ValvoTec.Core.Wrappers
{
    public class DeviceGroupWrapper : NotifyPropertyChanged, ITreeViewWrapper
    {
        private DeviceGroup _device;
        private bool? _isChecked;
        private bool _isEnabled;
        private ObservableCollection<DeviceWrapper> _devices;
        /// <summary>
        /// Set during the IsChecked setter, so ReloadChecked ignores the IsChecked events that the
        /// updated devices raise back.
        /// </summary>
        private bool _locked;
        private bool _isVisible;
        private bool _isExpanded;
        private bool _isSelected;
        private bool _isExpanderVisible;
        private IDeviceService _deviceService;

        public ICommand ExpandingCommand { get; set; }

        public ObservableCollection<DeviceWrapper> Devices
        {
            get { return _devices; }
            set
            {
                // The previous collection and its items are detached before the swap, so only the
                // current devices can trigger recomputation.
                if (_devices != null)
                {
                    _devices.CollectionChanged -= DevicesProppertyChanged;
                    Unsubscribe(_devices);
                }

                _devices = value;

                if (_devices != null)
                {
                    _devices.CollectionChanged += DevicesProppertyChanged;
                    Subscribe(_devices);
                    ReloadChecked();
                }

                OnPropertyChanged("Devices");
            }
        }
        public DeviceGroup Content
        {
            get => _device;
            set
            {
                _device = value;
                OnPropertyChanged("Content");
            }
        }

        private void ExecuteExpandingCommand(object obj)
        {
            System.Console.WriteLine("Expanded on DeviceGroupWrapper");
        }

        private bool CanExecuteExpandingCommand(object obj)
        {
            return true;
        }

        public bool? IsChecked
        {
            get
            {
                // A disabled group always reads unchecked; the stored tri-state survives and shows
                // again once the group is re-enabled.
                if (!_isEnabled) return false;
                return _isChecked;
            }
            set
            {
                _locked = true;
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");

                    // Only true or false cascade, and disabled devices keep their own state; each
                    // device then applies the value to its own eligible channels.
                    if (_isChecked.HasValue)
                    {
                        if (Devices != null)
                        {
                            foreach (DeviceWrapper device in Devices)
                            {
                                if (device.IsEnabled)
                                    device.IsChecked = _isChecked;
                            }
                        }
                    }
                }
                _locked = false;
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled; set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Selection is also written onto the DeviceGroup model, so Content must be set
                // before IsSelected.
                Content.IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsExpanderVisible
        {
            get => _isExpanderVisible;
            set
            {
                _isExpanderVisible = value;
                OnPropertyChanged("IsExpanderVisible");
            }
        }

        public DeviceGroupWrapper(DeviceGroup content, List<DeviceWrapper> Devices, bool? IsChecked = true, bool IsEnabled = true, bool IsVisible = true, IDeviceService deviceService = null)
        {
            Content = content;
            // Devices is still null here, so this only sets the field without cascading.
            // ReloadChecked in the Devices setter, and again at the end, then replaces it with the
            // state derived from the devices.
            this.IsChecked = IsChecked;
            this.Devices = new ObservableCollection<DeviceWrapper>(Devices);
            _deviceService = deviceService;
            this.IsEnabled = IsEnabled;
            this.IsVisible = IsVisible;
            this.IsExpanded = true;
            this.IsExpanderVisible = true;
            _locked = false;
            ExpandingCommand = new RelayCommand(ExecuteExpandingCommand, CanExecuteExpandingCommand);

            ReloadChecked();
        }

        private void DevicesProppertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var removed = e.OldItems;
            if (removed != null)
            {
                Unsubscribe(removed);
            }
            var added = e.NewItems;
            if (added != null)
            {
                Subscribe(added);
            }
            ReloadChecked();
        }

        private void Subscribe(IEnumerable collection)
        {
            foreach (DeviceWrapper wrapper in collection)
            {
                wrapper.PropertyChanged += OnDeviceWrapperChanged;
            }
        }

        private void Unsubscribe(IEnumerable collection)
        {
            foreach (DeviceWrapper wrapper in collection)
            {
                wrapper.PropertyChanged -= OnDeviceWrapperChanged;
            }
        }

        private void OnDeviceWrapperChanged(object sender, PropertyChangedEventArgs e)
        {
            // An IsEnabled change runs both reloads, enablement first and then the check state,
            // because disabled devices drop out of the vote.
            if (e.PropertyName.Equals("IsEnabled"))
            {
                ReloadEnabled();
            }

            if (e.PropertyName.Equals("IsChecked") || e.PropertyName.Equals("IsEnabled"))
            {
                ReloadChecked();
            }
        }

        private void ReloadChecked()
        {
            var areAllChecked = true;
            var areAllUnChecked = true;

            // The lock test must come before the loop. The setter reads _isChecked for every
            // device, so a recomputation after the first device changed would set this node to
            // null and send null to the remaining devices.
            if (_locked) return;
            if (Devices == null) return;

            // For example, enabled devices true, true, null give null at the third device, and
            // enabled true and false give null. With no enabled devices or an empty list, both
            // flags stay true and the group becomes false.
            foreach (var item in Devices)
            {
                if (item.IsEnabled)
                {
                    if (!item.IsChecked.HasValue)
                    {
                        areAllUnChecked = false;
                        areAllChecked = false;
                    }
                    else if (item.IsChecked == true)
                    {
                        areAllUnChecked = false;
                    }
                    else
                    {
                        areAllChecked = false;
                    }

                    if (!areAllChecked && !areAllUnChecked)
                        break;
                }

            }

            // The field is assigned rather than the property, so no cascade down to the devices
            // begins.
            if (areAllUnChecked)
                _isChecked = false;
            else if (areAllChecked)
                _isChecked = true;
            else
                _isChecked = null;

            OnPropertyChanged("IsChecked");
        }
        private void ReloadEnabled()
        {
            // An empty group counts as enabled. Otherwise one enabled device is enough: devices
            // enabled {false, true} give true, and {false, false} give false.
            if (Devices == null || Devices.Count == 0)
            {
                IsEnabled = true;
                return;
            }

            foreach (var device in Devices)
            {
                if (device.IsEnabled)
                {
                    IsEnabled = true;
                    return;
                }
            }
            IsEnabled = false;
        }
    }
}
