/*
 * Builds, in code rather than markup, a bordered card for one entry: a header row with name,
 * status badge and time, a details row with hash and duration, and an error line. Every text is
 * bound by name through ReflectionBinding to whatever DataContext the card receives. The bound
 * object must therefore expose OpName, StatusText, StatusBrush, Time, HashText, HasHash,
 * DurationText, ErrorText and HasError, and a missing name shows up only at runtime. Theme brushes
 * come from resource lookups, so they follow the card's resource scope.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace SolvaDex;

public partial class MainWindow : Window
{
    private partial class SignLogCard
    {
        public static object Build(IServiceProvider p)
        {
            // The background literal is ARGB, and its alpha byte of 0x04 leaves only a faint dark
            // tint over the parent.
            Border card = new Border
            {
                BorderThickness = new Thickness(1.0),
                CornerRadius = new CornerRadius(8.0),
                Padding = new Thickness(10.0),
                Margin = new Thickness(0.0, 0.0, 0.0, 8.0),
                Background = new ImmutableSolidColorBrush(0x04000000u)
            };
            // GetResourceObservable resolves "BorderBrush" through the card's resource scope and
            // pushes a new value when that resource changes, so the border tracks theme switches.
            card.Bind(Border.BorderBrushProperty, card.GetResourceObservable("BorderBrush"));

            StackPanel content = new StackPanel { Spacing = 5.0 };
            card.Child = content;

            // The columns are name, badge, an empty star spacer, and time; the spacer pushes the
            // time to the right edge.
            Grid header = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto") };
            content.Children.Add(header);

            TextBlock opName = new TextBlock
            {
                FontWeight = FontWeight.SemiBold,
                FontSize = 12.5
            };
            header.Children.Add(opName);
            opName.Bind(TextBlock.TextProperty, new ReflectionBinding("OpName"));

            Border statusBadge = new Border
            {
                CornerRadius = new CornerRadius(6.0),
                Padding = new Thickness(7.0, 2.0, 7.0, 2.0),
                Margin = new Thickness(8.0, 0.0, 0.0, 0.0),
                Background = new ImmutableSolidColorBrush(0x14000000u)
            };
            header.Children.Add(statusBadge);
            // Column 1 places the badge right after the name, which stays in column 0 by default.
            Grid.SetColumn(statusBadge, 1);

            TextBlock statusText = new TextBlock
            {
                FontSize = 10.5,
                FontWeight = FontWeight.SemiBold
            };
            statusBadge.Child = statusText;
            statusText.Bind(TextBlock.TextProperty, new ReflectionBinding("StatusText"));
            statusText.Bind(TextBlock.ForegroundProperty, new ReflectionBinding("StatusBrush"));

            TextBlock time = new TextBlock { FontSize = 11.0 };
            header.Children.Add(time);
            Grid.SetColumn(time, 3);
            time.Bind(TextBlock.TextProperty, new ReflectionBinding("Time"));
            time.Bind(TextBlock.ForegroundProperty, time.GetResourceObservable("MutedBrush"));

            Grid details = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
            content.Children.Add(details);

            TextBlock hash = new TextBlock
            {
                FontSize = 10.5,
                FontFamily = new FontFamily("Consolas,monospace")
            };
            details.Children.Add(hash);
            hash.Bind(TextBlock.TextProperty, new ReflectionBinding("HashText"));
            // The hash line is hidden when HasHash is false, so the details row then shows only
            // the duration.
            hash.Bind(Visual.IsVisibleProperty, new ReflectionBinding("HasHash"));
            hash.Bind(TextBlock.ForegroundProperty, hash.GetResourceObservable("MutedBrush"));

            TextBlock duration = new TextBlock { FontSize = 10.5 };
            details.Children.Add(duration);
            // The hash takes the star column, and the duration sits at the right in the Auto
            // column.
            Grid.SetColumn(duration, 1);
            duration.Bind(TextBlock.TextProperty, new ReflectionBinding("DurationText"));
            duration.Bind(TextBlock.ForegroundProperty, duration.GetResourceObservable("MutedBrush"));

            TextBlock error = new TextBlock
            {
                FontSize = 10.5,
                Foreground = new ImmutableSolidColorBrush(0xFFC42B1Cu)
            };
            content.Children.Add(error);
            error.Bind(TextBlock.TextProperty, new ReflectionBinding("ErrorText"));
            // The error line is hidden unless HasError is true, and it then takes no space in the
            // StackPanel.
            error.Bind(Visual.IsVisibleProperty, new ReflectionBinding("HasError"));

            return card;
        }
    }
}
