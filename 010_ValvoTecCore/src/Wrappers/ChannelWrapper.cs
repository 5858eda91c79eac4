/*
 * Tree-view node for one channel, or any other object placed in Content, exposing check, enable,
 * visibility, selection and expansion flags with change notifications. Two of them are derived:
 * IsChecked reads false whenever the node is disabled, and IsVisible is false for hidden channels
 * and for channels that are single on their device. Setters that affect a derived property also
 * raise a notification for it, which keeps bindings in step.
 */
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ValvoTec.Core.Wrappers
{
    /// <summary>
    /// Used for devies tree view
    /// </summary>
    public class ChannelWrapper : NotifyPropertyChanged, ITreeViewWrapper
    {
        private object _channel;
        private bool _isChecked;
        private bool _isEnabled;
        private bool _isVisible;
        private bool _isHiddenChannel;
        private bool _isSelected;
        private bool _isExpanded;
        private bool _isExpanderVisible;
        private bool _isAlarmChannel;

        public ICommand ExpandingCommand { get; set; }

        public object Content
        {
            get => _channel;
            set
            {
                _channel = value;
                OnPropertyChanged("Content");
                OnPropertyChanged("IsSingle");
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Property to NOT display device name in multichannel DVR/NVR
        /// </summary>
        public bool IsSingle
        {
            get
            {
                // IsSingle is true when Content is a Channel flagged IsSingle or when its device
                // has exactly one channel. A null device or channel list gives false, and so does
                // any content that is not a Channel.
                Channel channel = Content as Channel;
                if (channel != null)
                {
                    if (channel.IsSingle)
                        return true;
                    return channel?.Device?.Channels?.Count == 1;
                }
                return false;
            }
        }

        public bool IsHiddenChannel
        {
            get => _isHiddenChannel;
            set
            {
                _isHiddenChannel = value;
                OnPropertyChanged("IsHiddenChannel");
                OnPropertyChanged("IsVisible");
            }
        }

        public bool IsVisible
        {
            // For example, a channel on a multi-channel device that is not hidden shows. Setting
            // IsHiddenChannel, or the device having only one channel, hides it even though
            // _isVisible stays true.
            get => !IsHiddenChannel && !IsSingle && _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public bool IsChecked
        {
            get
            {
                // A disabled node always reports unchecked, but the stored _isChecked is kept and
                // comes back when the node is enabled again.
                if (!_isEnabled) return false;
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
                // IsChecked depends on _isEnabled, so its change is announced here as well.
                OnPropertyChanged("IsChecked");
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

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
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

        public bool IsAlarmChannel
        {
            get => _isAlarmChannel;
            set
            {
                _isAlarmChannel = value;
                OnPropertyChanged("IsAlarmChannel");
            }
        }

        private void ExecuteExpandingCommand(object obj)
        {
            System.Console.WriteLine("Expanded on ChannelWrapper");
        }

        private bool CanExecuteExpandingCommand(object obj)
        {
            return true;
        }

        public ChannelWrapper(object content, bool IsChecked = true, bool IsEnabled = true, bool IsVisible = true, bool IsAlarmChannel = false)
        {
            // Content is set first, so the IsSingle and IsVisible notifications fire against the
            // real content. IsChecked is stored before IsEnabled, so its getter reads false until
            // IsEnabled is applied.
            Content = content;
            this.IsChecked = IsChecked;
            this.IsEnabled = IsEnabled;
            this.IsVisible = IsVisible;
            this.IsAlarmChannel = IsAlarmChannel;
            this.IsExpanderVisible = true;
            ExpandingCommand = new RelayCommand(ExecuteExpandingCommand, CanExecuteExpandingCommand);
        }

        public static List<ChannelWrapper> WrapList(List<object> inputList, bool IsAlarmChannel = false)
        {
            // Every wrapper starts checked, enabled and visible; only the alarm flag is passed
            // through for the whole list.
            return inputList.Select(i => new ChannelWrapper(i, true, true, true, IsAlarmChannel)).ToList();
        }
    }
}
