/* Stand-in for the native library solvadex-core, which runs the bundled backend and drives the
 * USB token; neither can be had here. StartTortaviaBackend, the entry point that BackendLauncher
 * imports, starts the backend stand-in SolvaDexCoreStub.dll, found beside this library, as a child
 * process with `dotnet` and returns at once. The child gets SIGTERM when the thread that called
 * this ends: BackendLauncher.EnsureRunning runs on the app's main thread, so when the app ends. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <signal.h>
#include <stdio.h>
#include <sys/prctl.h>
#include <unistd.h>

void StartTortaviaBackend(void)
{
    Dl_info self;
    char path[4096], dll[4200];
    if (!dladdr((void *)StartTortaviaBackend, &self)) return;
    snprintf(path, sizeof path, "%s", self.dli_fname);
    snprintf(dll, sizeof dll, "%s/SolvaDexCoreStub.dll", dirname(path));
    pid_t parent = getpid();
    if (fork() == 0)
    {
        prctl(PR_SET_PDEATHSIG, SIGTERM);
        if (getppid() != parent) _exit(0);
        execlp("dotnet", "dotnet", dll, (char *)NULL);
        perror("solvadex-core stand-in: dotnet");
        _exit(127);
    }
}
