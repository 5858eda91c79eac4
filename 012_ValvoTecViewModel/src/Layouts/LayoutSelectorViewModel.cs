/*
 * Offers fixed square grids and the stored custom layouts, and writes the one picked into
 * CameraDisplayParent's Layout when a parent is set. Opening the layout modal closes the drop-down
 * first. The modal's callback reloads the custom list from the service and, when the modal was
 * saved with a layout, applies that layout.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Layouts;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Layouts
{
    /// <summary>
    /// The drop-down of grid layouts: the square ones and the user's own, which the layout modal
    /// edits; the chosen one shapes the parent's grid.
    /// </summary>
    public class LayoutSelectorViewModel : ViewModelBase, ILayoutSelectorViewModel
    {
        private readonly IViewManager _viewManager;
        private readonly ILayoutService _layoutService;
        private bool _isOpen;

        public LayoutSelectorViewModel(IViewManager viewManager, ILayoutService layoutService)
        {
            _viewManager = viewManager;
            _layoutService = layoutService;
            CustomLayout = new ObservableCollection<Layout>(_layoutService.GetAllLayouts());
        }

        public bool IsOpen { get => _isOpen; set => Set(ref _isOpen, value); }
        public ICameraDisplayParent CameraDisplayParent { get; set; }
        /// <summary>
        /// Square grids of n rows by n columns for n in 1 to 6 and 8, so the largest is 8×8, with
        /// 64 cells.
        /// </summary>
        public List<Layout> DefaultLayout { get; } = new[] { 1, 2, 3, 4, 5, 6, 8 }.Select(size => new Layout { RowSize = size, ColumnSize = size }).ToList();
        public ObservableCollection<Layout> CustomLayout { get; set; }

        public ICommand LayoutCommand => new DelegateCommand(o =>
        {
            if (o is Layout layout && CameraDisplayParent != null)
                CameraDisplayParent.Layout = layout;
            // The drop-down closes even when the parameter is not a layout or no parent is set.
            IsOpen = false;
        });

        public ICommand OpenLayoutModal => new DelegateCommand(o =>
        {
            IsOpen = false;
            _viewManager.ShowLayoutModal((saved, layout) =>
            {
                // The list is reloaded even when nothing was saved, since the modal deletes
                // layouts from storage straight away.
                CustomLayout = new ObservableCollection<Layout>(_layoutService.GetAllLayouts());
                OnPropertyChanged(nameof(CustomLayout));
                if (saved && layout != null && CameraDisplayParent != null)
                    CameraDisplayParent.Layout = layout;
            });
        });
    }
}
