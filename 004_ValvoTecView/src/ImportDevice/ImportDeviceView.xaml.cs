/*
 * Code-behind for a window that lists devices for import, ISIC import or export, depending on
 * which view model is its DataContext. The select-all and clear-all handlers set IsSelectedItem on
 * every device in whichever list is present. They then refresh two text blocks with the selected
 * and total counts. A row click handler, active only with the import view model, toggles the
 * clicked device in and out of its DevicesDto collection. Closing the window reports it to
 * ViewManager with its window type.
 */
using Autofac;
using NLog;
using Quartz;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.Service;
using ValvoTec.View.Localization;
using ValvoTec.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValvoTec.View.ImportDevice
{
    /// <summary>
    /// Interaction logic for ImportDeviceView.xaml
    /// </summary>
    public partial class ImportDeviceView : Window
    {
        public ImportDeviceView()
        {
            InitializeComponent();
            // A DataContext assigned after construction is not seen here, so the two counters then
            // keep their XAML text.
            if (this.DataContext is IImportDeviceViewModel context)
            {
                ItemQtd.Text = context.SelectedItens;
                ItemTodos.Text = context.All;
            }
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The DataContext is passed as null when it is not an IViewModelBase.
            ViewManager.Instance.OnCloseImportExportWindow(this.DataContext as IViewModelBase, WindowType.WindowImportDevice);
        }
        /// <summary>
        /// The list of the window's mode: the import, the ISIC import or the export.
        /// </summary>
        private IList<DeviceDto> ListDeviceDto => (DataContext as IImportDeviceViewModel)?.ListDeviceDto
            ?? (DataContext as IImportIsicDevicesViewModel)?.ListDeviceDto ?? (DataContext as IExportDeviceViewModel)?.ListDeviceDto;

        private void CheckBoxChangedAll(object sender, RoutedEventArgs e)
        {
            // Counts are recomputed from the list afterwards, e.g. 5 devices show "5" and "5"
            // after select-all and "0" and "5" after clear-all.
            if (this.ListDeviceDto is IList<DeviceDto> list)
            {
                list.ToList().ForEach(x => x.IsSelectedItem = true);
                ItemQtd.Text = list.Where(x => x.IsSelectedItem).Count().ToString();
                ItemTodos.Text = list.Count().ToString();
            }
        }

        private void CheckBoxUnChangedAll(object sender, RoutedEventArgs e)
        {
            if (this.ListDeviceDto is IList<DeviceDto> list)
            {
                list.ToList().ForEach(x => x.IsSelectedItem = false);
                ItemQtd.Text = list.Where(x => x.IsSelectedItem).Count().ToString();
                ItemTodos.Text = list.Count().ToString();
            }
        }
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as IImportDeviceViewModel;
            var item = DeviceXAML.SelectedItem as DeviceDto;
            // Nothing happens for the ISIC import and export view models, or when no row is
            // selected; the counters are not refreshed here.
            if (item != null && model != null)
            {
                // Matching on Name and Address toggles every row equal to the clicked device, not
                // just the selected instance.
                model.ListDeviceDto.Where(x => x.Name == item.Name && x.Address == item.Address).ToList().ForEach(c =>
                {
                    if (model.DevicesDto == null)
                        model.DevicesDto = new List<DeviceDto>();

                    // Membership is judged by Address alone: an existing entry with that address
                    // means remove and deselect, otherwise add and select.
                    if (model.DevicesDto.Where(v => v.Address == c.Address).Any())
                    {
                        model.DevicesDto.Remove(c);
                        c.IsSelectedItem = false;
                    }
                    else
                    {
                        model.DevicesDto.Add(c);
                        c.IsSelectedItem = true;
                    }
                });
            }
        }

        /// <summary>
        /// Close runs OnClosing, so ViewManager is notified here as well.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
