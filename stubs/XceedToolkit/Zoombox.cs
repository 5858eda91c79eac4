// Stands in for the Xceed WPF toolkit's Zoombox and ZoomboxViewFinderDisplay: a content control that scales its
// content, fits it to its own size, and pans it with the mouse while the drag modifier keys are held.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Core.Input;

namespace Xceed.Wpf.Toolkit.Zoombox
{
    /// <summary>
    /// The area of the view finder that shows the whole content.
    /// </summary>
    public class ZoomboxViewFinderDisplay : Border
    {
    }

    public class Zoombox : ContentControl
    {
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(nameof(Scale), typeof(double), typeof(Zoombox),
            new PropertyMetadata(1.0, (d, e) => ((Zoombox)d).ApplyTransform(), (d, v) => Math.Max(((Zoombox)d).MinScale, Math.Min(((Zoombox)d).MaxScale, (double)v))));

        public static readonly DependencyProperty MinScaleProperty = DependencyProperty.Register(nameof(MinScale), typeof(double), typeof(Zoombox),
            new PropertyMetadata(0.01, (d, e) => d.CoerceValue(ScaleProperty)));

        public static readonly DependencyProperty MaxScaleProperty = DependencyProperty.Register(nameof(MaxScale), typeof(double), typeof(Zoombox),
            new PropertyMetadata(100.0, (d, e) => d.CoerceValue(ScaleProperty)));

        public static readonly RoutedEvent AnimationCompletedEvent = EventManager.RegisterRoutedEvent(nameof(AnimationCompleted), RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(Zoombox));

        private readonly ScaleTransform _scale = new ScaleTransform();
        private readonly TranslateTransform _offset = new TranslateTransform();
        private Point? _dragStart;

        public Zoombox()
        {
            ClipToBounds = true;
            DragModifiers = new KeyModifierCollection { KeyModifier.None };
            var viewFinderGrid = new Grid();
            var display = new ZoomboxViewFinderDisplay();
            viewFinderGrid.Children.Add(display);
            var viewFinder = new Border { Child = viewFinderGrid };
            NameScope.SetNameScope(viewFinder, new NameScope());
            viewFinder.RegisterName("ViewFinderDisplay", display);
            ViewFinder = viewFinder;
        }

        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        public double MinScale
        {
            get => (double)GetValue(MinScaleProperty);
            set => SetValue(MinScaleProperty, value);
        }

        public double MaxScale
        {
            get => (double)GetValue(MaxScaleProperty);
            set => SetValue(MaxScaleProperty, value);
        }

        /// <summary>
        /// The keys that must be down (None: no key) for a mouse drag to pan the content.
        /// </summary>
        public KeyModifierCollection DragModifiers { get; set; }

        /// <summary>
        /// The view finder: a Border whose Grid holds the ZoomboxViewFinderDisplay named "ViewFinderDisplay".
        /// </summary>
        public FrameworkElement ViewFinder { get; }

        /// <summary>
        /// Raised when a change of scale or position is done.
        /// </summary>
        public event RoutedEventHandler AnimationCompleted
        {
            add => AddHandler(AnimationCompletedEvent, value);
            remove => RemoveHandler(AnimationCompletedEvent, value);
        }

        /// <summary>
        /// Scales the content to the largest size that fits this control, within MinScale and MaxScale, and centres it.
        /// </summary>
        public void FitToBounds()
        {
            if (Content is FrameworkElement content && content.ActualWidth > 0 && content.ActualHeight > 0 && ActualWidth > 0 && ActualHeight > 0)
            {
                Scale = Math.Min(ActualWidth / content.ActualWidth, ActualHeight / content.ActualHeight);
                _offset.X = (ActualWidth - content.ActualWidth * Scale) / 2;
                _offset.Y = (ActualHeight - content.ActualHeight * Scale) / 2;
            }
            RaiseEvent(new RoutedEventArgs(AnimationCompletedEvent));
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent is UIElement content)
            {
                content.RenderTransform = new TransformGroup { Children = { _scale, _offset } };
                if (content is FrameworkElement element)
                {
                    element.HorizontalAlignment = HorizontalAlignment.Left;
                    element.VerticalAlignment = VerticalAlignment.Top;
                }
            }
        }

        private void ApplyTransform()
        {
            _scale.ScaleX = Scale;
            _scale.ScaleY = Scale;
            RaiseEvent(new RoutedEventArgs(AnimationCompletedEvent));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && DragModifiers.AreActive())
            {
                _dragStart = e.GetPosition(this);
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart.HasValue)
            {
                Point position = e.GetPosition(this);
                _offset.X += position.X - _dragStart.Value.X;
                _offset.Y += position.Y - _dragStart.Value.Y;
                _dragStart = position;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_dragStart.HasValue)
            {
                _dragStart = null;
                ReleaseMouseCapture();
                RaiseEvent(new RoutedEventArgs(AnimationCompletedEvent));
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Scale *= e.Delta > 0 ? 1.1 : 1 / 1.1;
            e.Handled = true;
        }
    }
}
