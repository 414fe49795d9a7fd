/* Stand-in for the Windows user32/gdi32 entry points the program P/Invokes (directly, through TorlevikWM.WMdll and
 * App.Menus.NativeMethods), which do not exist under Mono on Linux. Mapped by <dllmap> in the program's config file.
 * There are no Win32 windows or device contexts here: window calls find nothing and do nothing, window longs are
 * kept per window so that what is set reads back, device contexts are dummy handles, layered updates fail. */
#include <stdint.h>
#include <string.h>

typedef intptr_t H;
typedef struct { int32_t left, top, right, bottom; } RECT;

static struct { H hwnd; int32_t index; H value; } longs[64];

static H *window_long(H hwnd, int32_t index)
{
    int i;
    for (i = 0; i < 64 && longs[i].hwnd; i++)
        if (longs[i].hwnd == hwnd && longs[i].index == index)
            return &longs[i].value;
    if (i == 64)
        i = 63;
    longs[i].hwnd = hwnd;
    longs[i].index = index;
    longs[i].value = 0;
    return &longs[i].value;
}

H GetWindowLongPtr(H hwnd, int32_t index) { return *window_long(hwnd, index); }
int32_t GetWindowLong(H hwnd, int32_t index) { return (int32_t)*window_long(hwnd, index); }

H SetWindowLongPtr(H hwnd, int32_t index, H value)
{
    H *slot = window_long(hwnd, index), old = *slot;
    *slot = value;
    return old;
}

int32_t SetWindowLong(H hwnd, int32_t index, int32_t value) { return (int32_t)SetWindowLongPtr(hwnd, index, value); }

int32_t GetSystemMetrics(int32_t index)
{
    switch (index)
    {
    case 0: return 1024;  /* SM_CXSCREEN */
    case 1: return 768;   /* SM_CYSCREEN */
    case 4: return 23;    /* SM_CYCAPTION */
    case 15: return 20;   /* SM_CYMENU */
    default: return 0;
    }
}

int32_t GetWindowRect(H hwnd, RECT *rect) { memset(rect, 0, sizeof *rect); return 0; }
H FindWindow(H className, const char *windowName) { return 0; }
H GetForegroundWindow(void) { return 0; }
int32_t SetForegroundWindow(H hwnd) { return 1; }
H GetWindow(H hwnd, int32_t cmd) { return 0; }
H GetParent(H hwnd) { return 0; }
int32_t IsIconic(H hwnd) { return 0; }
int32_t IsWindowVisible(H hwnd) { return 0; }
int32_t SetWindowPos(H hwnd, H after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags) { return 1; }
H SetParent(H child, H parent) { return 0; }
int32_t ShowWindowAsync(H hwnd, int32_t show) { return 1; }
H SendMessage(H hwnd, int32_t msg, H wparam, H lparam) { return 0; }
int32_t ReleaseCapture(void) { return 1; }
H GetSystemMenu(H hwnd, int32_t revert) { return 0; }
int32_t EnableMenuItem(H menu, int32_t item, int32_t enable) { return -1; }
H GetDC(H hwnd) { return 1; }
int32_t ReleaseDC(H hwnd, H dc) { return 1; }
int32_t UpdateLayeredWindow(H hwnd, H dst, void *pos, void *size, H src, void *srcPos, int32_t key, void *blend, int32_t flags) { return 0; }

/* gdi32 */
H CreateCompatibleDC(H dc) { return 1; }
H SelectObject(H dc, H object) { return 0; }
int32_t DeleteObject(H object) { return 1; }
int32_t DeleteDC(H dc) { return 1; }
