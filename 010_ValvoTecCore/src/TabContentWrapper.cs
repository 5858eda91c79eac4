/*
 * Bindable wrapper for one tab that copies the tab view's Icon, Title and Index into its own
 * properties and keeps references to the view and its view model. Each setter stores the value and
 * raises PropertyChanged with the property's name, so bindings refresh whenever a property is
 * reassigned.
 */
using ValvoTec.Model;

namespace ValvoTec.Core
{
    public class TabContentWrapper : NotifyPropertyChanged
    {
        private bool _isSelected;
        private string _icon;
        private string _title;
        private int _index;
        private ITabView _content;
        private ITabViewModel _contentViewModel;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        public ITabView Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }


        public ITabViewModel ContentViewModel
        {
            get => _contentViewModel;
            set
            {
                _contentViewModel = value;
                OnPropertyChanged("ContentViewModel");
            }
        }

        /// <summary>
        /// Icon, Title and Index are snapshots taken here, so later changes on tabView are not
        /// picked up unless these properties are set again; tabView must not be null.
        /// </summary>
        public TabContentWrapper(ITabView tabView, ITabViewModel viewModel)
        {
            Icon = tabView.Icon;
            Title = tabView.Title;
            Index = tabView.Index;
            Content = tabView;
            ContentViewModel = viewModel;
        }
    }
}
