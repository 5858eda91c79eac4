/*
 * Draws a time ruler for the StartDate to EndDate range. Redraw rebuilds a grey 25-pixel header
 * strip plus four tagged layers of labelled ticks, spaced one hour, half an hour, ten minutes and
 * five minutes apart. TimeLevelSetup picks one layer from UnitSize, and SetVisibility shows only
 * that layer without rebuilding anything. Changing either date rebuilds all four layers, and
 * currentLevel carries the chosen level into the new ones so the visible layer stays the same.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ValvoTec.View.Controls.Timeline;

public class TimeGrid: Grid
{
    public static readonly DependencyProperty UnitSizeProperty = DependencyProperty.Register(
        "UnitSize", typeof(double), typeof(TimeGrid),new UIPropertyMetadata(0.0d, OnUnitSizeChanged));

    public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register(
        "StartDate", typeof(DateTime), typeof(TimeGrid), new UIPropertyMetadata(DateTime.MinValue, OnTimeChanged));

    public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register(
        "EndDate", typeof(DateTime), typeof(TimeGrid), new UIPropertyMetadata(DateTime.MinValue, OnTimeChanged));

    /// <summary>
    /// Last level chosen by SetVisibility; DrawLines reads it so rebuilt layers keep the same
    /// visibility.
    /// </summary>
    TimeLevel currentLevel;

    TimeSpan CurrentTimeSpan { get; set; }
    double TimeSize { get; set; }
    public double OldUnitSize { get; set; }
    public double UnitSize
    {
        get => (double)GetValue(UnitSizeProperty);
        set => SetValue(UnitSizeProperty, value);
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
    public TimeGrid()
    {
        // StartDate is still MinValue here, so this only adds the header strip and four empty
        // layers.
        Redraw();
    }

    static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var grid = d as TimeGrid;
        if (e.NewValue != e.OldValue)
        {
            grid.Redraw();
        }
    }

    private static void OnUnitSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var grid = d as TimeGrid;
        // Negative sizes are ignored; zero still selects the hourly layer.
        if (grid != null && (double)e.NewValue >= 0)
        {
            grid.TimeLevelSetup();
        }
    }

    void TimeLevelSetup()
    {
        // Thresholds run from coarse to fine, e.g. UnitSize 25 shows half-hour ticks and 80 shows
        // five-minute ticks.
        if (UnitSize <= 10)
        {
            SetVisibility(TimeLevel.OneHour);
        }
        else if (UnitSize <= 30)
        {
            SetVisibility(TimeLevel.HalfHour);
        }
        else if (UnitSize <= 70)
        {
            SetVisibility(TimeLevel.TenMinutes);
        }
        else
        {
            SetVisibility(TimeLevel.FiveMinutes);
        }
    }

    void SetVisibility(TimeLevel timeLevel)
    {
        currentLevel = timeLevel;

        // Only child Grids are toggled, so the header Rectangle stays visible; the boxed enum in
        // Tag is compared by value.
        foreach (var item in Children)
        {
            var grid = item as Grid;
            if (grid != null)
            {
                if (timeLevel.Equals(grid.Tag))
                {
                    grid.Visibility = Visibility.Visible;
                }
                else
                {
                    grid.Visibility = Visibility.Collapsed;
                }
            }
        }
    }


    void Redraw()
    {
        // All four layers are rebuilt on every redraw, so a later UnitSize change only has to
        // switch visibility.
        Children.Clear();

        var rect = new Rectangle
        {
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Height = 25,
            Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#DBDDE1")
        };
        Children.Add(rect);

        DrawLines(TimeLevel.OneHour, new TimeSpan(1, 0, 0));
        DrawLines(TimeLevel.HalfHour, new TimeSpan(0, 30, 0));
        DrawLines(TimeLevel.TenMinutes, new TimeSpan(0, 10, 0));
        DrawLines(TimeLevel.FiveMinutes, new TimeSpan(0, 5, 0));
    }

    void DrawLines(TimeLevel timeLevel, TimeSpan timeSpan)
    {
        var grid = new Grid();
        grid.Tag = timeLevel;
        if (currentLevel != timeLevel)
        {
            grid.Visibility = Visibility.Collapsed;
        }
        // The first tick is one span after StartDate, so StartDate itself gets no label.
        var displayTime = StartDate + timeSpan;

        int i = 1;
        double offset = TimeSize;

        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        // An unset StartDate leaves the layer empty. No tick is placed at or past EndDate: for
        // 8:00 to 10:00 with hourly spacing, only 9:00 is drawn.
        while (StartDate != DateTime.MinValue && displayTime < EndDate)
        {
            var tb = new Label
            {
                VerticalContentAlignment = VerticalAlignment.Top,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            // Each tick gets a 2-star column between two 1-star edge columns, so the label centre
            // of tick i of n lands at i/(n+1) of the width. In the 9:00 example it sits at the
            // midpoint.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            // Only the hourly layer uses the H:mm format, e.g. "9:00"; the other layers show the
            // TimeSpan text, e.g. "09:30:00".
            if (timeSpan.Hours == 1)
            {
                tb.Content = displayTime.ToString("H:mm");
            }
            else
            {
                tb.Content = displayTime.TimeOfDay;
            }

            // The Viewbox scales the label uniformly to fit its header cell.
            var item = new Viewbox
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Stretch = Stretch.Uniform,
                Child = tb
            };

            var line = new Line
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 10,
                Stretch = Stretch.Fill,
                VerticalAlignment = VerticalAlignment.Center,
                Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#888888"),
                StrokeThickness = 1
            };
            // The tick mark goes in the star row under the 25-pixel label row.
            line.SetValue(Grid.RowProperty, 1);
            line.SetValue(Grid.ColumnProperty, i);
            grid.Children.Add(line);

            displayTime += timeSpan;
            offset += TimeSize;

            item.SetValue(Grid.ColumnProperty, i);
            item.SetValue(Grid.RowProperty, 0);
            grid.Children.Add(item);
            i++;
        }
        // This closing 1-star column balances the leading one so the tick columns stay evenly
        // placed.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        Children.Add(grid);
    }
}
