using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel
{
    /// <summary>
    /// Base of the modals: the view manager that shows them and the command that closes them.
    /// </summary>
    public abstract class ModalViewModelBase : ViewModelBase, IModalViewModel
    {
        protected IViewManager _viewManager;

        protected ModalViewModelBase(IViewManager viewManager)
        {
            _viewManager = viewManager;
        }

        public ICommand CloseCommand => new DelegateCommand(o => _viewManager.CloseModal(this, false, true));

        /// <summary>
        /// Resource key of the modal's title.
        /// </summary>
        public virtual string TitleKey => null;

        /// <summary>
        /// Reads what the modal shows; the view manager calls it when it opens the modal.
        /// </summary>
        public virtual void Load()
        {
        }
    }
}
