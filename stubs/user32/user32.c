/* Stand-in for the Windows user32.dll calls of PelmeVik, built as libuser32.so beside PelmeVik.exe
 * for Mono under X11: GetLastInputInfo from the X server's idle time, keybd_event through XTest,
 * SetForegroundWindow that only answers true. */
#include <stdint.h>
#include <time.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>
#include <X11/extensions/scrnsaver.h>

typedef struct { uint32_t cbSize; uint32_t dwTime; } LASTINPUTINFO;

static Display *schermo(void)
{
    static Display *display;
    if (!display)
        display = XOpenDisplay(NULL);
    return display;
}

/* Milliseconds on the clock of Mono's Environment.TickCount. */
static uint32_t tick_count(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint32_t)(ts.tv_sec * 1000ULL + ts.tv_nsec / 1000000);
}

int GetLastInputInfo(LASTINPUTINFO *plii)
{
    Display *display = schermo();
    XScreenSaverInfo *info;
    if (!display || !(info = XScreenSaverAllocInfo()))
        return 0;
    int ok = XScreenSaverQueryInfo(display, DefaultRootWindow(display), info);
    if (ok)
        plii->dwTime = tick_count() - (uint32_t)info->idle;
    XFree(info);
    return ok;
}

void keybd_event(uint8_t bVk, uint8_t bScan, uint32_t dwFlags, uintptr_t dwExtraInfo)
{
    Display *display = schermo();
    if (!display)
        return;
    /* VK_CAPITAL is 0x14; letters and digits have the same code as their character. */
    KeyCode code = XKeysymToKeycode(display, bVk == 0x14 ? XK_Caps_Lock : bVk);
    if (!code)
        return;
    XTestFakeKeyEvent(display, code, (dwFlags & 0x2) ? False : True, CurrentTime);
    XFlush(display);
}

int SetForegroundWindow(void *hWnd)
{
    return 1;
}
