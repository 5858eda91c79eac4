using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Devices
{
    public class ExtraIp : NotifyPropertyChanged, IPersistenceModel
    {
        #region Fields
        private long _id;

        private string _ip;

        private Device _device;

        #endregion

        #region Properties

        /// <summary>
        /// Identity column: the database assigns the value on insert, and the setter then raises
        /// the change notice.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }




        /// <summary>
        /// A device has any number of extra addresses, so the foreign key keeps Entity Framework's
        /// plain index IX_DeviceId. No change notice is raised here.
        /// </summary>
        public long DeviceId { get; set; }
        public string Ip
        {
            get { return _ip; }
            set
            {
                _ip = value;
                OnPropertyChanged("Ip");
            }
        }

        /// <summary>
        /// Left out of an exported device, which holds its extra addresses itself.
        /// </summary>
        [XmlIgnore]
        public Device Device
        {
            get { return _device; }
            set
            {
                _device = value;
                OnPropertyChanged("Device");
            }
        }



        #endregion

    }
}
