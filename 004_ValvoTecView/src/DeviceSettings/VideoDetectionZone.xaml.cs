/*
 * Code-behind for a window based on BaseWindow whose constructor only loads its XAML; no other
 * behavior is defined here.
 */
using System.Windows;
using System.Windows.Controls;
using ValvoTec.View.Styles;
using Xceed.Wpf.AvalonDock.Controls;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using ValvoTec.View.Helpers;
using ValvoTec.Service;
using ValvoTec.View.Localization;

namespace ValvoTec.View.DeviceSettings
{
	public partial class VideoDetectionZone : BaseWindow
	{
		public VideoDetectionZone()
		{
			InitializeComponent();
		}
	}
}
