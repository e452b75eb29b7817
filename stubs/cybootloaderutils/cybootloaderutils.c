/* Stand-in for the maker's native cybootloaderutils library: reads a .cyacd file and
   programs or verifies its rows, or erases the flash arrays it names, over the bootloader
   packet protocol. */
#define _POSIX_C_SOURCE 200809L
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    int (*OpenConnection)(void);
    int (*CloseConnection)(void);
    int (*ReadData)(unsigned char *buf, int size);
    int (*WriteData)(unsigned char *buf, int size);
    unsigned int MaxTransferSize;
} CyBtldr_CommunicationsData;

typedef void (*CyBtldr_ProgressUpdate)(unsigned char arrayId, unsigned short rowNum);

enum { OK = 0, ERR_FILE = 1, ERR_EOF = 2, ERR_LENGTH = 3, ERR_DATA = 4, ERR_DEVICE = 6,
       ERR_CHECKSUM = 8, ERR_ROW = 10, ABORT = 255, COMM_MASK = 0x2000, BTLDR_MASK = 0x4000 };
enum { OP_PROGRAM, OP_ERASE, OP_VERIFY };
#define MAXFRAME (7 + 65535)

static volatile int g_abort;
static unsigned char g_tx[MAXFRAME], g_rx[MAXFRAME];

typedef struct {
    CyBtldr_CommunicationsData *comm;
    int crc;
    unsigned int limit;
} Link;

static int hexval(int c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

/* Reads the next line (CR LF stripped) into *line; returns its length or -1 at end. */
static long read_line(FILE *f, char **line, size_t *cap)
{
    ssize_t n = getline(line, cap, f);
    if (n < 0) return -1;
    while (n > 0 && ((*line)[n - 1] == '\n' || (*line)[n - 1] == '\r')) (*line)[--n] = 0;
    return (long)n;
}

/* Converts n hex digits to bytes; returns 0 or ERR_DATA. */
static int hex_bytes(const char *s, long n, unsigned char *out)
{
    long i;
    for (i = 0; i + 1 < n; i += 2) {
        int h = hexval(s[i]), l = hexval(s[i + 1]);
        if (h < 0 || l < 0) return ERR_DATA;
        out[i / 2] = (unsigned char)(h << 4 | l);
    }
    if (n % 2 && hexval(s[n - 1]) < 0) return ERR_DATA;
    return OK;
}

static unsigned short checksum(const Link *k, const unsigned char *b, int n)
{
    unsigned short v;
    int i, j;
    if (!k->crc) {
        for (v = 0, i = 0; i < n; i++) v = (unsigned short)(v + b[i]);
        return (unsigned short)(1 + ~v);
    }
    for (v = 0xFFFF, i = 0; i < n; i++) {          /* CRC-16-CCITT, poly 0x1021, init 0xFFFF */
        v ^= (unsigned short)(b[i] << 8);
        for (j = 0; j < 8; j++) v = (unsigned short)(v & 0x8000 ? (v << 1) ^ 0x1021 : v << 1);
    }
    return v;
}

/* Sends one command and reads its answer; answer data lands in g_rx + 4. */
static int transact(const Link *k, int cmd, const unsigned char *data, int len, int expect)
{
    int r, n, alen;
    unsigned short cs;
    if (g_abort) return ABORT;
    if (len > 65535 || (unsigned int)(7 + len) > k->limit) return ERR_LENGTH;
    g_tx[0] = 0x01;
    g_tx[1] = (unsigned char)cmd;
    g_tx[2] = (unsigned char)len;
    g_tx[3] = (unsigned char)(len >> 8);
    if (len) memcpy(g_tx + 4, data, (size_t)len);
    cs = checksum(k, g_tx, 4 + len);
    g_tx[4 + len] = (unsigned char)cs;
    g_tx[5 + len] = (unsigned char)(cs >> 8);
    g_tx[6 + len] = 0x17;
    if ((r = k->comm->WriteData(g_tx, 7 + len)) != 0) return COMM_MASK | r;
    if ((r = k->comm->ReadData(g_rx, 4)) != 0) return COMM_MASK | r;
    if (g_rx[0] != 0x01) return ERR_DATA;
    alen = g_rx[2] | g_rx[3] << 8;
    n = alen + 3;
    if ((r = k->comm->ReadData(g_rx + 4, n)) != 0) return COMM_MASK | r;
    if (g_rx[6 + alen] != 0x17) return ERR_DATA;
    cs = checksum(k, g_rx, 4 + alen);
    if ((g_rx[4 + alen] | g_rx[5 + alen] << 8) != cs) return ERR_CHECKSUM;
    if (g_rx[1] != 0) return BTLDR_MASK | g_rx[1];
    return alen == expect ? OK : ERR_DATA;
}

static int row_checksum(const Link *k, const unsigned char *hdr, int want)
{
    int r = transact(k, 0x3A, hdr, 3, 1);
    if (r) return r;
    return g_rx[4] == want ? OK : ERR_CHECKSUM;
}

/* Handles one parsed row: b = array, row hi, row lo, len hi, len lo, data..., checksum. */
static int do_row(const Link *k, int op, unsigned char *b, int dlen, int *first, int *last,
                  int *known)
{
    int arr = b[0], row = b[1] << 8 | b[2], i, r, sum = 0, off = 0, rem = dlen, fresh = !known[arr];
    unsigned char hdr[3];
    unsigned char *data = b + 5;
    hdr[0] = (unsigned char)arr;
    hdr[1] = (unsigned char)row;
    hdr[2] = (unsigned char)(row >> 8);
    if (fresh) {
        if ((r = transact(k, 0x32, hdr, 1, 4)) != 0) return r;
        first[arr] = g_rx[4] | g_rx[5] << 8;
        last[arr] = g_rx[6] | g_rx[7] << 8;
        known[arr] = 1;
    }
    if (row < first[arr] || row > last[arr]) return ERR_ROW;
    for (i = 0; i < dlen; i++) sum += data[i];
    sum = (256 - (sum & 0xFF)) & 0xFF;
    if (op == OP_ERASE) {
        /* an array's first row erases all of it */
        for (i = first[arr]; fresh && i <= last[arr]; i++) {
            hdr[1] = (unsigned char)i;
            hdr[2] = (unsigned char)(i >> 8);
            if ((r = transact(k, 0x34, hdr, 3, 0)) != 0) return r;
        }
        return OK;
    }
    if (op == OP_VERIFY) return row_checksum(k, hdr, sum);
    while (rem > 0 && k->limit > 7 && 10 + (unsigned int)rem > k->limit) {
        int n = (int)k->limit - 7;
        if (n > rem) n = rem;
        if ((r = transact(k, 0x37, data + off, n, 0)) != 0) return r;
        off += n;
        rem -= n;
    }
    /* the program packet is the 3 address bytes followed by the remaining data */
    memmove(b + 2 + off, hdr, 3);
    if ((r = transact(k, 0x39, b + 2 + off, 3 + rem, 0)) != 0) return r;
    return row_checksum(k, hdr, sum);
}

static int run(int op, const char *file, const unsigned char *key, unsigned char appId,
               CyBtldr_CommunicationsData *comm, CyBtldr_ProgressUpdate update)
{
    FILE *f;
    char *line = NULL;
    size_t cap = 0;
    long n;
    unsigned char h[6], *b = NULL;
    int r, first[256], last[256], known[256] = { 0 };
    unsigned long sid;
    Link k;

    g_abort = 0;
    if (!file || !(f = fopen(file, "r"))) return ERR_FILE;
    n = read_line(f, &line, &cap);
    r = n < 0 ? ERR_EOF : n < 12 ? ERR_LENGTH : hex_bytes(line, 12, h);
    if (r) goto done_file;
    sid = (unsigned long)h[0] << 24 | (unsigned long)h[1] << 16 | h[2] << 8 | h[3];
    k.comm = comm;
    k.crc = h[5] != 0;
    k.limit = comm->MaxTransferSize && comm->MaxTransferSize < MAXFRAME ? comm->MaxTransferSize
                                                                       : MAXFRAME;
    if ((r = comm->OpenConnection()) != 0) { r |= COMM_MASK; goto done_file; }

    r = transact(&k, 0x38, key, key ? 6 : 0, 8);
    if (!r && ((unsigned long)g_rx[4] | (unsigned long)g_rx[5] << 8 | (unsigned long)g_rx[6] << 16 |
               (unsigned long)g_rx[7] << 24) != sid)
        r = ERR_DEVICE;
    if (!r && g_rx[8] != h[4]) r = ERR_DEVICE;
    while (!r && (n = read_line(f, &line, &cap)) >= 0) {
        int dlen, arr, row;
        if (n == 0) continue;
        if (line[0] != ':') { r = ERR_DATA; break; }
        free(b);
        if (!(b = malloc((size_t)n / 2 + 1))) { r = ERR_FILE; break; }
        if ((r = hex_bytes(line + 1, n - 1, b)) != 0) break;
        if (n - 1 < 12 || (n - 1) % 2) { r = ERR_LENGTH; break; }
        dlen = b[3] << 8 | b[4];
        if ((n - 1) / 2 != 6 + dlen) { r = ERR_LENGTH; break; }
        {
            int i, s = 0;
            for (i = 0; i < 6 + dlen; i++) s += b[i];
            if (s & 0xFF) { r = ERR_CHECKSUM; break; }
        }
        arr = b[0];
        row = b[1] << 8 | b[2];
        if ((r = do_row(&k, op, b, dlen, first, last, known)) != 0) break;
        if (update) update((unsigned char)arr, (unsigned short)row);
    }
    if (!r && op == OP_PROGRAM && (appId == 1 || appId == 2)) r = transact(&k, 0x36, &appId, 1, 0);
    if (!r) r = transact(&k, 0x3B, NULL, 0, 0);
    comm->CloseConnection();
done_file:
    free(b);
    free(line);
    fclose(f);
    return r;
}

int CyBtldr_Program(const char *file, const unsigned char *key, unsigned char appId,
                    CyBtldr_CommunicationsData *comm, CyBtldr_ProgressUpdate update)
{
    return run(OP_PROGRAM, file, key, appId, comm, update);
}

int CyBtldr_Erase(const char *file, const unsigned char *key, CyBtldr_CommunicationsData *comm,
                  CyBtldr_ProgressUpdate update)
{
    return run(OP_ERASE, file, key, 0, comm, update);
}

int CyBtldr_Verify(const char *file, const unsigned char *key, CyBtldr_CommunicationsData *comm,
                   CyBtldr_ProgressUpdate update)
{
    return run(OP_VERIFY, file, key, 0, comm, update);
}

int CyBtldr_Abort(void)
{
    g_abort = 1;
    return 0;
}
