/* Stand-in for the parts of the Windows API that the snap-in's Win32 class calls (kernel32:
 * named pipes, ReadFile, CloseHandle, LoadLibraryExW and FreeLibrary; user32: LoadStringW;
 * winspool.drv: the print spooler), mapped by Mono's dllmap in OPD_snapin.dll.config.
 * The spooler is a local print server kept in the store file (store.h). A named pipe is a Unix
 * SOCK_SEQPACKET socket, so each message a writer sends is one ReadFile, as in message mode.
 * A string table loaded by LoadLibraryExW is a text file of "<id><tab><string>" lines. */
#include <errno.h>
#include <stdint.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>
#include "store.h"

typedef int BOOL;
typedef uint16_t WCHAR;
typedef uint32_t DWORD;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MORE_DATA 234
#define ERROR_BROKEN_PIPE 109
#define ERROR_INVALID_PRINTER_NAME 1801
#define ERROR_PRINTER_ALREADY_EXISTS 1802
#define PRINTER_ATTRIBUTE_PUBLISHED 0x2000
#define DSPRINT_PUBLISH 1
#define DSPRINT_UNPUBLISH 4

#define FAIL(code) do { errno = (code); return 0; } while (0)

/* UTF-16 (as Mono marshals Unicode strings) to UTF-8 and back; the BMP is enough here. */
static void to_utf8(const WCHAR *w, char *out, size_t size)
{
    size_t n = 0;
    for (; w && *w && n + 4 < size; w++) {
        if (*w < 0x80) out[n++] = (char)*w;
        else if (*w < 0x800) { out[n++] = (char)(0xC0 | *w >> 6); out[n++] = (char)(0x80 | (*w & 0x3F)); }
        else { out[n++] = (char)(0xE0 | *w >> 12); out[n++] = (char)(0x80 | (*w >> 6 & 0x3F)); out[n++] = (char)(0x80 | (*w & 0x3F)); }
    }
    out[n] = 0;
}

/* Writes s as UTF-16 with its terminator at out (when out is not NULL); returns the units written. */
static size_t to_utf16(const char *s, WCHAR *out)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p) {
        WCHAR c;
        if (*p < 0x80) c = *p++;
        else if (*p < 0xE0 && p[1]) { c = (WCHAR)((*p & 0x1F) << 6 | (p[1] & 0x3F)); p += 2; }
        else if (p[1] && p[2]) { c = (WCHAR)((*p & 0x0F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F)); p += 3; }
        else break;
        if (out) out[n] = c;
        n++;
    }
    if (out) out[n] = 0;
    return n + 1;
}

static struct store *load(void)
{
    struct store *s = malloc(sizeof *s);
    if (s) store_load(s);
    return s;
}

/* ---- kernel32: named pipes ---- */

struct pipe { int used, listen_fd, conn_fd; char path[108]; };
static struct pipe pipes[16];

void *CreateNamedPipeW(const WCHAR *name, DWORD open_mode, DWORD pipe_mode, DWORD instances,
                       DWORD out_size, DWORD in_size, DWORD timeout, void *security)
{
    char full[STORE_TEXT];
    const char *prefix = "\\\\.\\pipe\\";
    struct sockaddr_un addr = { AF_UNIX };
    struct pipe *p = NULL;
    int i;
    to_utf8(name, full, sizeof full);
    for (i = 0; i < 16 && !p; i++)
        if (!pipes[i].used) p = &pipes[i];
    if (!p || strncmp(full, prefix, strlen(prefix))) { errno = ERROR_INVALID_PARAMETER; return (void *)-1; }
    pipe_path(addr.sun_path, sizeof addr.sun_path, full + strlen(prefix));
    unlink(addr.sun_path);
    p->listen_fd = socket(AF_UNIX, SOCK_SEQPACKET, 0);
    if (p->listen_fd < 0 || bind(p->listen_fd, (struct sockaddr *)&addr, sizeof addr) || listen(p->listen_fd, 1)) {
        if (p->listen_fd >= 0) close(p->listen_fd);
        errno = ERROR_INVALID_PARAMETER;
        return (void *)-1;
    }
    p->used = 1;
    p->conn_fd = -1;
    snprintf(p->path, sizeof p->path, "%s", addr.sun_path);
    return p;
}

BOOL ConnectNamedPipe(struct pipe *p, void *overlapped)
{
    if (!p || !p->used) FAIL(ERROR_INVALID_HANDLE);
    p->conn_fd = accept(p->listen_fd, NULL, NULL);
    if (p->conn_fd < 0) FAIL(ERROR_BROKEN_PIPE);
    return 1;
}

BOOL ReadFile(struct pipe *p, void *buffer, DWORD size, DWORD *read, void *overlapped)
{
    ssize_t n;
    *read = 0;
    if (!p || !p->used || p->conn_fd < 0) FAIL(ERROR_INVALID_HANDLE);
    n = recv(p->conn_fd, buffer, size, 0);
    if (n <= 0) FAIL(ERROR_BROKEN_PIPE);
    *read = (DWORD)n;
    return 1;
}

/* Closing a pipe also ends a ConnectNamedPipe or ReadFile that waits on it. */
BOOL CloseHandle(struct pipe *p)
{
    if (p < pipes || p >= pipes + 16 || !p->used) FAIL(ERROR_INVALID_HANDLE);
    shutdown(p->listen_fd, SHUT_RDWR);
    close(p->listen_fd);
    if (p->conn_fd >= 0) { shutdown(p->conn_fd, SHUT_RDWR); close(p->conn_fd); }
    unlink(p->path);
    p->used = 0;
    return 1;
}

/* ---- kernel32 and user32: string tables ---- */

struct module { struct store table; };

void *LoadLibraryExW(const WCHAR *file, void *reserved, DWORD flags)
{
    char path[STORE_TEXT];
    struct module *m = malloc(sizeof *m);
    char *c;
    to_utf8(file, path, sizeof path);
    for (c = path; *c; c++)
        if (*c == '\\') *c = '/';
    if (!m || !store_read(&m->table, path)) { free(m); FAIL(ERROR_FILE_NOT_FOUND); }
    return m;
}

BOOL FreeLibrary(struct module *m)
{
    free(m);
    return 1;
}

int LoadStringW(struct module *m, unsigned id, WCHAR *buffer, int size)
{
    char key[16];
    struct record *rec;
    WCHAR text[STORE_TEXT];
    int n;
    snprintf(key, sizeof key, "%u", id);
    if (!m || size <= 0) FAIL(ERROR_INVALID_PARAMETER);
    for (n = 0, rec = NULL; n < m->table.n && !rec; n++)
        if (!strcmp(m->table.r[n].f[0], key)) rec = &m->table.r[n];
    if (!rec) { buffer[0] = 0; FAIL(ERROR_FILE_NOT_FOUND); }
    n = (int)to_utf16(rec->f[1], text) - 1;
    if (n > size - 1) n = size - 1;
    memcpy(buffer, text, (size_t)n * sizeof(WCHAR));
    buffer[n] = 0;
    return n;
}

/* ---- winspool.drv ---- */

enum { SERVER, QUEUE, XCV };
struct printer { int kind; char name[STORE_TEXT]; };

typedef struct {
    WCHAR *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    WCHAR *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    DWORD Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2W;

typedef struct {
    DWORD cVersion;
    WCHAR *pName, *pEnvironment, *pDriverPath, *pDataFile, *pConfigFile, *pHelpFile,
          *pDependentFiles, *pMonitorName, *pDefaultDataType;
} DRIVER_INFO_3W;

typedef struct { WCHAR *pszObjectGUID; DWORD dwAction; } PRINTER_INFO_7W;

BOOL OpenPrinterW(const WCHAR *name, struct printer **handle, void *defaults)
{
    char text[STORE_TEXT];
    const char *xcv;
    struct store *s;
    struct printer *p;
    int found = 1;
    to_utf8(name, text, sizeof text);
    *handle = NULL;
    if (!(p = calloc(1, sizeof *p)) || !(s = load())) { free(p); FAIL(ERROR_INVALID_PARAMETER); }
    if ((xcv = strstr(text, ",XcvPort ")) != NULL) {
        p->kind = XCV;
        snprintf(p->name, sizeof p->name, "%s", xcv + 9);
        found = store_find(s, "port", p->name) != NULL;
    } else if (!text[0] || (!strncmp(text, "\\\\", 2) && !strchr(text + 2, '\\'))) {
        p->kind = SERVER;
    } else {
        p->kind = QUEUE;
        snprintf(p->name, sizeof p->name, "%s", text);
        found = store_find(s, "queue", p->name) != NULL;
    }
    free(s);
    if (!found) { free(p); FAIL(ERROR_INVALID_PRINTER_NAME); }
    *handle = p;
    return 1;
}

BOOL ClosePrinter(struct printer *p)
{
    free(p);
    return 1;
}

/* Lays out count structures of struct_size at buffer, their strings after them; fill writes
 * one structure and its strings through the cursor, or only counts them when it is NULL. */
typedef void (*filler)(struct record *rec, void *item, WCHAR **cursor);

static WCHAR *put(const char *s, WCHAR **cursor, void *item)
{
    WCHAR *start = item ? *cursor : NULL;
    size_t n = to_utf16(s, start);
    *cursor = (WCHAR *)((char *)*cursor + n * sizeof(WCHAR));
    return start;
}

static BOOL lay_out(struct record **recs, int count, size_t struct_size, filler fill,
                    void *buffer, DWORD size, DWORD *needed, DWORD *returned)
{
    WCHAR *cursor = NULL;
    int i;
    for (i = 0; i < count; i++) fill(recs[i], NULL, &cursor);
    *needed = (DWORD)(count * struct_size + (size_t)cursor);
    if (returned) *returned = 0;
    if (!buffer || size < *needed) FAIL(ERROR_INSUFFICIENT_BUFFER);
    memset(buffer, 0, *needed);
    cursor = (WCHAR *)((char *)buffer + count * struct_size);
    for (i = 0; i < count; i++) fill(recs[i], (char *)buffer + i * struct_size, &cursor);
    if (returned) *returned = (DWORD)count;
    return 1;
}

static void fill_printer(struct record *q, void *item, WCHAR **cursor)
{
    PRINTER_INFO_2W info = { 0 };
    info.pPrinterName = put(q->f[1], cursor, item);
    info.pShareName = put(q->f[2], cursor, item);
    info.pPortName = put(q->f[3], cursor, item);
    info.pDriverName = put(q->f[4], cursor, item);
    info.pLocation = put(q->f[5], cursor, item);
    info.Attributes = (DWORD)strtoul(q->f[6], NULL, 0);
    if (item) memcpy(item, &info, sizeof info);
}

static void fill_driver(struct record *d, void *item, WCHAR **cursor)
{
    DRIVER_INFO_3W info = { 3 };
    info.pName = put(d->f[1], cursor, item);
    info.pEnvironment = put(d->f[2], cursor, item);
    info.pDriverPath = put(d->f[3], cursor, item);
    if (item) memcpy(item, &info, sizeof info);
}

/* Every record of a kind in the store (and environment, for drivers). */
static int select_records(struct store *s, const char *kind, const char *environment, struct record **out)
{
    int i, n = 0;
    for (i = 0; i < s->n; i++)
        if (!strcmp(s->r[i].f[0], kind) && (!environment || !strcmp(s->r[i].f[2], environment)))
            out[n++] = &s->r[i];
    return n;
}

BOOL EnumPrintersW(DWORD flags, const WCHAR *name, DWORD level, void *buffer, DWORD size,
                   DWORD *needed, DWORD *returned)
{
    struct record *recs[STORE_RECORDS];
    struct store *s;
    BOOL result;
    if (level != 2 || !(s = load())) FAIL(ERROR_INVALID_PARAMETER);
    result = lay_out(recs, select_records(s, "queue", NULL, recs), sizeof(PRINTER_INFO_2W), fill_printer,
                     buffer, size, needed, returned);
    free(s);
    return result;
}

BOOL EnumPrinterDriversW(const WCHAR *name, const WCHAR *environment, DWORD level, void *buffer,
                         DWORD size, DWORD *needed, DWORD *returned)
{
    struct record *recs[STORE_RECORDS];
    char env[STORE_TEXT] = "";
    struct store *s;
    BOOL result;
    int count;
    if (level != 3 || !(s = load())) FAIL(ERROR_INVALID_PARAMETER);
    to_utf8(environment, env, sizeof env);
    count = select_records(s, "driver", strcmp(env, "all") ? env : NULL, recs);
    result = lay_out(recs, count, sizeof(DRIVER_INFO_3W), fill_driver, buffer, size, needed, returned);
    free(s);
    return result;
}

/* The store and the queue that the handle was opened on; NULL (and the error set) otherwise. */
static struct store *load_queue(struct printer *p, struct record **queue)
{
    struct store *s;
    if (!p || p->kind != QUEUE || !(s = load())) { errno = ERROR_INVALID_HANDLE; return NULL; }
    if (!(*queue = store_find(s, "queue", p->name))) { free(s); errno = ERROR_INVALID_PRINTER_NAME; return NULL; }
    return s;
}

BOOL GetPrinterW(struct printer *p, DWORD level, void *buffer, DWORD size, DWORD *needed)
{
    struct record *q;
    struct store *s;
    BOOL result;
    if (level != 2) FAIL(ERROR_INVALID_PARAMETER);
    if (!(s = load_queue(p, &q))) return 0;
    result = lay_out(&q, 1, sizeof(PRINTER_INFO_2W), fill_printer, buffer, size, needed, NULL);
    free(s);
    return result;
}

static void set_field(struct record *q, int field, const WCHAR *value)
{
    if (value) to_utf8(value, q->f[field], STORE_TEXT);
}

/* Level 2 changes the queue's name, share name, port, driver, location and attributes (a NULL
 * string keeps the field); level 7 publishes or unpublishes it. */
BOOL SetPrinterW(struct printer *p, DWORD level, void *buffer, DWORD command)
{
    struct record *q;
    struct store *s;
    BOOL result = 1;
    if (!buffer) FAIL(ERROR_INVALID_PARAMETER);
    if (!(s = load_queue(p, &q))) return 0;
    if (level == 2) {
        PRINTER_INFO_2W *info = buffer;
        char name[STORE_TEXT];
        to_utf8(info->pPrinterName, name, sizeof name);
        if (info->pPrinterName && strcmp(name, p->name) && store_find(s, "queue", name)) {
            free(s);
            FAIL(ERROR_PRINTER_ALREADY_EXISTS);
        }
        set_field(q, 1, info->pPrinterName);
        set_field(q, 2, info->pShareName);
        set_field(q, 3, info->pPortName);
        set_field(q, 4, info->pDriverName);
        set_field(q, 5, info->pLocation);
        snprintf(q->f[6], STORE_TEXT, "0x%x", info->Attributes);
        snprintf(p->name, sizeof p->name, "%s", q->f[1]);
    } else if (level == 7) {
        DWORD attributes = (DWORD)strtoul(q->f[6], NULL, 0);
        DWORD action = ((PRINTER_INFO_7W *)buffer)->dwAction;
        if (action == DSPRINT_PUBLISH) attributes |= PRINTER_ATTRIBUTE_PUBLISHED;
        else if (action == DSPRINT_UNPUBLISH) attributes &= ~PRINTER_ATTRIBUTE_PUBLISHED;
        else result = 0;
        snprintf(q->f[6], STORE_TEXT, "0x%x", attributes);
    } else {
        result = 0;
    }
    result = result && store_save(s);
    free(s);
    if (!result) FAIL(ERROR_INVALID_PARAMETER);
    return 1;
}

BOOL DeletePrinter(struct printer *p)
{
    struct record *q;
    struct store *s;
    BOOL result;
    if (!(s = load_queue(p, &q))) return 0;
    store_remove(s, q);
    result = store_save(s);
    free(s);
    return result;
}

/* Copies s as UTF-16 into data; the Windows error code of a registry-style read. */
static DWORD copy_value(const char *s, void *data, DWORD size, DWORD *needed)
{
    *needed = (DWORD)(to_utf16(s, NULL) * sizeof(WCHAR));
    if (!data || size < *needed) return ERROR_MORE_DATA;
    to_utf16(s, data);
    return 0;
}

/* The print server's "Architecture", as the store gives it. */
DWORD GetPrinterDataW(struct printer *p, const WCHAR *value, DWORD *type, void *data, DWORD size, DWORD *needed)
{
    char text[STORE_TEXT];
    struct record *arch = NULL;
    struct store *s;
    DWORD result = ERROR_FILE_NOT_FOUND;
    int i;
    to_utf8(value, text, sizeof text);
    *needed = 0;
    if (!p || p->kind != SERVER) return ERROR_INVALID_HANDLE;
    if (strcmp(text, "Architecture") || !(s = load())) return ERROR_FILE_NOT_FOUND;
    for (i = 0; i < s->n; i++)
        if (!strcmp(s->r[i].f[0], "architecture")) arch = &s->r[i];
    if (arch) {
        if (type) *type = 1; /* REG_SZ */
        result = copy_value(arch->f[1], data, size, needed);
    }
    free(s);
    return result;
}

/* The Standard TCP/IP port monitor's "HostAddress" of the port the handle was opened on. */
BOOL XcvDataW(struct printer *p, const WCHAR *data_name, void *in, DWORD in_size, void *out,
              DWORD out_size, DWORD *needed, DWORD *status)
{
    char text[STORE_TEXT];
    struct record *port;
    struct store *s;
    to_utf8(data_name, text, sizeof text);
    *needed = 0;
    if (!p || p->kind != XCV || !(s = load())) FAIL(ERROR_INVALID_HANDLE);
    port = store_find(s, "port", p->name);
    *status = port && !strcmp(text, "HostAddress") ? copy_value(port->f[2], out, out_size, needed) : ERROR_INVALID_PARAMETER;
    free(s);
    return 1;
}

/* The property sheets open no window here: the call is reported on standard error. */
BOOL PrinterProperties(void *window, struct printer *p)
{
    if (!p || p->kind != QUEUE) FAIL(ERROR_INVALID_HANDLE);
    fprintf(stderr, "winapi stand-in: PrinterProperties on queue \"%s\"\n", p->name);
    return 1;
}

#define DEVMODE_SIZE 220

int DocumentPropertiesW(void *window, struct printer *p, const WCHAR *device, void *out, void *in, DWORD mode)
{
    if (!p || p->kind != QUEUE) return -1;
    if (mode == 0) return DEVMODE_SIZE;
    if (out) memset(out, 0, DEVMODE_SIZE);
    fprintf(stderr, "winapi stand-in: DocumentProperties on queue \"%s\"\n", p->name);
    return 1; /* IDOK */
}
