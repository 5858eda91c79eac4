/*
 * Wraps a device tree in a modal so a caller can pick channels. The tree is added as a child view
 * model. On OK, its selection goes to the caller's optional rule. The list is stored in
 * SelectedChannels and the modal closes as accepted only when the rule does not reject it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// Picks channels in the device tree; the choice is taken only when the caller's rule accepts it.
    /// </summary>
    public class SelectChannelModalViewModel : ModalViewModelBase, ISelectChannelModalViewModel
    {
        public SelectChannelModalViewModel(IViewManager viewManager, IDeviceTreeViewModel<Channel> deviceTreeViewModel) : base(viewManager)
        {
            DeviceTreeViewModel = deviceTreeViewModel;
            Children.Add(deviceTreeViewModel);
        }

        public string Title { get; set; } = "SelectChannel";
        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        public Func<List<Channel>, bool> ValidChannelFunction { get; set; }
        public List<Channel> SelectedChannels { get; private set; } = new List<Channel>();

        public ICommand OkCommand => new DelegateCommand(o =>
        {
            // An empty list stands in for no selection, so the rule never receives null.
            var channels = DeviceTreeViewModel.SelectedChannels ?? new List<Channel>();
            // With no rule set, null == false is false, so any selection, even an empty one, is
            // taken; only an explicit false keeps the modal open.
            if (ValidChannelFunction?.Invoke(channels) == false)
                return;
            SelectedChannels = channels;
            _viewManager.CloseModal(this, true);
        });
    }
}
