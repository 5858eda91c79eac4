/*
 * Checkable, enableable item that reports property changes through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace ValvoTec.Core.Wrappers
{    
    public interface ICheckItem : INotifyPropertyChanged
    {
        bool IsChecked { get; set; }
        bool IsEnabled { get; set; }        
    }
}
