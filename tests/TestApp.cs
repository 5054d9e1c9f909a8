/*
 * Points Avalonia's headless xUnit runner at the real App on the headless platform. Tests run one
 * at a time, so they never bind the stub's fixed port together.
 */
using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(SolvaDex.Tests.TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolvaDex.Tests;

public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
