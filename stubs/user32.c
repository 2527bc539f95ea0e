/* Stand-in for the Windows window manager (user32.dll), with SendMessageW alone. No windows
   exist here, so it answers as Windows does for a window handle it does not know: it returns 0
   and sets the last error to 1400 (invalid window handle). */
#include <errno.h>
#include <stdint.h>

#ifdef __i386__
#define WINAPI __attribute__((stdcall))
#else
#define WINAPI
#endif

#define ERROR_INVALID_WINDOW_HANDLE 1400

int32_t WINAPI SendMessageW(void *hWnd, uint32_t msg, uint32_t wParam, int32_t lParam)
{
    (void)hWnd;
    (void)msg;
    (void)wParam;
    (void)lParam;
    errno = ERROR_INVALID_WINDOW_HANDLE;
    return 0;
}
