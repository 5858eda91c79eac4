/*
 * Holds the text, button labels and visibility flags of a generic modal, which whoever opens it
 * sets, and records the user's answer. Every button runs through Answer. Answer stores the
 * response first and then asks the view manager to close the modal with a boolean result and a
 * cancel flag, so the response is already set when the closing code reads it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Modals
{
    /// <summary>
    /// Every message, confirmation and yes/no modal: the view manager fills it, and its buttons close it
    /// through the view manager with the answer.
    /// </summary>
    public class MessageModalViewModel : ModalViewModelBase, IMessageModalViewModel
    {
        public MessageModalViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsCancelVisible { get; set; }
        public bool IsNoVisible { get; set; }
        /// <summary>
        /// On by default, unlike the other flags, which start false.
        /// </summary>
        public bool IsRegularMessage { get; set; } = true;
        public bool IsCheck { get; set; }
        public bool IsCheckVisible { get; set; }
        public bool IsBulletVisible { get; set; }
        public Video Video { get; set; }

        /// <summary>
        /// Cancel until a button answers, so closing the window is a cancel.
        /// </summary>
        public ModalResponse YesNoResponse { get; set; } = ModalResponse.Cancel;
        public ObservableCollection<string> LocalizeList { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> NotLocalizeList { get; set; } = new ObservableCollection<string>();
        public ModalType MessageType { get; set; }
        public string ImageFile { get; set; }
        public string MessageCheckbox { get; set; }
        public string YesButton { get; set; }
        public string NoButton { get; set; }
        public string CancelButton { get; set; }
        public string ConfirmButton { get; set; }

        /// <summary>
        /// Confirm and Yes give the same answer: the Yes response and a true result.
        /// </summary>
        public ICommand ConfirmCommand => new DelegateCommand(o => Answer(ModalResponse.Yes, true));
        /// <summary>
        /// The only command that marks the close as canceled; it gives the Cancel response and a
        /// false result.
        /// </summary>
        public ICommand NoCancelCommand => new DelegateCommand(o => Answer(ModalResponse.Cancel, false, true));
        public ICommand YesCommand => new DelegateCommand(o => Answer(ModalResponse.Yes, true));
        /// <summary>
        /// No closes with false without the cancel flag, which sets it apart from NoCancelCommand.
        /// </summary>
        public ICommand NoCommand => new DelegateCommand(o => Answer(ModalResponse.No, false));

        private void Answer(ModalResponse response, bool result, bool canceled = false)
        {
            YesNoResponse = response;
            _viewManager.CloseModal(this, result, canceled);
        }
    }
}
