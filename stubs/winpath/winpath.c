/* Windows paths under Mono: preloaded (LD_PRELOAD) into the program by start.sh, it turns the backslashes of the
   paths that libc's file calls receive into slashes, as Windows reads them: c:\tmp\x is the file x of the folder c:/tmp. */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include <utime.h>

static const char *ruta(const char *p, char *b)
{
    if (!p || !strchr(p, '\\') || strlen(p) >= PATH_MAX) return p;
    for (char *c = strcpy(b, p); *c; c++) if (*c == '\\') *c = '/';
    return b;
}

/* Windows ignores the case of file names: the name of a Windows path (c:\tmp\x) not found is looked for in its folder
   without regard to case. */
static const char *sincaso(const char *p, char *b)
{
    const char *n = strrchr(p, '/') ? strrchr(p, '/') + 1 : p;
    struct dirent *e;
    int x = errno;
    DIR *d = opendir(n > p ? (snprintf(b, PATH_MAX, "%.*s", (int)(n - p), p), b) : ".");
    while (d && (e = readdir(d)) && strcasecmp(e->d_name, n));
    if (d && e) snprintf(b, PATH_MAX, "%.*s%s", (int)(n - p), p, e->d_name);
    if (d) closedir(d);
    return errno = x, d && e ? b : NULL;
}

#define LIBC(f, ...) static __typeof__(f) *libc; char b[PATH_MAX], b2[PATH_MAX]; (void)b2; \
    libc = libc ? libc : (__typeof__(f) *)dlsym(RTLD_NEXT, #f); return libc(__VA_ARGS__)

/* Mono starts a program C:\x\y.exe as /x/y.exe (it drops the drive letter): a rooted path that is not found is
   looked for on drive C:, the folder C: of the working directory, as Windows reads \x\y.exe. */
#define LIBC_C(f, ...) static __typeof__(f) *libc; char b[PATH_MAX], b2[PATH_MAX]; int r; \
    libc = libc ? libc : (__typeof__(f) *)dlsym(RTLD_NEXT, #f); r = libc(ruta(p, b), __VA_ARGS__); \
    if (r < 0 && errno == ENOENT && ruta(p, b2) == b2 && sincaso(b2, b)) r = libc(b, __VA_ARGS__); \
    if (r < 0 && errno == ENOENT && p[0] == '/' && snprintf(b, sizeof b, "C:%s", ruta(p, b2)) < PATH_MAX) \
        if ((r = libc(b, __VA_ARGS__)) < 0) errno = ENOENT; \
    return r

int stat(const char *p, struct stat *s) { LIBC_C(stat, s); }
int lstat(const char *p, struct stat *s) { LIBC(lstat, ruta(p, b), s); }
int access(const char *p, int m) { LIBC_C(access, m); }
int rmdir(const char *p) { LIBC(rmdir, ruta(p, b)); }
int unlink(const char *p) { LIBC(unlink, ruta(p, b)); }
int remove(const char *p) { LIBC(remove, ruta(p, b)); }
int chmod(const char *p, mode_t m) { LIBC(chmod, ruta(p, b), m); }
int utime(const char *p, const struct utimbuf *t) { LIBC(utime, ruta(p, b), t); }
int utimes(const char *p, const struct timeval t[2]) { LIBC(utimes, ruta(p, b), t); }
int rename(const char *p, const char *q) { LIBC(rename, ruta(p, b), ruta(q, b2)); }
int link(const char *p, const char *q) { LIBC(link, ruta(p, b), ruta(q, b2)); }
DIR *opendir(const char *p) { LIBC(opendir, ruta(p, b)); }
char *realpath(const char *p, char *r) { LIBC(realpath, ruta(p, b), r); }
int open(const char *p, int f, ...)
{
    va_list a;
    va_start(a, f);
    mode_t m = va_arg(a, int);
    va_end(a);
    LIBC_C(open, f, m);
}

/* Mono's Directory.CreateDirectory makes the missing folders of a path between its slashes: here, between its backslashes. */
int mkdir(const char *p, mode_t m)
{
    char b[PATH_MAX];
    static __typeof__(mkdir) *libc;
    libc = libc ? libc : (__typeof__(mkdir) *)dlsym(RTLD_NEXT, "mkdir");
    if (ruta(p, b) == b)
        for (char *c = b + 1; (c = strchr(c, '/')); *c++ = '/') { *c = 0; libc(b, m); }
    return libc(ruta(p, b), m);
}
