/* Stand-in for the Windows print spooler (winspool.drv) that RawPrinterHelper calls: each document
   goes to $WINSPOOL_DIR/<printer name>/<timestamp>_<n>.prn (WINSPOOL_DIR defaults to "printer"). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <time.h>

typedef struct { char *name; FILE *f; } Printer;
typedef struct { char *pDocName, *pOutputFile, *pDatatype; } DOC_INFO_1A;
static int numero;

int OpenPrinterA(const char *name, Printer **h, void *pd)
{
    Printer *p = calloc(1, sizeof(Printer));
    p->name = strdup(name ? name : "");
    for (char *c = p->name; *c; c++) if (*c == '\\' || *c == '/') *c = '_';
    *h = p;
    return 1;
}

int StartDocPrinterA(Printer *p, int level, DOC_INFO_1A *di)
{
    const char *base = getenv("WINSPOOL_DIR");
    char path[4096], hora[32];
    struct timeval tv;
    int n = __sync_add_and_fetch(&numero, 1);
    if (!base) base = "printer";
    gettimeofday(&tv, NULL);
    strftime(hora, sizeof hora, "%Y%m%d%H%M%S", localtime(&tv.tv_sec));
    mkdir(base, 0777);
    snprintf(path, sizeof path, "%s/%s", base, p->name);
    mkdir(path, 0777);
    snprintf(path, sizeof path, "%s/%s/%s%03d_%d.prn", base, p->name, hora, (int)(tv.tv_usec / 1000), n);
    p->f = fopen(path, "wb");
    return p->f ? n : 0;
}

int StartPagePrinter(Printer *p) { return p->f != NULL; }
int EndPagePrinter(Printer *p) { return p->f != NULL; }

int WritePrinter(Printer *p, const void *buf, int count, int *written)
{
    *written = p->f ? (int)fwrite(buf, 1, count, p->f) : 0;
    return p->f && *written == count;
}

int EndDocPrinter(Printer *p)
{
    int ok = p->f && fclose(p->f) == 0;
    p->f = NULL;
    return ok;
}

int ClosePrinter(Printer *p)
{
    if (p->f) fclose(p->f);
    free(p->name);
    free(p);
    return 1;
}
