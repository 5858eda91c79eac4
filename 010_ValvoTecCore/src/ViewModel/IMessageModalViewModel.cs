/*
 * Declares the contract for a general message modal with a title, message, optional image file, a
 * ModalType, and settable captions for yes, no, cancel and confirm buttons. Boolean flags cover
 * cancel, no, checkbox and bullet visibility. YesNoResponse holds a ModalResponse value. The modal
 * can also carry a Video and two observable string lists.
 */
using ValvoTec.Core.Enums;
using ValvoTec.Model.Devices;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface IMessageModalViewModel : IModalViewModel
    {
        string Title { get; set; }
        string Message { get; set; }
        bool IsCancelVisible { get; set; }
        bool IsNoVisible { get; set; }
        bool IsRegularMessage { get; set; }
        bool IsCheck { get; set; }
        bool IsCheckVisible { get; set; }
        bool IsBulletVisible { get; set; }
        Video Video { get; set; }
        ModalResponse YesNoResponse { get; set; }
        ObservableCollection<string> LocalizeList { get; set; }
        ObservableCollection<string> NotLocalizeList { get; set; }
        ModalType MessageType { get; set; }
        string ImageFile { get; set; }
        string MessageCheckbox { get; set; }
        string YesButton { get; set; }
        string NoButton { get; set; }
        string CancelButton { get; set; }
        string ConfirmButton { get; set; }

        ICommand ConfirmCommand { get; }
        ICommand NoCancelCommand { get; }
        ICommand YesCommand { get; }
        ICommand NoCommand { get; }
    }
    #endregion
}
