using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NLog;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Controls;


namespace ValvoTec.View.Controls
{
    /// <summary>
    /// Interaction logic for CustomTreeView.xaml
    /// </summary>
    public partial class CustomTreeView : System.ComponentModel.INotifyPropertyChanged
    {
        private NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        #region Properies

        public static readonly DependencyProperty SelectedChannelProperty =
            DependencyProperty.Register("SelectedChannel", typeof(object), typeof(CustomTreeView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public object SelectedChannel
        {
            get { return GetValue(SelectedChannelProperty); }
            set
            {
                SetValue(SelectedChannelProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Registered as object but read as Device, so values set through binding must be Device or
        /// null.
        /// </summary>
        public static readonly DependencyProperty SelectedDeviceProperty =
            DependencyProperty.Register("SelectedDevice", typeof(object), typeof(CustomTreeView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public Device SelectedDevice
        {
            get { return (Device)GetValue(SelectedDeviceProperty); }
            set
            {
                SetValue(SelectedDeviceProperty, value);
                OnPropertyChanged();
            }
        }

        private bool _isInEditMode;
        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            set
            {
                _isInEditMode = value;
                OnPropertyChanged();
            }
        }

        private bool _isChannelInEditMode;
        public bool IsChannelInEditMode
        {
            get => _isChannelInEditMode;
            set
            {
                _isChannelInEditMode = value;
                OnPropertyChanged();
            }
        }

        public bool IsDragable { get; set; }

        private bool _isCheckbox;
        public bool IsCheckbox
        {
            get => _isCheckbox;
            set { _isCheckbox = value; OnPropertyChanged(); }
        }

        public bool ContextMenuEnabled { get; set; }

        private bool _hasText;
        public bool HasText
        {
            get => _hasText;
            set { _hasText = value; OnPropertyChanged(); }
        }
        #endregion

        /// <summary>
        /// Dragging, checkboxes and the context menu all start off; hosts turn them on after
        /// construction.
        /// </summary>
        public CustomTreeView()
        {
            InitializeComponent();
            IsDragable = false;
            IsCheckbox = false;
            ContextMenuEnabled = false;
        }



        #region Event Handlers

        /// <summary>
        /// Works when the mouse is somewhere over the custom treeView. It will focus the mainGrid that is visually encapsulating a single custom treeView.
        /// This is done via the mouse so we won't get the keyboard input freeze.
        /// </summary>

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mainGrid.Focus();
        }

        /// <summary>
        /// As we can't simply set the focus on the TextBox from the treeViewItemStyle TreeViewItem.Header, we use its IsVisibleChanged to achieve this
        /// (by default the editableTextBoxName KeyDown events registers the other editableTextBoxName as sender as well, therefore we had to separate them).
        /// This triggers only when the editableTextBoxName in TreeViewItem.Header is visible to the user, so it IS executing EVERY time the TextBox opens for editing.
        /// </summary>
        /// <param name="sender">The sender you get naturally from Visual events</param>
        private void editableTextBoxHeader_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox.IsVisible)
            {
                var stackPanel = textBox.Parent as StackPanel;
                stackPanel.Focus();
                textBox.SelectAll();
                // The name shown when editing starts is kept in _oldGroupName.
                this._oldGroupName = textBox.Text;
            }
        }

        /// <summary>
        /// On KeyDown to editableTextBoxName - we check for keys mentioned, and if some is pressed we disable the IsVisible of the TextBox,
        /// so to stop it from changing through custom style.
        /// </summary>
        /// <param name="sender">The sender you get naturally from Visual events</param>
        /// <param name="e">The event is encapsulated with other props you can access, as Key (your pressed key), Handled and more to look into</param>

        private void editableTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return saves the typed name through the rename command; Escape puts back the name
            // shown when editing started.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                var textBox = (TextBox)sender;
                // Every group's box opens at once, so _oldGroupName is the last one's: the group's
                // own name, not yet written by the box, is the one to restore and compare with.
                var ownName = (textBox.DataContext as DeviceGroupWrapper)?.Content?.Name ?? _oldGroupName;
                if (e.Key == Key.Escape)
                {
                    textBox.Text = ownName;
                }
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                IsInEditMode = false;
                if (e.Key == Key.Return && textBox.Text != ownName)
                {
                    renameCommand.Command?.Execute(textBox.DataContext);
                }
            }
        }

        private void channelNameTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var txt = sender as TextBox;
            if (txt.IsVisible)
            {
                var stackPanel = txt.Parent as StackPanel;
                stackPanel.Focus();
                txt.SelectAll();
                // The name before editing is kept both here and in the hidden
                // oldChannelNameTextBox, for restoring and for comparing with the new one.
                _oldChannelName = txt.Text;
                oldChannelNameTextBox.Text = txt.Text;
            }
        }

        private void channelNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Handled in PreviewKeyDown, so Return and Escape are seen before the TextBox
            // processes them.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                IsChannelInEditMode = false;
                ((TextBox)sender).Visibility = Visibility.Collapsed;
                newChannelNameTextBox.Text = ((TextBox)sender).Text;
                // The new name is copied before this check, so newChannelNameTextBox gets the
                // typed text even when it is blank; only the visible box reverts, as Escape does.
                if (string.IsNullOrWhiteSpace(((TextBox)sender).Text) || e.Key == Key.Escape)
                {
                    ((TextBox)sender).Text = _oldChannelName;
                }
                ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                // A changed name is sent to the device and stored through the rename command.
                if (((TextBox)sender).Text != _oldChannelName)
                {
                    renameChannelCommand.Command?.Execute(((TextBox)sender).DataContext);
                }
            }
        }

        private void channelNameTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus ends channel editing and hides the box, whichever key was pressed.
            if (sender is TextBox txt)
            {
                IsChannelInEditMode = false;
                txt.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Searches only top-level items and compares the header text exactly; null when none
        /// matches.
        /// </summary>
        MenuItem FindMenuItemByHeader(ItemCollection items, string header)
        {
            foreach (var item in items)
            {
                if (item is MenuItem menuItem)
                {
                    if (menuItem.Header?.ToString() == header)
                    {
                        return menuItem;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// On SelectedItemChanged - this is where we remember the selected DeviceGroup, Device or Channel and deselect the previous one.
        /// A Device with a single Channel also sets that Channel as the selected one.
        /// </summary>

        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A reload replaces the rows: the picked one leaves (no new item) and its new copy is
            // selected again, so the hosts keep their pick and get the copy without a null between.
            if (e.NewValue == null)
            {
                return;
            }
            // Selection state is cleared before the new item is examined, so a group with no
            // devices, or anything that is not a group, device or channel, leaves SelectedDevice
            // and SelectedChannel null.
            if (!(e.NewValue is DeviceWrapper) && !(e.NewValue is ChannelWrapper))
            {
                this.SelectedChannel = null;
                this.SelectedDevice = null;
            }
            this.IsInEditMode = false;
            this.IsChannelInEditMode = false;
            if (this.treeView.SelectedItem is DeviceGroupWrapper)
            {
                DeviceGroupWrapper groupWrapper = this.treeView.SelectedItem as DeviceGroupWrapper;
                if (groupWrapper.Content != null && groupWrapper.Content.Devices.Count > 0)
                {
                    // For a group with devices, only the last such group is tracked, and it is
                    // deselected when a different group is chosen.
                    if (this._oldDeviceGroupWrapper == null)
                    {
                        this._oldDeviceGroupWrapper = groupWrapper;
                    }
                    else if (this._oldDeviceGroupWrapper.Content != groupWrapper.Content)
                    {
                        this._oldDeviceGroupWrapper.Content.IsSelected = false;
                        this._oldDeviceGroupWrapper = groupWrapper;
                    }
                    else
                    {
                        // Reselecting the same group returns here, after the selection and edit
                        // modes above have already been reset.
                        return;
                    }
                }
            }
            else if (this.treeView.SelectedItem is DeviceWrapper)
            {
                DeviceWrapper deviceWrapper = this.treeView.SelectedItem as DeviceWrapper;
                this.SelectedDevice = deviceWrapper.Content;
                this.SelectedChannel = null;

                // MoveToGroup is found by its header text and enabled only for an online device,
                // so offline devices cannot be moved from the menu.
                if (treeView?.ContextMenu?.Items != null)
                {
                    MenuItem moveItem = FindMenuItemByHeader(treeView.ContextMenu.Items, "MoveToGroup");
                    if (moveItem != null)
                    {
                        moveItem.IsEnabled = deviceWrapper.Content?.IsOnline == true ? true : false;
                    }
                }

                if (this._oldDeviceWrapper == null)
                {
                    this._oldDeviceWrapper = deviceWrapper;
                }
                else if (this._oldDeviceWrapper.Content != deviceWrapper.Content)
                {
                    this._oldDeviceWrapper.Content.IsSelected = false;
                    this._oldDeviceWrapper = deviceWrapper;
                }

                // A device with exactly one channel also exposes that channel, so binding works
                // without expanding the device.
                if (deviceWrapper.Channels.Count == 1)
                {
                    this.SelectedChannel = deviceWrapper.Channels[0].Content;
                }
            }
            else if (this.treeView.SelectedItem is ChannelWrapper)
            {
                ChannelWrapper channelWrapper = this.treeView.SelectedItem as ChannelWrapper;
                this.SelectedDevice = null;
                this.SelectedChannel = channelWrapper.Content;
                
                if (this._oldChannelWrapper == null)
                {
                    this._oldChannelWrapper = channelWrapper;

                }
                else if (this._oldChannelWrapper.Content != channelWrapper.Content)
                {
                    // Only a Channel content has its IsSelected cleared; other content types keep
                    // their flag.
                    if (this._oldChannelWrapper.Content is Channel)
                    {
                        ((Channel)this._oldChannelWrapper.Content).IsSelected = false;
                    }
                    this._oldChannelWrapper = channelWrapper;
                    
                }
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            IsInEditMode = true;
            if (sender is MenuItem menuItem)
            {
                if (menuItem.Parent is ContextMenu contextMenu)
                {
                    if (contextMenu.PlacementTarget is StackPanel stackPanel)
                    {
                        // PlacementTarget is the StackPanel the menu was opened on, so the TextBox
                        // found belongs to the right-clicked group.
                        if (stackPanel.FindName("editableTextBox") is TextBox textBox)
                        {
                            textBox.Focus();
                        }
                    }
                }
            }
        }

        private void RenameChannelItem_Click(object sender, RoutedEventArgs e)
        {
            IsChannelInEditMode = true;
            if (sender is MenuItem menuItem)
            {
                if (menuItem.Parent is ContextMenu contextMenu)
                {
                    if (contextMenu.PlacementTarget is StackPanel stackPanel)
                    {
                        if (stackPanel.FindName("channelNameTextBox") is TextBox textBox)
                        {
                            // The channel TextBox is collapsed by default and not bound to
                            // IsChannelInEditMode, so it has to be shown here.
                            textBox.Visibility = Visibility.Visible;
                            textBox.Focus();
                        }
                    }
                }
            }
        }

        private void searchTextbox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.Text = string.Empty;
            }

            textBox.Foreground = Brushes.White;
            var bc = new BrushConverter();
            textBox.Background = (Brush)bc.ConvertFromString("#8F98A2");

            // The styling runs once per focus: this handler unsubscribes itself and LostFocus
            // re-subscribes it, keeping exactly one subscription.
            textBox.GotFocus -= searchTextbox_GotFocus;
        }

        private void searchTextbox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;

            var bc = new BrushConverter();
            textBox.Background = (Brush)bc.ConvertFromString("#596871");
            textBox.Foreground = (Brush)bc.ConvertFromString("#9A9B9C");

            textBox.GotFocus += searchTextbox_GotFocus;
        }

        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Look for treeviewitem.
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            // Focusing the item under the cursor selects it before the context menu opens, so the
            // menu acts on that item.
            if (treeViewItem != null)
            {
                // Focus the treeviewitem.
                treeViewItem.Focus();

                // Set this to true to prevent the event from propagating through the visual tree.
                e.Handled = true;
            }

            var dataContext = treeView.DataContext as DeviceTreeViewModel<Channel>;
            if (dataContext != null)
            {
                var deviceWrapper = treeView.SelectedItem as DeviceWrapper;
                if (deviceWrapper != null)
                {
                    // The view model is updated from the selected device's channels only when that
                    // view model is a DeviceTreeViewModel<Channel>.
                    dataContext.GetEnabledAndCheckedChannels(deviceWrapper.Channels);
                }
            }
                        
        }

        /// <summary>
        /// Returns null when the source is not inside a TreeViewItem.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is System.Windows.Controls.TreeViewItem))
            {
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);
            }

            return source as TreeViewItem;
        }


        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handled true swallows the input; for example "a" is accepted but " " or "/" is
            // blocked.
            e.Handled = IsTextAllowed(e.Text);
        }


        private void searchTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            var filter = textBox.Text;
            if (!string.IsNullOrWhiteSpace(filter))
            {
                // A non-empty filter runs the search on Return here; an empty filter is handled in
                // KeyUp, so each Return runs the search only once.
                if (e.Key == Key.Return)
                {
                    this.searchButton.Command.Execute(filter);
                }
            }
        }

        private void searchTextbox_KeyUp(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            var filter = textBox.Text;
            // HasText drives the erase button; when the box is empty, Back or Return runs the
            // search with the empty filter to show everything again.
            if (!string.IsNullOrWhiteSpace(filter))
            {
                HasText = true;
            }
            else if (e.Key == Key.Back || e.Key == Key.Return)
            {
                HasText = false;
                this.searchButton.Command.Execute(filter);
            }
        }

        private void treeView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            System.Windows.Vector diff = startPoint - mousePos;

            // _isDragging is set only by a left press and cleared on release or leave, so moving
            // with a button held that was pressed elsewhere does not start a drag.
            if (_isDragging && IsDragable)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                { 
                    // The drag starts only after the pointer passes the system minimum distance on
                    // either axis, so plain clicks still select items.
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        TreeView treeView = sender as TreeView;
                        if (treeView != null)
                        {
                            var objBase = treeView.SelectedItem as ITreeViewWrapper;
                            var device = treeView.SelectedItem as DeviceWrapper;
                            var channel = treeView.SelectedItem as ChannelWrapper;
                            // Offline devices cannot be dragged; channels can be dragged whatever
                            // their device's state.
                            if ((device != null && device.Content.ConnectionStatus != DeviceConnectionStatus.Offline ) || channel != null)
                            {
                                if (objBase != null && objBase.IsEnabled)
                                {
                                    // Devices and channels share the "device" format, so drop
                                    // targets must check the payload type themselves.
                                    DataObject dragData = new DataObject("device", objBase);
                                    try
                                    {
                                        DragDrop.DoDragDrop(treeView, dragData, DragDropEffects.Copy);
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Error(ex, "DragAndDrop Error on camera display.");
                                    }
                                }
                            }
                        }
                    }
                }
            }            
        }
        private void treeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            _isDragging = true;
        }

        private void treeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
        }

        private void treeView_MouseLeave(object sender, MouseEventArgs e)
        {
            _isDragging = false;
        }

        private void DeviceGroup_Drop(object sender, DragEventArgs e)
        {
            // Drops are ignored unless dragging is enabled, matching DragOver.
            if (!IsDragable)
                return;

            if (e.Data.GetDataPresent("device"))
            {
                FrameworkElement fe = sender as FrameworkElement;
                if (fe != null)
                {
                    DeviceGroupWrapper groupWrapper = fe.DataContext as DeviceGroupWrapper;
                    if (groupWrapper != null && groupWrapper.Content != null)
                    {
                        // The move goes through the hidden moveCommand button, with the target
                        // group's name as parameter.
                        this.moveCommand.Command.Execute(groupWrapper.Content.Name);
                    }
                }
            }
        }

        private void DeviceGroup_DragOver(object sender, DragEventArgs e)
        {
            if (!IsDragable)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // Only a DeviceWrapper payload is accepted over a group; a dragged channel shows no
            // drop effect here.
            if (!e.Data.GetDataPresent("device") || !(e.Data.GetData("device") is DeviceWrapper))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// The starting element itself is tested first; null comes back when no ancestor of type T
        /// exists.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        /// <summary> 
        /// When the IsMouseCaptured of CustomTreeView is changed (so as a window lost focus or smth have been clicked in) we are breaking the
        /// editing mode, so the user can repeatedly input its' new name.
        /// </summary>

        private void CustomControlIsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When mouse capture is lost, both edit modes are closed so a rename can be started
            // again.
            if (!(bool)e.NewValue)
            {
                this.IsInEditMode = false;
                this.IsChannelInEditMode = false;
            }
        }

        #endregion
        #region Additional element/Visibility Changers

        private void EraseButton_Click(object sender, RoutedEventArgs e)
        {
            // Empty text does nothing; otherwise clearing reruns the search with an empty filter.
            if (searchTextbox.Text.Length > 0)
            {
                searchTextbox.Text = string.Empty;
                this.searchButton.Command.Execute(searchTextbox.Text);
            }
        }
        #endregion

        /// <summary>
        /// Returns true when the text holds any character outside letters, digits, dot, underscore
        /// and hyphen, so the caller can block it.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("^[a-zA-Z0-9._-]+$");
            return !regex.IsMatch(text);
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // One wheel notch usually has a Delta of 120, so the offset moves 120 units up or
            // down; handling the event stops inner scrollers from consuming it.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
        #region Fix Outer Drag And Drop


        private Point startPoint;
        private bool _isDragging;

        /// <summary>
        /// Nasty trick is used for StackPanel to achieve Hover Events on TreeView Items
        /// (setting DockPanel.LastChildFill="True" messes up the Header content)
        /// </summary>
        public void StackPanel_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            StackPanel stackPanel = sender as StackPanel;
            if (stackPanel != null)
            {
                stackPanel.Focus();
            }
        }

        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling this stops the ScrollViewer from jumping to an item whenever it gets focus
            // or selection.
            e.Handled = true;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
        /// <summary>
        /// Any checkbox change raises the hidden command with a null parameter; nothing happens
        /// when no command is bound.
        /// </summary>
        private void CheckBox_CheckChange(object sender, RoutedEventArgs e)
        {
            //Notify values changed to member channel only when channel checkbox change event trigger
            if (CheckedChannelCommand.Command != null)
            {
                CheckedChannelCommand.Command.Execute(null);
            }
        }

        private string _oldGroupName;
        private string _oldChannelName;
        private DeviceGroupWrapper _oldDeviceGroupWrapper;
        private DeviceWrapper _oldDeviceWrapper;
        private ChannelWrapper _oldChannelWrapper;
    }
}
