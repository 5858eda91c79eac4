using System.Linq;
using System.Windows;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;

namespace ValvoTec.View.Visualization
{
    /// <summary>
    /// What a cell of a camera grid does for its view: a press selects it (for the PTZ panel and the
    /// menu), a drop of the tree's channel, device or group ("device" data) fills the grid from it.
    /// The cell's DataContext is its display, the grid's is the ICameraDisplayParent.
    /// </summary>
    public static class CameraGridCells
    {
        public static void Select(object parent, object cell)
        {
            if (parent is ICameraDisplayParent grid && (cell as FrameworkElement)?.DataContext is ICameraBaseViewModel display)
                grid.SelectedCameraGridItem = grid.CameraGridItems.FirstOrDefault(i => i.Content == display) ?? grid.SelectedCameraGridItem;
        }

        public static void Drop(object parent, object cell, DragEventArgs e)
        {
            if (!(parent is ICameraDisplayParent grid) || !((cell as FrameworkElement)?.DataContext is ICameraBaseViewModel display) || !e.Data.GetDataPresent("device"))
                return;
            var dropped = e.Data.GetData("device");
            if (dropped is ChannelWrapper channel)
                grid.ChangeChannels(display, channel);
            else if (dropped is DeviceWrapper device)
                grid.ChangeChannels(display, device);
            else if (dropped is DeviceGroupWrapper group)
                grid.ChangeChannels(display, group);
            e.Handled = true;
        }
    }
}
