using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.ImportDevice
{
    /// <summary>
    /// The account import of the devices ISIC Lite left in the cloud.
    /// </summary>
    public class ImportIsicDevicesViewModel : ImportDeviceValvoTecViewModel, IImportIsicDevicesViewModel
    {
        public ImportIsicDevicesViewModel(IViewManager viewManager, IExportService exportService, IGuardianService guardianService, ISystemSettingsService settingsService)
            : base(viewManager, exportService, guardianService, settingsService)
        {
        }

        protected override bool IsIsicImport => true;

        /// <summary>
        /// Imports the devices ticked in the list, as the import screen hands them on.
        /// </summary>
        public ICommand Import => new DelegateCommand(o =>
        {
            DevicesDto = ListDeviceDto.Where(d => d.IsSelectedItem).ToList();
            base.Import();
        });
    }
}
