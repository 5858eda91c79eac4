using ValvoTec.Core;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Modals
{
    /// <summary>
    /// The loading modal's texts; the view manager closes it.
    /// </summary>
    public class LoadingModalViewModel : ModalViewModelBase, ILoadingModalViewModel
    {
        public LoadingModalViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public string Title { get; set; }
        public string Message { get; set; }
    }
}
