/*
 * Modal dialog contract for choosing favorite alarm outputs from AlarmChannels into
 * AlarmChannelsSelected, with a checked-box count and save, cancel and refresh commands.
 */
using ValvoTec.Model.Devices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel.Visualization
{
    public interface IEditFavoriteOutputViewModel: IModalViewModel
    {
        int SelectedCheckBoxCount { get; set; }
        ICommand SaveFavoriteOutputsCommand { get; }
        ICommand CancelCommand { get; }
        ICommand RefrashCommand { get; }
        ObservableCollection<AlarmChannel> AlarmChannels { get; set; }
        List<AlarmChannel> AlarmChannelsSelected { get; set; }
    }
}
