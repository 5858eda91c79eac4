/*
 * A BaseWindow for choosing favorite alarm outputs. When the template is applied it takes
 * IEditFavoriteOutputViewModel from DataContext and counts the selected favorites. Each checkbox
 * click acts on the grid's selected row, adds or removes every channel sharing its Id in
 * AlarmChannelsSelected within a cap of eight entries, and recounts.
 */
using ValvoTec.Core;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.View.Styles;
using ValvoTec.ViewModel.Visualization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Visualization
{
    public partial class EditFavoriteOutputView : BaseWindow
    {
        private IEditFavoriteOutputViewModel model;

        public EditFavoriteOutputView()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            // The base call comes first so BaseWindow's drag handlers are attached; model must be
            // assigned here before any click handler uses it.
            base.OnApplyTemplate();
            model = this.DataContext as IEditFavoriteOutputViewModel;
            // The count includes only selected entries flagged IsFavoriteItem.
            model.SelectedCheckBoxCount = model.AlarmChannelsSelected.Where(x => x.IsFavoriteItem).ToList().Count;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The handler acts on the grid's selected row, not on the clicked checkbox's own item.
            var value = dataGrid.SelectedItem;
            var alarmChannel = value as AlarmChannel;
            if (alarmChannel != null)
            {
                var isChecked = (e.Source as CheckBox).IsChecked;

                #region there are two same alarm output for selected item to show info change on favorites selected
                // Each channel with the row's Id is handled in turn, so duplicates each take or
                // free a slot.
                model.AlarmChannels.Where(x => x.Id == alarmChannel.Id).ToList()
                    .ForEach(c =>
                    {
                        var channel = model.AlarmChannelsSelected.FirstOrDefault(x => x.Id.Equals(c.Id));
                        // Unchecking removes the selected entry found by Id, once per matching
                        // channel.
                        if (channel != null && !isChecked.Value)
                        {
                            model.AlarmChannelsSelected.Remove(channel);
                        }
                        else if (model.AlarmChannelsSelected.Count < 8 && isChecked.Value)
                        {
                            c.IsFavoriteItem = true;
                            model.AlarmChannelsSelected.Add(c);
                        }
                        else
                        {
                            (sender as CheckBox).IsChecked=false;
                        }
                    });
                #endregion
                // Recounted after the changes so the view model's count follows the list.
                model.SelectedCheckBoxCount = model.AlarmChannelsSelected.Where(x => x.IsFavoriteItem).ToList().Count;
            }
        }
    }
}
