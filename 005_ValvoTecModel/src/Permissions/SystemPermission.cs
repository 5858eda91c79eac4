/*
 * Bit-flag system permissions: each member is its own power of two, so they combine with OR and
 * are tested with HasFlag or a mask.
 */
using System;

namespace ValvoTec.Model.Permissions
{
    [Flags]
    public enum SystemPermission : int
    {
        None = 0,
        Visualization = 1,
        Playback = 2,
        Alarm = 4,
        Log = 8,
        Map = 16,
        Devices = 32,
        DeviceConfiguration = 64,
        AlarmConfiguration = 128,
        VideoGridSequence = 256,
        LocalRecording = 512,
        SystemSettings = 1024,
        LocalMedia = 2048,
        LicensePlate = 4096,
        SystemExport = 8192,
        FaceRecognition = 16384,
        LiveVideo = 32768,
        /// <summary>
        /// 65535 is all sixteen bits above OR'd together; a flag at 65536 would fall outside All
        /// unless this value grows.
        /// </summary>
        All = 65535
    }
}
