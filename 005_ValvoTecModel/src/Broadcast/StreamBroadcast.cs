/*
 * Describes one restream job: the source is a camera channel read over RTSP, and the output is a
 * server endpoint plus key. The settable properties raise change notifications for UI binding.
 * InputAddress and OutputAddress are composed on each read from the current property values. State
 * and IsEditing track the job's run state and editing mode.
 */
using ValvoTec.Model.Devices;
using System;
using System.Web;

namespace ValvoTec.Model.Broadcast
{
    public class StreamBroadcast : NotifyPropertyChanged, IStreamBroadcast
    {
        #region Private members
        private Channel _channel;
        private string _endpoint;
        private string _authenticationKey;
        private string _serverAlias;
        private string _hResolution;
        private bool _hwacceleration;
        private string _streamType;
        private StreamExecutionState _state;
        private bool _isEditing;
        #endregion

        #region Public properties
        public Channel Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }

        /// <summary>
        /// A trailing slash is appended when missing, so OutputAddress joins cleanly. Example:
        /// "srv/app" followed by key "k1" gives "srv/app/k1".
        /// </summary>
        public string EndPoint
        {
            get { return _endpoint; }
            set
            {
                _endpoint = value;
                if (!_endpoint.EndsWith("/"))
                {
                    _endpoint += "/";
                }
                OnPropertyChanged("EndPoint");
            }
        }

        public string AuthenticationKey
        {
            get { return _authenticationKey; }
            set
            {
                _authenticationKey = value;
                OnPropertyChanged("AuthenticationKey");
            }
        }

        public string ServerAlias
        {
            get { return _serverAlias; }
            set
            {
                _serverAlias = value;
                OnPropertyChanged("ServerAlias");
            }
        }

        public string HResolution
        {
            get { return _hResolution; }
            set
            {
                _hResolution = value;
                OnPropertyChanged("HResolution");
            }
        }

        /// <summary>
        /// Not cached. Changing EndPoint or AuthenticationKey raises no notification for this
        /// property.
        /// </summary>
        public string OutputAddress
        {
            get { return EndPoint + AuthenticationKey; }
        }
        /// <summary>
        /// 构建视频源地址
        /// </summary>
        public string InputAddress
        {
            // Credentials are URL-encoded so reserved characters cannot break the URL.
            // Channel.Number is shifted by one, so channel 0 becomes "channel=1". StreamType
            // "Extra" selects subtype 1; any other value selects 0.
            get
            {
                if (Channel != null && Channel.Device != null)
                {
                    // 从Channel拿到相关IP、Port、UserName、Password、StreamType、ChannelNumber
                    return "rtsp://" + HttpUtility.UrlEncode(Channel.Device.UserName) + ":" + HttpUtility.UrlEncode(Channel.Device.Password) + "@" + Channel.Device.Address + ":" + Channel.Device.RtspPort + "/cam/realmonitor?channel=" + (Channel.Number + 1) + "&subtype=" + (StreamType == "Extra" ? "1" : "0");
                }
                // Returned when no channel or device is attached.
                return "";
            }
        }

        public bool HWAcceleration
        {
            get { return _hwacceleration; }
            set
            {
                _hwacceleration = value;
                OnPropertyChanged("HWAcceleration");
            }
        }

        public string StreamType
        {
            get { return _streamType; }
            set
            {
                _streamType = value;
                OnPropertyChanged("StreamType");
            }
        }

        public StreamExecutionState State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                _isEditing = value;
                OnPropertyChanged("IsEditing");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Fields are set directly, bypassing the setters: no notifications are raised and the
        /// empty endpoint stays "" instead of "/". Channel starts as a new object, so InputAddress
        /// still depends on its Device being set.
        /// </summary>
        public StreamBroadcast()
        {
            _channel = new Channel();
            _endpoint = "";
            _authenticationKey = "";
            _serverAlias = "";
            _hResolution = "";
            _streamType = "";
            _state = StreamExecutionState.Stopped;
            _hwacceleration = false;
            _isEditing = false;
        }
        #endregion
    }
}
