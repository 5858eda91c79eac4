/*
 * Device error for local video playback; without arguments its message is FileNotFound and its
 * ErrorCode is 0.
 */
namespace ValvoTec.Core.Exceptions
{
    public class LocalVideoPlaybackException : DeviceException
    {
        public LocalVideoPlaybackException(string message = "FileNotFound") : base(message)
        {
        }
    }
}
