/*
 * Adds a WPF WindowState property and a command to set it on top of IViewModelBase.
 */
using System.Windows;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IRegularViewModelBase : IViewModelBase
    {
        WindowState RegularWindowState { get; set; }
        ICommand SetWindowStateCommand { get; }
    }
}
