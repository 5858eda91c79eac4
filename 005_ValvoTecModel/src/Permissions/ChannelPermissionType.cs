/*
 * Per-channel permission kinds numbered 0 to 6; they are not bit flags, so a value holds one kind.
 */
namespace ValvoTec.Model.Permissions
{
    public enum ChannelPermissionType
    {
        Visualization,
        Playback,
        PTZ,
        Export,
        Audio,
        Recording,
        DeviceSettings
    }
}
