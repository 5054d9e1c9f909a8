using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SolvaDex;

public partial class MainWindow : Window
{
    /// <summary>
    /// Loads the window's layout from its markup at construction.
    /// </summary>
    public MainWindow()
    {
        // Must run before any named control from the markup is accessed.
        InitializeComponent();
    }
}
