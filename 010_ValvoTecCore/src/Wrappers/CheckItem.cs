/*
 * Wraps any value with checked and enabled flags that raise PropertyChanged on every set, for
 * binding lists of selectable items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ValvoTec.Core.Wrappers
{
    public class CheckItem<T> : ICheckItem, INotifyPropertyChanged
    {
        private bool _isChecked;
        private bool _isEnabled;
        private T _content;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; OnPropertyChanged(); } }

        public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; OnPropertyChanged(); } }

        public T Content { get { return _content; } set { _content = value; OnPropertyChanged(); } }

        /// <summary>
        /// The constructor goes through the property setters, so it raises three notifications,
        /// though no handler can be attached yet.
        /// </summary>
        public CheckItem(T content, bool IsChecked = false, bool IsEnabled = true)
        {
            this.Content = content;
            this.IsChecked = IsChecked;
            this.IsEnabled = IsEnabled;
        }

        /// <summary>
        /// Wraps each element in order with the same initial flags, producing new wrappers over the
        /// same elements; a null list throws ArgumentNullException from Select.
        /// </summary>
        public static List<CheckItem<T>> WrapList(List<T> inputList, bool IsChecked = false, bool IsEnabled = true)
        {
            return inputList.Select(i => new CheckItem<T>(i, IsChecked, IsEnabled)).ToList();
        }
    }
}
