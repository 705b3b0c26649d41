/*
 * Stand-in for Windows' kernel32 GetModuleFileNameW, for running the library under Mono on Linux.
 * Mono maps kernel32.dll into its own process, so this file, built as a shared library and loaded
 * with LD_PRELOAD, serves the call. For the NULL module it reports the running program's image as
 * Windows would for a .NET program: under Mono the .exe that mono runs (the first argument in
 * /proc/self/cmdline ending in ".exe", as a full path), else /proc/self/exe. The characters are
 * UTF-16, as NativeMethods declares CharSet.Unicode.
 * Build: gcc -shared -fPIC -o stubs/libkernel32.so stubs/kernel32.c
 */
#include <errno.h>
#include <iconv.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MOD_NOT_FOUND 126

/* Writes the image path of this process into path; returns 0 when none is found. */
static int image_path(char *path)
{
    char cmdline[8192];
    FILE *file = fopen("/proc/self/cmdline", "rb");
    if (file != NULL) {
        size_t length = fread(cmdline, 1, sizeof(cmdline) - 1, file);
        fclose(file);
        cmdline[length] = '\0';
        for (char *arg = cmdline; arg < cmdline + length; arg += strlen(arg) + 1) {
            size_t argLength = strlen(arg);
            if (argLength > 4 && strcmp(arg + argLength - 4, ".exe") == 0 && realpath(arg, path) != NULL)
                return 1;
        }
    }
    ssize_t linkLength = readlink("/proc/self/exe", path, PATH_MAX - 1);
    if (linkLength <= 0)
        return 0;
    path[linkLength] = '\0';
    return 1;
}

uint32_t GetModuleFileNameW(void *module, uint16_t *filename, uint32_t size)
{
    char path[PATH_MAX];
    if (module != NULL || !image_path(path)) {
        errno = ERROR_MOD_NOT_FOUND;
        return 0;
    }
    uint16_t wide[PATH_MAX];
    char *in = path, *out = (char *)wide;
    size_t inLeft = strlen(path), outLeft = sizeof(wide);
    iconv_t utf16 = iconv_open("UTF-16LE", "UTF-8");
    iconv(utf16, &in, &inLeft, &out, &outLeft);
    iconv_close(utf16);
    uint32_t length = (uint32_t)((out - (char *)wide) / sizeof(uint16_t));
    if (length >= size) {
        /* Too small: truncated and terminated, as Windows does, and the size is returned. */
        if (size > 0) {
            memcpy(filename, wide, (size - 1) * sizeof(uint16_t));
            filename[size - 1] = 0;
        }
        errno = ERROR_INSUFFICIENT_BUFFER;
        return size;
    }
    memcpy(filename, wide, length * sizeof(uint16_t));
    filename[length] = 0;
    return length;
}
