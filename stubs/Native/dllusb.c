/* Stand-in for DLLUSB.dll, the USB device notifier of the tax device (DeviceNotification.DeviceNotifier).
 * oRegisterDeviceInterface registers a window for device-change messages. This machine has no
 * tax-device USB hardware, so the registration is kept (the last window handle) and no device
 * message ever arrives; it returns 1 (registered). Built by Alritec/Alritec.csproj into
 * libDLLUSB.so beside the program, where Mono looks for "DLLUSB.dll". */
#include <stdint.h>

static intptr_t registered_window;

int oRegisterDeviceInterface(intptr_t hwnd)
{
    registered_window = hwnd;
    return hwnd != 0 ? 1 : 0;
}
