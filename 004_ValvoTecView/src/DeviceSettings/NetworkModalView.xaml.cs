using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.Core.Utils;
using ValvoTec.View.Helpers;
using ValvoTec.View.Styles;
using ValvoTec.ViewModel.DeviceSettings;
using Xceed.Wpf.Toolkit;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    ///     Interaction logic for NetworkModalView.xaml
    /// </summary>
    public partial class NetworkModalView : BaseWindow
    {
        /// <summary>
        /// Allows only letters, digits, hyphen and dot, the characters of a host name or address.
        /// </summary>
        readonly Regex _regex = new Regex("^[-0-9A-Za-z.]+$");

        /// <summary>
        ///     Construtor da classe
        /// </summary>
        public NetworkModalView()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Evento executado ao trocar de TAb
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles from child selectors; only the tab control itself
            // triggers the reset.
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
            }
        }

        /// <summary>
        ///     Trata o preventDefault do campo de ipv4
        /// </summary>
        private void IPv4_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The mask helper decides if the key is kept; false blocks the character.
            e.Handled = !NetworkUtils.ApplyIPv4Mask((TextBox)sender, e.Text);
        }

        /// <summary>
        ///     Trata o preventDefault do campo de ipv6
        /// </summary>
        private void IPv6_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !NetworkUtils.ApplyIPv6Mask((TextBox)sender, e.Text);
        }

        /// <summary>
        ///     Trata o preventDefault dos campos de inteiros
        /// </summary>
        private void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var lenght = 0;
            if (sender is IntegerUpDown)
                lenght = ((IntegerUpDown)sender).Text.Length + e.Text.Length;
            // Same 15 character limit as the other integer fields.
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || lenght > 15;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Checks only the typed characters, not the whole field, so length and format are not
            // limited here.
            e.Handled = !_regex.IsMatch(e.Text);
        }
    }
}
