/*
 * Assigns item templates to both lists, runs the view model once the window opens, and stops it
 * when the window closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using SolvaDex.ViewModels;

namespace SolvaDex;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        HostsList.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildCertificateRow());
        LogsList.ItemTemplate = new FuncDataTemplate<object>((_, _) => (Control)SignLogCard.Build(null!));
        Opened += async (_, _) =>
        {
            // DataContext must be set before opening; each PIN prompt becomes a modal dialog owned
            // by this window.
            if (DataContext is MainWindowViewModel vm)
                await vm.RunAsync(prompt => new PinDialog(prompt).ShowDialog<PinResult?>(this));
        };
        Closed += (_, _) => (DataContext as MainWindowViewModel)?.Stop();
    }
}
