/*
 * Describes one persisted, change-notifying step of a PTZ tour: its position in the tour (Index),
 * a Time value and the PtzPreset to use. Id and the back-reference to the owning PtzTour are
 * skipped by both XML and JSON serialization, so an exported item carries only Index, Time and
 * Preset. The copy constructor builds a detached item from those same three values.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace ValvoTec.Model.Devices
{
    public class PtzTourItem : NotifyPropertyChanged, IPersistenceModel
    {
        #region Fields
        private long _id;
        private PtzTour _ptzTour;
        private int _index;
        private int _time;
        private PtzPreset _preset;
        #endregion

        #region Properity
        [XmlIgnore]
        [JsonIgnore]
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
        /// Not serialized, which also keeps an item from writing out its owning tour again.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public PtzTour PtzTour
        {
            get { return _ptzTour; }
            set
            {
                _ptzTour = value;
                OnPropertyChanged("PtzTour");
            }
        }
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
            }
        }
        public int Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
        }
        public PtzPreset Preset
        {
            get { return _preset; }
            set
            {
                _preset = value;
                OnPropertyChanged("Preset");
            }
        }
        #endregion

        public PtzTourItem() { }
        /// <summary>
        /// Copies only Index, Time and Preset, so the new item keeps Id 0 and no PtzTour until it
        /// is attached to a tour.
        /// </summary>
        public PtzTourItem(PtzTourItem ptzTourItem) {
            Index = ptzTourItem.Index; 
            Time = ptzTourItem.Time;
            Preset = ptzTourItem.Preset; 
        }

    }
}
