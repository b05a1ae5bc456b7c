/* Plain stand-in for user32.dll's SendMessage, which Linux does not have. fSonarConfig sends
   WM_SETREDRAW to its log box and the shield mark to a button; here no window takes Windows
   messages, so the call does nothing and returns 0. Built into bin/libuser32.so, which Mono
   finds beside the program for "user32.dll". */
#include <stdint.h>

intptr_t SendMessage(void *hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}
