/* Stand-in for the user32.dll calls MiveRia makes (built as libuser32.so, which Mono loads for
 * DllImport("user32.dll")). Windows come from the USER32_STANDIN environment variable:
 * "handle,parent,title;handle,parent,title;..." - the first is the foreground window. Hotkeys are
 * accepted; no window manager sends WM_HOTKEY here. The table is read again on every call. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_WINDOWS 64
struct window { long handle, parent; char title[256]; };
static struct window windows[MAX_WINDOWS];
static int count;

static void load(void)
{
    const char *spec = getenv("USER32_STANDIN");
    count = 0;
    while (spec && *spec && count < MAX_WINDOWS) {
        struct window *w = &windows[count];
        int used = 0;
        if (sscanf(spec, "%ld,%ld,%255[^;]%n", &w->handle, &w->parent, w->title, &used) < 2)
            break;
        if (used == 0) { w->title[0] = 0; used = (int)strcspn(spec, ";"); }
        count++;
        spec += used;
        if (*spec == ';') spec++;
    }
}

static int find(long handle)
{
    load();
    for (int i = 0; i < count; i++)
        if (windows[i].handle == handle) return i;
    return -1;
}

int RegisterHotKey(void *hwnd, int id, int modifiers, int vk) { return 1; }
int UnregisterHotKey(void *hwnd, int id) { return 1; }
void *GetDesktopWindow(void) { return 0; }

void *GetForegroundWindow(void)
{
    load();
    return count > 0 ? (void *)windows[0].handle : 0;
}

int GetWindowText(int hwnd, char *text, int max)
{
    int i = find(hwnd);
    if (max <= 0) return 0;
    text[0] = 0;
    if (i < 0) return 0;
    strncpy(text, windows[i].title, max - 1);
    text[max - 1] = 0;
    return (int)strlen(text);
}

/* GW_HWNDNEXT (2): the next window with the same parent; GW_CHILD (5): the first child. */
void *GetWindow(int hwnd, unsigned int cmd)
{
    int i = find(hwnd);
    if (cmd == 5) {
        for (int j = 0; j < count; j++)
            if (windows[j].parent == hwnd) return (void *)windows[j].handle;
    } else if (cmd == 2 && i >= 0) {
        for (int j = i + 1; j < count; j++)
            if (windows[j].parent == windows[i].parent) return (void *)windows[j].handle;
    }
    return 0;
}
