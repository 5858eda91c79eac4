/*
 * Code-behind for a settings window that lists CheckItem<Channel> rows in ChannelComboBox with a
 * select-all box, shows a summary label, pages horizontal strips with repeat buttons, runs a
 * command on tab change and filters integer input. _updateAllCheckBoxes and _updateCheckBox stop
 * the select-all handler and the per-row handler from undoing each other when one sets check
 * states the other listens to. The scroll handlers expect each ScrollViewer to sit in a StackPanel
 * directly between its left and right RepeatButton.
 */
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.View.Localization;
using ValvoTec.View.Styles;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.Toolkit;

namespace ValvoTec.View.DeviceSettings
{
	public partial class IvsConfigView : BaseWindow
	{

		/// <summary>
		/// When _updateAllCheckBoxes is false, the next select-all event only sets it back to true.
		/// While _updateCheckBox is false, row events do nothing.
		/// </summary>
		private bool _updateAllCheckBoxes = true, _updateCheckBox = true;

		public IvsConfigView()
		{
			InitializeComponent();
		}

		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox cb = (sender as ComboBox);
			// Every pick is forced back to the first entry, so choosing a row never changes the
			// selected item.
			cb.SelectedIndex = 0;
		}

		private void SetComboBoxText(string text)
		{
			// The text is bound as the source through the CopyComboBoxConverter resource, so the
			// label shows what the converter returns for keys such as AllChannels and NoChannels.
			Binding myBinding = new Binding();
			myBinding.Source = text;
			myBinding.Converter = (IValueConverter)this.Resources["CopyComboBoxConverter"];
			ComboBoxText.SetBinding(ContentControl.ContentProperty, myBinding);
		}

		private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			// False here means CheckBox_Checked just synced the select-all box, so row states are
			// left as they are.
			if (_updateAllCheckBoxes)
			{
				CheckBox checkBox = (sender as CheckBox);
				foreach (object item in ChannelComboBox.Items)
				{
					if (item.GetType() == typeof(CheckItem<Channel>))
					{
						CheckItem<Channel> checkItem = (item as CheckItem<Channel>);
						// Any CheckBox_Checked raised by this change returns at once, so the
						// summary is rebuilt once below rather than per row.
						_updateCheckBox = false;
						checkItem.IsChecked = checkBox.IsChecked == true;
					}
				}
				_updateCheckBox = true;
				// A null (indeterminate) IsChecked counts as unchecked and gives NoChannels.
				SetComboBoxText(checkBox.IsChecked == true ? "AllChannels" : "NoChannels");
			}
			else
			{
				_updateAllCheckBoxes = true;
			}
		}

		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			if (_updateCheckBox)
			{
				int count = 0;
				string text = "";
				bool selected = false;
				bool allChecked = true;
				foreach (object item in ChannelComboBox.Items)
				{
					if (item.GetType() == typeof(CheckItem<Channel>))
					{
						CheckItem<Channel> checkItem = (item as CheckItem<Channel>);
						// The second checked row appends ", ..." to the first checked name. The
						// count then stays at 2, so later rows add nothing.
						if (selected && checkItem.IsChecked && count == 1)
						{
							text = text + ", ...";
							count++;
						}
						else if (checkItem.IsChecked && count == 0)
						{
							text = checkItem.Content.Name;
							count++;
							selected = true;
						}
						else if (!checkItem.IsChecked)
						{
							allChecked = false;
						}
					}
				}

				// Example: rows A checked, B unchecked, C checked give "A, ...". An empty list
				// keeps allChecked true and shows AllChannels.
				if (allChecked)
				{
					text = "AllChannels";
				}
				else if (!selected)
				{
					text = "NoChannels";
				}

				SetComboBoxText(text);
				// A change of the select-all box can raise its handler, and the flag makes it skip
				// pushing that state back to every row. If the value already matches, no event
				// fires and the flag stays set.
				if (SelectAllCheckBox.IsChecked != allChecked)
				{
					_updateAllCheckBoxes = false;
				}
				SelectAllCheckBox.IsChecked = allChecked;

			}
		}

		private void LeftButton_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as RepeatButton;
			if (button != null)
			{
				var panel = button.Parent as StackPanel;
				if (panel != null)
				{
					// The target ScrollViewer is the visual child just after this button.
					// RightButton_Click uses the one just before it.
					int buttonIndex = panel.Children.IndexOf(button);
					var scrollViewer = VisualTreeHelper.GetChild(panel, buttonIndex + 1) as ScrollViewer;
					scrollViewer?.LineLeft();
				}
			}
		}

		private void RightButton_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as RepeatButton;
			if (button != null)
			{
				var panel = button.Parent as StackPanel;
				if (panel != null)
				{
					int buttonIndex = panel.Children.IndexOf(button);
					var scrollViewer = VisualTreeHelper.GetChild(panel, buttonIndex - 1) as ScrollViewer;
					scrollViewer?.LineRight();
				}
			}
		}
		private void HorizontalScrollViewer_Loaded(object sender, RoutedEventArgs e)
		{
			var scrollViewer = sender as ScrollViewer;
			if (scrollViewer == null) return;
			var bar = scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer) as ScrollBar;
			var panel = scrollViewer.Parent as StackPanel;
			if (bar == null || panel == null) return;
			int scrollViewerIndex = panel.Children.IndexOf(scrollViewer);
			var leftButton = VisualTreeHelper.GetChild(panel, scrollViewerIndex - 1) as RepeatButton;
			var rightButton = VisualTreeHelper.GetChild(panel, scrollViewerIndex + 1) as RepeatButton;
			if (leftButton == null || rightButton == null) return;
			// This is the summed width of the item presenters in the first inner StackPanel. A
			// zero total, as before layout, leaves the buttons untouched.
			double sumContentLength = scrollViewer.FindVisualChildren<StackPanel>().First().Children.OfType<ContentPresenter>().Sum(wpfElement => wpfElement.ActualWidth);
			if (!(sumContentLength > 0)) return;
			// Widths of visible buttons are added back so the test gives the same answer whether
			// they are shown or not. Example: viewer 300 with two visible 20-wide buttons gives
			// 340, which is not less than 330 of content, so both collapse.
			double width = scrollViewer.ActualWidth;
			width += leftButton.Visibility == Visibility.Visible ? leftButton.Width : 0;
			width += rightButton.Visibility == Visibility.Visible ? rightButton.Width : 0;
			leftButton.Visibility = width < sumContentLength ? Visibility.Visible : Visibility.Collapsed;
			rightButton.Visibility = width < sumContentLength ? Visibility.Visible : Visibility.Collapsed;
		}

		private void HorizontalScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateHorizontalScrollBarButtons(sender);
		}

		private void HorizontalScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			UpdateHorizontalScrollBarButtons(sender);
		}

		private static void UpdateHorizontalScrollBarButtons(object sender)
		{
			var scrollViewer = sender as ScrollViewer;
			if (scrollViewer == null) return;
			var bar = scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer) as ScrollBar;
			var panel = scrollViewer.Parent as StackPanel;
			if (bar == null || panel == null) return;
			int scrollViewerIndex = panel.Children.IndexOf(scrollViewer);
			var leftButton = VisualTreeHelper.GetChild(panel, scrollViewerIndex - 1) as RepeatButton;
			var rightButton = VisualTreeHelper.GetChild(panel, scrollViewerIndex + 1) as RepeatButton;
			if (leftButton == null || rightButton == null) return;
			// Left is disabled at the start of the range and right at the end.
			leftButton.IsEnabled = bar.Value != bar.Minimum;
			rightButton.IsEnabled = bar.Value != bar.Maximum;
		}

		#region Pseudo
		private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Checking e.Source ignores SelectionChanged events that bubble up from nested
			// selectors.
			if (e.Source is TabControl && TabControlButton.Command != null)
			{
				TabControl tabControl = (e.Source as TabControl);
				int tabIndex = tabControl.SelectedIndex;
				// The handler is detached while the command runs and the chosen index is set
				// again, so the user's tab stays selected without re-entering this method.
				tabControl.SelectionChanged -= TabControl_SelectionChanged;
				TabControlButton.Command.Execute(null);
				tabControl.SelectedIndex = tabIndex;
				tabControl.SelectionChanged += TabControl_SelectionChanged;

			}
		}

		private void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			int len = 0;
			if (sender is IntegerUpDown)
			{
				len = (sender as IntegerUpDown).Text.Length + e.Text.Length;
			}
			// Text is refused if NumericHelper rejects it or the resulting length would pass 15.
			// For other senders the length stays 0, so only the character test applies.
			e.Handled = !Helpers.NumericHelper.IsTextAllowed(e.Text) || len > 15;
		}
		#endregion
	}
}
