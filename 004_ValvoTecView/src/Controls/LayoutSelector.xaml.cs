/*
 * Binds its IsOpen dependency property to an IsOpen property of the data context, and closes the
 * LayoutSelectorDropDown popup after a click when IsOpen is false.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// LayoutSelector.xaml 的交互逻辑
    /// </summary>
    public partial class LayoutSelector : UserControl
    {
        /// <summary>
        /// Raised only when code calls the IsOpen setter; values pushed by the binding go straight
        /// to the dependency property and skip that setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(LayoutSelector));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); OnPropertyChanged(nameof(IsOpen)); }
        }



        public LayoutSelector()
        {
            InitializeComponent();

            // The path is resolved against DataContext, so the binding takes effect once a data
            // context is set or inherited.
            SetBinding(IsOpenProperty, new System.Windows.Data.Binding("IsOpen"));

        }

        private void LayoutSelectorDropDown_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs on left-button release inside the drop-down, so a click leaves the drop-down
            // open only while IsOpen is true.
            if (!IsOpen)
                LayoutSelectorDropDown.IsOpen = false;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
