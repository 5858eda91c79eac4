/*
 * Models one encoder stream's audio and video settings as a bindable object. Each setter stores
 * its value and raises PropertyChanged for its own name plus any derived property that depends on
 * it. The supported resolution and frame-rate pairs feed two computed lists, so setting those
 * pairs, or the chosen resolution, re-announces SupportedResolutionType and SupportedFPS. Reading
 * SupportedFPS can also change FPS. Setting BitRate copies nonzero values into PersonalizedBitRate
 * and flips the custom bit-rate visibility. A copy constructor duplicates instances and a
 * reflection-based ToString dumps them.
 */
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValvoTec.Model.DeviceSettings
{
    public class AudioVideoEncoderProperties : NotifyPropertyChanged
    {
        public EncoderStreamType MainStreamType { get; set; }
        // Video
        public string VideoStandard { get; set; }
        private bool _isVideoEnabled;

        public bool IsVideoEnabled
        {
            get { return _isVideoEnabled; }
            set
            {
                _isVideoEnabled = value;
                OnPropertyChanged("IsVideoEnabled");
            }
        }
        private List<VideoCompressionType> _supportedVideoCompressionType;

        public List<VideoCompressionType> SupportedVideoCompressionType
        {
            get { return _supportedVideoCompressionType; }
            set
            {
                _supportedVideoCompressionType = value;
                OnPropertyChanged("SupportedVideoCompressionType");
            }
        }
        private VideoCompressionType _videoCompressionType;

        public VideoCompressionType VideoCompressionType
        {
            get { return _videoCompressionType; }
            set
            {
                _videoCompressionType = value;
                OnPropertyChanged("VideoCompressionType");
            }
        }
        private List<H264ProfileRank> _supportedH264ProfileRank;

        private H264ProfileRank _h264ProfileRank;

        /// <summary>
        /// Each pair holds a resolution and the highest frame rate it supports; SupportedFPS
        /// expands that maximum into the range 1 to max.
        /// </summary>
        private List<Tuple<ImageSizeType, int>> _supportedResolutionAndFps;

        public List<Tuple<ImageSizeType, int>> SupportedResolutionAndFps
        {
            get { return _supportedResolutionAndFps; }
            set
            {
                _supportedResolutionAndFps = value;
                OnPropertyChanged("SupportedResolutionAndFps");
                // Both derived lists read this list, so they must be re-announced here or bound
                // views keep the old options.
                OnPropertyChanged("SupportedResolutionType");
                OnPropertyChanged("SupportedFPS");
            }
        }

        public List<ImageSizeType> SupportedResolutionType
        {
            get
            {
                // Returns null, not an empty list, when no pairs have been assigned.
                return SupportedResolutionAndFps?.Select(t => t.Item1).ToList();
            }
        }

        private ImageSizeType _resolutionType;

        public ImageSizeType ResolutionType
        {
            get { return _resolutionType; }
            set
            {
                _resolutionType = value;
                OnPropertyChanged("ResolutionType");
                // The frame-rate choices depend on the chosen resolution, so views must re-read
                // SupportedFPS whenever it changes.
                OnPropertyChanged("SupportedFPS");
            }
        }

        public List<int> SupportedFPS
        {
            get
            {
                // With no pair list, an empty one or no resolution, the getter returns null and
                // leaves FPS untouched.
                if (SupportedResolutionAndFps != null && ResolutionType != null && SupportedResolutionAndFps.Count > 0)
                {
                    List<int> list = new List<int>();

                    // When ResolutionType.Count is 1, the pair is matched by equality with the
                    // chosen resolution. Otherwise, or when no equal entry exists, matching falls
                    // back to comparing Name.
                    if (ResolutionType.Count == 1 && SupportedResolutionAndFps.FirstOrDefault(t => t.Item1 == ResolutionType) != null)
                    {
                        // Example: a pair holding the chosen resolution and 25 yields 1, 2, ...,
                        // 25; a maximum of 0 yields an empty list, and a negative one makes
                        // Enumerable.Range throw.
                        list = Enumerable.Range(1, SupportedResolutionAndFps.First(t => t.Item1 == ResolutionType).Item2).ToList();
                    }
                    else if (SupportedResolutionAndFps.FirstOrDefault(t => t.Item1.Name == ResolutionType.Name) != null)
                    {
                        list = Enumerable.Range(1,SupportedResolutionAndFps.First(t => t.Item1.Name==ResolutionType.Name).Item2).ToList();
                    }

                    // Reading this getter has a side effect: an FPS outside the new list is reset
                    // to 1, which raises its own notification. With choices 1 to 25 and FPS 30,
                    // FPS becomes 1; if no pair matched, the list is empty and FPS is set to 1 as
                    // well.
                    if (!list.Contains(FPS))
                    {
                        FPS = 1;
                    }
                    return list;
                }
                return null;
            }
        }

        private int _fps;

        public int FPS
        {
            get { return _fps; }
            set
            {
                _fps = value;
                OnPropertyChanged("FPS");
            }
        }
        private BitRateControlType _bitRateControl;

        public BitRateControlType BitRateControl
        {
            get { return _bitRateControl; }
            set
            {
                _bitRateControl = value;
                OnPropertyChanged("BitRateControl");
                // Quality is only shown for variable bit rate, so its visibility must be
                // re-announced with this value.
                OnPropertyChanged("IsBitRateQualityVisible");
            }
        }

        public bool IsBitRateQualityVisible => BitRateControl == BitRateControlType.VBR;

        private QualityType _bitRateQuality;

        public QualityType BitRateQuality
        {
            get { return _bitRateQuality; }
            set
            {
                _bitRateQuality = value;
                OnPropertyChanged("BitRateQuality");
            }
        }
        private List<int> _supportedBitRate;

        public List<int> SupportedBitRate
        {
            get { return _supportedBitRate; }
            set
            {
                _supportedBitRate = value;
                OnPropertyChanged("SupportedBitRate");
            }
        }
        private int _bitRate;

        public int BitRate
        {
            get { return _bitRate; }
            set
            {
                _bitRate = value;
                // Zero means a custom rate, so a nonzero value is mirrored into
                // PersonalizedBitRate for the custom field to start from. Example: setting 2048
                // and then 0 leaves PersonalizedBitRate at 2048 and makes the custom field
                // visible.
                if (value != 0)
                    PersonalizedBitRate = value;
                OnPropertyChanged("BitRate");
                OnPropertyChanged("PersonalizedBitRateVisibility");
            }
        }
        public System.Windows.Visibility PersonalizedBitRateVisibility
        {
            get
            {
                // Visible only when BitRate is 0, the custom-rate case.
                if (BitRate != 0)
                    return System.Windows.Visibility.Collapsed;
                return System.Windows.Visibility.Visible;
            }
        }
        private int _personalizedBitRate;

        public int PersonalizedBitRate
        {
            get { return _personalizedBitRate; }
            set
            {
                _personalizedBitRate = value;
                OnPropertyChanged("PersonalizedBitRate");
            }
        }
        // Audio
        private bool _isAudioEnabled;

        public bool IsAudioEnabled
        {
            get { return _isAudioEnabled; }
            set
            {
                _isAudioEnabled = value;
                OnPropertyChanged("IsAudioEnabled");
            }
        }
        private List<AudioCompressionType> _supportedAudioCompressionType;

        public List<AudioCompressionType> SupportedAudioCompressionType
        {
            get { return _supportedAudioCompressionType; }
            set
            {
                _supportedAudioCompressionType = value;
                OnPropertyChanged("SupportedAudioCompressionType");
            }
        }
        private AudioCompressionType _audioCompressionType;

        public AudioCompressionType AudioCompressionType
        {
            get { return _audioCompressionType; }
            set
            {
                _audioCompressionType = value;
                OnPropertyChanged("AudioCompressionType");
            }
        }
        private Channel _channel;

        public Channel Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }

        public AudioVideoEncoderProperties()
        {
            // The lists start empty rather than null; Channel is left null.
            VideoStandard = string.Empty;
            SupportedVideoCompressionType = new List<VideoCompressionType>();
            SupportedResolutionAndFps = new List<Tuple<ImageSizeType, int>>();
            SupportedBitRate = new List<int>();
            SupportedAudioCompressionType = new List<AudioCompressionType>();
        }

        public AudioVideoEncoderProperties(AudioVideoEncoderProperties audioVideoEncoderProperties)
        {
            // The lists and Channel are assigned by reference, so the copy and the source share
            // them. Changing a shared list's contents shows in both, while reassigning a property
            // on one does not.
            MainStreamType = audioVideoEncoderProperties.MainStreamType;
            VideoStandard = audioVideoEncoderProperties.VideoStandard;
            IsVideoEnabled = audioVideoEncoderProperties.IsVideoEnabled;
            SupportedVideoCompressionType = audioVideoEncoderProperties.SupportedVideoCompressionType;
            VideoCompressionType = audioVideoEncoderProperties.VideoCompressionType;
            SupportedResolutionAndFps = audioVideoEncoderProperties.SupportedResolutionAndFps;
            ResolutionType = audioVideoEncoderProperties.ResolutionType;
            FPS = audioVideoEncoderProperties.FPS;
            BitRateControl = audioVideoEncoderProperties.BitRateControl;
            BitRateQuality = audioVideoEncoderProperties.BitRateQuality;
            SupportedBitRate = audioVideoEncoderProperties.SupportedBitRate;
            BitRate = audioVideoEncoderProperties.BitRate;
            // Must stay after BitRate, because that setter overwrites PersonalizedBitRate with any
            // nonzero rate; this line restores the source's own custom value.
            PersonalizedBitRate = audioVideoEncoderProperties.PersonalizedBitRate;
            IsAudioEnabled = audioVideoEncoderProperties.IsAudioEnabled;
            SupportedAudioCompressionType = audioVideoEncoderProperties.SupportedAudioCompressionType;
            AudioCompressionType = audioVideoEncoderProperties.AudioCompressionType;
            Channel = audioVideoEncoderProperties.Channel;
        }

        public override string ToString()
        {
            // Writes each instance field, public or private, that reflection returns for the
            // runtime type as name:value, one per line; a null value prints as nothing after the
            // colon.
            return (string.Join("\n", GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Select(field => { return field.Name + ":" + field.GetValue(this)?.ToString(); }).ToList()));
        }
    }
}
