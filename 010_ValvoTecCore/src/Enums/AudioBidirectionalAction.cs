/*
 * Disable is zero, so a default AudioBidirectionalAction reads as disabled.
 */
namespace ValvoTec.Core.Enums
{
    public enum AudioBidirectionalAction
    {
        Disable,
        ActiveDevice,
        ActiveChannel
    }
}
