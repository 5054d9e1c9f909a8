/*
 * Builds one row control for a certificate list. The row is a rounded, bordered four-column grid
 * holding a lock icon, a title and subtitle, a status badge, and an action slot with either a
 * select button or an in-use badge. Colours, text, command and visibility are bound by property
 * name to whatever data context the row receives. Theme brushes come from resource lookup, so they
 * follow the resources available where the row is placed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace SolvaDex;

public partial class MainWindow : Window
{
    private static Control BuildCertificateRow()
    {
        var row = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(10),
            Margin = new Thickness(0, 0, 0, 8)
        };
        // Binding to a resource observable instead of setting a fixed brush lets the border colour
        // follow the "BorderBrush" resource the row finds in its ancestors or theme.
        row.Bind(Border.BorderBrushProperty, row.GetResourceObservable("BorderBrush"));

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto")
        };
        row.Child = grid;

        var icon = new Border
        {
            Width = 36,
            Height = 36,
            CornerRadius = new CornerRadius(8)
        };
        icon.Bind(Border.BackgroundProperty, new Binding("IconBg"));
        icon.Child = new TextBlock
        {
            Text = "🔒",
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        grid.Children.Add(icon);

        // The text column is the only star-sized column, so it shrinks first when the row is
        // narrow; ellipsis trimming on both lines keeps the other columns whole.
        var info = new StackPanel
        {
            Margin = new Thickness(10, 0, 10, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(info, 1);

        var title = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            FontSize = 12.5,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        info.Children.Add(title);

        var subtitle = new TextBlock
        {
            FontSize = 10.5,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
        subtitle.Bind(TextBlock.ForegroundProperty, subtitle.GetResourceObservable("MutedBrush"));
        info.Children.Add(subtitle);
        grid.Children.Add(info);

        var status = new Border
        {
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(8, 3, 8, 3),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0),
            Background = new SolidColorBrush(Color.FromArgb(0x14, 0x00, 0x00, 0x00))
        };
        Grid.SetColumn(status, 2);
        var statusText = new TextBlock
        {
            FontSize = 11,
            FontWeight = FontWeight.SemiBold
        };
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        statusText.Bind(TextBlock.ForegroundProperty, new Binding("StatusBrush"));
        status.Child = statusText;
        grid.Children.Add(status);

        var select = new Button
        {
            Content = "Chọn",
            FontSize = 11
        };
        // The select button and the in-use badge share column 3. ShowSelectButton and ShowUsing
        // decide which one shows, and if both are true they overlap in the same cell.
        Grid.SetColumn(select, 3);
        select.Bind(Button.CommandProperty, new Binding("SelectCommand"));
        select.Bind(Visual.IsVisibleProperty, new Binding("ShowSelectButton"));
        grid.Children.Add(select);

        var inUse = new Border
        {
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(8, 4, 8, 4)
        };
        Grid.SetColumn(inUse, 3);
        inUse.Bind(Border.BackgroundProperty, inUse.GetResourceObservable("BrandBrush"));
        inUse.Bind(Visual.IsVisibleProperty, new Binding("ShowUsing"));
        inUse.Child = new TextBlock
        {
            Text = "✓ Đang dùng",
            Foreground = Brushes.White,
            FontSize = 11
        };
        grid.Children.Add(inUse);

        return row;
    }
}
