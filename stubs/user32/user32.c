/* Stand-in for the keyboard hook calls of Windows' user32.dll, built into libuser32.so
   (Mono resolves "user32.dll" to it). It keeps the one hook procedure that SetWindowsHookEx
   gets and calls it from DeliverKey, which the host example uses to pass on a key. */
#include <stdint.h>

typedef intptr_t (*HookProc)(int code, intptr_t wParam, intptr_t lParam);

static HookProc hookProc;
static intptr_t hookHandle;

intptr_t SetWindowsHookEx(int idHook, HookProc proc, intptr_t module, uint32_t threadId)
{
    hookProc = proc;
    return ++hookHandle;
}

int UnhookWindowsHookEx(intptr_t hook)
{
    if (hook != hookHandle || hookProc == 0)
        return 0;
    hookProc = 0;
    return 1;
}

intptr_t CallNextHookEx(intptr_t hook, int code, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

/* Key down or up of a virtual key, as WH_KEYBOARD hands it on: bit 31 of lParam is set for up. */
int DeliverKey(int virtualKey, int up)
{
    if (hookProc == 0)
        return 0;
    intptr_t lParam = up ? (intptr_t)0xC0000001u : 1;
    hookProc(0, virtualKey, lParam);
    return 1;
}
