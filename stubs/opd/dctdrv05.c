/* Stand-in for the OPD driver's driver manager (dctdrv05.exe), a native program here:
 *   /g0 <pipe> <pattern>  connect to the snap-in's pipe \\.\pipe\:LPT<pipe> and send one message
 *   /g-0 <pipe>           per printer of printers.txt (the stand-in for the network) whose name,
 *                         model, location or address contains the pattern (any, for /g-0);
 *   /g1 <queue> <driver> <address>  add the queue on a TCP/IP port for the address to the
 *                         spooler's store (../winapi/store.h); fails where the driver is not
 *                         installed or the queue name is taken;
 *   /g2 <queue>           refresh a queue: succeeds for an existing queue on an OPD driver.
 * A message is UTF-16, its fields (type, name, model, location, model id, MAC address, address)
 * separated by U+00FF, as the snap-in's OPD.ReadFromPipe reads them. */
#define _GNU_SOURCE
#include <limits.h>
#include <stdint.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>
#include "../winapi/store.h"

#define PIPE_PREFIX ":LPT"

static int discover(const char *pipe_name, const char *pattern)
{
    char list[PATH_MAX], name[STORE_TEXT];
    struct sockaddr_un addr = { AF_UNIX, "" };
    static struct store printers;
    ssize_t length = readlink("/proc/self/exe", list, sizeof list - 32);
    int fd, i, j;
    if (length < 0) return 1;
    list[length] = 0;
    strcpy(strrchr(list, '/') + 1, "printers.txt");
    snprintf(name, sizeof name, "%s%s", PIPE_PREFIX, pipe_name);
    pipe_path(addr.sun_path, sizeof addr.sun_path, name);
    if (!store_read(&printers, list)) return 1;
    fd = socket(AF_UNIX, SOCK_SEQPACKET, 0);
    if (fd < 0 || connect(fd, (struct sockaddr *)&addr, sizeof addr)) return 1;
    for (j = 0; j < printers.n; j++) {
        struct record *printer = &printers.r[j];
        uint16_t message[STORE_FIELDS * STORE_TEXT];
        size_t n = 0;
        if (!strcasestr(printer->f[1], pattern) && !strcasestr(printer->f[2], pattern) &&
            !strcasestr(printer->f[3], pattern) && !strcasestr(printer->f[6], pattern)) continue;
        for (i = 0; i < STORE_FIELDS; i++) {
            const unsigned char *c = (const unsigned char *)printer->f[i];
            if (i) message[n++] = 0xFF;
            while (*c) message[n++] = *c++; /* the list is ASCII */
        }
        send(fd, message, n * sizeof *message, 0);
    }
    close(fd);
    return 0;
}

static int create_queue(const char *queue, const char *driver, const char *address)
{
    static struct store s;
    struct record *port = NULL, *rec;
    int i;
    if (!store_load(&s) || !store_find(&s, "driver", driver)) return 2;
    if (store_find(&s, "queue", queue)) return 3;
    for (i = 0; i < s.n && !port; i++)
        if (!strcmp(s.r[i].f[0], "port") && !strcmp(s.r[i].f[2], address)) port = &s.r[i];
    if (!port) {
        char port_name[STORE_TEXT];
        snprintf(port_name, sizeof port_name, "IP_%s", address);
        if (!(port = store_add(&s, "port", port_name))) return 4;
        snprintf(port->f[2], STORE_TEXT, "%s", address);
    }
    if (!(rec = store_add(&s, "queue", queue))) return 4;
    snprintf(rec->f[3], STORE_TEXT, "%s", port->f[1]);
    snprintf(rec->f[4], STORE_TEXT, "%s", driver);
    snprintf(rec->f[6], STORE_TEXT, "0x0");
    return store_save(&s) ? 0 : 4;
}

static int refresh_queue(const char *queue)
{
    static struct store s;
    struct record *rec;
    if (!store_load(&s) || !(rec = store_find(&s, "queue", queue))) return 2;
    return strstr(rec->f[4], "OPD") ? 0 : 3;
}

int main(int argc, char **argv)
{
    if (argc == 4 && !strcmp(argv[1], "/g0")) return discover(argv[2], argv[3]);
    if (argc == 3 && !strcmp(argv[1], "/g-0")) return discover(argv[2], "");
    if (argc == 5 && !strcmp(argv[1], "/g1")) return create_queue(argv[2], argv[3], argv[4]);
    if (argc == 3 && !strcmp(argv[1], "/g2")) return refresh_queue(argv[2]);
    fprintf(stderr, "usage: dctdrv05.exe /g0 <pipe> <pattern> | /g-0 <pipe> | /g1 <queue> <driver> <address> | /g2 <queue>\n");
    return 1;
}
