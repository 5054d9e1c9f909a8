/*
 * Checks that EnsureRunning, with the core stub already listening, writes "backend already
 * running" as the last line of solvadex-ui.log beside the test binaries.
 */
using SolvaDex.Stubs;

namespace SolvaDex.Tests;

public class BackendLauncherTests
{
    [Fact]
    public void Finds_the_backend_already_running()
    {
        using var backend = CoreStub.Start();
        BackendLauncher.EnsureRunning();
        var log = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "solvadex-ui.log")).Last();
        Assert.EndsWith("backend already running", log);
    }
}
