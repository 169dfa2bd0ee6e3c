/* Stand-in for the three kernel32.dll imports of 006_Compress (Elrevia/Vcl/Units/Windows.cs) on
   systems without kernel32: Mono's dllmap (006_Compress/Compress.dll.config) points the
   DllImports here. GetTickCount is the real millisecond count since boot; LoadLibrary and
   FreeLibrary load and unload a shared library, handing out small handle numbers because the
   import declares the handle as a 32-bit int. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <time.h>

#define MAX_MODULES 256
static void *modules[MAX_MODULES];

uint32_t GetTickCount(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint32_t)((uint64_t)ts.tv_sec * 1000u + (uint64_t)ts.tv_nsec / 1000000u);
}

int32_t LoadLibrary(const char *name)
{
    void *h = dlopen(name, RTLD_NOW | RTLD_LOCAL);
    if (!h)
        return 0;
    for (int i = 1; i < MAX_MODULES; i++)
        if (!modules[i]) {
            modules[i] = h;
            return i;
        }
    dlclose(h);
    return 0;
}

int32_t FreeLibrary(int32_t handle)
{
    if (handle <= 0 || handle >= MAX_MODULES || !modules[handle])
        return 0;
    int ok = dlclose(modules[handle]) == 0;
    modules[handle] = 0;
    return ok;
}
