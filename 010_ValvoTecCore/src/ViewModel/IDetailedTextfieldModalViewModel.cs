/*
 * Declares a single-text-field modal: title, field name, message, detail, the entered Value, flags
 * for allowing empty input, for being empty and for masking as a password, and a confirm command.
 */
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IDetailedTextfieldModalViewModel : IModalViewModel
    {
        string Title { get; set; }

        string FieldName { get; set; }

        string Message { get; set; }

        string Detail { get; set; }

        string Value { get; set; }

        bool CanEmpty { get; set; }

        bool IsEmpty { get; set; }

        bool IsPassword { get; set; }

        ICommand ConfirmCommand { get; }
    }
}
