/*
 * Stand-in for kernel32.dll, the Windows loader, on Linux: LoadLibrary, GetProcAddress and FreeLibrary
 * over dlopen, dlsym and dlclose. Built by .ci/run into libkernel32.so; the MediaPlayer assembly's
 * .dll.config maps kernel32.dll to it under Mono.
 */
#include <dlfcn.h>
#include <stddef.h>

/* The module handle, or NULL when the library cannot be loaded. */
void *LoadLibrary(const char *fileName)
{
    return dlopen(fileName, RTLD_NOW | RTLD_LOCAL);
}

/* The export's address, or NULL when the module (or the name in it) is missing. */
void *GetProcAddress(void *module, const char *procName)
{
    if (module == NULL)
        return NULL;
    return dlsym(module, procName);
}

/* Nonzero on success. */
int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
