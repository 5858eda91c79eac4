/*
 * Bindable holder for one face-recognition candidate. It has an ID, a name, a UID, a group ID, a
 * similarity, a video, a time and a picture. Every setter writes its field and then calls
 * OnPropertyChanged from the NotifyPropertyChanged base with the property's own name. No setter
 * compares the old and new values, so assigning an unchanged value still notifies. Nothing checks
 * ranges or lengths; Similarity takes any int.
 */
using System;

namespace ValvoTec.Model.FaceRecognition
{
    public class FaceRecognitionCandidateInfo : NotifyPropertyChanged
    {
        private string _id;
        private string _name;
        private string _uid;
        private string _groupId;
        private int _similarity;
        private TimelineDataType _video;
        private DateTime _time;
        private byte[] _picture;

        public TimelineDataType Video
        {
            get => _video;
            set
            {
                // The field is written before notifying, so a handler that reads Video back sees
                // the new value. The same order holds in every setter below.
                _video = value;
                OnPropertyChanged(nameof(Video));
            }
        }

        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Uid
        {
            get => _uid;
            set
            {
                _uid = value;
                OnPropertyChanged(nameof(Uid));
            }
        }

        public string GroupId
        {
            get => _groupId;
            set
            {
                _groupId = value;
                OnPropertyChanged(nameof(GroupId));
            }
        }

        public int Similarity
        {
            get => _similarity;
            set
            {
                _similarity = value;
                OnPropertyChanged(nameof(Similarity));
            }
        }

        public DateTime Time
        {
            get => _time;
            set
            {
                _time = value;
                OnPropertyChanged(nameof(Time));
            }
        }

        public byte[] Picture
        {
            get => _picture;
            set
            {
                // Only the array reference is stored. Editing the bytes inside the same array
                // raises no notification, so a new array must be assigned for listeners to hear of
                // the change.
                _picture = value;
                OnPropertyChanged(nameof(Picture));
            }
        }
    }
}
