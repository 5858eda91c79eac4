/*
 * Turns a DeviceSettingsResult into the resource message shown in the result modal.
 */
using ValvoTec.Core.Enums;
using ValvoTec.Model.Devices;

namespace ValvoTec.ViewModel.Utils
{
    public static class DeviceSettingsUtils
    {
        public static string GetResultModalMessage(DeviceSettingsResult result)
        {
            switch (result)
            {
                case DeviceSettingsResult.Success:
                    return StringResources.Settings_Saved_Successfully;
                case DeviceSettingsResult.Error:
                    return StringResources.Settings_Failed_To_Save_In_Device;
                case DeviceSettingsResult.NotSavedLocally:
                    return StringResources.Settings_Failed_To_Save_Locally;
                // Any other result value gives an empty message.
                default:
                    return "";
            }
        }
    }
}
