/*
 * Decides whether a device may use multibox SDK methods by checking its model against nine
 * excluded model names. Anything else, including a null device or a blank model, counts as
 * compatible.
 */
using ValvoTec.Model.Devices;

namespace ValvoTec.MelnonexSDK.Utils;

public class MultiboxCompatibilityUtil
{
    /// <summary>
    /// Determines if a device is compatible with multibox SDK methods
    /// </summary>
    public static bool IsDeviceCompatibleWithMultibox(Device device)
    {
        if (device != null && !string.IsNullOrWhiteSpace(device.Model))
        {
            // Upper-casing makes the case-sensitive Contains checks match any casing: "mhdx 1008
            // v2" becomes "MHDX 1008 V2" and returns false.
            var upperModel = device.Model.ToUpper();

            // Mark some devices as not multibox-compatible
            if (upperModel.Contains("MHDX 1004") ||
                upperModel.Contains("MHDX 1008") ||
                upperModel.Contains("MHDX 1016") ||
                upperModel.Contains("MHDX 1032") ||
                upperModel.Contains("MHDX 3004") ||
                upperModel.Contains("MHDX 3008") ||
                upperModel.Contains("MHDX 3016") ||
                upperModel.Contains("MHDX 5108") ||
                upperModel.Contains("MHDX 5116"))
                return false;
        }

        return true;
    }
}
