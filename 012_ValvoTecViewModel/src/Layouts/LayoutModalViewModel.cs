/*
 * Keeps the layouts loaded from the layout service and one current Layout, which is always
 * mirrored into the layout editor. Adding creates an unsaved 2×2 layout in the list. Deleting
 * removes a layout from the list, and from storage if it was saved. Saving applies the editor's
 * changes, stores the current layout and closes the modal with true. After construction or a
 * delete there is always a current layout, because a fresh 2×2 one is made when the list empties.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Layouts;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Layouts
{
    /// <summary>
    /// The user's own grid layouts: added, edited in the layout editor, deleted and saved.
    /// </summary>
    public class LayoutModalViewModel : ModalViewModelBase, ILayoutModalViewModel
    {
        private Layout _layout;

        public LayoutModalViewModel(IViewManager viewManager, ILayoutService layoutService, ILayoutEditorViewModel layoutEditorViewModel) : base(viewManager)
        {
            _layoutService = layoutService;
            LayoutEditorViewModel = layoutEditorViewModel;
            LayoutList = new ObservableCollection<Layout>(_layoutService.GetAllLayouts());
            Layout = LayoutList.Count > 0 ? LayoutList[0] : NewLayout();
        }

        public ILayoutService _layoutService { get; set; }
        public ILayoutEditorViewModel LayoutEditorViewModel { get; set; }
        public ObservableCollection<Layout> LayoutList { get; set; }
        public Layout Layout
        {
            get => _layout;
            set
            {
                _layout = value;
                // The editor is pointed at every new current layout, so it always edits the one
                // the list shows.
                LayoutEditorViewModel.Layout = value;
                OnPropertyChanged();
            }
        }

        public ICommand AddLayoutCommand => new DelegateCommand(o => Layout = NewLayout());

        public ICommand DeleteLayoutCommand => new DelegateCommand(o =>
        {
            if (Layout == null)
                return;
            // An Id of 0 marks a layout that was never stored, so it only needs to leave the list.
            if (Layout.Id != 0)
                _layoutService.Delete(Layout);
            LayoutList.Remove(Layout);
            Layout = LayoutList.Count > 0 ? LayoutList[0] : NewLayout();
        });

        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            (LayoutEditorViewModel as LayoutEditorViewModel)?.Apply();
            _layoutService.CreateOrUpdate(Layout);
            _viewManager.CloseModal(this, true);
        });

        private Layout NewLayout()
        {
            // Each call adds its layout to the list at once, so pressing Add twice leaves two
            // unsaved 2×2 layouts listed.
            var layout = new Layout { RowSize = 2, ColumnSize = 2 };
            LayoutList.Add(layout);
            return layout;
        }
    }
}
