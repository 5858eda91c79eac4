/*
 * Switches a WPF menu item's icon between a default and an alternate image. The choice depends on
 * whether a bound CompareProperty matches TargetValue. Changes to either of those two properties
 * recompute IsAlternate. Setting IsAlternate through its property, or changing either image path,
 * rebuilds the Icon from a resource path inside the ValvoTec assembly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ValvoTec.View.Controls
{
    public class LocalizableMenuItem : MenuItem
    {
        public LocalizableMenuItem()
        {
        }

        /// <summary>
        /// DefaultHeader and AlternateHeader are plain string properties with no change callback,
        /// so setting them affects neither IsAlternate nor the icon.
        /// </summary>
        public static readonly DependencyProperty DefaultHeaderProperty =
        DependencyProperty.Register("DefaultHeader", typeof(string), typeof(LocalizableMenuItem),
        new PropertyMetadata());

        public string DefaultHeader
        {
            get { return (string)GetValue(DefaultHeaderProperty); }
            set { SetValue(DefaultHeaderProperty, value); }
        }

        public static readonly DependencyProperty AlternateHeaderProperty =
        DependencyProperty.Register("AlternateHeader", typeof(string), typeof(LocalizableMenuItem),
        new PropertyMetadata());
        public string AlternateHeader
        {
            get { return (string)GetValue(AlternateHeaderProperty); }
            set { SetValue(AlternateHeaderProperty, value); }
        }
        /// <summary>
        /// Both image path properties share OnImageSourceChanged, so changing either one rebuilds
        /// the icon using the current IsAlternate state.
        /// </summary>
        public static readonly DependencyProperty DefaultImageSourceProperty =
        DependencyProperty.Register("DefaultImageSource", typeof(string), typeof(LocalizableMenuItem),
        new PropertyMetadata(new PropertyChangedCallback(OnImageSourceChanged)));
        public string DefaultImageSource
        {
            get { return (string)GetValue(DefaultImageSourceProperty); }
            set { SetValue(DefaultImageSourceProperty, value); }
        }

        public static readonly DependencyProperty AlternateImageSourceProperty =
        DependencyProperty.Register("AlternateImageSource", typeof(string), typeof(LocalizableMenuItem),
        new PropertyMetadata(new PropertyChangedCallback(OnImageSourceChanged)));
        public string AlternateImageSource
        {
            get { return (string)GetValue(AlternateImageSourceProperty); }
            set { SetValue(AlternateImageSourceProperty, value); }
        }


        private static void OnImageSourceChanged(
           DependencyObject sender,
           DependencyPropertyChangedEventArgs e)
        {
            (sender as LocalizableMenuItem).ChangeIcon();
        }

        /// <summary>
        /// CompareProperty and TargetValue share OnValueChanged, so IsAlternate is recomputed
        /// whenever either changes, whichever is set first.
        /// </summary>
        public static readonly DependencyProperty ComparePropertyProperty =
        DependencyProperty.Register("CompareProperty", typeof(object), typeof(LocalizableMenuItem),
        new PropertyMetadata(new PropertyChangedCallback(OnValueChanged)));
        public object CompareProperty
        {
            get { return GetValue(ComparePropertyProperty); }
            set { SetValue(ComparePropertyProperty, value); }
        }

        public static readonly DependencyProperty TargetValueProperty =
        DependencyProperty.Register("TargetValue", typeof(object), typeof(LocalizableMenuItem),
        new PropertyMetadata(new PropertyChangedCallback(OnValueChanged)));
        public object TargetValue
        {
            get { return GetValue(TargetValueProperty); }
            set { SetValue(TargetValueProperty, value); }
        }

        private static void OnValueChanged(
           DependencyObject sender,
           DependencyPropertyChangedEventArgs e)
        {
            LocalizableMenuItem item = sender as LocalizableMenuItem;
            // With no CompareProperty, the item counts as alternate only when TargetValue is null
            // too.
            if (item.CompareProperty == null)
            {
                item.IsAlternate = item.TargetValue == null;
                return;
            }
            // A string TargetValue is compared against CompareProperty's text, so a boxed int 3
            // matches "3", where plain Equals would return false because the types differ.
            if (item.TargetValue is string)
                item.IsAlternate = (item.CompareProperty.ToString().Equals(item.TargetValue));
            else
                item.IsAlternate = item.CompareProperty.Equals(item.TargetValue);
        }

        public static readonly DependencyProperty IsAlternateProperty =
        DependencyProperty.Register("IsAlternate", typeof(bool), typeof(LocalizableMenuItem),
        new PropertyMetadata());
        public bool IsAlternate
        {
            get { return (bool)GetValue(IsAlternateProperty); }
            set
            {
                // Assigning through this setter also refreshes the icon, and OnValueChanged relies
                // on that by setting IsAlternate here.
                SetValue(IsAlternateProperty, value);
                ChangeIcon();
            }
        }

        private void ChangeIcon()
        {
            // A new Image is created on each call; if the path for the current state is null, its
            // Source stays unset and the item shows an empty icon.
            Image imageSource = new Image();
            if (!IsAlternate && DefaultImageSource != null)
            {
                imageSource.Source = new BitmapImage(new System.Uri("pack://application:,,,/ValvoTec;component/" + DefaultImageSource));
            }
            else if (IsAlternate && AlternateImageSource != null)
            {
                imageSource.Source = new BitmapImage(new System.Uri("pack://application:,,,/ValvoTec;component/" + AlternateImageSource));
            }
            Icon = imageSource;
        }
    }
}
