/* Stand-in for the Windows print spooler's configuration: the local print server's queues, TCP/IP
 * ports, drivers and architecture, kept in one plain text file whose path WINAPI_STORE gives.
 * One record a line, fields separated by tabs:
 *   architecture <name>
 *   driver <name> <environment> <driver path>
 *   port <name> <host address>
 *   queue <name> <share name> <port> <driver> <location> <attributes>
 * Shared by the Windows API stand-in (winapi.c) and the OPD driver manager stand-in. */
#ifndef WINAPI_STORE_H
#define WINAPI_STORE_H

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define STORE_RECORDS 256
#define STORE_FIELDS 7
#define STORE_TEXT 256

struct record { int n; char f[STORE_FIELDS][STORE_TEXT]; };
struct store { int n; struct record r[STORE_RECORDS]; };

static inline void store_split(struct record *rec, char *line)
{
    char *p = line;
    rec->n = 0;
    line[strcspn(line, "\r\n")] = 0;
    while (rec->n < STORE_FIELDS) {
        size_t len = strcspn(p, "\t");
        snprintf(rec->f[rec->n++], STORE_TEXT, "%.*s", (int)len, p);
        if (!p[len]) break;
        p += len + 1;
    }
    while (rec->n < STORE_FIELDS) rec->f[rec->n++][0] = 0;
}

/* Reads a file of tab-separated records, passing over blank and '#' lines; 0 when it can't be read. */
static inline int store_read(struct store *s, const char *path)
{
    char line[STORE_FIELDS * STORE_TEXT];
    FILE *f;
    s->n = 0;
    if (!path || !(f = fopen(path, "r"))) return 0;
    while (s->n < STORE_RECORDS && fgets(line, sizeof line, f))
        if (line[0] != '\n' && line[0] != '#') store_split(&s->r[s->n++], line);
    fclose(f);
    return 1;
}

/* Reads the store; 0 when WINAPI_STORE is unset or the file can't be read. */
static inline int store_load(struct store *s)
{
    return store_read(s, getenv("WINAPI_STORE"));
}

static inline int store_save(const struct store *s)
{
    const char *path = getenv("WINAPI_STORE");
    FILE *f;
    int i, j;
    if (!path || !(f = fopen(path, "w"))) return 0;
    for (i = 0; i < s->n; i++) {
        int last = STORE_FIELDS;
        while (last > 1 && !s->r[i].f[last - 1][0]) last--;
        if (!strcmp(s->r[i].f[0], "queue")) last = STORE_FIELDS;
        for (j = 0; j < last; j++) fprintf(f, "%s%s", j ? "\t" : "", s->r[i].f[j]);
        fputc('\n', f);
    }
    return fclose(f) == 0;
}

/* The record of a kind whose field 1 (its name) is name, or NULL. */
static inline struct record *store_find(struct store *s, const char *kind, const char *name)
{
    int i;
    for (i = 0; i < s->n; i++)
        if (!strcmp(s->r[i].f[0], kind) && !strcmp(s->r[i].f[1], name)) return &s->r[i];
    return NULL;
}

static inline struct record *store_add(struct store *s, const char *kind, const char *name)
{
    struct record *rec;
    if (s->n == STORE_RECORDS) return NULL;
    rec = &s->r[s->n++];
    memset(rec, 0, sizeof *rec);
    rec->n = STORE_FIELDS;
    snprintf(rec->f[0], STORE_TEXT, "%s", kind);
    snprintf(rec->f[1], STORE_TEXT, "%s", name);
    return rec;
}

static inline void store_remove(struct store *s, struct record *rec)
{
    int i = (int)(rec - s->r);
    memmove(&s->r[i], &s->r[i + 1], (size_t)(s->n - i - 1) * sizeof *rec);
    s->n--;
}

/* The named pipe \\.\pipe\<name> is the Unix SOCK_SEQPACKET socket <TMPDIR or /tmp>/winapi-pipe-<name>. */
static inline void pipe_path(char *path, size_t size, const char *name)
{
    const char *dir = getenv("TMPDIR");
    snprintf(path, size, "%s/winapi-pipe-%s", dir && *dir ? dir : "/tmp", name);
}

#endif
