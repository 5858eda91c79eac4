using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel
{
    /// <summary>
    /// Base of every view model: property change notification and the child view models that close with it.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IViewModelBase
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public List<IViewModelBase> Children { get; } = new List<IViewModelBase>();

        /// <summary>
        /// Tells if the view may close; by default it may.
        /// </summary>
        public virtual Func<bool> OnClosing => () => true;

        public ICommand ClosedCommand => new DelegateCommand(o => OnClosed());

        public virtual void OnClosed()
        {
            foreach (IViewModelBase child in Children)
            {
                child.OnClosed();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Text of a string key in the current culture's Localization/Texts CSV file; the key itself when none has it.
        /// </summary>
        protected static string Localize(string key)
        {
            return string.IsNullOrEmpty(key) ? key : FileUtils.GetLocalizedObjectFromLocalizationFile(key, Path.Combine("Localization", "Texts"), false, CultureInfo.CurrentUICulture) as string ?? key;
        }

        /// <summary>
        /// A password a command gets: the text itself, or the Password of the password box the view hands on
        /// (read by name, so no view type reaches the view model).
        /// </summary>
        protected static string PasswordOf(object parameter)
        {
            return parameter as string ?? parameter?.GetType().GetProperty("Password")?.GetValue(parameter) as string;
        }

        /// <summary>
        /// Sets a property's field and tells of the change when the value differs.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
