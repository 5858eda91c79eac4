/*
 * Adds two save commands on top of IModalViewModel for a modal view to bind.
 */
using System.Windows.Input;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface INewGroupViewModel : IModalViewModel
    {
        ICommand SaveCommand { get; }
        ICommand SaveAndContinueCommand { get; }
    }
}
