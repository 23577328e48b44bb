/* Stand-in for Windows CE's coredll.dll (the OS), built into libcoredll.so: the OS calls this
 * project makes (RegisterHotKey, UnregisterHotKey), keybd_event and PostMessageW, and the window
 * table through which the MessageWindow stand-in and the device stand-ins reach a window. A
 * window's handle is FIRST_HWND plus its place in the table; HWND_BROADCAST reaches every window.
 * A posted message is handed to the window's callback at once, which delivers it to WndProc. */
#include <pthread.h>
#include <stdint.h>

#define HWND_BROADCAST 0xFFFF
#define FIRST_HWND 0x10000
#define MAX_WINDOWS 1024
#define MAX_HOTKEYS 64
#define WM_HOTKEY 0x0312
#define MOD_KEYUP 0x1000
#define KEYEVENTF_KEYUP 2
#define MAKELONG(lo, hi) (((lo) & 0xFFFF) | ((intptr_t)(hi) << 16))

typedef void (*WNDPROC)(intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam);

static WNDPROC windows[MAX_WINDOWS];
static int window_count;
static struct { intptr_t hWnd; int id; unsigned modifiers, vk; } hotkeys[MAX_HOTKEYS];
static int hotkey_count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

intptr_t RegisterMessageWindow(WNDPROC wndProc)
{
    intptr_t hWnd = 0;
    pthread_mutex_lock(&lock);
    if (window_count < MAX_WINDOWS) {
        windows[window_count] = wndProc;
        hWnd = FIRST_HWND + window_count++;
    }
    pthread_mutex_unlock(&lock);
    return hWnd;
}

int PostMessageW(intptr_t hWnd, unsigned msg, intptr_t wParam, intptr_t lParam)
{
    int first = 0, last;
    pthread_mutex_lock(&lock);
    last = window_count;
    pthread_mutex_unlock(&lock);
    if (hWnd != HWND_BROADCAST) {
        if (hWnd < FIRST_HWND || hWnd >= FIRST_HWND + last)
            return 0;
        first = hWnd - FIRST_HWND;
        last = first + 1;
    }
    for (int i = first; i < last; i++)
        windows[i](FIRST_HWND + i, msg, wParam, lParam);
    return 1;
}

static int find_hotkey(int id, unsigned vk)
{
    for (int i = 0; i < hotkey_count; i++)
        if (hotkeys[i].id == id || hotkeys[i].vk == vk)
            return i;
    return -1;
}

unsigned RegisterHotKey(intptr_t hWnd, int id, unsigned fsModifiers, unsigned vk)
{
    unsigned ok = 0;
    pthread_mutex_lock(&lock);
    if (find_hotkey(id, vk) < 0 && hotkey_count < MAX_HOTKEYS) {
        hotkeys[hotkey_count].hWnd = hWnd;
        hotkeys[hotkey_count].id = id;
        hotkeys[hotkey_count].modifiers = fsModifiers;
        hotkeys[hotkey_count++].vk = vk;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

unsigned UnregisterHotKey(intptr_t hWnd, int id)
{
    int i;
    pthread_mutex_lock(&lock);
    i = find_hotkey(id, (unsigned)-1);
    if (i >= 0)
        hotkeys[i] = hotkeys[--hotkey_count];
    pthread_mutex_unlock(&lock);
    return i >= 0;
}

void keybd_event(unsigned char vk, unsigned char scan, unsigned flags, uintptr_t extra)
{
    intptr_t hWnd = 0;
    int id = 0;
    unsigned modifiers = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < hotkey_count; i++)
        if (hotkeys[i].vk == vk) {
            hWnd = hotkeys[i].hWnd;
            id = hotkeys[i].id;
            modifiers = hotkeys[i].modifiers;
        }
    pthread_mutex_unlock(&lock);
    if (!hWnd)
        return;
    if (!(flags & KEYEVENTF_KEYUP))
        PostMessageW(hWnd, WM_HOTKEY, id, MAKELONG(0, vk));
    else if (modifiers & MOD_KEYUP)
        PostMessageW(hWnd, WM_HOTKEY, id, MAKELONG(MOD_KEYUP, vk));
}
