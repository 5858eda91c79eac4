
/*
 * Represents one device as a bindable row: each property setter stores the value and raises
 * PropertyChanged with the property's name. Setters do not compare old and new values, so every
 * assignment notifies even when nothing changed. Nothing is validated or initialised, so the
 * strings start null, Id starts at 0 and the flags start false.
 */
namespace ValvoTec.Model.Devices.Dto
{
    public class DeviceDto : NotifyPropertyChanged
    {
        private string _device_id;

        public string Device_id
        {
            get { return _device_id; }
            set
            {
                _device_id = value;
                // The string passed must match the property name exactly; if a property is renamed
                // and its string is not, bindings keep showing the old value.
                OnPropertyChanged("Device_id");
            }
        }

        private string _serialNumber;

        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }


        private bool _isEnable;
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }




        /// <summary>
        /// From here on, the backing stores are private auto-properties rather than fields; the
        /// public wrappers behave the same, but reflection sees them as properties.
        /// </summary>
        private long _id { get; set; }

        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private bool _isSelectedItem { get; set; }
        public bool IsSelectedItem
        {
            get { return _isSelectedItem; }
            set
            {
                _isSelectedItem = value;
                OnPropertyChanged("IsSelectedItem");
            }
        }

        private string _name { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }



        private string _model { get; set; }

        public string Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }
        private string _icon { get; set; }

        public string Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }


        private string _address { get; set; }
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        private string _conflict { get; set; }
        /// <summary>
        /// A free string; nothing here limits its values.
        /// </summary>
        public string Conflict
        {
            get { return _conflict; }
            set
            {
                _conflict = value;
                OnPropertyChanged("Conflict");
            }
        }

    }
}
