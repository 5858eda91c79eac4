/*
 * Contract for an XML importer modal whose only members beyond the base modal are its search and
 * import commands.
 */
using System.Windows.Input;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Interface for IXmlImporterWindow view
    /// </summary>
    public interface IXmlImporterWindowViewModel : IModalViewModel,
        IViewModelBase
    {
        ICommand ImportCommand { get;}
        ICommand SearchCommand { get; }
    }
}
