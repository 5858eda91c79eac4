using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Modals
{
    /// <summary>
    /// Asks for one value (a password when IsPassword); confirming an empty field is refused unless CanEmpty.
    /// </summary>
    public class TextfieldModalViewModel : ModalViewModelBase, ITextfieldModalViewModel, IDetailedTextfieldModalViewModel
    {
        private bool _isEmpty;

        public TextfieldModalViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public string Title { get; set; }
        public string FieldName { get; set; }
        public string Message { get; set; }
        public string Detail { get; set; }
        public string Value { get; set; }
        public bool CanEmpty { get; set; }
        public bool IsPassword { get; set; }

        public bool IsEmpty
        {
            get => _isEmpty;
            set
            {
                _isEmpty = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The parameter is the password box when IsPassword, else the value is the bound text.
        /// </summary>
        public ICommand ConfirmCommand => new DelegateCommand(Confirm);

        private void Confirm(object parameter)
        {
            if (IsPassword)
            {
                Value = PasswordOf(parameter);
            }
            IsEmpty = string.IsNullOrEmpty(Value);
            if (IsEmpty && !CanEmpty)
            {
                return;
            }
            _viewManager.CloseModal(this, true);
        }
    }
}
