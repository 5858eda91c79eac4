/*
 * Tree-view node for a Device whose children are ChannelWrapper nodes, with tri-state checking and
 * enablement derived from the channels that are shown. A channel takes part when it is enabled and
 * either visible or single; only such channels receive a pushed-down IsChecked, count in
 * ReloadChecked and keep the device enabled. Channel IsChecked and IsEnabled events drive
 * ReloadChecked, IsVisible events drive ReloadExpanderVisibility, and _locked silences
 * recomputation while a push-down runs. A disabled device reports IsChecked as false.
 */
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace ValvoTec.Core.Wrappers
{
    public class DeviceWrapper : NotifyPropertyChanged, ITreeViewWrapper
    {
        private Device _device;
        private bool? _isChecked;
        private bool _isEnabled;
        private bool _isExpanderVisible;
        private ObservableCollection<ChannelWrapper> _channels;
        private bool _locked;
        private bool _isVisible;
        private bool _isExpanded;
        private bool _isSelected;


        public ICommand ExpandingCommand { get; set; }

        private void ExecuteExpandingCommand(object obj)
        {
            System.Console.WriteLine("Expanded on DeviceGroupWrapper");
        }

        private bool CanExecuteExpandingCommand(object obj)
        {
            return true;
        }

        public ObservableCollection<ChannelWrapper> Channels
        {
            get { return _channels; }
            set
            {
                if (_channels != null)
                {
                    _channels.CollectionChanged -= ChannelsProppertyChanged;
                    Unsubscribe(_channels);
                }

                _channels = value;

                if (_channels != null)
                {
                    _channels.CollectionChanged += ChannelsProppertyChanged;
                    Subscribe(_channels);
                    ReloadChecked();
                    ReloadExpanderVisibility();
                }

                OnPropertyChanged("Channels");
            }
        }
        public Device Content
        {
            get => _device;
            set
            {
                _device = value;
                OnPropertyChanged("Content");
            }
        }
        public bool? IsChecked
        {
            get
            {
                if (!_isEnabled) return false;
                return _isChecked;
            }
            set
            {
                _locked = true;
                if (_isChecked != value)
                {
                    _isChecked = value;
                    if (_isChecked.HasValue)
                    {
                        if (Channels != null)
                        {
                            foreach (ChannelWrapper channel in Channels)
                            {
                                // Channels receive value == true, so true pushes true and false
                                // pushes false. Disabled channels, and hidden channels that are
                                // not single, are left untouched.
                                if (channel.IsEnabled && (channel.IsVisible || channel.IsSingle))
                                    channel.IsChecked = value == true;
                            }
                        }
                    }
                    // Raised after the channels have been updated, so listeners already see the
                    // cascaded state.
                    OnPropertyChanged("IsChecked");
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

        public bool IsExpanderVisible
        {
            get => _isExpanderVisible;
            set
            {
                _isExpanderVisible = value;
                OnPropertyChanged("IsExpanderVisible");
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
                OnPropertyChanged("IsSelected");
            }
        }

        public DeviceWrapper(Device content, List<ChannelWrapper> Channels, bool? IsChecked = true, bool IsEnabled = true, bool IsVisible = true)
        {
            Content = content;
            // Channels is still null here, so this only stores the value. ReloadChecked in the
            // Channels setter and at the end replaces it only when the final condition in
            // ReloadChecked holds; otherwise the value passed in remains.
            this.IsChecked = IsChecked;
            this.Channels = new ObservableCollection<ChannelWrapper>(Channels);
            this.IsEnabled = IsEnabled;
            this.IsVisible = IsVisible;
            _locked = false;
            ExpandingCommand = new RelayCommand(ExecuteExpandingCommand, CanExecuteExpandingCommand);
            ReloadChecked();
        }

        public void ReloadExpanderVisibility()
        {
            // The expander shows when at least one channel is visible, so a single-channel device
            // whose only channel reads IsVisible false gets no expander.
            if (Channels == null)
            {
                IsExpanderVisible = false;
                return;
            }
            foreach (var child in Channels)
            {
                if (child.IsVisible)
                {
                    IsExpanderVisible = true;
                    return;
                }
            }
            IsExpanderVisible = false;
        }

        public void ReloadChecked()
        {
            var areAllChecked = true;
            var areAllUnChecked = true;
            // An empty channel list forces unchecked and returns before the lock test, without
            // raising IsChecked.
            if (!Channels.Any())
            {
                _isChecked = false;
                return;
            }

            if (_locked) return;
            if (Channels == null) return;

            // Only enabled channels that are visible or single vote. ChannelWrapper.IsChecked is a
            // plain bool, so there is no mixed input, and the loop stops once both a checked and
            // an unchecked channel have been seen.
            foreach (var item in Channels)
            {
                if (item.IsEnabled)
                {
                    if (item.IsVisible || item.IsSingle)
                    {
                        if (item.IsChecked)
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

            }
            // The derived state is applied only when the Device has at most one channel or every
            // wrapper is visible; otherwise _isChecked keeps its previous value, though IsChecked
            // is still raised. For example, a four-channel device with one hidden channel keeps
            // whatever state was last set or pushed.
            if (_device.Channels.Count <= 1 || Channels.All(m => m.IsVisible))
            {
                if (areAllUnChecked)
                    _isChecked = false;
                else if (areAllChecked)
                    _isChecked = true;
                else
                    _isChecked = null;
            }

            OnPropertyChanged("IsChecked");
        }

        private void ChannelsProppertyChanged(object sender, NotifyCollectionChangedEventArgs e)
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
            // Membership changes refresh both the check state and the expander, because added or
            // removed channels can change which ones are visible.
            ReloadExpanderVisibility();
        }

        private void Subscribe(IEnumerable collection)
        {
            foreach (ChannelWrapper wrapper in collection)
            {
                wrapper.PropertyChanged += OnDeviceWrapperChanged;
            }
        }

        private void Unsubscribe(IEnumerable collection)
        {
            foreach (ChannelWrapper wrapper in collection)
            {
                wrapper.PropertyChanged -= OnDeviceWrapperChanged;
            }
        }

        private void OnDeviceWrapperChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsEnabled"))
            {
                // An IsEnabled change first refreshes the device's own enablement, then falls
                // through to ReloadChecked below.
                ReloadEnabled();
            }
            if (e.PropertyName.Equals("IsChecked") || e.PropertyName.Equals("IsEnabled"))
            {
                ReloadChecked();
                return;
            }
            // A channel's visibility change only updates the expander here; the check state is not
            // recomputed for it.
            if (e.PropertyName.Equals("IsVisible"))
            {
                ReloadExpanderVisibility();
                return;
            }
        }
        private void ReloadEnabled()
        {
            // An empty or null list counts as enabled. Otherwise the device stays enabled while
            // one enabled channel is visible or single. For example, one enabled channel with
            // IsHiddenChannel set and not single, plus one disabled visible channel, gives false.
            if (Channels == null || Channels.Count == 0)
            {
                IsEnabled = true;
                return;
            }

            foreach (var channel in Channels)
            {
                if (channel.IsEnabled && (channel.IsVisible || channel.IsSingle))
                {
                    IsEnabled = true;
                    return;
                }
            }
            IsEnabled = false;
        }
    }
}
