/*
 * Starts the Avalonia desktop app with App, platform detection and trace logging.
 */
using Avalonia;
using System;

namespace SolvaDex
{
    class Program
    {
        [STAThread]
        public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

        public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace();
    }
}
