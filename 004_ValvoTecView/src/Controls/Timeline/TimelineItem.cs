/*
 * Maps the span from StartDate to EndDate onto the element's width. Each item with both times set
 * is painted as a full-height bar, clipped to that span. Setting any of the three properties
 * redraws through AffectsRender, and a source that reports collection changes also redraws on each
 * change through ItemsChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ValvoTec.Model;

namespace ValvoTec.View.Controls.Timeline
{
    /// <summary>
    /// Draws the recordings of ItemsSource as bars across the time from StartDate to EndDate, under a TimeGrid.
    /// </summary>
    public class TimelineItem : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable<ITimelineDataItem>), typeof(TimelineItem),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnItemsSourceChanged));

        public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register(nameof(StartDate), typeof(DateTime), typeof(TimelineItem),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Both dates default to DateTime.MinValue, so nothing is drawn until EndDate is later than
        /// StartDate.
        /// </summary>
        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register(nameof(EndDate), typeof(DateTime), typeof(TimelineItem),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly Brush RecordingBrush = Brushes.SteelBlue;

        public TimelineItem()
        {
            MinHeight = 20;
        }

        public IEnumerable<ITimelineDataItem> ItemsSource
        {
            get => (IEnumerable<ITimelineDataItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        public DateTime EndDate
        {
            get => (DateTime)GetValue(EndDateProperty);
            set => SetValue(EndDateProperty, value);
        }

        /// <summary>
        /// A collection that reports its changes is drawn again on each change.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timelineItem = (TimelineItem)d;
            // Unhooking the old source stops it from redrawing this element and stops its event
            // from keeping the element alive.
            if (e.OldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= timelineItem.ItemsChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += timelineItem.ItemsChanged;
            }
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

        protected override void OnRender(DrawingContext drawingContext)
        {
            // totalTicks is a double, so each tick count divided by it below gives a fraction, not
            // an integer quotient.
            double totalTicks = (EndDate - StartDate).Ticks;
            // A zero or reversed span would divide by zero or mirror the bars, so nothing is
            // drawn.
            if (ItemsSource == null || totalTicks <= 0)
            {
                return;
            }
            foreach (ITimelineDataItem item in ItemsSource.Where(i => i.StartTime.HasValue && i.EndTime.HasValue))
            {
                // For example, with a span of 8:00 to 10:00 over 400 px and an item from 7:30 to
                // 9:00: left = max(0, -0.25) × 400 = 0 and right = min(1, 0.5) × 400 = 200, giving
                // a bar from 0 to 200.
                double left = Math.Max(0, (item.StartTime.Value - StartDate).Ticks / totalTicks) * ActualWidth;
                double right = Math.Min(1, (item.EndTime.Value - StartDate).Ticks / totalTicks) * ActualWidth;
                // Items wholly outside the span, or ending before they start, give right <= left
                // and are skipped.
                if (right > left)
                {
                    drawingContext.DrawRectangle(RecordingBrush, null, new Rect(left, 0, right - left, ActualHeight));
                }
            }
        }
    }
}
