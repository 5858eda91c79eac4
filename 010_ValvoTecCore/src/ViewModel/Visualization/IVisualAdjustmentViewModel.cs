/*
 * Modal contract for tuning one channel's brightness, contrast, hue and saturation as integers,
 * with a native IntPtr Handle and a reset command.
 */
using System;
using System.Windows.Input;
using ValvoTec.Model.Devices;


namespace ValvoTec.Core.ViewModel.Visualization
{
    public interface IVisualAdjustmentViewModel : IModalViewModel
    {
        Channel Channel { get; set; }
        IntPtr Handle { get; set; }
        int Brightness { get; set; }
        int Contrast { get; set; }
        int Hue { get; set; }
        int Saturation { get; set; }        
        ICommand ResetCommand { get; }
    }
}
