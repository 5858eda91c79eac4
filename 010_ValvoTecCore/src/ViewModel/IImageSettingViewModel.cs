/*
 * Declares an image-adjustment modal for one channel: four integer picture values, three preset
 * commands with matching read-only flags, the chosen visual effect, and a checkable channel list
 * shown under its own visibility flag.
 */
using System.Windows.Input;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using System.Collections.ObjectModel;

namespace ValvoTec.Core.ViewModel
{
    public interface IImageSettingViewModel : IModalViewModel
    {
        Channel Channel { get; set; }

        int Brightness { get; set; }
        int Contrast { get; set; }
        int Hue { get; set; }
        int Saturation { get; set; }

        bool IsDefaultSetting { get; }
        bool IsSmoothSetting { get; }
        bool IsBrightSetting { get; }

        VisualEffect Setting { get; set; }

        ObservableCollection<CheckItem<Channel>> ChannelList { get; set; }

        bool IsCopyComboVisible { get; }

        ICommand DefaultSettingCommand { get; }

        ICommand SmoothSettingCommand { get; }

        ICommand BrightSettingCommand { get; }

        /// <summary>
        /// Apply and Save are separate commands, so the contract allows values to be applied
        /// without being saved.
        /// </summary>
        ICommand ApplyCommand { get; }

        ICommand SaveCommand { get; }

        ICommand HandleReadyCommand { get; }
    }
}
