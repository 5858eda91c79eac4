/*
 * Bindable row of a device log holding time, user, type and detail. Each setter stores its value
 * and raises a change notification through NotifyPropertyChanged.
 */
using System;
using ValvoTec.Model;

namespace ValvoTec.Core.Logs
{
    public class DeviceLogItem : NotifyPropertyChanged
    {
       private DateTime _time;

        public DateTime Time
        {
            get { return _time; }
            // Notifies on every assignment, even of an equal value. The property name is a string
            // literal, so it must be updated along with any rename.
            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
        }

        private string _user;

        public string User
        {
            get { return _user; }
            set
            {
                _user = value;
                OnPropertyChanged("User");
            }
        }

        private string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        private string _detail;
        public string Detail
        {
            get { return _detail; }
            set
            {
                _detail = value;
                OnPropertyChanged("Detail");
            }
        }

        /// <summary>
        /// Starts with the current local time and empty texts rather than nulls.
        /// </summary>
        public DeviceLogItem()
        {
            Time = DateTime.Now;
            User = "";
            Type = "";
            Detail = "";
        }
    }
}
