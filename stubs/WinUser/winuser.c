/* Stand-in for the Windows imports of 012_BranoMex's editor on systems without them: Mono's
   dllmap (012_BranoMex/BranoMex.Prirara.VisualStudio.dll.config) points the DllImports of
   oleaut32.dll (SetErrorInfo, which the view's command filter calls to clear the thread's error
   object) and user32.dll (GetKeyState, MessageBeep) here. No Windows error object exists, so
   SetErrorInfo has none to clear; no key is held down outside a Windows message loop; a beep is
   the terminal bell. */
#include <stdint.h>
#include <stdio.h>

int32_t SetErrorInfo(uint32_t reserved, void *errinfo)
{
    (void)reserved;
    (void)errinfo;
    return 0;
}

int16_t GetKeyState(int32_t virtualKey)
{
    (void)virtualKey;
    return 0;
}

int32_t MessageBeep(uint32_t type)
{
    (void)type;
    fputc('\a', stderr);
    return 1;
}
