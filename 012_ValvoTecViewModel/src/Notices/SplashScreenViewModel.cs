using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Notices
{
    /// <summary>
    /// The splash window shown while the client starts.
    /// </summary>
    public class SplashScreenViewModel : ViewModelBase, ISplashScreenViewModel
    {
        private int _loadingPercentage;

        public int LoadingPercentage
        {
            get => _loadingPercentage;
            set { _loadingPercentage = value; OnPropertyChanged(); }
        }
    }
}
