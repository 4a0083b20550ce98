/* Stand-in for the parts of Windows' user32.dll the main window calls (Mono has no user32).
 * LockWorkStation locks this machine's display through the desktop's screen locker
 * (xdg-screensaver lock), started in the background; it returns 1 when the locker was started.
 * AnimateWindow (the service-evaluation tip's slide-in) has no X11 counterpart: Windows Forms shows
 * the window itself, so it returns 1. Built into libuser32-mainform.so beside the program; 005_Alritec/App.config maps the two
 * calls to it (the tax card's user32 stand-in, stubs/Device/native, is libuser32.so). */
#include <stdint.h>
#include <unistd.h>

int LockWorkStation(void)
{
    pid_t pid = fork();
    if (pid == 0)
    {
        execlp("xdg-screensaver", "xdg-screensaver", "lock", (char *)0);
        _exit(127);
    }
    return pid > 0 ? 1 : 0;
}

int AnimateWindow(intptr_t hwnd, int time, int flags)
{
    return hwnd != 0 ? 1 : 0;
}
