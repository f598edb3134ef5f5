/*
 * Stands in for the pad's USB I/O plug-in ieusb_iodll.dll and for the pad's firmware, so the
 * library can run under Mono on Linux without a pad. It exports the IOHelper calls the library
 * makes, as plain C functions (the dllmap in Garvoria.ePad.dll.config maps the mangled C++
 * entry points to them); each takes the plug-in instance pointer first, since ThisCall means
 * nothing on x86_64. There is one pad (pid 0x0038, vid 0x04DF) per process; its settings start
 * at factory values when the library loads and survive closing and reopening the device.
 *
 * Input: while the device is open, a thread follows the file named by EPAD_INPUT from its end at
 * OpenDevice, polling every 20 ms. Each whole line appended to it holds one input report as hex
 * byte pairs, optionally separated by spaces; reports are handed out in order to overlapped
 * ReadFile calls, whose event is then signalled with SetEvent (win32.c).
 * Output: every feature report sent with HidSetFeature is appended to the file named by
 * EPAD_TRACE, if set, as one line of lowercase hex pairs separated by spaces.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define PAD_PID 0x0038
#define PAD_VID 0x04DF
#define MAX_RPT 1024          /* longest report handled; the longest the host sends is 993 */
#define MAX_DATA 960          /* data bytes in one file write report */
#define NFONTS 25
#define NSLOTS 10             /* screen-saver image slots */
#define MAX_WIDGET 200
#define FLASH_KB 8192
#define RAM_KB 512
#define OVERLAPPED_EVENT_OFFSET 24  /* NativeOverlapped.EventHandle on x86_64 */

int SetEvent(void *h);        /* win32.c */

static uint16_t rd16(const uint8_t *p) { return (uint16_t)(p[0] | p[1] << 8); }
static uint32_t rd32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static void wr16(uint8_t *p, unsigned v) { p[0] = v & 0xFF; p[1] = (v >> 8) & 0xFF; }
static void wr32(uint8_t *p, uint32_t v) { wr16(p, v & 0xFFFF); wr16(p + 2, v >> 16); }

/* ---------------------------------------------------------------------------------------------
 * Firmware state. Settings that read back as sent are kept as the raw report bytes.
 */
typedef struct { int used; uint8_t id, nameLen; char name[32]; uint32_t size; } font_t;

typedef struct {
    int used;
    uint8_t type, font, effect, group, encode, dataType, enabled, shown, checked;
    uint8_t bg[4], fg[4];
    uint16_t x, y, w, h;
    char text[MAX_DATA + 1];
} widget_t;

static struct {
    uint8_t mode;
    uint8_t syscal[12];       /* report 0x07 bytes 1..12 */
    uint8_t ink[15];          /* report 0x08 bytes 1..15 */
    uint8_t bgColor[4], markColor[4];
    uint8_t backlight, rate, picEnable, cbEnable, ssResult, fwUpgradeOn;
    uint8_t cbGuid[16];       /* GUID of the last customized background written */
    struct {
        uint32_t timeOut; uint16_t interval; uint8_t enabled, standAlone;
        int running; int image[NSLOTS];
    } ss;
    widget_t widget[MAX_WIDGET + 1];
    font_t flash[NFONTS], ram[NFONTS];
    struct {                  /* the file opened by report 0x29, until its zero-length write */
        int open; uint8_t usage, index, guid[16];
        uint32_t length, received; uint8_t fontId, nameLen; char name[32];
    } file;
} pad;

static void factory(unsigned bits)
{
    static const uint8_t syscal[12] = { 0, 0, 0, 0, 0x00, 0x40, 0x00, 0x40, 0x00, 0x40, 0x00, 0x40 };
    static const uint8_t ink[15] = { 0x03, 0, 0, 0, 0, 0xE0, 0x01, 0x10, 0x01,
                                     0, 0, 255, 255, 2, 0 };
    static const uint8_t white[4] = { 255, 255, 255, 255 }, grey[4] = { 192, 192, 192, 255 };

    if (bits & 0x80) {
        bits |= 0x7F;
        pad.mode = 0; pad.picEnable = 0; pad.cbEnable = 0; pad.ssResult = 0;
        pad.fwUpgradeOn = 0; pad.ss.running = 0;
    }
    if (bits & 0x02) bits |= 0x40 | 0x20 | 0x10 | 0x08 | 0x04 | 0x01;
    if (bits & 0x40) memcpy(pad.syscal, syscal, sizeof syscal);
    if (bits & 0x20) pad.rate = 1;
    if (bits & 0x10) memcpy(pad.ink, ink, sizeof ink);
    if (bits & 0x08) pad.backlight = 5;
    if (bits & 0x04) { memcpy(pad.bgColor, white, 4); memcpy(pad.markColor, grey, 4); }
    if (bits & 0x01) {
        pad.ss.timeOut = 3000; pad.ss.interval = 500; pad.ss.enabled = 1; pad.ss.standAlone = 1;
    }
}

__attribute__((constructor)) static void pad_init(void) { factory(0x80); }

/* ---- fonts ---- */

static uint32_t used_kb(const font_t *t)
{
    uint64_t bytes = 0;
    for (int i = 0; i < NFONTS; i++)
        if (t[i].used) bytes += t[i].size;
    return (uint32_t)((bytes + 1023) / 1024);
}

static uint32_t free_kb(const font_t *t, uint32_t total)
{
    uint32_t used = used_kb(t);
    return used >= total ? 0 : total - used;
}

static int find_font_by_name(const font_t *t, uint8_t nameLen, const char *name)
{
    for (int i = 0; i < NFONTS; i++)
        if (t[i].used && t[i].nameLen == nameLen && !memcmp(t[i].name, name, nameLen)) return i;
    return -1;
}

static int free_font_slot(const font_t *t)
{
    for (int i = 0; i < NFONTS; i++)
        if (!t[i].used) return i;
    return -1;
}

/* Fills the 955-byte font table answer: count at byte 2, 38-byte entries from byte 5. */
static void font_table(const font_t *t, uint8_t *out)
{
    int n = 0;
    for (int i = 0; i < NFONTS; i++) {
        uint8_t *e = out + 5 + 38 * i;
        if (!t[i].used) continue;
        n++;
        e[0] = t[i].id;
        e[1] = t[i].nameLen;
        memcpy(e + 2, t[i].name, t[i].nameLen);
        e[34] = t[i].size >> 24; e[35] = t[i].size >> 16; e[36] = t[i].size >> 8; e[37] = t[i].size;
    }
    out[2] = (uint8_t)n;
}

/* ---- file transfer (reports 0x29, 0x2A/0x26, 0x25) ---- */

static int file_open(const uint8_t *r)
{
    uint8_t usage = r[1], nameLen = r[7];
    const char *name = (const char *)r + 8;
    int i;

    pad.file.open = 0;
    switch (usage) {
    case 0x00: case 0x01: case 0x02:          /* background, screen-saver, customized images */
        if (r[2] >= NSLOTS) return 0;
        memset(&pad.file, 0, sizeof pad.file);
        pad.file.usage = usage;
        pad.file.index = r[2];
        memcpy(pad.file.guid, r + 11, 16);
        pad.file.open = 1;
        return 1;
    case 0x21: case 0x24: {                   /* flash / RAM font write */
        const font_t *t = usage == 0x21 ? pad.flash : pad.ram;
        uint32_t len = rd32(r + 2);
        if (nameLen > 32) return 0;
        if ((uint64_t)len > (uint64_t)free_kb(t, usage == 0x21 ? FLASH_KB : RAM_KB) * 1024) return 0;
        if (free_font_slot(t) < 0 && find_font_by_name(t, nameLen, name) < 0) return 0;
        memset(&pad.file, 0, sizeof pad.file);
        pad.file.usage = usage;
        pad.file.length = len;
        pad.file.fontId = r[6];
        pad.file.nameLen = nameLen;
        memcpy(pad.file.name, name, nameLen);
        pad.file.open = 1;
        return 1;
    }
    case 0x22:                                /* delete a flash font by name */
        if (nameLen > 32) return 0;
        if ((i = find_font_by_name(pad.flash, nameLen, name)) >= 0)
            memset(&pad.flash[i], 0, sizeof pad.flash[i]);
        return 1;
    case 0x23:                                /* register a font id for a flash font */
        if (nameLen > 32) return 0;
        if ((i = find_font_by_name(pad.flash, nameLen, name)) >= 0) pad.flash[i].id = r[6];
        return 1;
    default:                                  /* reads (0x10..0x12, 0x20) are not supported */
        return 0;
    }
}

/* Stores the file just completed by a zero-length write report. */
static int file_close(void)
{
    font_t *t;
    int i;

    pad.file.open = 0;
    switch (pad.file.usage) {
    case 0x01: pad.ss.image[pad.file.index] = 1; return 1;
    case 0x02: memcpy(pad.cbGuid, pad.file.guid, 16); return 1;
    case 0x21: case 0x24:
        t = pad.file.usage == 0x21 ? pad.flash : pad.ram;
        if ((i = find_font_by_name(t, pad.file.nameLen, pad.file.name)) < 0)  /* same name: replaced */
            i = free_font_slot(t);
        if (i < 0) return 0;
        memset(&t[i], 0, sizeof t[i]);
        t[i].used = 1;
        t[i].id = pad.file.fontId;
        t[i].nameLen = pad.file.nameLen;
        memcpy(t[i].name, pad.file.name, pad.file.nameLen);
        t[i].size = pad.file.length;
        return 1;
    default: return 1;                        /* a background image is simply drawn */
    }
}

static int file_write(const uint8_t *r)
{
    uint16_t n = rd16(r + 1);
    if (n > MAX_DATA) return 0;
    if (!pad.file.open) return 1;  /* a write with no file open is ignored */
    if (n == 0) return file_close();
    pad.file.received += n;
    return 1;
}

/* ---- screen saver (report 0x1B) ---- */

static int image_count(void)
{
    int n = 0;
    for (int i = 0; i < NSLOTS; i++) n += pad.ss.image[i];
    return n;
}

static int screen_saver(const uint8_t *r)
{
    uint32_t slot;
    switch (r[1]) {
    case 1: case 2:                           /* TRANSFER_PARAMETER, CLEARIMAGE */
        pad.ss.timeOut = rd32(r + 6);
        pad.ss.interval = rd16(r + 10);
        pad.ss.enabled = r[12];
        pad.ss.standAlone = r[13];
        memset(pad.ss.image, 0, sizeof pad.ss.image);
        pad.ss.running = 0;
        return 1;
    case 3: return 1;                         /* FINISH */
    case 4: pad.ss.running = 0; return 1;     /* PAUSE */
    case 5: pad.ss.running = pad.ss.enabled && image_count() > 0; return 1;  /* RESUME */
    case 6:                                   /* IMG_PREVIEW */
        slot = rd32(r + 2);
        return slot < NSLOTS && pad.ss.image[slot];
    default: return 0;                        /* 7 (BEGINSS_OPERATION) is only ever answered */
    }
}

/* ---- widgets (reports 0x1C, 0x1E, 0x1F) ---- */

static void copy_text(char *dst, const uint8_t *src)
{
    memcpy(dst, src, MAX_DATA);
    dst[MAX_DATA] = 0;
}

static int widget_create(const uint8_t *r)
{
    widget_t *w;
    if (r[1] < 1 || r[1] > MAX_WIDGET) return 0;
    w = &pad.widget[r[1]];
    memset(w, 0, sizeof *w);
    w->used = 1; w->enabled = 1; w->shown = 1;
    w->type = r[2]; w->font = r[3];
    memcpy(w->bg, r + 4, 4); memcpy(w->fg, r + 8, 4);
    w->x = rd16(r + 12); w->y = rd16(r + 14); w->w = rd16(r + 16); w->h = rd16(r + 18);
    w->effect = r[20]; w->group = r[21]; w->encode = r[22];
    copy_text(w->text, r + 25);
    return 1;
}

static int widget_text(const uint8_t *r)
{
    if (r[1] < 1 || r[1] > MAX_WIDGET) return 0;
    if (pad.widget[r[1]].used) {
        pad.widget[r[1]].dataType = r[2];
        copy_text(pad.widget[r[1]].text, r + 3);
    }
    return 1;
}

static int widget_command(const uint8_t *r)
{
    widget_t *w;
    if (r[2] == 6) { memset(pad.widget, 0, sizeof pad.widget); return 1; }  /* remove all */
    if (r[1] < 1 || r[1] > MAX_WIDGET || r[2] < 1 || r[2] > 5) return 0;
    w = &pad.widget[r[1]];
    switch (r[2]) {
    case 1: memset(w, 0, sizeof *w); break;
    case 2: w->enabled = r[3]; break;
    case 3: w->shown = r[3]; break;
    case 4: w->x = rd16(r + 4); w->y = rd16(r + 6); break;
    case 5: w->checked = r[3]; break;
    }
    return 1;
}

/* ---- feature reports ---- */

/* Applies a feature report sent by the host (r is zero-padded to MAX_RPT); 0 rejects it. */
static int pad_set(const uint8_t *r)
{
    switch (r[0]) {
    case 0x06: if (r[1] > 1) return 0; pad.mode = r[1]; return 1;
    case 0x07: memcpy(pad.syscal, r + 1, sizeof pad.syscal); return 1;
    case 0x08: memcpy(pad.ink, r + 1, sizeof pad.ink); return 1;
    case 0x09:
        if (r[1] & 0x80) memcpy(pad.bgColor, r + 2, 4);
        if (r[1] & 0x40) memcpy(pad.markColor, r + 6, 4);
        return 1;
    case 0x0A: if (r[1] < 1 || r[1] > 10) return 0; pad.backlight = r[1]; return 1;
    case 0x0B: if (r[1] != 1 && r[1] != 2 && r[1] != 4) return 0; pad.rate = r[1]; return 1;
    case 0x0C: case 0x0E: case 0x10: case 0x13: return 1;  /* clear, save, reboot, graphic */
    case 0x0D: factory(r[1]); return 1;
    case 0x0F: pad.mode = 0; return 1;
    case 0x11: pad.fwUpgradeOn = r[1]; return 1;
    case 0x12: return rd16(r + 5) <= 480;
    case 0x16: pad.picEnable = r[1]; return 1;
    case 0x18: pad.cbEnable = r[1]; return 1;
    case 0x1A: pad.ssResult = r[1]; return 1;
    case 0x1B: return screen_saver(r);
    case 0x1C: return widget_command(r);
    case 0x1E: return widget_create(r);
    case 0x1F: return widget_text(r);
    case 0x25: memset(pad.ram, 0, sizeof pad.ram); return 1;
    case 0x29: return file_open(r);
    case 0x2A: case 0x26: return file_write(r);
    default: return 0;
    }
}

/* Builds the answer to a get-feature request into out (zeroed, out[0] = ID); 0 rejects it. */
static int pad_get(const uint8_t *in, uint8_t *out)
{
    switch (in[0]) {
    case 0x03: wr32(out + 1, 1234); return 1;
    case 0x04: memcpy(out + 1, "0123456789ABCDEF", 16); return 1;
    case 0x05:
        wr16(out + 1, 1023); wr16(out + 3, 1023); wr16(out + 5, 255);
        wr16(out + 7, 420); wr16(out + 9, 240); wr16(out + 11, 480); wr16(out + 13, 272);
        out[15] = 1;
        return 1;
    case 0x06: out[1] = pad.mode; return 1;
    case 0x07: memcpy(out + 1, pad.syscal, sizeof pad.syscal); return 1;
    case 0x08: memcpy(out + 1, pad.ink, sizeof pad.ink); return 1;
    case 0x09: out[1] = 0xC0; memcpy(out + 2, pad.bgColor, 4); memcpy(out + 6, pad.markColor, 4); return 1;
    case 0x0A: out[1] = pad.backlight; return 1;
    case 0x0B: out[1] = pad.rate; return 1;
    case 0x14: case 0x15: {
        int flash = in[0] == 0x14;
        out[1] = in[1];                       /* echoes the op code */
        wr32(out + 2, flash ? free_kb(pad.flash, FLASH_KB) : free_kb(pad.ram, RAM_KB));
        wr32(out + 6, flash ? FLASH_KB : RAM_KB);
        return 1;
    }
    case 0x16: out[1] = pad.picEnable; return 1;
    case 0x17: memcpy(out + 1, pad.cbGuid, 16); return 1;
    case 0x18: out[1] = pad.cbEnable; return 1;
    case 0x1A: out[1] = pad.ssResult; return 1;
    case 0x1B:
        out[1] = pad.ss.running ? 7 : 1;
        wr32(out + 2, (uint32_t)image_count());
        wr32(out + 6, pad.ss.timeOut);
        wr16(out + 10, pad.ss.interval);
        out[12] = pad.ss.enabled;
        out[13] = pad.ss.standAlone;
        return 1;
    case 0x24: font_table(pad.ram, out); return 1;
    case 0x2B: font_table(pad.flash, out); return 1;
    default: return 0;
    }
}

/* ---------------------------------------------------------------------------------------------
 * The device: open state, input reports and the one pending overlapped read.
 */
typedef struct report { struct report *next; uint32_t len; uint8_t data[]; } report_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;  /* guards pad and dev */
static pthread_cond_t read_done = PTHREAD_COND_INITIALIZER;

static struct {
    int open, stop, has_thread;
    pthread_t thread;
    char input[4096];                         /* EPAD_INPUT at OpenDevice; read by the thread */
    long offset;                              /* how far the thread has read it */
    report_t *head, *tail;                    /* input reports waiting for a ReadFile */
    int pending;                              /* a ReadFile is waiting for a report */
    uint8_t *buf; uint32_t len; void *event;  /* ... into this buffer, then signal this event */
    int done; uint32_t done_len;              /* the last read completed, with this length */
} dev;

#define DEVICE_HANDLE ((void *)&dev)

static int valid(void *h) { return h == DEVICE_HANDLE && dev.open; }

/* Hands the oldest queued report to the pending read and signals its event (lock held). */
static void complete_read(void)
{
    report_t *r = dev.head;
    if (!(dev.head = r->next)) dev.tail = NULL;
    memset(dev.buf, 0, dev.len);
    memcpy(dev.buf, r->data, r->len < dev.len ? r->len : dev.len);
    free(r);
    dev.pending = 0;
    dev.done = 1;
    dev.done_len = dev.len;
    SetEvent(dev.event);
    pthread_cond_broadcast(&read_done);
}

static void drop_reports(void)
{
    while (dev.head) { report_t *r = dev.head; dev.head = r->next; free(r); }
    dev.tail = NULL;
}

static int hexval(int c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

/* Parses one line of hex pairs and hands the report to a pending read, or queues it. */
static void input_line(const char *s)
{
    report_t *r = malloc(sizeof *r + strlen(s) / 2 + 1);
    int hi, lo;
    if (!r) return;
    r->next = NULL;
    r->len = 0;
    while (*s) {
        if (*s == ' ' || *s == '\t' || *s == '\r' || *s == '\n') { s++; continue; }
        if ((hi = hexval(s[0])) < 0 || (lo = hexval(s[1])) < 0) {
            fprintf(stderr, "ieusb_iodll stand-in: ignoring bad EPAD_INPUT line\n");
            free(r);
            return;
        }
        r->data[r->len++] = (uint8_t)(hi << 4 | lo);
        s += 2;
    }
    if (r->len == 0) { free(r); return; }
    pthread_mutex_lock(&lock);
    if (!dev.open || dev.stop) { free(r); r = NULL; }
    else { if (dev.tail) dev.tail->next = r; else dev.head = r; dev.tail = r; }
    if (r && dev.pending) complete_read();    /* the oldest queued report goes first */
    pthread_mutex_unlock(&lock);
}

static int stopping(void)
{
    pthread_mutex_lock(&lock);
    int s = dev.stop;
    pthread_mutex_unlock(&lock);
    return s;
}

/* Follows EPAD_INPUT: every whole line appended is one input report. */
static void *input_thread(void *arg)
{
    char *line = NULL;
    size_t cap = 0;
    ssize_t n;
    (void)arg;
    while (!stopping()) {
        FILE *f = fopen(dev.input, "rb");
        if (f) {
            if (fseek(f, 0, SEEK_END) == 0 && ftell(f) < dev.offset) dev.offset = 0;  /* truncated */
            fseek(f, dev.offset, SEEK_SET);
            while ((n = getline(&line, &cap, f)) > 0 && line[n - 1] == '\n') {
                dev.offset += n;
                input_line(line);
            }
            fclose(f);
        }
        usleep(20000);
    }
    free(line);
    return NULL;
}

static void trace(const uint8_t *buf, uint32_t len)
{
    const char *path = getenv("EPAD_TRACE");
    FILE *f;
    if (!path || !*path || !(f = fopen(path, "a"))) return;
    for (uint32_t i = 0; i < len; i++) fprintf(f, i ? " %02x" : "%02x", buf[i]);
    fputc('\n', f);
    fclose(f);
}

/* ---------------------------------------------------------------------------------------------
 * Exported plug-in calls. The dllmap gives each its mangled C++ name.
 */
EXPORT void *CreateUSBIODLL(const char *name)
{
    (void)name;
    return calloc(1, 16);
}

EXPORT void DeleteUSBIODLL(void *self) { free(self); }

EXPORT uint32_t ieusb_GetNumDevices(void *self, uint16_t pid, uint16_t vid, int exclusive)
{
    (void)self; (void)exclusive;
    return pid == PAD_PID && vid == PAD_VID;
}

EXPORT void *ieusb_OpenDevice(void *self, uint32_t index, uint16_t pid, uint16_t vid, int exclusive)
{
    const char *input = getenv("EPAD_INPUT");
    struct stat st;
    (void)self; (void)exclusive;
    if (index != 0 || pid != PAD_PID || vid != PAD_VID) return NULL;
    pthread_mutex_lock(&lock);
    if (!dev.open) {
        dev.open = 1;
        dev.stop = 0;
        dev.pending = dev.done = 0;
        drop_reports();
        dev.has_thread = 0;
        if (input && *input && strlen(input) < sizeof dev.input) {
            strcpy(dev.input, input);
            dev.offset = stat(input, &st) == 0 ? (long)st.st_size : 0;
            dev.has_thread = pthread_create(&dev.thread, NULL, input_thread, NULL) == 0;
        }
    }
    pthread_mutex_unlock(&lock);
    return DEVICE_HANDLE;
}

EXPORT void ieusb_CloseDevice(void *self, void *h)
{
    int join;
    (void)self;
    pthread_mutex_lock(&lock);
    if (!valid(h)) { pthread_mutex_unlock(&lock); return; }
    dev.open = 0;
    dev.stop = 1;
    dev.pending = 0;
    drop_reports();
    join = dev.has_thread;
    dev.has_thread = 0;
    pthread_cond_broadcast(&read_done);
    pthread_mutex_unlock(&lock);
    if (join) pthread_join(dev.thread, NULL);
}

EXPORT int ieusb_GetFWRevision(void *self, void *h, uint32_t *version)
{
    int ok;
    (void)self;
    pthread_mutex_lock(&lock);
    ok = valid(h) && version;
    if (ok) *version = 0x0102;
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Completes at once from the queue (returns 1), or leaves the read pending (returns 0). */
EXPORT int ieusb_ReadFile(void *self, void *h, void *buf, uint32_t len, uint32_t *nread, void *ol)
{
    int ret = 0;
    (void)self;
    if (nread) *nread = 0;
    pthread_mutex_lock(&lock);
    if (valid(h) && buf && ol) {
        dev.buf = buf;
        dev.len = len;
        dev.event = *(void **)((char *)ol + OVERLAPPED_EVENT_OFFSET);
        dev.done = 0;
        dev.pending = 1;
        if (dev.head) {
            complete_read();
            if (nread) *nread = len;
            ret = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT int ieusb_GetOverlappedResult(void *self, void *h, void *ol, uint32_t *nread, int wait)
{
    int ret;
    (void)self; (void)ol;
    pthread_mutex_lock(&lock);
    while (wait && valid(h) && dev.pending)
        pthread_cond_wait(&read_done, &lock);
    ret = valid(h) && dev.done;
    if (nread) *nread = ret ? dev.done_len : 0;
    pthread_mutex_unlock(&lock);
    return ret;
}

EXPORT uint32_t ieusb_GetTimeoutValue(void *self, void *h)
{
    (void)self; (void)h;
    return 0xFFFFFFFFu;                       /* INFINITE */
}

EXPORT int ieusb_CancelIo(void *self, void *h)
{
    int ok;
    (void)self;
    pthread_mutex_lock(&lock);
    if ((ok = valid(h))) dev.pending = 0;
    pthread_cond_broadcast(&read_done);
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT short ieusb_GetIoMode(void *self, void *h)
{
    (void)self; (void)h;
    return 1;
}

EXPORT int ieusb_HidSetFeature(void *self, void *h, const uint8_t *buf, uint32_t len)
{
    uint8_t r[MAX_RPT] = { 0 };
    int ok = 0;
    (void)self;
    pthread_mutex_lock(&lock);
    if (valid(h) && buf && len) {
        trace(buf, len);
        memcpy(r, buf, len < MAX_RPT ? len : MAX_RPT);
        ok = pad_set(r);
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

EXPORT int ieusb_HidGetFeature(void *self, void *h, uint8_t *buf, uint32_t len)
{
    uint8_t in[MAX_RPT] = { 0 }, out[MAX_RPT] = { 0 };
    int ok = 0;
    (void)self;
    pthread_mutex_lock(&lock);
    if (valid(h) && buf && len) {
        memcpy(in, buf, len < MAX_RPT ? len : MAX_RPT);
        out[0] = in[0];
        if ((ok = pad_get(in, out))) {
            memcpy(buf, out, len < MAX_RPT ? len : MAX_RPT);
            if (len > MAX_RPT) memset(buf + MAX_RPT, 0, len - MAX_RPT);
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}
