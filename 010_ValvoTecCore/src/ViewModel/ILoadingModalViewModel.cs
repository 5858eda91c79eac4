/*
 * Modal contract that adds a settable title and message to IModalViewModel.
 */
namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface ILoadingModalViewModel : IModalViewModel
    {
        string Title { get; set; }
        string Message { get; set; }
    }
    #endregion
}
