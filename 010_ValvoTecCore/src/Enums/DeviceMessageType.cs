/*
 * Device message kinds; BidirectionalAudioChanged is zero and is the default value.
 */
namespace ValvoTec.Core.Enums
{
    public enum DeviceMessageType
    {
        BidirectionalAudioChanged,
        SnapshotChanged,
        PlaybackDownloadChanged,
        ManualRecordingStopped
    }
}
