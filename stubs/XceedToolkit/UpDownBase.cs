// Stands in for the Xceed WPF toolkit's up-down bases (Xceed.Wpf.Toolkit.Primitives): a TextBox that holds a typed
// Value, shows it as text, takes typed text back on Enter or on losing focus, and steps it with the Up and Down keys.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Zoombox")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Core.Input")]

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, (d, v) => ((UpDownBase<T>)d).CoerceToRange((T)v)));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private bool _showingValue;

        public T Value
        {
            get => (T)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        /// <summary>
        /// False makes the text read-only: the value then changes only by stepping.
        /// </summary>
        public bool AllowTextInput
        {
            get => !IsReadOnly;
            set => IsReadOnly = !value;
        }

        protected abstract void OnIncrement();

        protected abstract void OnDecrement();

        /// <summary>
        /// False when the text does not hold a value of T.
        /// </summary>
        protected abstract bool TryParseText(string text, out T value);

        protected abstract string FormatValue(T value);

        protected virtual T CoerceToRange(T value) => value;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (UpDownBase<T>)d;
            upDown.ShowValue();
            upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        protected void ShowValue()
        {
            _showingValue = true;
            Text = FormatValue(Value);
            _showingValue = false;
        }

        /// <summary>
        /// Typed text becomes the value; text that holds none goes back to the value's text.
        /// </summary>
        protected void CommitText()
        {
            if (_showingValue)
            {
                return;
            }
            if (TryParseText(Text, out T value))
            {
                Value = value;
            }
            ShowValue();
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            ShowValue();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            CommitText();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    e.Handled = true;
                    break;
                case Key.Up:
                    CommitText();
                    OnIncrement();
                    e.Handled = true;
                    break;
                case Key.Down:
                    CommitText();
                    OnDecrement();
                    e.Handled = true;
                    break;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
