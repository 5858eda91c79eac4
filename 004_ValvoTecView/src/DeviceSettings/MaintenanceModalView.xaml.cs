using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.View.Helpers;
using ValvoTec.View.Styles;
using ValvoTec.ViewModel.DeviceSettings;
using Xceed.Wpf.Toolkit;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    ///     Interaction logic for MaintenanceModalView.xaml
    /// </summary>
    public partial class MaintenanceModalView : BaseWindow
    {
        /// <summary>
        /// Ticks once a second while the date and hour tab is shown, advancing a local copy of the
        /// device clock.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        private bool _flagGotFocus;
        /// <summary>
        /// Local running copy of the device time; the field is refreshed from it so the clock keeps
        /// moving without querying the device.
        /// </summary>
        private DateTime _auxDeviceSystemTime;

        /// <summary>
        ///     Construtor da classe
        /// </summary>
        public MaintenanceModalView()
        {
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            InitializeComponent();
        }

        /// <summary>
        ///     Trata o colar nos campos de data
        /// </summary>
        private void DatePicker_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = (String)e.DataObject.GetData(typeof(string));
                if (!DateTimePickerHelper.IsTextAllowed(text))
                    e.CancelCommand();
                if (!(sender is DateTimePicker))
                    return;

                // Rejects a paste that would push the picker text past 30 characters, the same
                // limit typed input uses.
                if (text != null && !string.IsNullOrWhiteSpace(text) && ((DateTimePicker)sender).Text.Length + text.Length > 30)
                    e.CancelCommand();
            }
            else
            {
                // Non-text clipboard content is never pasted into a date field.
                e.CancelCommand();
            }
        }


        /// <summary>
        ///     Evento executado ao trocar de TAb
        /// </summary>
        private void Selector_OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl && TabControlButton.Command != null)
            {
                var tabControl = (TabControl)e.Source;
                var index = tabControl.SelectedIndex;

                //Remove o evento para não executar a ação do botão indevidamente
                tabControl.SelectionChanged -= Selector_OnSelectionChanged;

                //Executa o botão de reset do treeView da tab em questão
                TabControlButton.Command.Execute(null);

                //Seta o indice selecionado novamente com a option anteriormente
                tabControl.SelectedIndex = index;

                //Seta o evento novamente para control
                tabControl.SelectionChanged += Selector_OnSelectionChanged;

                if (HourDateTab.IsSelected)
                {
                    _dispatcherTimer.Start();
                    // Assumes the picker holds a value here; a null Value throws when the tab is
                    // selected.
                    _auxDeviceSystemTime = DeviceSystemTime.Value.Value;
                }
                else
                    _dispatcherTimer.Stop();
            }
        }

        /// <summary>
        /// Dispatcher do Timer
        /// Adicionar um segundo ao valor capturado pelo monitor
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The copy advances even while the user edits, so after focus leaves the field shows
            // the time as if the clock kept running.
            _auxDeviceSystemTime = _auxDeviceSystemTime.AddSeconds(1);
            // While the field has focus the displayed value is left alone so typing is not
            // overwritten each second.
            if (!_flagGotFocus && DeviceSystemTime.Value.HasValue)
                DeviceSystemTime.Value = _auxDeviceSystemTime;
        }

        /// <summary>
        ///     Trata o preventDefault dos campos de data
        /// </summary>
        private void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var lenght = 0;
            if (sender is DateTimePicker)
                lenght = ((DateTimePicker)sender).Text.Length + e.Text.Length;

            // Text is blocked if the helper rejects it or if the result would exceed 30
            // characters; for other senders only the helper check applies.
            e.Handled = !DateTimePickerHelper.IsTextAllowed(e.Text) || lenght > 30;
        }
        /// <summary>
        ///     Trata o preventDefault dos campos de inteiros
        /// </summary>
        private void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var lenght = 0;
            if (sender is IntegerUpDown)
                lenght = ((IntegerUpDown)sender).Text.Length + e.Text.Length;
            // Limit of 15 characters; for example 14 existing plus 2 typed gives 16 and is
            // rejected.
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || lenght > 15;
        }
        /// <summary>
        /// Event disparado quando o campo do timestamp perde o foco
        /// </summary>
        private void DeviceSystemTime_LostFocus(object sender, RoutedEventArgs e)
        {
            _flagGotFocus = false;
        }
        
        /// <summary>
        /// Event disparado quando o campo do timestamp pega o foco
        /// </summary>
        private void DeviceSystemTime_GotFocus(object sender, RoutedEventArgs e)
        {
            _flagGotFocus = true;
        }
    }
}
