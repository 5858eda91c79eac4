/*
 * Modal view model contract pairing an editable Map with a command to pick an image path and a
 * command to save.
 */
using System.Windows.Input;
using ValvoTec.Model;

namespace ValvoTec.Core.ViewModel
{
    public interface INewMapModalViewModel : IModalViewModel
    {
        Map Map { get; set; }
        ICommand ChooseImagePathCommand { get; }
        ICommand SaveCommand { get; }
    }
}
