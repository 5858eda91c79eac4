/*
 * Declares the contract for the local recording tab: a channel chosen from a Channel device tree,
 * settable IsActive and IsSaving flags, and commands for copy, save, cancel, service control,
 * channel deletion and time plans.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface ILocalRecordingViewModel : ITabViewModel
	{
		bool IsActive { get; set; }
		bool IsSaving { get; set; }
		Channel SelectedChannel { get; set; }
		IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

		ICommand CopyCommand { get; }
		ICommand SaveCommand { get; }
		ICommand CancelCommand { get; }
		ICommand TimePlanSetupCommand { get; }

		ICommand StartServiceCommand { get; }
		ICommand StopServiceCommand { get; }
		ICommand DeleteChannelCommand { get; }
	}
	#endregion
}
