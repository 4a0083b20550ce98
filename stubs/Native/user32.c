/* Stand-in for Windows' user32.dll under Mono on Linux (see README, "Stand-ins"), for the calls
 * the program's jobs pass. FindWindow, which TaxCard.CreateInvoice uses to check that the program's
 * invoice window is open, finds a window on this machine's X display by its title.
 * LockWorkStation locks this machine's display through the desktop's screen locker
 * (xdg-screensaver lock), started in the background; it returns 1 when the locker was started.
 * AnimateWindow (the service-evaluation tip's slide-in) has no X11 counterpart: Windows Forms shows
 * the window itself, so it returns 1. Built as libuser32.so beside the program by
 * Alritec.FTaxBase/Alritec.FTaxBase.csproj (gcc, libX11). */
#include <X11/Xlib.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

static Window search(Display *display, Window window, const char *name)
{
    char *title = NULL;
    Window root, parent, *children = NULL, found = 0;
    unsigned int count = 0, i;

    if (XFetchName(display, window, &title) && title != NULL) {
        int same = strcmp(title, name) == 0;
        XFree(title);
        if (same)
            return window;
    }
    if (!XQueryTree(display, window, &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count && !found; i++)
        found = search(display, children[i], name);
    if (children != NULL)
        XFree(children);
    return found;
}

/* The window with this title, or 0; the class name is not looked at. */
void *FindWindow(const char *className, const char *windowName)
{
    Display *display;
    Window window;

    if (windowName == NULL)
        return 0;
    display = XOpenDisplay(NULL);
    if (display == NULL)
        return 0;
    window = search(display, DefaultRootWindow(display), windowName);
    XCloseDisplay(display);
    return (void *)(uintptr_t)window;
}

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
