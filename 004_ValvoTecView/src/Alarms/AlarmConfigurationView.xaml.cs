/*
 * Alarm configuration tab whose behaviour lives in its XAML and data context. The constructor sets
 * the icon path and title string that a tab host reads through ITabView.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.View.Localization;

namespace ValvoTec.View.Alarms
{
    /// <summary>
    /// Lógica interna para AlarmConfigurationView.xaml
    /// </summary>
    public partial class AlarmConfigurationView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }

        public int Index { get; set; }

        public AlarmConfigurationView()
        {
            InitializeComponent();
            Icon = "../Images/icon-alarm-conf.png";
            Title = "AlarmConfigurationWindowTitle";
        }

        /// <summary>
        /// Explicit interface member that forwards to the element's own DataContext, so a tab host
        /// setting it through ITabView feeds the XAML bindings.
        /// </summary>
        object ITabView.DataContext { get => this.DataContext; set => this.DataContext = value; }
        
    }
}
