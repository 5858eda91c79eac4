/*
 * Lets the user choose an XML file through the view manager's open dialog. It closes the modal
 * with a true result only when that path names an existing file, and the caller then reads
 * FilePath to do the import.
 */
using System.IO;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.ImportDevice
{
    /// <summary>
    /// Picks the XML device list to import; the one who opened the window imports it.
    /// </summary>
    public class XmlImporterWindowViewModel : ModalViewModelBase, IXmlImporterWindowViewModel
    {
        private string _filePath;

        public XmlImporterWindowViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public override string TitleKey => "ImportDevicesStatus";

        public string FilePath { get => _filePath; set { _filePath = value; OnPropertyChanged(); } }

        /// <summary>
        /// A null from the dialog, as on cancel, keeps the path already chosen.
        /// </summary>
        public ICommand SearchCommand => new DelegateCommand(o => FilePath = _viewManager.ShowOpenFileDialog("xml", "XML") ?? FilePath);

        public ICommand ImportCommand => new DelegateCommand(o =>
        {
            if (string.IsNullOrWhiteSpace(FilePath) || !File.Exists(FilePath))
                _viewManager.ShowWarningMessageModal("WARNING", "ERROR_INVALID_FIELD");
            else
                _viewManager.CloseModal(this, true);
        });
    }
}
