using System.Collections.Generic;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for any viewmodel
    /// </summary>
    public interface IViewModelBase
    {
        /// <summary>
        /// Child viewmodels
        /// </summary>
        List<IViewModelBase> Children { get; }
        /// <summary>
        /// Tells if closing is allowed
        /// </summary>
        System.Func<bool> OnClosing { get; }
        /// <summary>
        /// Closed command
        /// </summary>
        ICommand ClosedCommand { get; }
        /// <summary>
        /// OnClosed event
        /// </summary>
        void OnClosed();
    }
}
