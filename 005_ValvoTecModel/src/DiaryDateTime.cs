/*
 * Tracks one diary time slot and which period type it is marked as: normal, motion detection,
 * alarm, motion plus alarm, or intelligent. Setting any of the five flags to true clears the other
 * four through their setters, so at most one flag is true at a time. Each setter raises
 * PropertyChanged only when its own value actually changes. SetValue and GetValue map a PeriodType
 * to the matching flag, so callers can work through the enum and still get the same clearing and
 * notifications.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValvoTec.Model
{
    public class DiaryDateTime : INotifyPropertyChanged
    {
        /// <summary>
        /// Obter e definir se eram iguais quando a instancia foi adicionada.
        /// </summary>
        public bool WasChecked { get; set; }

        /// <summary>
        /// Plain backing field for the slot time. Unlike the period flags, setting DateTime raises
        /// no PropertyChanged, so a bound view is not told when only the time changes.
        /// </summary>
        private DateTime _dateTime;
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                _dateTime = value;
            }
        }

        private bool _isAlarmPeriod;
        public bool IsAlarmPeriod
        {
            get { return _isAlarmPeriod; }
            set
            {
                // WasChecked takes the flag's value from before this assignment, and it is written
                // even when the setter returns early below. When a true assignment clears the
                // other flags, each of those setters overwrites WasChecked in turn. For example,
                // after IsAlarmPeriod is set to true, WasChecked holds the earlier value of
                // IsIntelligentPeriod, because that is the last flag cleared.
                WasChecked = _isAlarmPeriod;
                // An assignment that changes nothing raises no event, so clearing a flag that is
                // already false stays silent.
                if (_isAlarmPeriod == value) return;
                _isAlarmPeriod = value;
                this.OnPropertyChanged("IsAlarmPeriod");
                // Only a true value clears the others, while setting a flag to false leaves the
                // rest alone, so all five can be false together. Example: if IsNormalPeriod is
                // true and IsAlarmPeriod is set to true, events fire for IsAlarmPeriod and then
                // for IsNormalPeriod; the other three flags were already false and fire nothing.
                if (value)
                {
                    this.IsNormalPeriod = false;
                    this.IsMotionDetectionPeriod = false;
                    this.IsMotionDetectionAndAlarmPeriod = false;
                    this.IsIntelligentPeriod = false;
                }
            }
        }

        private bool _isNormalPeriod;
        public bool IsNormalPeriod
        {
            get { return _isNormalPeriod; }
            set
            {
                WasChecked = _isNormalPeriod;
                if (_isNormalPeriod == value) return;
                _isNormalPeriod = value;
                this.OnPropertyChanged("IsNormalPeriod");
                if (value)
                {
                    this.IsAlarmPeriod = false;
                    this.IsMotionDetectionPeriod = false;
                    this.IsMotionDetectionAndAlarmPeriod = false;
                    this.IsIntelligentPeriod = false;
                }
            }
        }

        private bool _isMotionDetectionPeriod;
        public bool IsMotionDetectionPeriod
        {
            get { return _isMotionDetectionPeriod; }
            set
            {
                WasChecked = _isMotionDetectionPeriod;
                if (_isMotionDetectionPeriod == value) return;
                _isMotionDetectionPeriod = value;
                this.OnPropertyChanged("IsMotionDetectionPeriod");
                if (value)
                {
                    this.IsAlarmPeriod = false;
                    this.IsNormalPeriod = false;
                    this.IsMotionDetectionAndAlarmPeriod = false;
                    this.IsIntelligentPeriod = false;
                }
            }
        }

        private bool _isMotionDetectionAndAlarmPeriod;
        public bool IsMotionDetectionAndAlarmPeriod
        {
            get { return _isMotionDetectionAndAlarmPeriod; }
            set
            {
                WasChecked = _isMotionDetectionAndAlarmPeriod;
                if (_isMotionDetectionAndAlarmPeriod == value) return;
                _isMotionDetectionAndAlarmPeriod = value;
                this.OnPropertyChanged("IsMotionDetectionAndAlarmPeriod");
                if (value)
                {
                    this.IsAlarmPeriod = false;
                    this.IsNormalPeriod = false;
                    this.IsMotionDetectionPeriod = false;
                    this.IsIntelligentPeriod = false;
                }
            }
        }

        private bool _isIntelligentPeriod;
        public bool IsIntelligentPeriod
        {
            get { return _isIntelligentPeriod; }
            set
            {
                WasChecked = _isIntelligentPeriod;
                if (_isIntelligentPeriod == value) return;
                _isIntelligentPeriod = value;
                this.OnPropertyChanged("IsIntelligentPeriod");
                if (value)
                {
                    this.IsAlarmPeriod = false;
                    this.IsNormalPeriod = false;
                    this.IsMotionDetectionPeriod = false;
                    // This is the last flag cleared here, so after a true assignment WasChecked
                    // holds the earlier value of IsMotionDetectionAndAlarmPeriod.
                    this.IsMotionDetectionAndAlarmPeriod = false;
                }
            }
        }

        /// <summary>
        /// Define um valor para o tipo de período escolhido.
        /// Exclui true dos outros tipos de período.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public void SetValue(PeriodType type, bool value)
        {
            // Goes through the property setters, so the same clearing applies:
            // SetValue(PeriodType.Motion, true) leaves only IsMotionDetectionPeriod true.
            switch (type)
            {
                case PeriodType.Normal:
                    this.IsNormalPeriod = value;
                    break;
                case PeriodType.Motion:
                    this.IsMotionDetectionPeriod = value;
                    break;
                case PeriodType.Alarm:
                    this.IsAlarmPeriod = value;
                    break;
                case PeriodType.Motion_Alarm:
                    this.IsMotionDetectionAndAlarmPeriod = value;
                    break;
                case PeriodType.Intelligent:
                    this.IsIntelligentPeriod = value;
                    break;
                // Any PeriodType not handled above changes nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the flag that matches the type; a type with no case returns false, the same as a
        /// flag that is not set.
        /// </summary>
        public bool GetValue(PeriodType type)
        {
            bool result = false;
            switch (type)
            {
                case PeriodType.Normal:
                    result = this.IsNormalPeriod;
                    break;
                case PeriodType.Motion:
                    result = this.IsMotionDetectionPeriod;
                    break;
                case PeriodType.Alarm:
                    result = this.IsAlarmPeriod;
                    break;
                case PeriodType.Motion_Alarm:
                    result = this.IsMotionDetectionAndAlarmPeriod;
                    break;
                case PeriodType.Intelligent:
                    result = this.IsIntelligentPeriod;
                    break;
                default:
                    break;
            }

            return result;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName only when it is left out, and the setters in this
        /// class pass names explicitly. The handler is copied to a local first, so an unsubscribe
        /// between the null check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
