using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for TextfieldModalViewModel
    /// </summary>
    public interface ITextfieldModalViewModel : 
        IModalViewModel, IViewModelBase
    {
        /// <summary>
        /// Window tite
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// Field name
        /// </summary>
        string FieldName { get; set; }
        /// <summary>
        /// Field message
        /// </summary>
        string Message { get; set; }
        /// <summary>
        /// Field value
        /// </summary>
        string Value { get; set; }
        /// <summary>
        /// Can be empty?
        /// </summary>
        bool CanEmpty { get; set; }
        /// <summary>
        /// Is empty
        /// </summary>
        bool IsEmpty { get; set; }
        /// <summary>
        /// Is password?
        /// </summary>
        bool IsPassword { get; set;}
        /// <summary>
        /// Confirm command
        /// </summary>
        ICommand ConfirmCommand { get; }
    }
}
