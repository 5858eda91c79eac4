/*
 * Carries one live event: the source model object, its trigger time, a local timestamp taken at
 * creation, the event type and a Video whose channel is looked up from the model for face and
 * object-detection events. IsDownloadingInstantPlayback and IsVisibled raise PropertyChanged on
 * every set, even when the value does not change, so bound views can follow them.
 */
using System;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LiveEvents;
using ValvoTec.Model.LiveEvents.Enums;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
namespace ValvoTec.Core.Events
{
    public class LiveEventArgs : INotifyPropertyChanged
    {
        public object EventInfo { get; set; }
        public DateTime TriggerDate { get; set; }
        public DateTime SoftwareDate { get; set; }
        public LiveEventsType EventType { get; set; }
        public Video Video { get; set; }

        private bool _isDownloadingInstantPlayback;

        public bool IsDownloadingInstantPlayback
        {
            get { return _isDownloadingInstantPlayback; }
            set
            {
                _isDownloadingInstantPlayback = value;
                OnPropertyChanged("IsDownloadingInstantPlayback");
            }
        }
        private bool _isVisibled;

        public bool IsVisibled
        {
            get { return _isVisibled; }
            set
            {
                _isVisibled = value;
                OnPropertyChanged("IsVisibled");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// For the face and object-detection types, eventInfo must be the matching model type; the
        /// as-cast gives null for any other type, and reading Device then throws.
        /// </summary>
        public LiveEventArgs(object eventInfo, DateTime triggerDate, LiveEventsType eventType)
        {
            EventInfo = eventInfo;
            TriggerDate = triggerDate;
            EventType = eventType;
            // SoftwareDate is DateTime.Now in local time at construction, independent of
            // triggerDate.
            SoftwareDate = DateTime.Now;
            Video = new Video();
            // This raises PropertyChanged, but no handler can be attached yet while the
            // constructor runs.
            IsVisibled = true;
            switch (eventType)
            {
                case LiveEventsType.FaceRecognized:
                    // Picks the first device channel whose Number matches the model's
                    // ChannelNumber, or null if none matches; event types without a case leave
                    // Video.Channel unset.
                    Video.Channel = (EventInfo as FaceRecognizedModel).Device.Channels.Where(c => c.Number == (EventInfo as FaceRecognizedModel).ChannelNumber).FirstOrDefault();
                    break;

                case LiveEventsType.FaceUnrecognized:
                    Video.Channel = (EventInfo as FaceUnrecognizedModel).Device.Channels.Where(c => c.Number == (EventInfo as FaceUnrecognizedModel).ChannelNumber).FirstOrDefault();
                    break;

                case LiveEventsType.ObjectDetectionStart:
                case LiveEventsType.ObjectDetectionEnd:
                    Video.Channel = (EventInfo as ObjectDetectionModel).Device.Channels.Where(c => c.Number == (EventInfo as ObjectDetectionModel).ChannelNumber).FirstOrDefault();
                    break;

            }
        }
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copies the delegate to a local so that an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
