/*
 * Provides a tab-hosted control that loads its XAML, sets a fixed icon path and title string, and
 * exposes its DataContext to ITabView by forwarding to the control's own property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ValvoTec.Core;

namespace ValvoTec.View.FaceRecognition
{
    /// <summary>
    /// Interaction logic for FaceRecognitionView.xaml
    /// </summary>
    public partial class FaceRecognitionView : UserControl, ITabView 
    {
        public string Title { get; set; }
        public int Index { get; set; }
        public string Icon { get; set; }

        public FaceRecognitionView()
        {
            InitializeComponent();
            Icon = "../Images/icon-FaceRecognition.png";
            Title = "FaceRecognitionWindowTitle";
        }

        object ITabView.DataContext
        {
            get
            {
                return DataContext;
            }
            set
            {
                DataContext = value;
            }
        }
    }
}
