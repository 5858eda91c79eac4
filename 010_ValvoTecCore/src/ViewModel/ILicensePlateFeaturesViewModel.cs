/*
 * Declares the contract for a modal view model that configures license plate recognition on a
 * channel picked from a Channel device tree. It extends IModalViewModel, so it also exposes
 * CloseCommand. The current choice lives in settable Device, Channel and LPRChannel properties,
 * and SetSelected takes a device and a channel together.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

	public interface ILicensePlateFeaturesViewModel : IModalViewModel
	{
		IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
		bool FilterDevicesByLPR { get; set; }
		Device SelectedDevice { get; set; }
		Channel SelectedChannel { get; set; }
		LPRChannel SelectedLPRChannel { get; set; }
		bool NoItemTextVisibility { get; }
		bool IsSelectedChannelLPR { get; set; }
		bool IsAccessListEnabled { get; set; }
		bool IsSecondaryChannelsConfigured { get; set; }

		ICommand ChangeFilterStateCommand { get; }
		ICommand ChangeLPREnabledStateCommand { get; }
		ICommand ChangeAccessListEnabledStateCommand { get; }
		ICommand ConfigureBlacklistCommand { get; }
		ICommand DisassociateBlacklistCommand { get; }
		ICommand ConfigureWhitelistCommand { get; }
		ICommand DisassociateWhitelistCommand { get; }
		ICommand ConfigureSecondaryChannelsCommand { get; }
        ICommand ClearSecondaryChannelCommand { get; }
        ICommand ConfigureAlarmChannelsCommand { get; }

        /// <summary>
        /// Takes device and channel in one call, beside the separately settable SelectedDevice and
        /// SelectedChannel properties.
        /// </summary>
        void SetSelected(Device device, Channel channel);
	}
    #endregion
}
