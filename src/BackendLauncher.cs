using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace SolvaDex;

/// Makes sure the bundled backend is listening on port 28765, starting it
/// in-process from the native library when it is not.
public static class BackendLauncher {
    /// <summary>
    /// Native entry point in the solvadex-core library; if the library cannot be loaded,
    /// EnsureRunning catches the resulting DllNotFoundException.
    /// </summary>
    [DllImport("solvadex-core", EntryPoint = "StartTortaviaBackend", CallingConvention = CallingConvention.Cdecl)]
    private static extern void StartTortaviaBackend();

    private static string LogPath => Path.Combine(AppContext.BaseDirectory, "solvadex-ui.log");
    private static void Log(string m) {
        // Logging failures are swallowed so that diagnostics never break startup.
        try { File.AppendAllText(LogPath, $"{DateTime.Now:HH:mm:ss} {m}{Environment.NewLine}"); } catch { }
    }

    public static void EnsureRunning() {
        try {
            // An already open port counts as a running backend, so the native start is skipped.
            if (IsPortOpen(28765)) { Log("28765 already open — backend already running"); return; }
            Log("loading solvadex-core.dll and calling StartTortaviaBackend() in-process");
            StartTortaviaBackend();   // runs the backend in this same process
            // Polls up to 30 times, 500 ms apart, for about 15 s in total; the logged delay is
            // i*500, so success on the third probe reports 1000ms.
            for (int i = 0; i < 30; i++) { if (IsPortOpen(28765)) { Log($"backend UP after {i * 500}ms"); return; } Thread.Sleep(500); }
            Log("backend did NOT open 28765 within 15s");
        } catch (DllNotFoundException) {
            Log("solvadex-core.dll NOT FOUND next to SolvaDex.exe");
        } catch (Exception e) { Log("backend start error: " + e); }
    }

    public static void Stop() { }

    private static bool IsPortOpen(int port) {
        // A refused connection throws and yields false; a connect still pending after 500 ms also
        // yields false.
        try { using var t = new TcpClient(); return t.ConnectAsync("127.0.0.1", port).Wait(500) && t.Connected; }
        catch { return false; }
    }
}
