/* Stand-in for Windows' user32.dll under Mono on Linux (see README, "Stand-ins"): FindWindow,
 * which TaxCard.CreateInvoice uses to check that the program's invoice window is open, finds a
 * window on this machine's X display by its title. Built as libuser32.so beside the program by
 * 009_AlritecFTaxBase/Alritec.FTaxBase.csproj (gcc, libX11). */
#include <X11/Xlib.h>
#include <stdint.h>
#include <string.h>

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
