namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// The params to use the ChangeChannel method in the VideoSourceManager
    /// </summary>
    public class ChangeChannelParams
    {
        /// <summary>
        /// Constructor used to handle the parameters to change a Channel.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="streamType"></param>
        /// <param name="aspectRatio"></param>
        /// <param name="setAuto">Parameter to set the new config from device or not</param>
        /// <param name="forceRestart">Parameter to close and reopen the chanel video stream</param>
        /// <param name="fisheyeType"></param>
        /// <param name="fisheyeVisualization"></param>
        public ChangeChannelParams(Channel channel, 
            StreamType? streamType = null,
            AspectRatio? aspectRatio = null,
            bool setAuto = true,
            bool forceRestart = false,
            FisheyeType? fisheyeType = null,
            FisheyeVisualization? fisheyeVisualization = null,
            bool isFinishedLoading = false,
            bool isPlaylist = false)
        {
            // Channel is the only required argument, and there is no parameterless constructor. A
            // null stream type, aspect ratio or fisheye value means none was given. The SetAuto
            // property initializer is always overwritten here by setAuto, which also defaults to
            // true.
            Channel = channel;
            StreamType = streamType;
            AspectRatio = aspectRatio;
            SetAuto = setAuto;
            ForceRestart = forceRestart;
            FisheyeType = fisheyeType;
            FisheyeVisualization = fisheyeVisualization;
            IsFinishedLoading = isFinishedLoading;
            IsPlaylist = isPlaylist;
        }

        /// <summary>
        /// The Channel that should be changed.
        /// </summary>
        public Channel Channel { get; set; }
        /// <summary>
        /// The new Channel stream type.
        /// </summary>
        public StreamType? StreamType { get; set; }

        /// <summary>
        /// The new Channel aspect ratio
        /// </summary>
        public AspectRatio? AspectRatio { get; set; }

        /// <summary>
        /// Parameter to set the new settings automatically from device.
        /// </summary>
        public bool SetAuto { get; set; } = true;

        /// <summary>
        /// Reposition the VideoControl
        /// </summary>
        public bool ForceRestart { get; set; }

        /// <summary>
        /// The new fisheye lens type, or null when none was passed.
        /// </summary>
        public FisheyeType? FisheyeType { get; set; }

        /// <summary>
        /// The new visualization mode for the fisheye lens device
        /// </summary>
        public FisheyeVisualization? FisheyeVisualization { get; set; }

        /// <summary>
        /// Flag that indicates is the loading from playlist finished
        /// </summary>
        public bool IsFinishedLoading { get; set; }

        /// <summary>
        /// Flag that indicates if the channel is a playlist
        /// </summary>
        public bool IsPlaylist { get; set; }
    }
}
