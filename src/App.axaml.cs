/*
 * Sets up the desktop app: it loads the XAML, and only under a classic desktop lifetime it makes
 * sure the backend runs before the main window and its view model are built, and stops the backend
 * on exit.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using SolvaDex.ViewModels;

namespace SolvaDex;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            BackendLauncher.EnsureRunning();
            desktop.MainWindow = new MainWindow { DataContext = new MainWindowViewModel() };
            desktop.Exit += (_, _) => BackendLauncher.Stop();
        }
        base.OnFrameworkInitializationCompleted();
    }
}
