/*
 * Wraps a single string so it can be bound and edited with change notification.
 */
using ValvoTec.Model;

namespace ValvoTec.Core.Wrappers
{
    public class StringValue : NotifyPropertyChanged
    {
        private string _value;

        public StringValue(string s)
        {
            // Assigns the field directly, so construction raises no PropertyChanged.
            this._value = s;
        }

        public string Value { get { return _value; } set { _value = value; OnPropertyChanged(); } }
    }
}
